/*
 * Registered for every Label. When the element is attached, it loads the label's FontFamily as a
 * ".ttf" file from the app assets and applies it to the native TextView. Labels without a
 * FontFamily keep the default typeface.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SafetyProduct.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(SafetyProduct.Droid.Renderers.SYLARIALabelRenderer))]

namespace SafetyProduct.Droid.Renderers
{
    public class SYLARIALabelRenderer : LabelRenderer
    {
        Context _context;

        public SYLARIALabelRenderer(Context context) : base(context)
        {
            this._context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                var lbl = e.NewElement as Label;

                if (lbl.FontFamily != null)
                {
                    // For example, "Roboto-Bold" loads assets/Roboto-Bold.ttf. A new Typeface is
                    // created for each label rendered.
                    Control.Typeface = Typeface.CreateFromAsset(_context.Assets, lbl.FontFamily + ".ttf");
                }
            }
        }
    }
}
