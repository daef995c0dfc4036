/*
 * Shows the review page for one score item. The constructor binds the page to its view model, and
 * each time the page appears it refreshes the view model's UI values and rebuilds the photo list.
 * Photos come from the item's embedded Images when there are any. Otherwise, if it has ImageIds
 * and the device is online, they are fetched from the web service while a loading dialog shows.
 * Each photo becomes a PhotoCell added to ImagesLayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SafetyProduct.Cells;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels.Inspections.Score;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Inspections.Score
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreReviewPage : ContentPage
    {
        private ScoreReviewPageViewModel _vm;
      
        public ScoreReviewPage(ScoreReviewPageViewModel viewModel)
        {
            this.InitializeComponent();
            // The view model gets this page's Navigation before it becomes the binding context.
            viewModel.SetNavigation(this.Navigation);
            BindingContext = viewModel;

            this._vm = viewModel;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including a return from another page, and always
            // before the photos reload.
            this._vm.SetUIValues();

            await this.LoadPhotos();
        }

        private async Task LoadPhotos()
        {
            await Task.Delay(200);

            // The layout is cleared first so that repeated appearances do not add the same cells
            // twice.
            ImagesLayout.Children.Clear();

            await this.LoadPhotoFomSources();
        }

        private async Task LoadPhotoFomSources()
        {
            //First to load photos from online service
            if (this._vm.ScoreViewModel.ScoreItemFullModel.Images != null && this._vm.ScoreViewModel.ScoreItemFullModel.Images.Count > 0)
            {
                foreach(var image in this._vm.ScoreViewModel.ScoreItemFullModel.Images)
                {
                    var photoItem = new PhotoData()
                    {
                        ID = image.Id,
                        ImageDescription = image.Description,
                        ImageURI = image.ImageUrl
                    };
                    this.AddPhotoToLayout(photoItem);
                }

                // Returning here means ImageIds are ignored whenever embedded images exist.
                return;
            }

            //Second - load all photos corresponding to audit
            if(this._vm.ScoreViewModel.ScoreItemFullModel.ImageIds != null && 
                this._vm.ScoreViewModel.ScoreItemFullModel.ImageIds.Count > 0 &&
                WebServices.HasNetworkConnection())
            {
                // The dialog is disposed when the using block exits, whether the code returns
                // early or throws.
                using (UserDialogs.Instance.Loading(LocalizationStrings.LoadingPhotos))
                {
                    List<PhotoData> images = await WebServices.GetAuditImagesAsync(this._vm.ScoreViewModel.ScoreItemFullModel.ImageIds);

                    // If the result is null, no photos are shown and no message appears; the same
                    // holds when the device is offline.
                    if(images != null)
                    {
                        foreach (var image in images)
                        {
                            this.AddPhotoToLayout(image);
                        }

                        return;
                    }
                }
            }
        }

        private void AddPhotoToLayout(PhotoData photo)
        {
            var photoCell = new PhotoCell(photo, false)
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            ImagesLayout.Children.Add(photoCell);
        }
    }
}
