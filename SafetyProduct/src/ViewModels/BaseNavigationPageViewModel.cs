/*
 * Navigation page view model that only passes the Prism navigation service to its base.
 */
using Prism.Navigation;

namespace SafetyProduct.ViewModels
{
    public class BaseNavigationPageViewModel : NewBaseViewModel
    {
        public BaseNavigationPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
