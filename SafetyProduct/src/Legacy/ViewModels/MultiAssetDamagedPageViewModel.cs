/*
 * Lets the user collect damage photos for one asset in three groups (general damage, bill of
 * lading with damage noted, and asset ID), then upload them and write the results back onto the
 * asset. Init copies the asset's existing server images into the three collections, and the add,
 * remove and replace commands edit those collections. After each change, ValidateMoreImages sets
 * IsBolEnabled and IsAssetEnabled true only while their group is empty. Saving requires every
 * group to be non-empty, uploads new or changed images, rebuilds the asset's image fields from the
 * collections and pops the page, so Init must run before Save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmHelpers.Commands;
using Prism;
using Prism.Ioc;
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
    public class MultiAssetDamagedPageViewModel : BaseViewModel
    {
        readonly IPhotoHelperService _photoService;

        ICommand _addPhotoCommand;
        ObservableCollection<MultiAssetPhotoModel> _damageList;
        ICommand _removeItemCommand;
        ObservableCollection<MultiAssetPhotoModel> _billOfLandingWithDamageNotedList;
        ObservableCollection<MultiAssetPhotoModel> _assetIdList;
        ICommand _closeCommand;
        ICommand _saveCommand;
        MultiAssetItemViewModel _asset;
        ICommand _replaceImageCommand;
        bool _isAssetEnabled;
        bool _isBolEnabled;

        public MultiAssetDamagedPageViewModel(INavigation navigation) : base(navigation)
        {
            // The service comes from the Prism container of the running app, which fails if
            // Application.Current is not an App.
            _photoService = ((PrismApplicationBase)(Application.Current as App)).Container.Resolve<IPhotoHelperService>();
            AddPhotoCommand = new AsyncCommand<ImageDataType>(ExecuteAddPhoto);
            DamageList = new ObservableCollection<MultiAssetPhotoModel>();
            BillOfLandingWithDamageNotedList = new ObservableCollection<MultiAssetPhotoModel>();
            AssetIdList = new ObservableCollection<MultiAssetPhotoModel>();

            RemoveItemCommand = new Xamarin.Forms.Command<MultiAssetPhotoModel>(ExecuteRemoveItemCommand);
            // Closing leaves the asset untouched, because the asset is only written during save;
            // edits made here are simply dropped.
            CloseCommand = new Xamarin.Forms.Command(async () => await Navigation.PopModalAsync());
            SaveCommand = new AsyncCommand(ExecuteSaveCommandAsync);
            ReplaceImageCommand = new AsyncCommand<MultiAssetPhotoModel>(ExecuteReplaceImageCommand);
        }

        public ICommand AddPhotoCommand
        {
            get { return _addPhotoCommand; }
            set { SetProperty(ref _addPhotoCommand, value); }
        }

        public ObservableCollection<MultiAssetPhotoModel> DamageList
        {
            get { return _damageList; }
            set { SetProperty(ref _damageList, value); }
        }

        public ObservableCollection<MultiAssetPhotoModel> BillOfLandingWithDamageNotedList
        {
            get { return _billOfLandingWithDamageNotedList; }
            set { SetProperty(ref _billOfLandingWithDamageNotedList, value); }
        }

        public ObservableCollection<MultiAssetPhotoModel> AssetIdList
        {
            get { return _assetIdList; }
            set { SetProperty(ref _assetIdList, value); }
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

        /// <summary>
        /// Stays true only while the bill-of-lading group is empty; ValidateMoreImages keeps it
        /// current.
        /// </summary>
        public bool IsBolEnabled
        {
            get { return _isBolEnabled; }
            set { SetProperty(ref _isBolEnabled, value); }
        }

        public bool IsAssetEnabled
        {
            get { return _isAssetEnabled; }
            set { SetProperty(ref _isAssetEnabled, value); }
        }

        /// <summary>
        /// The single bill-of-lading and asset-ID images are wrapped in one-element lists so that
        /// one loader serves all three groups. A null image is skipped there and leaves its group
        /// empty. Calling Init again appends to the collections rather than replacing them.
        /// </summary>
        public void Init(MultiAssetItemViewModel asset)
        {
            _asset = asset;
            InitImages(asset.DamagedImages, DamageList, ImageDataType.Damaged);
            InitImages(new List<FileView> { asset.BoLImage }, BillOfLandingWithDamageNotedList, ImageDataType.Bol);
            InitImages(new List<FileView> { asset.DamagedPalletImage }, AssetIdList, ImageDataType.AssetId);
            ValidateMoreImages();
        }

        /// <summary>
        /// Turns server FileViews into photo models that keep the server Id and OriginDescription,
        /// which UploadImagesAsync later compares to decide whether to upload again. A null list is
        /// ignored and null entries are skipped. Each ImageURL must parse as an absolute URI, or
        /// the Uri constructor throws.
        /// </summary>
        private void InitImages(List<FileView> serverList, ObservableCollection<MultiAssetPhotoModel> collection, ImageDataType type)
        {
            if (serverList == null)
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
        /// The type argument bound by the view picks the target group, and a type outside the three
        /// cases drops the photo. Id and description are left unset on the new model.
        /// </summary>
        async Task ExecuteAddPhoto(ImageDataType type)
        {
            // A null result returns before any collection or flag changes.
            var result = await _photoService.ChooseOrTakeCameraPhotoAsync();
            if (result is null)
                return;
            var model = new MultiAssetPhotoModel
            {
                PhotoImageSource = ImageSource.FromFile(result.Path),
                Type = type,
                ImagePath = result.Path
            };
            switch (type)
            {
                case ImageDataType.Damaged:
                    DamageList.Add(model);
                    break;
                case ImageDataType.Bol:
                    BillOfLandingWithDamageNotedList.Add(model);
                    break;
                case ImageDataType.AssetId:
                    AssetIdList.Add(model);
                    break;
                default:
                    break;
            }
            ValidateMoreImages();
        }

        /// <summary>
        /// Removal is routed by the model's Type, so a model whose Type does not match the
        /// collection it sits in stays where it is.
        /// </summary>
        void ExecuteRemoveItemCommand(MultiAssetPhotoModel model)
        {
            switch (model.Type)
            {
                case ImageDataType.Damaged:
                    DamageList.Remove(model);
                    break;
                case ImageDataType.Bol:
                    BillOfLandingWithDamageNotedList.Remove(model);
                    break;
                case ImageDataType.AssetId:
                    AssetIdList.Remove(model);
                    break;
                default:
                    break;
            }
            ValidateMoreImages();
        }

        /// <summary>
        /// A failed validation shows an alert and keeps the page open. The three groups upload in
        /// sequence. If one upload throws, the finally still hides the loading dialog, but the
        /// exception skips the asset update and the navigation.
        /// </summary>
        async Task ExecuteSaveCommandAsync()
        {
            if (!ValidateAllImagesAdded())
                return;
            UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingImage);
            try
            {
                await UploadImagesAsync(DamageList);
                await UploadImagesAsync(BillOfLandingWithDamageNotedList);
                await UploadImagesAsync(AssetIdList);
                // This runs after the uploads so that the FileViews written to the asset carry the
                // Ids the server returned.
                ConvertImagesToMultiAsset();
                _asset.IsSelectedDamaged = DamageList.Any() || BillOfLandingWithDamageNotedList.Any() || AssetIdList.Any();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Save needs at least one photo in every group, so a single empty group is enough to block
        /// it.
        /// </summary>
        bool ValidateAllImagesAdded()
        {
            if (!DamageList.Any() || !BillOfLandingWithDamageNotedList.Any() || !AssetIdList.Any())
            {
                UserDialogs.Instance.Alert(LocalizationStrings.DamageImagesReuires);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the asset's damage fields and then rebuilds them from the collections. Every
        /// damage photo goes into DamagedImages, while each single-image field takes the last item
        /// of its group; for example, with two bill-of-lading photos the second one ends up in
        /// BoLImage. For photos taken on the device, ImageURL receives the local file path.
        /// </summary>
        void ConvertImagesToMultiAsset()
        {
            if (_asset is null)
                return;
            _asset.DamagedImages = new List<FileView>();
            _asset.BoLImage = null;
            _asset.DamagedPalletImage = null;
            foreach (var item in DamageList)
            {
                var view = CreateServerFileView(item);
                _asset.DamagedImages.Add(view);
            }
            foreach (var item in BillOfLandingWithDamageNotedList)
            {
                _asset.BoLImage = CreateServerFileView(item);
            }
            foreach (var item in AssetIdList)
            {
                _asset.DamagedPalletImage = CreateServerFileView(item);
            }
        }

        FileView CreateServerFileView(MultiAssetPhotoModel model) =>
            new FileView
            {
                Description = model.Description,
                Id = model.Id,
                ImageURL = model.ImagePath
            };

        /// <summary>
        /// Uploads an image when its Id is not positive (as after a replace) or when its
        /// description differs from the one loaded from the server; unchanged server images are
        /// skipped. Images go one at a time in collection order, and each result is converted to
        /// int and stored as that image's new Id.
        /// </summary>
        async Task UploadImagesAsync(ObservableCollection<MultiAssetPhotoModel> list)
        {
            foreach (var image in list)
            {
                if(image.Id <= 0 || image.OriginDescription != image.Description)
                {
                    var res = await WebServices.UploadMultiAssetImageAsync(image.ImagePath, image.Description);
                    image.Id = Convert.ToInt32(res);
                }
            }
        }

        /// <summary>
        /// Swaps the picture in place and resets Id to 0, so the next save uploads it even if the
        /// description is unchanged. The model keeps its group and description.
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
        /// Runs after Init and after every add or remove. The two flags gate a second
        /// bill-of-lading or asset-ID photo, while the damage group has no such limit.
        /// </summary>
        void ValidateMoreImages()
        {
            IsBolEnabled = BillOfLandingWithDamageNotedList.Count is 0;
            IsAssetEnabled = AssetIdList.Count is 0;
        }
    }
}
