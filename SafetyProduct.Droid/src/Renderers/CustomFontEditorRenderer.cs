/*
 * Registered for every Editor. It copies the Forms placeholder colour, font size, text colour and
 * font family onto the native control and makes the background transparent. The font is loaded
 * from the app assets as the FontFamily value plus ".ttf", so "OpenSans-Regular" loads
 * "OpenSans-Regular.ttf" from the assets root. A missing asset makes CreateFromAsset throw.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SafetyProduct.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Typeface = Android.Graphics.Typeface;

[assembly: ExportRenderer(typeof(Editor), typeof(SafetyProduct.Droid.Renderers.CustomFontEditorRenderer))]

namespace SafetyProduct.Droid.Renderers
{
    public class CustomFontEditorRenderer : EditorRenderer
    {
        Context _context;

        public CustomFontEditorRenderer(Context context) : base(context)
        {
            this._context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // Runs only when a new element is attached, so later changes to these properties are
            // not re-applied here.
            if (Control != null && e.NewElement != null)
            {
                var ted = e.NewElement as Editor;
                Control.SetHintTextColor(e.NewElement.PlaceholderColor.ToAndroid());
                // The FontSize value is passed unchanged, and TextView's float setter treats it as
                // scaled pixels.
                Control.TextSize = (float)ted.FontSize;
                if (ted.FontFamily != null)
                {
                    Control.Typeface = Typeface.CreateFromAsset(_context.Assets, ted.FontFamily + ".ttf");
                }
                Control.SetTextColor(ted.TextColor.ToAndroid());
                Control.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
            }
        }
    }
}
