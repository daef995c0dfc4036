/*
 * Holds no state or commands of its own; it only hands the navigation service to its base view
 * model.
 */
using SafetyProduct.Legacy.Data.Audit;
using Prism.Navigation;
using SafetyProduct.Enums;

namespace SafetyProduct.ViewModels
{
    public class AuditMasterDetailPageViewModel : NewBaseViewModel
    {
        public AuditMasterDetailPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }
    }
}
