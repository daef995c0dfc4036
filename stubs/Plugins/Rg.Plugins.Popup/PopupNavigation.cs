// Stand-in for Rg.Plugins.Popup: the popup stack (PopupNavigation.Instance; a shown popup's Parent is the main page) and the INavigation extensions.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; set; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack { get { lock (_stack) return _stack.ToArray(); } }

        /// <summary>
        /// Here and in RemovePageAsync, animate is ignored and nothing is drawn: the page only
        /// joins or leaves the list and gets its Parent and appearing or disappearing call, while
        /// the plugin also shows or hides the popup with its animation.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null) return Task.FromException(new ArgumentNullException(nameof(page)));
            lock (_stack)
            {
                if (_stack.Contains(page)) return Task.FromException(new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again"));
                _stack.Add(page);
            }
            page.Parent = Application.Current?.MainPage;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (_stack)
            {
                if (_stack.Count == 0) return Task.FromException(new IndexOutOfRangeException("No Page in PopupStack"));
                top = _stack[_stack.Count - 1];
            }
            return RemovePageAsync(top, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            var pages = PopupStack;
            for (int i = pages.Count - 1; i >= 0; i--) await RemovePageAsync(pages[i], animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null) return Task.FromException(new ArgumentNullException(nameof(page)));
            lock (_stack)
            {
                if (!_stack.Remove(page)) return Task.FromException(new InvalidOperationException("The page has not been pushed yet or has been removed already"));
            }
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
    }
}
