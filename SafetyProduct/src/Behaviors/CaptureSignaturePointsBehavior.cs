/*
 * Mirrors a signature pad's strokes into the two-way bindable Points, so a view model can read the
 * drawn signature. After each stroke it publishes a snapshot of all points, and it publishes null
 * when the pad is cleared.
 */
using System.Collections.Generic;
using System.Linq;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace SafetyProduct.Behaviors
{
    public class CaptureSignaturePointsBehavior : Behavior<SignaturePadView>
    {
        /// <summary>
        /// TwoWay, so values written by the behaviour flow back to the bound view model.
        /// </summary>
        public static readonly BindableProperty PointsProperty = BindableProperty.Create(nameof(Points), typeof(IEnumerable<Point>), typeof(CaptureSignaturePointsBehavior), null, BindingMode.TwoWay);

        public IEnumerable<Point> Points { get => (IEnumerable<Point>)GetValue(PointsProperty); set => SetValue(PointsProperty, value); }

        protected override void OnAttachedTo(SignaturePadView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.StrokeCompleted += OnStrokeCompleted;
            bindable.Cleared += OnCleared;
        }

        protected override void OnDetachingFrom(SignaturePadView bindable)
        {
            bindable.StrokeCompleted -= OnStrokeCompleted;
            bindable.Cleared -= OnCleared;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// ToList makes a new list on each stroke, so the property value changes every time and the
        /// binding is notified.
        /// </summary>
        void OnStrokeCompleted(object sender, System.EventArgs e) => Points = ((SignaturePadView)sender).Points.ToList();

        void OnCleared(object sender, System.EventArgs e) => Points = null;
    }
}
