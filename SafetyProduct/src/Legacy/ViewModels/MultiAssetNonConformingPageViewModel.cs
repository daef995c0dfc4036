/*
 * Lets the user attach a non-conforming pallet photo with a description to one asset, upload it
 * and store it back on the asset. Init loads the asset's existing NonConformingPallet into
 * ImageList, and the add, remove and replace commands edit that list. ValidateMoreImages sets
 * IsAddImageEnabled true only while the list is empty, which limits adding to one photo. Saving
 * checks the description, uploads new or changed images, writes the result to the asset and pops
 * the page, so Init must come before Save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmHelpers.Commands;
using Plugin.Media.Abstractions;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class MultiAssetNonConformingPageViewModel : BaseViewModel
    {
        readonly IPhotoHelperService _photoService;
        ICommand _addPhotoCommand;
        ObservableCollection<MultiAssetPhotoModel> _imageList;
        ICommand _removeItemCommand;
        ICommand _closeCommand;
        ICommand _saveCommand;
        MultiAssetItemViewModel _asset;
        ICommand _replaceImageCommand;
        bool _isAddImageEnabled;

        public MultiAssetNonConformingPageViewModel(INavigation navigation) : base(navigation)
        {
            _photoService = ((PrismApplicationBase)(Application.Current as App)).Container.Resolve<IPhotoHelperService>();
            AddPhotoCommand = new AsyncCommand<ImageDataType>(ExecuteAddPhoto);
            ImageList = new ObservableCollection<MultiAssetPhotoModel>();

            RemoveItemCommand = new Xamarin.Forms.Command<MultiAssetPhotoModel>(ExecuteRemoveItemCommand);
            CloseCommand = new Xamarin.Forms.Command(async () => await Navigation.PopModalAsync());
            SaveCommand = new AsyncCommand(ExecuteSaveCommandAsync);
            ReplaceImageCommand = new AsyncCommand<MultiAssetPhotoModel>(ExecuteReplaceImageCommand);
        }

        public ICommand AddPhotoCommand
        {
            get { return _addPhotoCommand; }
            set { SetProperty(ref _addPhotoCommand, value); }
        }

        public ObservableCollection<MultiAssetPhotoModel> ImageList
        {
            get { return _imageList; }
            set { SetProperty(ref _imageList, value); }
        }

        public ICommand RemoveItemCommand
        {
            get { return _removeItemCommand; }
            set { SetProperty(ref _removeItemCommand, value); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand; }
            set { SetProperty(ref _closeCommand, value); }
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
            set { SetProperty(ref _saveCommand, value); }
        }

        public ICommand ReplaceImageCommand
        {
            get { return _replaceImageCommand; }
            set { SetProperty(ref _replaceImageCommand, value); }
        }

        public bool IsAddImageEnabled
        {
            get { return _isAddImageEnabled; }
            set { SetProperty(ref _isAddImageEnabled, value); }
        }

        public void Init(MultiAssetItemViewModel asset)
        {
            _asset = asset;
            // The single pallet image is wrapped in a one-element list and tagged
            // ImageDataType.Damaged; a null image leaves ImageList empty.
            InitImages(new List<FileView> { asset.NonConformingPallet }, ImageList, ImageDataType.Damaged);
            ValidateMoreImages();
        }

        /// <summary>
        /// Copies server FileViews into photo models that keep the server Id and OriginDescription
        /// for the upload check in UploadImagesAsync. A null list and null items are skipped, and
        /// each ImageURL must be an absolute URI.
        /// </summary>
        private void InitImages(List<FileView> serverList, ObservableCollection<MultiAssetPhotoModel> collection, ImageDataType type)
        {
            if (serverList is null)
                return;
            foreach (var item in serverList)
            {
                if (item is null)
                    continue;
                var model = new MultiAssetPhotoModel
                {
                    PhotoImageSource = ImageSource.FromUri(new Uri(item.ImageURL)),
                    Description = item.Description,
                    Type = type,
                    Id = item.Id,
                    ImagePath = item.ImageURL,
                    OriginDescription = item.Description
                };
                collection.Add(model);
            }
        }

        /// <summary>
        /// The type argument does not choose a list here: every photo goes into ImageList and only
        /// carries that type.
        /// </summary>
        async Task ExecuteAddPhoto(ImageDataType type)
        {
            var result = await _photoService.ChooseOrTakeCameraPhotoAsync();
            if (result is null)
                return;
            var model = new MultiAssetPhotoModel
            {
                PhotoImageSource = ImageSource.FromFile(result.Path),
                Type = type,
                ImagePath = result.Path
            };
            ImageList.Add(model);
            ValidateMoreImages();
        }

        /// <summary>
        /// Removing the only photo sets IsAddImageEnabled back to true.
        /// </summary>
        void ExecuteRemoveItemCommand(MultiAssetPhotoModel model)
        {
            ImageList.Remove(model);
            ValidateMoreImages();
        }

        /// <summary>
        /// Only the first image's description is checked, which covers the single photo the add
        /// gate allows. An empty list passes, so saving with no photo clears NonConformingPallet
        /// and sets IsSelectedNonConforming to false.
        /// </summary>
        async Task ExecuteSaveCommandAsync()
        {
            if(ImageList.Any() && string.IsNullOrWhiteSpace(ImageList.First().Description))
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.DescriptionIsRequired);
                return;
            }
            UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingImage);
            // If the upload throws, the finally hides the loading dialog, and the exception skips
            // the asset update and the navigation.
            try
            {
                await UploadImagesAsync(ImageList);
                ConvertImagesToMultiAsset();
                _asset.IsSelectedNonConforming = ImageList.Any();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Resetting the field first means an empty list leaves it null; with several items, the
        /// last one wins. For photos taken on the device, ImageURL holds the local file path.
        /// </summary>
        void ConvertImagesToMultiAsset()
        {
            if (_asset is null)
                return;
            _asset.NonConformingPallet = null;
            foreach (var item in ImageList)
            {
                _asset.NonConformingPallet = new FileView
                {
                    Description = item.Description,
                    Id = item.Id,
                    ImageURL = item.ImagePath
                };
            }
        }

        /// <summary>
        /// Uploads when Id is not positive or the description differs from the loaded one, then
        /// stores the converted result as the new Id, one image at a time.
        /// </summary>
        async Task UploadImagesAsync(ObservableCollection<MultiAssetPhotoModel> list)
        {
            foreach (var image in list)
            {
                if (image.Id <= 0 || image.OriginDescription != image.Description)
                {
                    var res = await WebServices.UploadMultiAssetImageAsync(image.ImagePath, image.Description);
                    image.Id = Convert.ToInt32(res);
                }
            }
        }

        /// <summary>
        /// Resetting Id to 0 makes the next save upload the replacement photo.
        /// </summary>
        async Task ExecuteReplaceImageCommand(MultiAssetPhotoModel multiAssetPhotoModel)
        {
            var result = await _photoService.ChooseOrTakeCameraPhotoAsync();
            if (result is null)
                return;
            multiAssetPhotoModel.PhotoImageSource = ImageSource.FromFile(result.Path);
            multiAssetPhotoModel.ImagePath = result.Path;
            multiAssetPhotoModel.Id = 0;
        }

        /// <summary>
        /// Runs after Init, add and remove, so IsAddImageEnabled tracks whether ImageList is empty.
        /// </summary>
        void ValidateMoreImages()
        {
            IsAddImageEnabled = ImageList.Count is 0;
        }
    }
}
