/*
 * Keeps the list of photos attached to one audit form and the form's list of image IDs in step
 * with it. GetPhotosAsync loads the photos from the web service when online, or from local storage
 * when offline, and replaces the whole Photos collection. AddPhotoCommand lets the user pick or
 * take a photo and asks for a description. It then uploads the photo online, or stores and queues
 * it offline, before showing it. RemoveImage asks for confirmation, then drops the photo from the
 * collection, the form, local storage and disk. HasImages is computed from Photos, so each change
 * raises its notification by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using MvvmHelpers.Commands;
using System.Collections.ObjectModel;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Resources;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.Offline_Queue;
using System.Windows.Input;
using Plugin.Media.Abstractions;
using SafetyProduct.Contracts.Services;
using System.Collections.Generic;
using Prism.Ioc;

namespace SafetyProduct.ViewModels
{
    public class AuditImageListViewModel : BaseViewModel
    {
        /// <summary>
        /// The form comes from the caller, and its ImageIDs list is created and changed here, so
        /// the caller sees those changes.
        /// </summary>
        AuditForm _auditForm;
        private readonly IPhotoHelperService _photoHelperService;
        /// <summary>
        /// Raised only after a photo has been added to Photos; a failed upload does not raise it.
        /// </summary>
        public Action<AuditPhotoData> ImageAdded;
        private ICommand _addPhotoCommand;
        public bool HasImages => Photos?.Count > 0;

        private ObservableCollection<AuditPhotoData> _photos = new ObservableCollection<AuditPhotoData>();

        public AuditImageListViewModel(INavigation navigation, AuditForm auditForm) : base(navigation)
        {
            // Resolved from the app's container, so App.Current must be an App whose Container is
            // set up.
            _photoHelperService = ((App)App.Current).Container.Resolve<IPhotoHelperService>();
            _auditForm = auditForm;
            AddPhotoCommand = new AsyncCommand(AddPhotoCommandExecuteAsync);
        }

        public ICommand AddPhotoCommand
        {
            get { return _addPhotoCommand; }
            set { SetProperty(ref _addPhotoCommand, value); }
        }

        public ObservableCollection<AuditPhotoData> Photos 
        { 
            get { return _photos; }
            set { SetProperty(ref _photos, value); }
        }

        public async Task GetPhotosAsync()
        {
            // With no ImageIDs nothing is loaded, not even on the offline path, which does not use
            // the IDs.
            if (_auditForm.ImageIDs == null)
                return;
            List<PhotoData> dataPhoto;
            using (GetUserDialogService().Loading(LocalizationStrings.Loading))
            {
                if (WebServices.HasNetworkConnection())
                {
                    dataPhoto = await WebServices.GetAuditImagesAsync(_auditForm.ImageIDs);
                }
                else
                {
                    // Offline, this reads stored audit photos whose instance ID matches this
                    // form's instance.
                    dataPhoto = DataAccess.Instance.GetItems<AuditPhotoData>().Where(data => data.AuditInstanceID == _auditForm.InstanceID).Cast<PhotoData>().ToList();
                }
            }
            if (dataPhoto == null)
                return;
            // Each result is rebuilt with this form's IDs, and an ID of 0 becomes -1: an ID of 0
            // gives -1, while 42 stays 42.
            Photos = new ObservableCollection<AuditPhotoData>(dataPhoto.Select(t => new AuditPhotoData()
            {
                AuditID = _auditForm.ID,
                AuditInstanceID = _auditForm.InstanceID,
                ID = t.ID == 0? -1 : t.ID,
                ImageDescription = t.ImageDescription,
                ImageURI = t.ImageURI
            }));
            RaisePropertyChanged(nameof(HasImages));
        }

        private async Task AddPhotoAync(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            // The description is asked for before the network check, so the photo carries it on
            // both paths.
            var imageDesc = await GetImageDescriptionAsync();
            var photo = new AuditPhotoData()
            {
                ImageURI = filePath,
                AuditID = _auditForm.ID,
                AuditInstanceID = _auditForm.InstanceID,
                ImageDescription = imageDesc
            };

            // Makes sure the list exists for the Add below and for RemoveImage later.
            if (_auditForm.ImageIDs == null)
                _auditForm.ImageIDs = new List<long>();

            using (GetUserDialogService().Loading(LocalizationStrings.UploadingImage))
            {
                if (WebServices.HasNetworkConnection())
                {
                    // We don't have an AuditPhoto ID for this photo, so send it to the webservice to find it
                    long id = await WebServices.UploadAuditImageAsync(photo);

                    // Returning here skips Photos.Add and ImageAdded, and the using block still
                    // closes the loading dialog.
                    if (id == 0)
                        // It failed, so they can just try again
                        return;

                    photo.ID = id;

                    _auditForm.ImageIDs.Add(photo.ID);
                }
                else
                {
                    // Offline, the photo keeps its default ID and is not added to ImageIDs; the
                    // queue holds it for later.
                    AuditImagesRepository.SharedInstance.StorePhotoData(photo);
                    OfflineQueue.SharedInstance.EnqueueAuditPhoto(photo);
                }
            }
            Photos.Add(photo);
            ImageAdded?.Invoke(photo);
            RaisePropertyChanged("HasImages");
        }

        public async Task<bool> RemoveImage(string imageURL)
        {
            bool isImageWasDelete = false;
            // Matches by URI and takes only the first match.
            AuditPhotoData photoToRemove = Photos?.FirstOrDefault(t => t.ImageURI == imageURL);

            // Confirmation is asked even when no photo matches, and false is returned in that
            // case.
            if (await ShowConfirmAsync(LocalizationStrings.PhotoDeleteConfirmation) && photoToRemove != null)
            {
                Photos.Remove(photoToRemove);
                _auditForm.ImageIDs.Remove(photoToRemove.ID);
                DataAccess.Instance.DeleteItem(photoToRemove);
                FileHandler.DeleteFile(imageURL);
                RaisePropertyChanged("HasImages");
                isImageWasDelete = true;
            }

            return isImageWasDelete;
        }

        private async Task AddPhotoCommandExecuteAsync()
        {
            // Null means no photo was chosen, and nothing is added.
            MediaFile mediaFile = await _photoHelperService.ChooseOrTakeCameraPhotoAsync();
            if (mediaFile == null)
                return;
            await AddPhotoAync(mediaFile.Path);            
        }
    }
}
