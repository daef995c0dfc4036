/*
 * View model for one selectable audit category. It holds the category, a selection flag and a
 * status, and it maps the status to an icon name.
 */
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Enums;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels
{
    public class AuditSelectCategoryViewModel : BaseViewModel
    {
        private AuditCategory _category;
        private bool _isSelected;
        private CategoryStatus _status;

        public AuditSelectCategoryViewModel(INavigation navigation) : base(navigation)
        {
        }

        public AuditCategory Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public CategoryStatus Status
        {
            get => _status;
            set
            {
                if (SetProperty(ref _status, value))
                {
                    // StatusImage is computed, so its change is announced here, and only when
                    // Status really changed.
                    RaisePropertyChanged(nameof(StatusImage));
                }
            }
        }

        /// <summary>
        /// Any status other than the four listed gives an empty name.
        /// </summary>
        public string StatusImage => Status switch
        {
            CategoryStatus.Pass => "pass_icon",
            CategoryStatus.Fail => "fail",
            CategoryStatus.FailResolved => "fail_resolved",
            CategoryStatus.NA => "na_icon",
            _ => string.Empty
        };
    }
}
