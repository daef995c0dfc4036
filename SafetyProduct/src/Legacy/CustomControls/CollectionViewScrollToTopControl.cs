/*
 * A CollectionView that scrolls when a bound flag turns true, then resets the flag so the request
 * can repeat; the two-way binding carries the reset back to the source.
 */
using System;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls
{
    public class CollectionViewScrollToTopControl : CollectionView
    {
        public static readonly BindableProperty TriggerScrollProperty = BindableProperty.Create(nameof(TriggerScroll), typeof(bool), typeof(CollectionViewScrollToTopControl), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CollectionViewScrollToTopControl)b).OnTriggerScroll());
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(CollectionViewScrollToTopControl), 0);

        public bool TriggerScroll { get => (bool)GetValue(TriggerScrollProperty); set => SetValue(TriggerScrollProperty, value); }
        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }

        void OnTriggerScroll()
        {
            // The reset below re-enters this handler, and this guard ends that second call.
            if (!TriggerScroll) return;
            // Scrolls the last index, Count - 1, to the top: Count 10 targets item 9, and Count 0
            // skips scrolling but still resets the flag.
            if (Count > 0) ScrollTo(Math.Max(Count - 1, 0), -1, ScrollToPosition.Start, true);
            TriggerScroll = false;
        }
    }
}
