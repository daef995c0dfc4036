/*
 * Base class for Prism page view models that keeps the navigation service, exposes the shared
 * dialog service, and offers SendAsync. SendAsync wraps one server call with a connectivity check,
 * a loading dialog and an error alert. Its navigation hooks do nothing, so subclasses override
 * only the ones they need.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Mvvm;
using Prism.Navigation;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Resources;

namespace SafetyProduct.ViewModels
{
    public abstract class NewBaseViewModel : BindableBase, INavigationAware
    {
        protected NewBaseViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected INavigationService NavigationService { get; }

        /// <summary>
        /// Always returns the static UserDialogs.Instance rather than an injected service.
        /// </summary>
        protected IUserDialogs DialogService => UserDialogs.Instance;

        /// <summary>
        /// Sends one request while the "Sending" dialog shows. Offline, or when the server refuses it, the user is told why and false comes back.
        /// </summary>
        protected async Task<bool> SendAsync<T>(string offlineMessage, string failedMessage, Func<Task<IResponseData<T>>> send)
        {
            if (!WebServices.HasNetworkConnection())
            {
                await DialogService.AlertAsync(offlineMessage, LocalizationStrings.Info, LocalizationStrings.OK);
                return false;
            }

            IResponseData<T> response;
            // The loading dialog is disposed before any alert appears; if send throws, the dialog
            // still closes and the exception reaches the caller.
            using (DialogService.Loading(LocalizationStrings.Sending))
            {
                response = await send();
            }

            if (response == null || !response.IsSuccess)
            {
                // The server's own message and title take priority, and failedMessage and the
                // generic Error title are used only when the response is null or leaves them
                // empty.
                await DialogService.AlertAsync(response?.ErrorMessage ?? failedMessage, response?.TitleMessage ?? LocalizationStrings.Error, LocalizationStrings.OK);
                return false;
            }

            return true;
        }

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
