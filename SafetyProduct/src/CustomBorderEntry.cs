/*
 * Entry subclass that adds two bindable border properties: HasBorder, true by default, and
 * BorderColor, light gray by default. Neither property is used within this class.
 */
using Xamarin.Forms;

namespace SafetyProduct
{
    public class CustomBorderEntry : Entry
    {
        public static readonly BindableProperty HasBorderProperty = BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(CustomBorderEntry), true);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomBorderEntry), Color.LightGray);

        public bool HasBorder { get => (bool)GetValue(HasBorderProperty); set => SetValue(HasBorderProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }
}
