// Stand-in for Xamarin.Forms.Extended.InfiniteScrolling: a collection that loads its next page on demand and the ListView behaviour that asks for it when the last item appears.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    public interface IInfiniteScrollLoader
    {
        Task LoadMoreAsync();
    }

    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        bool _isLoadingMore;

        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            private set
            {
                if (_isLoadingMore == value) return;
                _isLoadingMore = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoadingMore)));
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            var list = items?.ToList();
            if (list == null || list.Count == 0) return;
            CheckReentrancy();
            int start = Count;
            foreach (var item in list) Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)list, start));
        }

        public async Task LoadMoreAsync()
        {
            if (IsLoadingMore || OnLoadMore == null) return;
            IsLoadingMore = true;
            try { AddRange(await OnLoadMore()); }
            finally { IsLoadingMore = false; }
        }
    }

    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty IsLoadingMoreProperty = BindableProperty.Create(nameof(IsLoadingMore), typeof(bool), typeof(InfiniteScrollBehavior), false, BindingMode.OneWayToSource);

        ListView _listView;

        public bool IsLoadingMore { get => (bool)GetValue(IsLoadingMoreProperty); private set => SetValue(IsLoadingMoreProperty, value); }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            _listView = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListViewBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListViewBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            _listView = null;
            base.OnDetachingFrom(bindable);
        }

        void OnListViewBindingContextChanged(object sender, EventArgs e) => BindingContext = _listView?.BindingContext;

        async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (IsLoadingMore || !(_listView?.ItemsSource is IList items) || items.Count == 0 || !Equals(items[items.Count - 1], e.Item)) return;
            if (!(items is IInfiniteScrollLoader loader)) return;
            IsLoadingMore = true;
            try { await loader.LoadMoreAsync(); }
            finally { IsLoadingMore = false; }
        }
    }
}
