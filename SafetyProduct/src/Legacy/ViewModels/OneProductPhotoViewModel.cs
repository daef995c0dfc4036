/*
 * Backs one photo slot of a product, which is in one of three states: holding a photo, skipped
 * with a reason, or empty. A slot holds a photo when Base64Image or FileUrl is set.
 * TakeOrViewCommand shows an existing photo full size, or else gets a new one through the photo
 * helper service, encodes it as base64 and clears any skip. DeleteOrSkipCommand deletes a photo
 * after confirmation, un-skips a skipped slot, or prompts for a skip reason on an empty slot. The
 * FileUrl and Base64Image setters re-raise IsPhotoExist, so bindings on it refresh.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class OneProductPhotoViewModel : BaseViewModel
    {
        private readonly IPhotoHelperService _photoHelperService;
        private string _imageTitle;
        private ImageSource _photoImageSource;
        private bool _isSkipped;
        private string _skipReasonText;
        private string _fileUrl;
        private string _base64Image;
        private ICommand _takeOrViewCommand;
        private ICommand _deleteOrSkipCommand;

        public OneProductPhotoViewModel(INavigation navigation, IPhotoHelperService photoHelperService) : base(navigation)
        {
            _photoHelperService = photoHelperService;
        }

        public int MainAssignmentId { get; set; }

        public int? ImageId { get; set; }

        public string ImageTitle
        {
            get => _imageTitle;
            set => SetProperty(ref _imageTitle, value);
        }

        public ImageSource PhotoImageSource
        {
            get => _photoImageSource;
            set => SetProperty(ref _photoImageSource, value);
        }

        public bool IsSkipped
        {
            get => _isSkipped;
            set => SetProperty(ref _isSkipped, value);
        }

        public string SkipReasonText
        {
            get => _skipReasonText;
            set => SetProperty(ref _skipReasonText, value);
        }

        public string FileUrl
        {
            get => _fileUrl;
            set
            {
                // IsPhotoExist is computed from this value, so its change is raised only when the
                // stored value actually changes.
                if (SetProperty(ref _fileUrl, value))
                {
                    RaisePropertyChanged(nameof(IsPhotoExist));
                }
            }
        }

        public string Base64Image
        {
            get => _base64Image;
            set
            {
                if (SetProperty(ref _base64Image, value))
                {
                    RaisePropertyChanged(nameof(IsPhotoExist));
                }
            }
        }

        /// <summary>
        /// True when either source is non-empty, so a slot with only a file path or only base64
        /// data counts as holding a photo.
        /// </summary>
        public bool IsPhotoExist => !string.IsNullOrEmpty(Base64Image) || !string.IsNullOrEmpty(FileUrl);

        public ICommand TakeOrViewCommand => _takeOrViewCommand ?? (_takeOrViewCommand = new Command(async () => await TakeOrViewAsync()));

        public ICommand DeleteOrSkipCommand => _deleteOrSkipCommand ?? (_deleteOrSkipCommand = new Command(async () => await DeleteOrSkipAsync()));

        private async Task TakeOrViewAsync()
        {
            if (IsPhotoExist)
            {
                await _photoHelperService.ShowFullPhotoAsync(FileUrl);
                return;
            }

            var photo = await _photoHelperService.ChooseOrTakeCameraPhotoAsync();
            // A null result ends the method and leaves the slot as it was.
            if (photo == null)
            {
                return;
            }

            // The photo stream is copied into memory so the whole image can be encoded to base64
            // in one call; both streams are disposed when the block ends.
            using (var stream = photo.GetStream())
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                Base64Image = Convert.ToBase64String(memory.ToArray());
            }

            // A newly taken photo drops the earlier image id, and taking a photo cancels any
            // earlier skip along with its reason.
            ImageId = null;
            FileUrl = photo.Path;
            PhotoImageSource = ImageSource.FromFile(photo.Path);
            IsSkipped = false;
            SkipReasonText = string.Empty;
        }

        private async Task DeleteOrSkipAsync()
        {
            if (IsPhotoExist)
            {
                // Declining leaves the photo in place, and in either case the method returns
                // without touching the skip state.
                if (await ShowConfirmAsync(LocalizationStrings.PhotoDeleteConfirmation, LocalizationStrings.Yes, LocalizationStrings.No))
                {
                    ImageId = null;
                    Base64Image = null;
                    FileUrl = null;
                    PhotoImageSource = null;
                }

                return;
            }

            // A tap on a skipped slot clears the skip and its reason without asking.
            if (IsSkipped)
            {
                IsSkipped = false;
                SkipReasonText = string.Empty;
                return;
            }

            var reason = await GetUserDialogService().PromptAsync(new PromptConfig
            {
                Title = LocalizationStrings.SkipReason,
                IsCancellable = true,
                OkText = LocalizationStrings.OK,
                CancelText = LocalizationStrings.Cancel
            });

            // Cancel, or a blank or whitespace-only reason, leaves the slot not skipped.
            if (reason.Ok && !string.IsNullOrWhiteSpace(reason.Text))
            {
                SkipReasonText = reason.Text;
                IsSkipped = true;
            }
        }
    }
}
