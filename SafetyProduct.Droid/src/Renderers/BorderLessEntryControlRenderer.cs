/*
 * Registered for every Xamarin.Forms Entry. It removes the native EditText background, and with it
 * the underline, and sets margins and padding to zero on both the EditText and the renderer view,
 * so entries draw borderless and flush with their container.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SafetyProduct.Droid.Renderers;
using Android.Content.Res;

[assembly: ExportRenderer(typeof(Entry), typeof(SafetyProduct.Droid.Renderers.BorderLessEntryControlRenderer))]

namespace SafetyProduct.Droid.Renderers
{
    public class BorderLessEntryControlRenderer : EntryRenderer
    {
        public BorderLessEntryControlRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Background = null;
                // Copies the current layout params into MarginLayoutParams so margins can be set.
                // The same object is then given to both views.
                global::Android.Views.ViewGroup.MarginLayoutParams lLayoutParameters = new global::Android.Views.ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                lLayoutParameters.SetMargins(0, 0, 0, 0);
                this.LayoutParameters = lLayoutParameters;
                Control.LayoutParameters = lLayoutParameters;
                Control.SetPadding(0, 0, 0, 0);
                this.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
