/*
 * Shows a view model's audit photos as PhotoCell views in ImagesLayout and removes a cell once the
 * view model confirms its removal. The first appearance fetches and adds the photos, while later
 * appearances reuse the existing cells and only reattach their remove handlers. While the page is
 * visible, the view model's ImageAdded callback appends new cells, and disappearing detaches that
 * callback and every cell's handler.
 */
using System.Threading.Tasks;
using SafetyProduct.Cells;
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditImagesListPage
    {
        private AuditImageListViewModel _vm;
        /// <summary>
        /// Set after the first appearance, so photos are fetched and added to the layout only once.
        /// </summary>
        private bool _photosLoaded;

        public AuditImagesListPage(AuditImageListViewModel vm)
        {
            InitializeComponent();

            BindingContext = _vm = vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _vm.ImageAdded = AddPhotoToLayout;

            if (!_photosLoaded)
            {
                await LoadPhotos();
            }
            else
            {
                foreach (var childView in ImagesLayout.Children)
                {
                    if (childView is PhotoCell photoCell)
                    {
                        // Unsubscribing before subscribing keeps a cell from holding the handler
                        // twice, so one click runs RemovePhoto once.
                        photoCell.ImageRemoveClicked -= RemovePhoto;
                        photoCell.ImageRemoveClicked += RemovePhoto;
                    }
                }
            }

            _photosLoaded = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Clearing the callback stops the view model from adding cells while the page is
            // hidden.
            _vm.ImageAdded = null;

            foreach (var childView in ImagesLayout.Children)
            {
                if (childView is PhotoCell photoCell)
                {
                    photoCell.ImageRemoveClicked -= RemovePhoto;
                }
            }
        }

        private async Task LoadPhotos()
        {
            // Get photos
            await _vm.GetPhotosAsync();

            // Add photos to screen
            foreach (var photo in _vm.Photos)
            {
                AddPhotoToLayout(photo);
            }
        }

        private void AddPhotoToLayout(Legacy.Data.Audit.AuditPhotoData photo)
        {
            var photoCell = new PhotoCell(photo, true)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 0, 20, 0)
            };
            photoCell.ImageRemoveClicked += RemovePhoto;
            ImagesLayout.Children.Add(photoCell);
        }

        private async void RemovePhoto(object sender, EventArgs e)
        {
            var photoCell = (PhotoCell)sender;

            // If the view model reports failure, the cell stays on screen and stays subscribed.
            if(!await _vm.RemoveImage(photoCell.ImageURL))
            {
                return;
            }

            // Detaching before removal leaves the removed cell holding no reference to this page's
            // handler.
            photoCell.ImageRemoveClicked -= RemovePhoto;

            // Remove view from the Children collection containing the PhotoCell to delete.
            ImagesLayout.Children.Remove(photoCell);
        }
    }
}
