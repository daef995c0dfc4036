/*
 * Shows a failed-result view model's photos as removable cells. The constructor gives the view
 * model this page's navigation and hides the bar. On first appearance, the view model's ImageAdded
 * callback is pointed at the cell builder, then the existing images load into one cell each. A
 * cell leaves the layout only if the view model reports the removal succeeded, and clearing the
 * binding context unhooks the callback and cell handlers.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyProduct.ViewModels;
using SafetyProduct.Cells;
using System;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FailResultPage : ContentPage
    {
        public FailResultPage(FailResultViewModel vm)
        {
            InitializeComponent();
            vm.SetNavigation(Navigation);
            BindingContext = _vm = vm;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private FailResultViewModel _vm; 
        /// <summary>
        /// Set only after loading, so later appearances don't add duplicate cells.
        /// </summary>
        private bool _photosLoaded = false;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_photosLoaded) return;

            _vm.ImageAdded = AddPhotoToLayout;
            await LoadPhotos();
            _photosLoaded = true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Cleanup runs only when the context is cleared, not when the constructor sets it.
            if (BindingContext != null)
                return;

            _vm.ImageAdded = null;
            foreach (var photo in ImagesLayout.Children)
            {
                if (photo is PhotoCell cell)
                {
                    cell.ImageRemoveClicked -= RemovePhoto;
                }
            }
        }

        private async Task LoadPhotos()
        {
            await _vm.LoadImages();
            foreach (var photo in _vm.Photos)
            {
                AddPhotoToLayout(photo);
            }
        }

        private void AddPhotoToLayout(AuditQuestionFailPhotoData photo)
        {
            var cell = new PhotoCell(photo, true)
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            cell.ImageRemoveClicked += RemovePhoto;
            ImagesLayout.Children.Add(cell);
        }

        private async void RemovePhoto(object sender, EventArgs e)
        {
            var cell = (PhotoCell)sender;
            var result = await _vm.RemoveImage(cell.ImageURL);
            // If removal fails, the cell and its handler stay.
            if (!result) return;

            cell.ImageRemoveClicked -= RemovePhoto;
            ImagesLayout.Children.Remove(cell);
        }
    }
}
