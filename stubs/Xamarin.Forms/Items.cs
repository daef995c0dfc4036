// Stand-in for Xamarin.Forms: cells, ListView, CollectionView/CarouselView/IndicatorView, items layouts and BindableLayout.
// Item views are created from ItemsSource through the templates (item as BindingContext) and follow INotifyCollectionChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }
    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }
    public sealed class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex) { Item = item; ItemIndex = itemIndex; }
        public object Item { get; }
        public int ItemIndex { get; }
    }
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection) { PreviousSelection = previousSelection; CurrentSelection = currentSelection; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }
    public class CurrentItemChangedEventArgs : EventArgs
    {
        public CurrentItemChangedEventArgs(object previousItem, object currentItem) { PreviousItem = previousItem; CurrentItem = currentItem; }
        public object PreviousItem { get; }
        public object CurrentItem { get; }
    }
    public class ScrollToRequestedEventArgs : EventArgs
    {
        public ScrollToRequestedEventArgs(object item, object group, int index, ScrollToPosition position) { Item = item; Group = group; Index = index; Position = position; }
        public object Item { get; }
        public object Group { get; }
        public int Index { get; }
        public ScrollToPosition Position { get; }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);
        public const int DefaultCellHeight = 40;
        public double Height { get; set; } = -1;
        public double RenderHeight => Height > 0 ? Height : DefaultCellHeight;
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public IList<MenuItem> ContextActions { get; } = new ObservableCollection<MenuItem>();
        public bool HasContextActions => ContextActions.Count > 0;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler Tapped;
        public event EventHandler ForceUpdateSizeRequested;
        protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
        protected virtual void OnDisappearing() => Disappearing?.Invoke(this, EventArgs.Empty);
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        public void SendAppearing() => OnAppearing();
        public void SendDisappearing() => OnDisappearing();
        internal void SendTapped() => OnTapped();
        public void ForceUpdateSize() => ForceUpdateSizeRequested?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set
            {
                if (_view == value) return;
                OnPropertyChanging();
                if (_view != null && _view.Parent == this) _view.Parent = null;
                _view = value;
                if (value != null) value.Parent = this;
                OnPropertyChanged();
            }
        }
    }

    internal sealed class ItemsTracker
    {
        readonly Action _reset;
        readonly Action<int, object> _insert;
        readonly Action<int> _remove;
        INotifyCollectionChanged _src;
        readonly List<INotifyCollectionChanged> _groups = new List<INotifyCollectionChanged>();

        public ItemsTracker(Action reset, Action<int, object> insert, Action<int> remove) { _reset = reset; _insert = insert; _remove = remove; }

        public void Track(IEnumerable source, bool grouped)
        {
            if (_src != null) _src.CollectionChanged -= OnChanged;
            foreach (var g in _groups) g.CollectionChanged -= OnGroupChanged;
            _groups.Clear();
            _src = source as INotifyCollectionChanged;
            if (_src != null) _src.CollectionChanged += OnChanged;
            if (grouped && source != null)
                foreach (var g in source.OfType<INotifyCollectionChanged>()) { g.CollectionChanged += OnGroupChanged; _groups.Add(g); }
            Grouped = grouped;
        }

        bool Grouped;
        void OnGroupChanged(object s, NotifyCollectionChangedEventArgs e) => _reset();

        void OnChanged(object s, NotifyCollectionChangedEventArgs e)
        {
            if (Grouped || _insert == null) { _reset(); return; }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    for (int i = 0; i < e.NewItems.Count; i++) _insert(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    for (int i = 0; i < e.OldItems.Count; i++) _remove(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace when e.OldStartingIndex >= 0:
                    for (int i = 0; i < e.OldItems.Count; i++) _remove(e.OldStartingIndex);
                    for (int i = 0; i < e.NewItems.Count; i++) _insert(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Move when e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
                    for (int i = 0; i < e.OldItems.Count; i++) _remove(e.OldStartingIndex);
                    for (int i = 0; i < e.NewItems.Count; i++) _insert(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                default: _reset(); break;
            }
        }

        internal static View CreateView(DataTemplate template, object item, BindableObject container)
        {
            var content = template.CreateFor(item, container);
            var view = content is ViewCell vc ? DetachView(vc) : content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }

        static View DetachView(ViewCell vc) { var v = vc.View; vc.View = null; return v ?? new ContentView(); }
    }

    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).OnItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).Rebuild());
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        internal abstract void OnItemsSourceChanged();
        internal abstract void Rebuild();
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        public static readonly BindableProperty SelectionModeProperty = P.Create<ListView>(nameof(SelectionMode), typeof(ListViewSelectionMode), ListViewSelectionMode.Single);
        public static readonly BindableProperty HeaderProperty = P.Create<ListView>(nameof(Header), typeof(object), null, BindingMode.OneWay, (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty HeaderTemplateProperty = P.Create<ListView>(nameof(HeaderTemplate), typeof(DataTemplate), null, BindingMode.OneWay, (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty FooterProperty = P.Create<ListView>(nameof(Footer), typeof(object), null, BindingMode.OneWay, (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty FooterTemplateProperty = P.Create<ListView>(nameof(FooterTemplate), typeof(DataTemplate), null, BindingMode.OneWay, (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty HasUnevenRowsProperty = P.Create<ListView>(nameof(HasUnevenRows), typeof(bool), false);
        public static readonly BindableProperty RowHeightProperty = P.Create<ListView>(nameof(RowHeight), typeof(int), -1);
        public static readonly BindableProperty IsGroupingEnabledProperty = P.Create<ListView>(nameof(IsGroupingEnabled), typeof(bool), false, BindingMode.OneWay, (b, o, n) => ((ListView)b).OnItemsSourceChanged());
        public static readonly BindableProperty GroupHeaderTemplateProperty = P.Create<ListView>(nameof(GroupHeaderTemplate), typeof(DataTemplate), null, BindingMode.OneWay, (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty SeparatorVisibilityProperty = P.Create<ListView>(nameof(SeparatorVisibility), typeof(SeparatorVisibility), SeparatorVisibility.Default);
        public static readonly BindableProperty SeparatorColorProperty = P.Create<ListView>(nameof(SeparatorColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = P.Create<ListView>(nameof(IsPullToRefreshEnabled), typeof(bool), false);
        public static readonly BindableProperty IsRefreshingProperty = P.Create<ListView>(nameof(IsRefreshing), typeof(bool), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = P.Create<ListView>(nameof(RefreshCommand), typeof(ICommand));
        public static readonly BindableProperty RefreshControlColorProperty = P.Create<ListView>(nameof(RefreshControlColor), typeof(Color), Color.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = P.Create<ListView>(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), ScrollBarVisibility.Default);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = P.Create<ListView>(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), ScrollBarVisibility.Default);

        readonly List<Cell> _cells = new List<Cell>();
        readonly List<Cell> _groupHeaders = new List<Cell>();
        readonly ItemsTracker _tracker;
        Element _header, _footer;

        public ListView() : this(ListViewCachingStrategy.RetainElement) { }
        public ListView(ListViewCachingStrategy strategy)
        {
            CachingStrategy = strategy;
            _tracker = new ItemsTracker(Rebuild, Insert, RemoveAt);
        }

        public ListViewCachingStrategy CachingStrategy { get; set; }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public BindingBase GroupDisplayBinding { get; set; }
        public BindingBase GroupShortNameBinding { get; set; }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public Color RefreshControlColor { get => (Color)GetValue(RefreshControlColorProperty); set => SetValue(RefreshControlColorProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }

        public IReadOnlyList<Cell> TemplatedItems => _cells.AsReadOnly();
        public IReadOnlyList<Cell> TemplatedGroupHeaders => _groupHeaders.AsReadOnly();
        public Element HeaderElement => _header;
        public Element FooterElement => _footer;

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler<ItemVisibilityEventArgs> ItemDisappearing;
        public event EventHandler Refreshing;
        public event EventHandler<ScrolledEventArgs> Scrolled;
        public event EventHandler<ScrollToRequestedEventArgs> ScrollToRequested;

        internal override void OnItemsSourceChanged() { _tracker.Track(ItemsSource, IsGroupingEnabled); Rebuild(); }

        int IndexOf(object item) => item == null ? -1 : _cells.FindIndex(c => Equals(c.BindingContext, item));

        protected virtual Cell CreateDefault(object item) => new ViewCell { View = new Label { Text = item?.ToString() } };

        Cell CreateCell(object item, DataTemplate template)
        {
            var content = template?.CreateFor(item, this) ?? CreateDefault(item);
            var cell = content as Cell ?? new ViewCell { View = content as View };
            cell.BindingContext = item;
            cell.Parent = this;
            return cell;
        }

        internal override void Rebuild()
        {
            foreach (var c in _cells.Concat(_groupHeaders)) if (c.Parent == this) c.Parent = null;
            _cells.Clear(); _groupHeaders.Clear();
            if (ItemsSource == null) return;
            if (!IsGroupingEnabled) { foreach (var item in ItemsSource) _cells.Add(CreateCell(item, ItemTemplate)); return; }
            foreach (var group in ItemsSource)
            {
                if (GroupHeaderTemplate != null) _groupHeaders.Add(CreateCell(group, GroupHeaderTemplate));
                if (group is IEnumerable items && !(group is string)) foreach (var item in items) _cells.Add(CreateCell(item, ItemTemplate));
            }
        }

        void Insert(int index, object item) => _cells.Insert(Math.Min(index, _cells.Count), CreateCell(item, ItemTemplate));

        void RemoveAt(int index)
        {
            if (index >= _cells.Count) return;
            var c = _cells[index];
            _cells.RemoveAt(index);
            if (c.Parent == this) c.Parent = null;
        }

        void UpdateHeaderFooter()
        {
            Element Make(object value, DataTemplate template, Element old)
            {
                if (old != null && old.Parent == this) old.Parent = null;
                Element e = value as Element;
                if (e == null && template != null) { e = template.CreateContent() as Element; if (e != null) e.BindingContext = value; }
                if (e != null) e.Parent = this;
                return e;
            }
            _header = Make(Header, HeaderTemplate, _header);
            _footer = Make(Footer, FooterTemplate, _footer);
        }

        public void SendItemTapped(object item)
        {
            int index = IndexOf(item);
            if (SelectionMode != ListViewSelectionMode.None) SetInternal(SelectedItemProperty, item);
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
            if (index >= 0) _cells[index].SendTapped();
        }

        public void SendItemAppearing(object item) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item, IndexOf(item)));
        public void SendItemDisappearing(object item) => ItemDisappearing?.Invoke(this, new ItemVisibilityEventArgs(item, IndexOf(item)));

        public void BeginRefresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null);
        }

        public void EndRefresh() => IsRefreshing = false;

        public void ScrollTo(object item, ScrollToPosition position, bool animated) => ScrollTo(item, null, position, animated);
        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated)
        {
            ScrollToRequested?.Invoke(this, new ScrollToRequestedEventArgs(item, group, IndexOf(item), position));
            Scrolled?.Invoke(this, new ScrolledEventArgs(0, 0));
        }
    }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }
        public ItemsLayoutOrientation Orientation { get; set; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty ItemSpacingProperty = P.Create<LinearItemsLayout>(nameof(ItemSpacing), typeof(double), 0d);
        public LinearItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public static readonly IItemsLayout CarouselVertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout CarouselDefault = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
    }

    public interface IItemsLayout { }

    public class GridItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty SpanProperty = P.Create<GridItemsLayout>(nameof(Span), typeof(int), 1);
        public static readonly BindableProperty VerticalItemSpacingProperty = P.Create<GridItemsLayout>(nameof(VerticalItemSpacing), typeof(double), 0d);
        public static readonly BindableProperty HorizontalItemSpacingProperty = P.Create<GridItemsLayout>(nameof(HorizontalItemSpacing), typeof(double), 0d);
        public GridItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) { Span = span; }
        public int Span { get => (int)GetValue(SpanProperty); set => SetValue(SpanProperty, value); }
        public double VerticalItemSpacing { get => (double)GetValue(VerticalItemSpacingProperty); set => SetValue(VerticalItemSpacingProperty, value); }
        public double HorizontalItemSpacing { get => (double)GetValue(HorizontalItemSpacingProperty); set => SetValue(HorizontalItemSpacingProperty, value); }
    }

    public class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = P.Create<ItemsView>(nameof(ItemsSource), typeof(IEnumerable), null, BindingMode.OneWay, (b, o, n) => ((ItemsView)b).OnItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = P.Create<ItemsView>(nameof(ItemTemplate), typeof(DataTemplate), null, BindingMode.OneWay, (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty EmptyViewProperty = P.Create<ItemsView>(nameof(EmptyView), typeof(object), null, BindingMode.OneWay,
            (b, o, n) => { ((ItemsView)b).ChildInternal(o as Element, n as Element); });
        public static readonly BindableProperty EmptyViewTemplateProperty = P.Create<ItemsView>(nameof(EmptyViewTemplate), typeof(DataTemplate));
        public static readonly BindableProperty RemainingItemsThresholdProperty = P.Create<ItemsView>(nameof(RemainingItemsThreshold), typeof(int), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = P.Create<ItemsView>(nameof(RemainingItemsThresholdReachedCommand), typeof(ICommand));
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandParameterProperty = P.Create<ItemsView>(nameof(RemainingItemsThresholdReachedCommandParameter), typeof(object));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = P.Create<ItemsView>(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = P.Create<ItemsView>(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), ScrollBarVisibility.Default);

        readonly List<View> _views = new List<View>();
        readonly List<View> _groupViews = new List<View>();
        readonly ItemsTracker _tracker;

        public ItemsView() { _tracker = new ItemsTracker(Rebuild, Insert, RemoveAt); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public DataTemplate EmptyViewTemplate { get => (DataTemplate)GetValue(EmptyViewTemplateProperty); set => SetValue(EmptyViewTemplateProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public object RemainingItemsThresholdReachedCommandParameter { get => GetValue(RemainingItemsThresholdReachedCommandParameterProperty); set => SetValue(RemainingItemsThresholdReachedCommandParameterProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        public IReadOnlyList<View> ItemViews => _views.AsReadOnly();
        public IReadOnlyList<View> GroupHeaderViews => _groupViews.AsReadOnly();
        public bool IsEmptyViewShown => _views.Count == 0 && EmptyView != null;

        public event EventHandler RemainingItemsThresholdReached;
        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;
        public event EventHandler<ScrollToRequestEventArgs> ScrollToRequested;

        internal virtual bool Grouped => false;
        internal virtual DataTemplate GroupTemplate => null;

        void OnItemsSourceChanged() { _tracker.Track(ItemsSource, Grouped); Rebuild(); OnItemsSourceSet(); }
        internal virtual void OnItemsSourceSet() { }

        View Create(object item, DataTemplate template)
        {
            var v = ItemsTracker.CreateView(template, item, this);
            v.Parent = this;
            return v;
        }

        internal void Rebuild()
        {
            foreach (var v in _views.Concat(_groupViews)) if (v.Parent == this) v.Parent = null;
            _views.Clear(); _groupViews.Clear();
            if (ItemsSource == null) return;
            if (!Grouped) { foreach (var item in ItemsSource) _views.Add(Create(item, ItemTemplate)); return; }
            foreach (var group in ItemsSource)
            {
                if (GroupTemplate != null) _groupViews.Add(Create(group, GroupTemplate));
                if (group is IEnumerable items && !(group is string)) foreach (var item in items) _views.Add(Create(item, ItemTemplate));
            }
        }

        void Insert(int index, object item) => _views.Insert(Math.Min(index, _views.Count), Create(item, ItemTemplate));

        void RemoveAt(int index)
        {
            if (index >= _views.Count) return;
            var v = _views[index];
            _views.RemoveAt(index);
            if (v.Parent == this) v.Parent = null;
        }

        public void SendRemainingItemsThresholdReached()
        {
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            var cmd = RemainingItemsThresholdReachedCommand;
            if (cmd?.CanExecute(RemainingItemsThresholdReachedCommandParameter) == true) cmd.Execute(RemainingItemsThresholdReachedCommandParameter);
        }

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
            => ScrollToRequested?.Invoke(this, new ScrollToRequestEventArgs(index, groupIndex, position, animate));
        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
            => ScrollToRequested?.Invoke(this, new ScrollToRequestEventArgs(item, group, position, animate));
        public void SendScrolled(ItemsViewScrolledEventArgs e) => Scrolled?.Invoke(this, e);
    }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public double VerticalDelta { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public class ScrollToRequestEventArgs : EventArgs
    {
        public ScrollToRequestEventArgs(int index, int groupIndex, ScrollToPosition scrollToPosition, bool isAnimated) { Index = index; GroupIndex = groupIndex; ScrollToPosition = scrollToPosition; IsAnimated = isAnimated; }
        public ScrollToRequestEventArgs(object item, object group, ScrollToPosition scrollToPosition, bool isAnimated) { Item = item; Group = group; ScrollToPosition = scrollToPosition; IsAnimated = isAnimated; }
        public int Index { get; }
        public int GroupIndex { get; }
        public object Item { get; }
        public object Group { get; }
        public ScrollToPosition ScrollToPosition { get; }
        public bool IsAnimated { get; }
    }

    public class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty HeaderProperty = P.Create<StructuredItemsView>(nameof(Header), typeof(object), null, BindingMode.OneWay, (b, o, n) => ((View)b).ChildInternal(o as Element, n as Element));
        public static readonly BindableProperty HeaderTemplateProperty = P.Create<StructuredItemsView>(nameof(HeaderTemplate), typeof(DataTemplate));
        public static readonly BindableProperty FooterProperty = P.Create<StructuredItemsView>(nameof(Footer), typeof(object), null, BindingMode.OneWay, (b, o, n) => ((View)b).ChildInternal(o as Element, n as Element));
        public static readonly BindableProperty FooterTemplateProperty = P.Create<StructuredItemsView>(nameof(FooterTemplate), typeof(DataTemplate));
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Vertical));
        public static readonly BindableProperty ItemSizingStrategyProperty = P.Create<StructuredItemsView>(nameof(ItemSizingStrategy), typeof(ItemSizingStrategy), ItemSizingStrategy.MeasureAllItems);
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public ItemSizingStrategy ItemSizingStrategy { get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); set => SetValue(ItemSizingStrategyProperty, value); }
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = P.Create<SelectableItemsView>(nameof(SelectionMode), typeof(SelectionMode), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = P.Create<SelectableItemsView>(nameof(SelectedItem), typeof(object), null, BindingMode.TwoWay,
            (b, o, n) => ((SelectableItemsView)b).OnSelectedItemChanged(o, n));
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(IList<object>), typeof(SelectableItemsView), null,
            defaultValueCreator: b => new ObservableCollection<object>());
        public static readonly BindableProperty SelectionChangedCommandProperty = P.Create<SelectableItemsView>(nameof(SelectionChangedCommand), typeof(ICommand));
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = P.Create<SelectableItemsView>(nameof(SelectionChangedCommandParameter), typeof(object));
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<object> SelectedItems { get => (IList<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void OnSelectedItemChanged(object o, object n)
        {
            var prev = o == null ? new List<object>() : new List<object> { o };
            var cur = n == null ? new List<object>() : new List<object> { n };
            RaiseSelection(prev, cur);
        }

        void RaiseSelection(IReadOnlyList<object> prev, IReadOnlyList<object> cur)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(prev, cur));
            var cmd = SelectionChangedCommand;
            if (cmd?.CanExecute(SelectionChangedCommandParameter) == true) cmd.Execute(SelectionChangedCommandParameter);
        }

        public void SendItemSelected(object item)
        {
            if (SelectionMode == SelectionMode.Single) SelectedItem = item;
            else if (SelectionMode == SelectionMode.Multiple)
            {
                var prev = SelectedItems.ToList();
                if (!SelectedItems.Remove(item)) SelectedItems.Add(item);
                RaiseSelection(prev, SelectedItems.ToList());
            }
        }
    }

    public class CollectionView : SelectableItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = P.Create<CollectionView>(nameof(IsGrouped), typeof(bool), false, BindingMode.OneWay, (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty GroupHeaderTemplateProperty = P.Create<CollectionView>(nameof(GroupHeaderTemplate), typeof(DataTemplate), null, BindingMode.OneWay, (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty GroupFooterTemplateProperty = P.Create<CollectionView>(nameof(GroupFooterTemplate), typeof(DataTemplate));
        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate GroupFooterTemplate { get => (DataTemplate)GetValue(GroupFooterTemplateProperty); set => SetValue(GroupFooterTemplateProperty, value); }
        internal override bool Grouped => IsGrouped;
        internal override DataTemplate GroupTemplate => GroupHeaderTemplate;
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = P.Create<CarouselView>(nameof(Position), typeof(int), 0, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).OnPositionChanged((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = P.Create<CarouselView>(nameof(CurrentItem), typeof(object), null, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(o, n));
        public static readonly BindableProperty IndicatorViewProperty = P.Create<CarouselView>(nameof(IndicatorView), typeof(IndicatorView), null, BindingMode.OneWay, (b, o, n) => ((CarouselView)b).LinkIndicator());
        public static readonly BindableProperty LoopProperty = P.Create<CarouselView>(nameof(Loop), typeof(bool), true);
        public static readonly BindableProperty IsSwipeEnabledProperty = P.Create<CarouselView>(nameof(IsSwipeEnabled), typeof(bool), true);
        public static readonly BindableProperty PeekAreaInsetsProperty = P.Create<CarouselView>(nameof(PeekAreaInsets), typeof(Thickness), default(Thickness));
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(LinearItemsLayout), typeof(CarouselView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Horizontal));
        bool _sync;
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public IndicatorView IndicatorView { get => (IndicatorView)GetValue(IndicatorViewProperty); set => SetValue(IndicatorViewProperty, value); }
        public bool Loop { get => (bool)GetValue(LoopProperty); set => SetValue(LoopProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public Thickness PeekAreaInsets { get => (Thickness)GetValue(PeekAreaInsetsProperty); set => SetValue(PeekAreaInsetsProperty, value); }
        public LinearItemsLayout ItemsLayout { get => (LinearItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;

        List<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        internal override void OnItemsSourceSet()
        {
            LinkIndicator();
            var items = Items;
            if (items.Count > 0 && (CurrentItem == null || !items.Contains(CurrentItem))) OnPositionChanged(Position, Math.Min(Position, items.Count - 1));
        }

        void LinkIndicator()
        {
            var ind = IndicatorView;
            if (ind == null) return;
            ind.ItemsSource = ItemsSource;
            ind.Position = Position;
        }

        void OnPositionChanged(int o, int n)
        {
            if (_sync) return;
            _sync = true;
            try
            {
                var items = Items;
                if (n != Position) SetInternal(PositionProperty, n);
                SetInternal(CurrentItemProperty, n >= 0 && n < items.Count ? items[n] : null);
                if (IndicatorView != null) IndicatorView.Position = n;
            }
            finally { _sync = false; }
        }

        void OnCurrentItemChanged(object o, object n)
        {
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(o, n));
            if (_sync) return;
            int idx = Items.IndexOf(n);
            if (idx >= 0 && idx != Position) Position = idx;
        }
    }

    public class IndicatorView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = P.Create<IndicatorView>(nameof(ItemsSource), typeof(IEnumerable), null, BindingMode.OneWay,
            (b, o, n) => ((IndicatorView)b).Count = (n as IEnumerable)?.Cast<object>().Count() ?? 0);
        public static readonly BindableProperty PositionProperty = P.Create<IndicatorView>(nameof(Position), typeof(int), 0, BindingMode.TwoWay);
        public static readonly BindableProperty CountProperty = P.Create<IndicatorView>(nameof(Count), typeof(int), 0);
        public static readonly BindableProperty IndicatorColorProperty = P.Create<IndicatorView>(nameof(IndicatorColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SelectedIndicatorColorProperty = P.Create<IndicatorView>(nameof(SelectedIndicatorColor), typeof(Color), Color.Default);
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Reset(true));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Reset(false));
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Reset(false));
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.CreateAttached("EmptyView", typeof(object), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Reset(false));
        public static readonly BindableProperty EmptyViewTemplateProperty = BindableProperty.CreateAttached("EmptyViewTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Reset(false));
        static readonly BindableProperty ControllerProperty = BindableProperty.CreateAttached("BindableLayoutController", typeof(LayoutController), typeof(Layout<View>), null,
            defaultValueCreator: b => new LayoutController((Layout<View>)b));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);
        public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);
        public static object GetEmptyView(BindableObject b) => b.GetValue(EmptyViewProperty);
        public static void SetEmptyView(BindableObject b, object value) => b.SetValue(EmptyViewProperty, value);
        public static DataTemplate GetEmptyViewTemplate(BindableObject b) => (DataTemplate)b.GetValue(EmptyViewTemplateProperty);
        public static void SetEmptyViewTemplate(BindableObject b, DataTemplate value) => b.SetValue(EmptyViewTemplateProperty, value);

        static LayoutController Controller(BindableObject b) => (LayoutController)b.GetValue(ControllerProperty);

        sealed class LayoutController
        {
            readonly Layout<View> _layout;
            readonly ItemsTracker _tracker;
            bool _showingEmpty;
            public LayoutController(Layout<View> layout) { _layout = layout; _tracker = new ItemsTracker(() => Reset(false), Insert, RemoveAt); }

            DataTemplate Template => (DataTemplate)GetItemTemplateSelector(_layout) ?? GetItemTemplate(_layout);

            public void Reset(bool sourceChanged)
            {
                var source = GetItemsSource(_layout);
                if (sourceChanged) _tracker.Track(source, false);
                else if (source == null) return;
                _layout.Children.Clear();
                _showingEmpty = false;
                if (source == null) return;
                foreach (var item in source) _layout.Children.Add(ItemsTracker.CreateView(Template, item, _layout));
                ShowEmptyIfNeeded();
            }

            void ShowEmptyIfNeeded()
            {
                if (_layout.Children.Count > 0) return;
                var empty = GetEmptyView(_layout);
                var view = empty as View ?? GetEmptyViewTemplate(_layout)?.CreateContent() as View ?? (empty != null ? new Label { Text = empty.ToString() } : null);
                if (view == null) return;
                if (!(empty is View) && empty != null) view.BindingContext = empty;
                _layout.Children.Add(view);
                _showingEmpty = true;
            }

            void Insert(int index, object item)
            {
                if (_showingEmpty) { _layout.Children.Clear(); _showingEmpty = false; }
                _layout.Children.Insert(Math.Min(index, _layout.Children.Count), ItemsTracker.CreateView(Template, item, _layout));
            }

            void RemoveAt(int index)
            {
                if (_showingEmpty || index >= _layout.Children.Count) return;
                _layout.Children.RemoveAt(index);
                ShowEmptyIfNeeded();
            }
        }
    }
}
