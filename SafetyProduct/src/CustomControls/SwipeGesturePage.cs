/*
 * Content page that exposes swipe events as awaitable handlers and lazily resolves a back-button
 * service from the app's container.
 */
using System;
using System.Threading.Tasks;
using Prism;
using Prism.Ioc;
using SafetyProduct.Contracts.Dependencies;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class SwipeGesturePage : ContentPage
    {
        IBackButton _backButton;

        public event Func<Task> SwipeLeft;
        public event Func<Task> SwipeRight;

        /// <summary>
        /// Resolved on first use and then cached. The cast throws if Application.Current is not a
        /// PrismApplicationBase.
        /// </summary>
        protected IBackButton BackButton => _backButton ??= ((PrismApplicationBase)Application.Current).Container.Resolve<IBackButton>();

        /// <summary>
        /// With no handler this returns a completed task. With several handlers, all of them run,
        /// but only the last one's task is returned.
        /// </summary>
        public Task OnSwipeLeft() => SwipeLeft?.Invoke() ?? Task.CompletedTask;

        public Task OnSwipeRight() => SwipeRight?.Invoke() ?? Task.CompletedTask;
    }
}
