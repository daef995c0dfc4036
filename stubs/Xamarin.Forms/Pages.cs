// Stand-in for Xamarin.Forms: pages (Page, ContentPage, NavigationPage, MultiPage/TabbedPage, FlyoutPage),
// INavigation with real push and modal stacks, and toolbar items.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Unlike Xamarin.Forms, navigation here has no renderer behind it. Every push and pop is done
    /// before its task is returned, and the animated flags are ignored. Appearing and Disappearing
    /// are raised directly as a page enters or leaves a navigation stack, the modal stack, or a
    /// multi-page's or flyout's current child, but only if the containing page has itself appeared.
    /// Modal pages go on Application.Current's modal list. With no application they go on one
    /// static list that every caller shares.
    /// </summary>
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
    }

    internal sealed class NavigationProxy : INavigation
    {
        readonly NavigableElement _owner;
        public NavigationProxy(NavigableElement owner) { _owner = owner; }

        NavigationPage Nav()
        {
            for (Element e = _owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
            if (_owner is Page p) return p.Descend().OfType<NavigationPage>().FirstOrDefault();
            return null;
        }

        NavigationPage Required() => Nav() ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        public IReadOnlyList<Page> ModalStack => ModalHost.Stack;
        public IReadOnlyList<Page> NavigationStack => Nav()?.Stack.AsReadOnly() ?? new List<Page>().AsReadOnly();
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => Required().PopAsync(animated);
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(ModalHost.Pop());
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => Required().PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => Required().PushAsync(page, animated);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated) { ModalHost.Push(page); return Task.CompletedTask; }
    }

    internal static class ModalHost
    {
        static readonly List<Page> s_orphan = new List<Page>();
        internal static List<Page> Stack => Application.Current?.Modals ?? s_orphan;
        internal static Page Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : Application.Current?.MainPage;

        internal static void Push(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            var below = Top;
            Stack.Add(page);
            if (Application.Current != null) page.Parent = Application.Current;
            below?.SendDisappearing();
            page.SendAppearing();
        }

        internal static Page Pop()
        {
            if (Stack.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            page.SendDisappearing();
            if (page.Parent is Application) page.Parent = null;
            Top?.SendAppearing();
            return page;
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        readonly ElementCollection<ToolbarItem> _toolbar;
        bool _appeared;

        public Page() { _toolbar = new ElementCollection<ToolbarItem>(this); }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IList<ToolbarItem> ToolbarItems => _toolbar;
        public bool HasAppeared => _appeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => CurrentChild?.SendBackButtonPressed() ?? false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal virtual Page CurrentChild => null;
        internal IEnumerable<Page> Descend() { for (var p = CurrentChild; p != null; p = p.CurrentChild) yield return p; }

        public void SendAppearing()
        {
            if (_appeared) return;
            _appeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            CurrentChild?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_appeared) return;
            CurrentChild?.SendDisappearing();
            _appeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        internal void SwapChild(Page old, Page now)
        {
            if (!_appeared) return;
            old?.SendDisappearing();
            now?.SendAppearing();
        }

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        /// <summary>
        /// Xamarin.Forms shows a dialog and completes its task when the user picks a button. This
        /// stub only writes the alert to the console and completes at once. The result is true
        /// whenever an accept label is given and false when it is null, so no alert is ever
        /// answered by a user.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            Console.WriteLine($"[Alert] {title}: {message} [{accept}] [{cancel}]");
            return Task.FromResult(accept != null);
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => { if (o is Element e && e.Parent == b) e.Parent = null; if (n is Element ne) ne.Parent = (Element)b; });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(Page), null);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);
        static readonly BindablePropertyKey CurrentPagePropertyKey = BindableProperty.CreateReadOnly(nameof(CurrentPage), typeof(Page), typeof(NavigationPage), null);
        public static readonly BindableProperty CurrentPageProperty = CurrentPagePropertyKey.BindableProperty;
        static readonly BindablePropertyKey RootPagePropertyKey = BindableProperty.CreateReadOnly(nameof(RootPage), typeof(Page), typeof(NavigationPage), null);
        public static readonly BindableProperty RootPageProperty = RootPagePropertyKey.BindableProperty;

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Push(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => (Page)GetValue(CurrentPageProperty);
        public Page RootPage => (Page)GetValue(RootPageProperty);
        internal override Page CurrentChild => CurrentPage;

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);

        void UpdateCurrent()
        {
            SetValue(CurrentPagePropertyKey, Stack.LastOrDefault());
            SetValue(RootPagePropertyKey, Stack.FirstOrDefault());
        }

        void Push(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            // Xamarin.Forms throws this for any page that already has a parent. This stub throws
            // only for a page already on this stack. A page parented elsewhere is accepted, and
            // its Parent is reassigned to this navigation page.
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            var old = CurrentPage;
            Stack.Add(page);
            page.Parent = this;
            UpdateCurrent();
            SwapChild(old, page);
        }

        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated)
        {
            Push(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            UpdateCurrent();
            SwapChild(page, CurrentPage);
            page.Parent = null;
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);
        public async Task PopToRootAsync(bool animated)
        {
            if (Stack.Count <= 1) return;
            var top = CurrentPage;
            var removed = Stack.Skip(1).ToList();
            Stack.RemoveRange(1, Stack.Count - 1);
            UpdateCurrent();
            SwapChild(top, CurrentPage);
            foreach (var p in removed) p.Parent = null;
            await Task.CompletedTask;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (Stack.Count > 1) { _ = PopAsync(); return true; }
            return false;
        }
    }

    [ContentProperty(nameof(Children))]
    public abstract class MultiPage<T> : Page where T : Page
    {
        readonly ElementCollection<T> _children;
        T _current;

        protected MultiPage()
        {
            _children = new ElementCollection<T>(this);
            _children.CollectionChanged += (s, e) => { if (CurrentPage == null || !_children.Contains(CurrentPage)) CurrentPage = _children.FirstOrDefault(); };
        }

        public IList<T> Children => _children;
        internal override Page CurrentChild => CurrentPage;

        public T CurrentPage
        {
            get => _current;
            set
            {
                if (_current == value) return;
                var old = _current;
                _current = value;
                SwapChild(old, value);
                OnPropertyChanged();
            }
        }

    }

    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
    }

    public class FlyoutPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(FlyoutPage), false);
        public static readonly BindableProperty FlyoutLayoutBehaviorProperty = BindableProperty.Create(nameof(FlyoutLayoutBehavior), typeof(FlyoutLayoutBehavior), typeof(FlyoutPage), FlyoutLayoutBehavior.Default);
        Page _flyout, _detail;

        public Page Flyout { get => _flyout; set => SetPage(ref _flyout, value, false); }
        public Page Detail { get => _detail; set => SetPage(ref _detail, value, true); }
        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public FlyoutLayoutBehavior FlyoutLayoutBehavior { get => (FlyoutLayoutBehavior)GetValue(FlyoutLayoutBehaviorProperty); set => SetValue(FlyoutLayoutBehaviorProperty, value); }
        internal override Page CurrentChild => _detail;

        void SetPage(ref Page field, Page value, bool detail, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (field == value) return;
            // Xamarin.Forms also throws when a page set as Flyout has no Title. This stub makes no
            // Title check, so such a page is accepted here.
            if (value == null) throw new ArgumentNullException(nameof(value));
            var old = field;
            if (old != null && old.Parent == this) old.Parent = null;
            field = value;
            value.Parent = this;
            if (detail) SwapChild(old, value);
            OnPropertyChanged(name);
        }

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented) { IsPresented = false; return true; }
            return _detail?.SendBackButtonPressed() ?? false;
        }
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem), null,
            propertyChanged: (b, o, n) => ((MenuItem)b).CommandChanged((ICommand)o, (ICommand)n));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null,
            propertyChanged: (b, o, n) => ((MenuItem)b).OnPropertyChanged(nameof(IsEnabled)));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem));
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && (Command?.CanExecute(CommandParameter) ?? true); set => SetValue(IsEnabledProperty, value); }
        public event EventHandler Clicked;

        void CommandChanged(ICommand o, ICommand n)
        {
            if (o != null) o.CanExecuteChanged -= OnCanExecuteChanged;
            if (n != null) n.CanExecuteChanged += OnCanExecuteChanged;
            OnPropertyChanged(nameof(IsEnabled));
        }

        void OnCanExecuteChanged(object s, EventArgs e) => OnPropertyChanged(nameof(IsEnabled));

        public void Activate()
        {
            if (!IsEnabled) return;
            Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name; IconImageSource = icon; Order = order; Priority = priority;
            if (activated != null) Clicked += (s, e) => activated();
        }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }
}
