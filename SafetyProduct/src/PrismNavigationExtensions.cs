/*
 * Registers pages under their view model's full type name and navigates by that name, so callers
 * name a view model type instead of a page. Registration and navigation must use the same FullName
 * key, and TplPopupNavigation resolves popup pages by that same key. ViewModelLocationProvider is
 * told which view model belongs to each view so Prism can attach it.
 */
using System;
using System.Threading.Tasks;
using NavigationParameters = Prism.Navigation.NavigationParameters;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Mvvm;
using Xamarin.Forms;

namespace SafetyProduct
{
    public static class PrismNavigationExtensions
    {
        public static void RegisterTypeForViewModelNavigation<TView, TViewModel>(this IContainerRegistry container) where TView : Page where TViewModel : class
        {
            var viewType = typeof(TView);
            container.RegisterForNavigation(viewType, typeof(TViewModel).FullName);

            ViewModelLocationProvider.Register<TView, TViewModel>();
        }

        public static void RegisterTypeForViewModelNavigation(this IContainerRegistry container, Type viewType, Type viewModel)
        {
            container.RegisterForNavigation(viewType, viewModel.FullName);
            // The view-to-view-model mapping is keyed by the view type's ToString text.
            ViewModelLocationProvider.Register(viewType.ToString(), viewModel);
        }

        public static Task NavigateAsync<TViewModel>(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            // Relative navigation: the page is pushed onto the current stack.
            return navigationService.NavigateAsync(typeof(TViewModel).FullName, parameters, useModalNavigation, animated);
        }

        public static Task SetRoot<TViewModel>(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) where TViewModel : BindableBase
        {
            // The leading slash makes Prism navigation absolute, replacing the whole stack with
            // this page.
            return navigationService.NavigateAsync($"/{typeof(TViewModel).FullName}", parameters, useModalNavigation, animated);
        }

        /**
         * This will setup an folloing navigation e.g. NavigationPage(TNavigationViewModel)/TViewModel, use it when the TViewModel has to be created within a navigation page
         */
        public static Task InitStackNavigation<TNavigationViewModel, TViewModel>(this INavigationService navigationService, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) where TViewModel : BindableBase
        {
            // Both segments are FullNames, so both types must have been registered through the
            // methods above.
            return navigationService.NavigateAsync(typeof(TNavigationViewModel).FullName + "/" + typeof(TViewModel).FullName, parameters, useModalNavigation, animated);
        }

    }
}
