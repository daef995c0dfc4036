/*
 * Lets code await a popup: each view model owns a TaskCompletionSource whose task finishes when
 * the popup is dismissed or its token is cancelled. Dismissal first asks ITplPopupNavigation to
 * remove the page, then completes the task with TrySetResult, so repeated dismissals or a
 * dismissal after cancellation change nothing further. The result subclass keeps a second
 * completion source and overrides both dismissal and token handling. For it only the typed task
 * completes; the hidden base CurrentTask, read through a base-typed reference, stays pending.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Xamarin.Forms;

namespace SafetyProduct
{
    /// <summary>
    /// Sadly, awaiting an async method with non-void return type causes SEHException,
    /// so to return typed values, we need to subclass the view model and have a separate
    /// interface, so that TaskCompletionSource sets to correct type.
    /// </summary>
    public abstract class BasePopupPageViewModel : HashableViewModel
    {
        protected readonly ITplPopupNavigation _popupNavigation;
        private readonly TaskCompletionSource<object> _popupCompletionSource;
        private ICommand _dismissPopupCommand;

        public bool ShouldCloseWhenBackgroundIsClicked { get; set; }
        internal Task<object> CurrentTask => _popupCompletionSource.Task;

        /// <summary>
        /// Created on first read and cached in the field.
        /// </summary>
        public ICommand DismissPopupCommand => _dismissPopupCommand ?? (_dismissPopupCommand = new Command(DismissPopup));

        public BasePopupPageViewModel(ITplPopupNavigation popupNavigation)
        {
            _popupNavigation = popupNavigation;
            _popupCompletionSource = new TaskCompletionSource<object>(TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Called by TplPopupNavigation after the push has been queued and the page recorded.
        /// </summary>
        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// Called by TplPopupNavigation right after the view model is resolved, before any page is
        /// bound to it.
        /// </summary>
        public virtual void OnNavigatingFrom(NavigationParameters parameters)
        {
        }

        protected internal virtual void DismissPopup()
        {
            _popupNavigation.DismissViewModel(this);
            _popupCompletionSource.TrySetResult(null);
        }

        /// <summary>
        /// Each call adds a registration. Cancellation only cancels the task and does not remove
        /// the page; awaiting the cancelled task throws TaskCanceledException.
        /// </summary>
        internal virtual void AddToken(CancellationToken token)
        {
            token.Register(() => _popupCompletionSource.TrySetCanceled());
        }

        /// <summary>
        /// The flag is copied from the page when the popup is created, so the page's setting
        /// decides by default.
        /// </summary>
        protected internal virtual void OnBackgroundClicked()
        {
            if (ShouldCloseWhenBackgroundIsClicked)
            {
                DismissPopup();
            }
        }
    }

    public abstract class BaseResultPopupPageViewModel<TResult> : BasePopupPageViewModel
    {
        private readonly TaskCompletionSource<TResult> _popupCompletionSource;

        internal new Task<TResult> CurrentTask => _popupCompletionSource.Task;

        public BaseResultPopupPageViewModel(ITplPopupNavigation popupNavigation) : base(popupNavigation)
        {
            _popupCompletionSource = new TaskCompletionSource<TResult>(TaskContinuationOptions.ExecuteSynchronously);
        }

        protected internal override void DismissPopup()
        {
            // A plain dismissal yields default(TResult): null for reference types, 0 or false for
            // numbers and flags.
            DismissPopupWithResult(default(TResult));
        }

        protected void DismissPopupWithResult(TResult result)
        {
            _popupNavigation.DismissViewModel(this);
            _popupCompletionSource.TrySetResult(result);
        }

        internal override void AddToken(CancellationToken token)
        {
            token.Register(() => _popupCompletionSource.TrySetCanceled());
        }
    }
}
