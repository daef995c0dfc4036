/*
 * Shows Rg.Plugins popup pages for view models and returns a task that finishes when the view
 * model dismisses itself. CreateTaskAsync resolves the view model and its page from the Prism
 * container and binds them. It links the close-on-background flag both ways, queues the push on
 * the main thread and records the view model against its page. View models later call
 * DismissViewModel, which looks the page up in that record and removes it. The record relies on
 * HashableViewModel's GUID equality, so each instance is its own key.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace SafetyProduct
{
    public interface ITplPopupNavigation
    {
        /// <summary>
        /// TResult must match the view model's result type, since the typed task is chosen by that
        /// type.
        /// </summary>
        Task<TResult> GetPopupTaskForResult<TViewModel, TResult>(NavigationParameters navigationParameters = null, CancellationToken cancellationToken = default(CancellationToken)) where TViewModel : BaseResultPopupPageViewModel<TResult>;
        /// <summary>
        /// For a view model derived from BaseResultPopupPageViewModel with a result type other than
        /// object, this returns the base task, which that subclass never completes; such popups
        /// need GetPopupTaskForResult.
        /// </summary>
        Task GetPopupTask<TViewModel>(NavigationParameters parameters = null, CancellationToken cancellationToken = default(CancellationToken)) where TViewModel : BasePopupPageViewModel;
        void DismissViewModel(HashableViewModel viewModel);
        Task DismissPopupAnywayAsync();
    }

    public class TplPopupNavigation : ITplPopupNavigation
    {
        private readonly IPopupNavigation _popupNavigationInstance;
        private readonly IContainerProvider _containerProvider;

        /// <summary>
        /// Used as the message when binding the view model to the page throws
        /// NullReferenceException.
        /// </summary>
        private readonly string pageNotRegisteredErrorMessage = "Your page seems to not be registered inside the container.";
        /// <summary>
        /// Keeps the leading letters-and-dots name plus an optional backtick and digit, and drops
        /// the rest. Example: "Ns.PickerVm`1[[System.String, ...]]" becomes "Ns.PickerVm`1", the
        /// FullName of the generic type definition.
        /// </summary>
        private readonly Regex _genericTypeRegex = new Regex(@"([A-Za-z.]*`?\d?).*");
        /// <summary>
        /// Maps each shown view model to its page: entries are added on show and removed on
        /// dismissal.
        /// </summary>
        private readonly Dictionary<HashableViewModel, PopupPage> _pagesDictionary = new Dictionary<HashableViewModel, PopupPage>();

        public TplPopupNavigation(IPopupNavigation popupNavigationInstance,
                              IContainerProvider containerProvider)
        {
            _popupNavigationInstance = popupNavigationInstance;
            _containerProvider = containerProvider;
        }

        public async Task<TResult> GetPopupTaskForResult<TViewModel, TResult>(NavigationParameters navigationParameters = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : BaseResultPopupPageViewModel<TResult>
            => await (await CreateTaskAsync<TViewModel, TResult>(navigationParameters, cancellationToken));

        public async Task GetPopupTask<TViewModel>(NavigationParameters parameters = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : BasePopupPageViewModel
            => await (await CreateTaskAsync<TViewModel, object>(parameters, cancellationToken));

        /// <summary>
        /// Unknown view models are ignored, so repeated dismissals do nothing. The page removal is
        /// not awaited, while the entry is removed at once.
        /// </summary>
        public void DismissViewModel(HashableViewModel viewModel)
        {
            if (!_pagesDictionary.ContainsKey(viewModel))
            {
                return;
            }

            var popupPage = _pagesDictionary[viewModel];
            _popupNavigationInstance.RemovePageAsync(popupPage, true);

            _pagesDictionary.Remove(viewModel);
        }

        public async Task DismissPopupAnywayAsync()
        {
            // Pops the top popup through the static PopupNavigation.Instance; it neither removes a
            // dictionary entry nor completes a view model task itself.
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        private async Task<Task<TResult>> CreateTaskAsync<TViewModel, TResult>(NavigationParameters parameters = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : BasePopupPageViewModel
        {
            var viewModelFullName = typeof(TViewModel).FullName;
            var vm = _containerProvider.Resolve<TViewModel>();
            vm.OnNavigatingFrom(parameters);

            // Tries the view model's full name first, then the trimmed generic name; a resolved
            // object that is not a PopupPage counts as missing.
            var popupPage = _containerProvider.Resolve<object>(viewModelFullName) as PopupPage
                              ?? _containerProvider.Resolve<object>(_genericTypeRegex.Replace(viewModelFullName, "$1")) as PopupPage;
            if (popupPage is null)
            {
                throw new ArgumentException($"View linked to a viewmodel named {viewModelFullName} is not present in a container");
            }

            // A default token equals None, so no registration is made for it.
            if(cancellationToken != CancellationToken.None)
                vm.AddToken(cancellationToken);

            try
            {
                popupPage.BindingContext = vm;

                // The initial value comes from the page, so the page's setting applies at start.
                vm.ShouldCloseWhenBackgroundIsClicked = popupPage.CloseWhenBackgroundIsClicked;
                BindBackgroundClickedProperties(popupPage, vm);

                popupPage.BackgroundClicked += (sender, args) => vm.OnBackgroundClicked();
            }
            catch (NullReferenceException e)
            {
                // Rethrown with a clearer message, keeping the original as the inner exception.
                throw new NullReferenceException(pageNotRegisteredErrorMessage, e);
            }

            // The push is queued, not awaited: this method returns before the page is shown, and
            // push errors do not reach the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _popupNavigationInstance.PushAsync(popupPage, true);
            });

            //Registering popup with vm, so that we can dismiss it by using vm
            _pagesDictionary.Add(vm, popupPage);

            // Runs after the page is recorded, so a view model that dismisses itself here is found
            // by DismissViewModel.
            vm.OnNavigatedFrom(parameters);

            // Result view models hand back their typed task. Others fall back to the base task
            // cast with as, which is null when TResult is not object.
            return vm is BaseResultPopupPageViewModel<TResult>
                      ? (vm as BaseResultPopupPageViewModel<TResult>).CurrentTask
                      : vm.CurrentTask as Task<TResult>;
        }

        /// <summary>
        /// Keeps the view model's flag and the page's CloseWhenBackgroundIsClicked equal; the
        /// inequality checks skip writes when they already agree. The view-model handler runs only
        /// when PropertyChanged is raised for that name, and the base auto-property does not raise
        /// it on its own.
        /// </summary>
        private void BindBackgroundClickedProperties<TViewModel>(PopupPage popupPage, TViewModel vm) where TViewModel : BasePopupPageViewModel
        {
            vm.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(vm.ShouldCloseWhenBackgroundIsClicked) && popupPage.CloseWhenBackgroundIsClicked != vm.ShouldCloseWhenBackgroundIsClicked)
                {
                    popupPage.CloseWhenBackgroundIsClicked = vm.ShouldCloseWhenBackgroundIsClicked;
                }
            };

            popupPage.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(popupPage.CloseWhenBackgroundIsClicked) && vm.ShouldCloseWhenBackgroundIsClicked != popupPage.CloseWhenBackgroundIsClicked)
                {
                    vm.ShouldCloseWhenBackgroundIsClicked = popupPage.CloseWhenBackgroundIsClicked;
                }
            };
        }
    }
}
