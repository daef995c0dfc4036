// Stand-in for Xamarin.Forms: cells, ListView, CollectionView/CarouselView/IndicatorView, items layouts and BindableLayout.
// Item views are created from ItemsSource through the templates (item as BindingContext) and follow INotifyCollectionChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object item) { Item = item; }
        public object Item { get; }
    }
    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }
    public sealed class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item) { Item = item; }
        public object Item { get; }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);
        public double Height { get; set; } = -1;
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler Tapped;
        protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
        protected virtual void OnDisappearing() => Disappearing?.Invoke(this, EventArgs.Empty);
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        public void SendAppearing() => OnAppearing();
        public void SendDisappearing() => OnDisappearing();
        internal void SendTapped() => OnTapped();
        /// <summary>
        /// Does nothing in this stub. In Xamarin.Forms it asks the platform to re-measure the row
        /// when the parent ListView has HasUnevenRows set.
        /// </summary>
        public void ForceUpdateSize() { }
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
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)));
        public static readonly BindableProperty SelectionModeProperty = P.Create<ListView>(nameof(SelectionMode), typeof(ListViewSelectionMode), ListViewSelectionMode.Single);
        public static readonly BindableProperty HeaderProperty = P.Create<ListView>(nameof(Header), typeof(object), null, BindingMode.OneWay, (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty FooterProperty = P.Create<ListView>(nameof(Footer), typeof(object), null, BindingMode.OneWay, (b, o, n) => ((ListView)b).UpdateHeaderFooter());
        public static readonly BindableProperty HasUnevenRowsProperty = P.Create<ListView>(nameof(HasUnevenRows), typeof(bool), false);
        public static readonly BindableProperty RowHeightProperty = P.Create<ListView>(nameof(RowHeight), typeof(int), -1);
        public static readonly BindableProperty IsGroupingEnabledProperty = P.Create<ListView>(nameof(IsGroupingEnabled), typeof(bool), false, BindingMode.OneWay, (b, o, n) => ((ListView)b).OnItemsSourceChanged());
        public static readonly BindableProperty GroupHeaderTemplateProperty = P.Create<ListView>(nameof(GroupHeaderTemplate), typeof(DataTemplate), null, BindingMode.OneWay, (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty SeparatorVisibilityProperty = P.Create<ListView>(nameof(SeparatorVisibility), typeof(SeparatorVisibility), SeparatorVisibility.Default);
        public static readonly BindableProperty SeparatorColorProperty = P.Create<ListView>(nameof(SeparatorColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = P.Create<ListView>(nameof(IsPullToRefreshEnabled), typeof(bool), false);
        public static readonly BindableProperty IsRefreshingProperty = P.Create<ListView>(nameof(IsRefreshing), typeof(bool), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = P.Create<ListView>(nameof(RefreshCommand), typeof(ICommand));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = P.Create<ListView>(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), ScrollBarVisibility.Default);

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
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        public IReadOnlyList<Cell> TemplatedItems => _cells.AsReadOnly();
        public IReadOnlyList<Cell> TemplatedGroupHeaders => _groupHeaders.AsReadOnly();

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

        internal override void OnItemsSourceChanged() { _tracker.Track(ItemsSource, IsGroupingEnabled); Rebuild(); }

        int IndexOf(object item) => item == null ? -1 : _cells.FindIndex(c => Equals(c.BindingContext, item));

        /// <summary>
        /// Builds a ViewCell holding a Label with the item's text, unlike Xamarin.Forms, whose
        /// ListView builds a TextCell whose Text is the item's ToString.
        /// </summary>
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
            Element Make(object value, Element old)
            {
                if (old != null && old.Parent == this) old.Parent = null;
                if (value is Element e) e.Parent = this;
                return value as Element;
            }
            _header = Make(Header, _header);
            _footer = Make(Footer, _footer);
        }

        public void SendItemTapped(object item)
        {
            int index = IndexOf(item);
            if (SelectionMode != ListViewSelectionMode.None) SetInternal(SelectedItemProperty, item);
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
            if (index >= 0) _cells[index].SendTapped();
        }

        public void SendItemAppearing(object item) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item));

        /// <summary>
        /// Ignores all arguments and does nothing, unlike Xamarin.Forms, where the request is
        /// passed on to the platform renderer to scroll the list.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }
    }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }
        public ItemsLayoutOrientation Orientation { get; set; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        /// <summary>
        /// No range check here: Xamarin.Forms rejects a negative spacing with ArgumentException.
        /// </summary>
        public static readonly BindableProperty ItemSpacingProperty = P.Create<LinearItemsLayout>(nameof(ItemSpacing), typeof(double), 0d);
        public LinearItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
    }

    public interface IItemsLayout { }

    public class GridItemsLayout : ItemsLayout
    {
        /// <summary>
        /// No range check here: Xamarin.Forms rejects a Span below 1 with ArgumentException.
        /// </summary>
        public static readonly BindableProperty SpanProperty = P.Create<GridItemsLayout>(nameof(Span), typeof(int), 1);
        public static readonly BindableProperty VerticalItemSpacingProperty = P.Create<GridItemsLayout>(nameof(VerticalItemSpacing), typeof(double), 0d);
        public GridItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) { Span = span; }
        public int Span { get => (int)GetValue(SpanProperty); set => SetValue(SpanProperty, value); }
        public double VerticalItemSpacing { get => (double)GetValue(VerticalItemSpacingProperty); set => SetValue(VerticalItemSpacingProperty, value); }
    }

    public class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = P.Create<ItemsView>(nameof(ItemsSource), typeof(IEnumerable), null, BindingMode.OneWay, (b, o, n) => ((ItemsView)b).OnItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = P.Create<ItemsView>(nameof(ItemTemplate), typeof(DataTemplate), null, BindingMode.OneWay, (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty EmptyViewProperty = P.Create<ItemsView>(nameof(EmptyView), typeof(object), null, BindingMode.OneWay,
            (b, o, n) => { ((ItemsView)b).ChildInternal(o as Element, n as Element); });
        public static readonly BindableProperty RemainingItemsThresholdProperty = P.Create<ItemsView>(nameof(RemainingItemsThreshold), typeof(int), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = P.Create<ItemsView>(nameof(RemainingItemsThresholdReachedCommand), typeof(ICommand));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = P.Create<ItemsView>(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), ScrollBarVisibility.Default);

        readonly List<View> _views = new List<View>();
        readonly List<View> _groupViews = new List<View>();
        readonly ItemsTracker _tracker;

        public ItemsView() { _tracker = new ItemsTracker(Rebuild, Insert, RemoveAt); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        public IReadOnlyList<View> ItemViews => _views.AsReadOnly();
        public IReadOnlyList<View> GroupHeaderViews => _groupViews.AsReadOnly();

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
            var cmd = RemainingItemsThresholdReachedCommand;
            if (cmd?.CanExecute(null) == true) cmd.Execute(null);
        }

        /// <summary>
        /// Ignores all arguments and does nothing, unlike Xamarin.Forms, where the request is
        /// passed on to the platform renderer to scroll the items.
        /// </summary>
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }
    }

    public class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Vertical));
        public static readonly BindableProperty ItemSizingStrategyProperty = P.Create<StructuredItemsView>(nameof(ItemSizingStrategy), typeof(ItemSizingStrategy), ItemSizingStrategy.MeasureAllItems);
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public ItemSizingStrategy ItemSizingStrategy { get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); set => SetValue(ItemSizingStrategyProperty, value); }
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = P.Create<SelectableItemsView>(nameof(SelectionMode), typeof(SelectionMode), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = P.Create<SelectableItemsView>(nameof(SelectedItem), typeof(object), null, BindingMode.TwoWay);
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public void SendItemSelected(object item)
        {
            if (SelectionMode == SelectionMode.Single) SelectedItem = item;
        }
    }

    public class CollectionView : SelectableItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = P.Create<CollectionView>(nameof(IsGrouped), typeof(bool), false, BindingMode.OneWay, (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty GroupHeaderTemplateProperty = P.Create<CollectionView>(nameof(GroupHeaderTemplate), typeof(DataTemplate), null, BindingMode.OneWay, (b, o, n) => ((ItemsView)b).Rebuild());
        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        internal override bool Grouped => IsGrouped;
        internal override DataTemplate GroupTemplate => GroupHeaderTemplate;
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty IndicatorViewProperty = P.Create<CarouselView>(nameof(IndicatorView), typeof(IndicatorView), null, BindingMode.OneWay, (b, o, n) => ((CarouselView)b).LinkIndicator());
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(LinearItemsLayout), typeof(CarouselView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Horizontal));
        public IndicatorView IndicatorView { get => (IndicatorView)GetValue(IndicatorViewProperty); set => SetValue(IndicatorViewProperty, value); }
        public LinearItemsLayout ItemsLayout { get => (LinearItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }

        internal override void OnItemsSourceSet() => LinkIndicator();

        /// <summary>
        /// Copies the current ItemsSource value once, here and again whenever the carousel's source
        /// is set. Xamarin.Forms instead binds the indicator's ItemsSource and Position to the
        /// carousel, so position changes also reach the indicator.
        /// </summary>
        void LinkIndicator()
        {
            if (IndicatorView != null) IndicatorView.ItemsSource = ItemsSource;
        }
    }

    public class IndicatorView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = P.Create<IndicatorView>(nameof(ItemsSource), typeof(IEnumerable));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Reset(true));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Reset(false));
        static readonly BindableProperty ControllerProperty = BindableProperty.CreateAttached("BindableLayoutController", typeof(LayoutController), typeof(Layout<View>), null,
            defaultValueCreator: b => new LayoutController((Layout<View>)b));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);

        static LayoutController Controller(BindableObject b) => (LayoutController)b.GetValue(ControllerProperty);

        sealed class LayoutController
        {
            readonly Layout<View> _layout;
            readonly ItemsTracker _tracker;
            public LayoutController(Layout<View> layout) { _layout = layout; _tracker = new ItemsTracker(() => Reset(false), Insert, RemoveAt); }

            DataTemplate Template => GetItemTemplate(_layout);

            public void Reset(bool sourceChanged)
            {
                var source = GetItemsSource(_layout);
                if (sourceChanged) _tracker.Track(source, false);
                else if (source == null) return;
                _layout.Children.Clear();
                if (source == null) return;
                foreach (var item in source) _layout.Children.Add(ItemsTracker.CreateView(Template, item, _layout));
            }

            void Insert(int index, object item)
                => _layout.Children.Insert(Math.Min(index, _layout.Children.Count), ItemsTracker.CreateView(Template, item, _layout));

            void RemoveAt(int index)
            {
                if (index < _layout.Children.Count) _layout.Children.RemoveAt(index);
            }
        }
    }
}
