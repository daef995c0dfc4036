/*
 * Builds the photo rows for one audit question and keeps a pixel height for the list in step with
 * the row count. Rows come from the question's saved ImageTasks through the adapter, else one
 * empty row titled by each assigned task, else none. A CollectionChanged handler on that
 * collection recomputes the height whenever rows are added or removed.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Acr.UserDialogs;
using MediaManager.Player;
using Plugin.Media;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Services;
using SafetyProduct.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace SafetyProduct.Legacy.ViewModels
{
    public class ProductsPhotoViewModel : BaseViewModel
    {
        private readonly INavigation _navigation;
        public AuditForm AuditForm { get; set; }
        public AuditQuestion Question { get; private set; }


        ObservableCollection<OneProductPhotoViewModel> _photoCollection;
        public ObservableCollection<OneProductPhotoViewModel> PhotoCollection
        {
            get => _photoCollection;
            set => SetProperty(ref _photoCollection, value);
        }


        int _photosCollectionHeight;
        public int PhotosCollectionHeight
        {
            get => _photosCollectionHeight;
            set => SetProperty(ref _photosCollectionHeight, value);
        }


        /// <summary>
        /// Fixed height in units per photo row; the list height is always this times the row count.
        /// </summary>
        int ONE_ROW_HEIGHT = 160;


        public ProductsPhotoViewModel(INavigation navigation, AuditQuestion question, IPhotoHelperService photoHelperService) : base(navigation)
        {
            _navigation = navigation;
            Question = question;



            if (question.ImageTasks != null && question.ImageTasks.Any())
            {
                // Saved image tasks take priority over assigned tasks whenever both are present.
                PhotoCollection = new ObservableCollection<OneProductPhotoViewModel>(PhotoListAdapter.BackModelToPhototListVM(_navigation, question.ImageTasks, photoHelperService));
            }
            else if (question.AssignedTasks != null && question.AssignedTasks.Any())
            {
                PhotoCollection = new ObservableCollection<OneProductPhotoViewModel>();

                foreach (var task in question.AssignedTasks)
                {
                    OneProductPhotoViewModel pModel = new OneProductPhotoViewModel(_navigation, photoHelperService);
                    // The assigned task text becomes the photo row's title.
                    pModel.ImageTitle = task;
                    PhotoCollection.Add(pModel);
                }
            }
            else
            {
                PhotoCollection = new ObservableCollection<OneProductPhotoViewModel>();
            }

            // The handler is attached to the collection built here; a collection assigned later
            // through the setter has no handler.
            PhotoCollection.CollectionChanged += PhotoCollection_CollectionChanged;
            // Set once at start since no change event has fired yet; three rows give 3 × 160 =
            // 480.
            PhotosCollectionHeight = PhotoCollection.Count * ONE_ROW_HEIGHT;


        }


        /// <summary>
        /// Uses the sender's count rather than PhotoCollection, so the event's own collection
        /// decides the height.
        /// </summary>
        private void PhotoCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var s = sender as ObservableCollection<OneProductPhotoViewModel>;
            if (s != null)
            {
                PhotosCollectionHeight = s.Count * ONE_ROW_HEIGHT;
            }
        }
    }
}
