/*
 * Registered for every Xamarin.Forms Button. It loads the font family from an asset named
 * FontFamily plus ".ttf", centres the content, turns off Android's default all-caps text, and
 * removes padding from buttons that have no image.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using SafetyProduct.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Button), typeof(SafetyProduct.Droid.Renderers.SYLARIAButtonRenderer))]

namespace SafetyProduct.Droid.Renderers
{
    public class SYLARIAButtonRenderer : ButtonRenderer
    {
        Context _context;

        public SYLARIAButtonRenderer(Context context) : base(context)
        {
            this._context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // Applied once when a button is attached, so later FontFamily or ImageSource changes
            // are not picked up here.
            if (Control != null && e.NewElement != null)
            {
                var btn = e.NewElement as Xamarin.Forms.Button;

                if (btn.FontFamily != null)
                {
                    Control.Typeface = Typeface.CreateFromAsset(_context.Assets, btn.FontFamily + ".ttf");
                }

                Control.Gravity = GravityFlags.Center;

                // Buttons with an ImageSource keep their native padding.
                if (btn.ImageSource == null)
                {
                    Control.SetPadding(0, 0, 0, 0);
                }

                Control.SetAllCaps(false);
            }
        }
    }
}
