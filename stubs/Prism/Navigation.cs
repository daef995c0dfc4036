// Stand-in for Prism.Navigation and Prism.Common (Prism.Forms 7): parameters, navigation-aware interfaces and the page navigation service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Common
{
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;
        public int Count => _entries.Count;
        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));
        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);
        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var e in _entries.Where(e => e.Key == key))
            {
                value = Convert<T>(e.Value);
                return true;
            }
            value = default;
            return false;
        }

        static T Convert<T>(object value)
        {
            if (value is T t) return t;
            if (value == null) return default;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class PageUtilities
    {
        public static Page GetCurrentPage(Page mainPage) => mainPage == null ? null : Leaf(mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage);

        internal static Page Leaf(Page page) => page switch
        {
            NavigationPage n when n.CurrentPage != null => Leaf(n.CurrentPage),
            TabbedPage t when t.CurrentPage != null => Leaf(t.CurrentPage),
            FlyoutPage f when f.Detail != null => Leaf(f.Detail),
            _ => page
        };

        internal static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T v) action(v);
            if (view is BindableObject b && b.BindingContext is T vm && !ReferenceEquals(vm, view)) action(vm);
        }
    }
}

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        int Count { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : ParametersBase, INavigationParameters { }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(NavigationParameters parameters);
        void OnNavigatedTo(NavigationParameters parameters);
    }

    public interface INavigatingAware
    {
        void OnNavigatingTo(NavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware, INavigatingAware { }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }

    public class PageNavigationService : INavigationService
    {
        readonly PrismApplicationBase _app;

        public PageNavigationService(PrismApplicationBase app) => _app = app;

        public Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => Run($"NavigateAsync(\"{name}\")", parameters, p => Navigate(name, p, useModalNavigation, animated));

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => Run("GoBackAsync", parameters, p => GoBack(p, useModalNavigation, animated));

        static async Task<INavigationResult> Run(string what, INavigationParameters parameters, Func<NavigationParameters, Task> action)
        {
            var p = parameters as NavigationParameters ?? new NavigationParameters();
            if (parameters != null && p != parameters) foreach (var e in parameters) p.Add(e.Key, e.Value);
            try
            {
                await action(p);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Prism navigation failed: {what}: {ex}");
                return new NavigationResult { Exception = ex };
            }
        }

        INavigation ModalNavigation => _app.MainPage.Navigation;

        async Task Navigate(string name, NavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var absolute = name.StartsWith("/");
            // Each segment is taken whole as a registered name. A query such as "Page?id=1" is not
            // parsed into parameters, and ".." is not treated as removing a page, so both fail as
            // unregistered names, unlike in Prism.
            var pages = name.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(CreatePage).ToList();
            if (pages.Count == 0) throw new ArgumentException($"No page named in '{name}'.");
            var current = Page ?? _app.MainPage;
            var from = absolute ? PageUtilities.GetCurrentPage(_app.MainPage) : PageUtilities.Leaf(current);
            foreach (var page in pages.SelectMany(p => p is TabbedPage t ? t.Children.Prepend(p) : new[] { p })) // as Prism 7: each tab of a TabbedPage too
                PageUtilities.InvokeViewAndViewModelAction<INavigatingAware>(page, a => a.OnNavigatingTo(parameters));

            // Pages placed inside a page created here (navigation root, flyout detail) are composed before it shows; the rest is pushed after, in order.
            var actions = new List<Func<Task>>();
            NavigationPage context = null;
            if (absolute || current == null)
                actions.Add(() => { _app.MainPage = pages[0]; return Task.CompletedTask; });
            else
            {
                var host = current as NavigationPage ?? current.Parent as NavigationPage;
                var modal = pages[0] is NavigationPage || (useModalNavigation ?? host == null);
                if (!modal && host == null) throw new InvalidOperationException($"'{current.GetType().Name}' is not in a NavigationPage: '{name}' can only be shown modally.");
                actions.Add(() => modal ? ModalNavigation.PushModalAsync(pages[0], animated) : host.PushAsync(pages[0], animated));
                context = modal ? null : host;
            }
            for (int i = 1; i < pages.Count; i++)
            {
                Page previous = pages[i - 1], next = pages[i];
                var nav = previous as NavigationPage ?? context;
                if (previous is FlyoutPage flyout) { flyout.Detail = next; context = null; }
                else if (nav != null && next is not NavigationPage)
                {
                    if (pages.Contains(nav)) await nav.PushAsync(next, false);
                    else actions.Add(() => nav.PushAsync(next, animated));
                    context = nav;
                }
                else { actions.Add(() => ModalNavigation.PushModalAsync(next, animated)); context = null; }
            }
            foreach (var action in actions) await action();

            if (from != null && !pages.Contains(from)) PageUtilities.InvokeViewAndViewModelAction<INavigatedAware>(from, a => a.OnNavigatedFrom(parameters));
            foreach (var page in pages.SelectMany(p => p is TabbedPage t ? new[] { p, t.CurrentPage } : new[] { p })) // and its selected tab
                PageUtilities.InvokeViewAndViewModelAction<INavigatedAware>(page, a => a.OnNavigatedTo(parameters));
        }

        /// <summary>
        /// Nothing here asks IConfirmNavigation before leaving. In Prism, a page or view model that
        /// implements it can cancel going back or forward.
        /// </summary>
        async Task GoBack(NavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var page = Page ?? _app.MainPage ?? throw new InvalidOperationException("There is no page.");
            var nav = page as NavigationPage ?? page.Parent as NavigationPage ?? (page.Parent as TabbedPage)?.Parent as NavigationPage; // a tab goes back from its TabbedPage
            var from = PageUtilities.Leaf(page);
            if (!(useModalNavigation ?? (nav == null || nav.CurrentPage == nav.RootPage)))
            {
                if (nav == null) throw new InvalidOperationException($"'{page.GetType().Name}' is not in a NavigationPage.");
                await nav.PopAsync(animated);
            }
            else if (ModalNavigation.ModalStack.Count > 0) await ModalNavigation.PopModalAsync(animated);
            else throw new InvalidOperationException("There is no page to go back to.");

            // The popped page is not destroyed here. Prism calls IDestructible.Destroy on a page
            // and its view model once it leaves the stack.
            PageUtilities.InvokeViewAndViewModelAction<INavigatedAware>(from, a => a.OnNavigatedFrom(parameters));
            PageUtilities.InvokeViewAndViewModelAction<INavigatedAware>(PageUtilities.GetCurrentPage(_app.MainPage), a => a.OnNavigatedTo(parameters));
        }

        Page CreatePage(string name)
        {
            var container = _app.Container;
            if (!container.IsRegistered(typeof(object), name)) throw new KeyNotFoundException($"No page is registered for navigation under the name '{name}'.");
            var page = container.Resolve(typeof(object), name) as Page ?? throw new InvalidOperationException($"'{name}' is not registered as a Page.");
            if (page.BindingContext == null && Mvvm.ViewModelLocator.GetAutowireViewModel(page) != false) Mvvm.ViewModelLocator.Wire(page);
            page.Appearing += (s, e) => PageUtilities.InvokeViewAndViewModelAction<IPageLifecycleAware>(page, a => a.OnAppearing());
            page.Disappearing += (s, e) => PageUtilities.InvokeViewAndViewModelAction<IPageLifecycleAware>(page, a => a.OnDisappearing());
            return page;
        }
    }
}
