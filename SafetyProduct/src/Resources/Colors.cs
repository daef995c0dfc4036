/*
 * Central colour palette held as static readonly Color fields, plus a XAML markup extension that
 * looks a colour up by its field name through reflection, so markup and code read each colour from
 * one place.
 */
using Xamarin.Forms;

namespace SafetyProduct.Resources
{
    public static class Colors
    {
        public static readonly Color DarkBlue = Color.FromHex("#1B3D6D");
        /// <summary>
        /// Static fields initialize in textual order, so this alias works only while DarkBlue stays
        /// declared above it; moved above it, it would get default(Color).
        /// </summary>
        public static readonly Color DefaultButtonBGColor = DarkBlue;
        public static readonly Color DefaultButtonTextColor = Color.FromHex("#FFFFFF");
        public static readonly Color ButtonBackgroundColor = Color.FromHex("#E8EEF6");
        public static readonly Color ValidationPickerColor = Color.FromHex("#F5F7FA");
        public static readonly Color GrayBackground = Color.FromHex("#D3D3D3");
        public static readonly Color Green = Color.FromHex("#2E9E4F");
        public static readonly Color Red = Color.FromHex("#D32F2F");
        public static readonly Color Orange = Color.FromHex("#F39C12");
        public static readonly Color SaturatedGreen = Color.FromHex("#00A651");
        public static readonly Color SaturatedRed = Color.FromHex("#E53935");
        public static readonly Color ActiveGreenCm = Color.FromHex("#4CAF50");
        public static readonly Color ApproachingDueYellowCm = Color.FromHex("#FBC02D");
        public static readonly Color ArchivedGreyCm = Color.FromHex("#9E9E9E");
        /// <summary>
        /// Same hex value as SaturatedRed but a separate field, so changing one leaves the other as
        /// it is.
        /// </summary>
        public static readonly Color ExpiredRedCm = Color.FromHex("#E53935");
        public static readonly Color RevokedRedText = Color.FromHex("#C62828");
    }

    [ContentProperty(nameof(Key))]
    public class ColorExtension : Xamarin.Forms.Xaml.IMarkupExtension<Color>
    {
        public string Key { get; set; }

        /// <summary>
        /// Key must match a public static field name of Colors exactly, case included; for example,
        /// Key "Green" yields Colors.Green, and an unknown name throws ArgumentException naming the
        /// key.
        /// </summary>
        public Color ProvideValue(System.IServiceProvider serviceProvider) =>
            (Color)(typeof(Colors).GetField(Key)?.GetValue(null) ?? throw new System.ArgumentException($"No colour '{Key}' in Colors"));

        object Xamarin.Forms.Xaml.IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
