// Stand-in for Xamarin.Essentials' color converters: Xamarin.Forms.Color to System.Drawing.Color (in the namespace its callers import).
namespace Xamarin.Forms
{
    public static class ColorConverters
    {
        static int B(double v) => (int)System.Math.Round(v * 255);
        public static System.Drawing.Color ToSystemColor(this Color color) => System.Drawing.Color.FromArgb(B(color.A), B(color.R), B(color.G), B(color.B));
    }
}
