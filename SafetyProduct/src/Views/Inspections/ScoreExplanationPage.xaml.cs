/*
 * Shows the view model's photos as PhotoCell children of ImagesLayout and keeps the two in step.
 * On first appearance it loads the images, builds one cell per photo and sets the view model's
 * ImageAdded callback so later additions also become cells. Each cell's remove click asks the view
 * model to delete that image and drops the cell only if the view model reports success. Clearing
 * the binding context unsets the callback and detaches the remove handlers.
 */
using System.Threading.Tasks;
using SafetyProduct.Cells;
using SafetyProduct.CustomControls;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.ViewModels.Inspections.Score;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Inspections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreExplanationPage : ContentPage
    {
        private bool _photosLoaded;
        private ScoreExplanationPageViewModel _vm;
        
        public ScoreExplanationPage(ScoreExplanationPageViewModel viewModel)
        {
            InitializeComponent();
            
            viewModel.SetNavigation(Navigation);
            BindingContext = viewModel;
            
            _vm = viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The flag stops later appearances from reloading photos and attaching handlers again;
            // it is set only after loading completes.
            if(_photosLoaded) return;
            _vm.ImageAdded = AddPhotoToLayout;
            await LoadPhotos();
            _photosLoaded = true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Cleanup runs only when the binding context is cleared, not when it is replaced.
            if(BindingContext != null) return;

            _vm.ImageAdded = null;
            foreach (var child in ImagesLayout.Children)
            {
                if (child is PhotoCell photoCell)
                    photoCell.ImageRemoveClicked -= RemovePhoto;
            }
        }

        private async Task LoadPhotos()
        {
            await _vm.LoadImages();
            // Clearing before rebuilding keeps existing cells from being duplicated.
            ImagesLayout.Children.Clear();
            foreach (var photo in _vm.Photos)
            {
                AddPhotoToLayout(photo);
            }
        }
        
        private void AddPhotoToLayout(AuditQuestionFailPhotoData photo) 
        {
            var photoCell = new PhotoCell(photo, true)
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            photoCell.ImageRemoveClicked += RemovePhoto;
            ImagesLayout.Children.Add(photoCell);
        }

        
        private async void RemovePhoto(object sender, System.EventArgs e)
        {
            var cell = (PhotoCell)sender;
            // When removal reports false, the cell and its handler stay in place.
            if(! await _vm.RemoveImage(cell.ImageURL)) return;
            
            cell.ImageRemoveClicked -= RemovePhoto;
            ImagesLayout.Children.Remove(cell);
        }
    }
}
