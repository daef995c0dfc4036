/*
 * Label preset with blue text that fills in the default text font once a binding context arrives,
 * unless UseCustomFont is false or a font family is already set.
 */
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class StandardLabel : Label
    {
        public static BindableProperty UseCustomFontProperty = BindableProperty.Create(nameof(UseCustomFont), typeof(bool), typeof(StandardLabel), true, BindingMode.OneWay);

        public bool UseCustomFont
        {
            get
            {
                return (bool)GetValue(UseCustomFontProperty);
            }

            set
            {
                SetValue(UseCustomFontProperty, value);
            }
        }

        public StandardLabel()
        {
            TextColor = App.LookupColor("BlueTextColor");
        }

        /// <summary>
        /// Because the font is filled in here rather than in the constructor, a FontFamily set by a
        /// subclass constructor, such as StandardBoldLabel, is kept; a null context skips the step.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext == null)
                return;
            if (UseCustomFont && string.IsNullOrEmpty(FontFamily))
            {
                FontFamily = Fonts.DefaultTextFont;
            }
        }
    }
}
