using Acr.UserDialogs;
using Prism.Mvvm;
using Prism.Navigation;

namespace SafetyProduct.ViewModels
{
    public abstract class NewBaseViewModel : BindableBase, INavigationAware
    {
        protected NewBaseViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected INavigationService NavigationService { get; }

        protected IUserDialogs DialogService => UserDialogs.Instance;

        public virtual void OnNavigatingTo(NavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(NavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
        }
    }
}
