/*
 * View model for the draft tab page; it holds no state and only passes the navigation service to
 * its base class.
 */
using Prism.Navigation;

namespace SafetyProduct.ViewModels.Draft
{
    public class DraftTabPageViewModel : NewBaseViewModel
    {

        public DraftTabPageViewModel(INavigationService navigationService) : base(navigationService)
        {
             
        }
    }
}
