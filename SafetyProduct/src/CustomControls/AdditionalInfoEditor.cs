/*
 * Editor for optional extra text that grows with its content, takes its colours from dynamic
 * resources, and links its text to a checked flag.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class AdditionalInfoEditor : Editor
    {
        /// <summary>
        /// Each new PlaceHolder value is copied into the base Placeholder property.
        /// </summary>
        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(AdditionalInfoEditor), null,
            propertyChanged: (b, o, n) => ((AdditionalInfoEditor)b).Placeholder = (string)n);
        /// <summary>
        /// Unchecking sets the text to null, so turning the option off discards what was typed;
        /// checking leaves the text as it is.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(AdditionalInfoEditor), false,
            propertyChanged: (b, o, n) => { if (!(bool)n) ((AdditionalInfoEditor)b).Text = null; });

        public AdditionalInfoEditor()
        {
            // The height follows the text as it changes.
            AutoSize = EditorAutoSizeOption.TextChanges;
            SetDynamicResource(TextColorProperty, "BlueTextColor");
            SetDynamicResource(BackgroundColorProperty, "LightEntryColor");
        }

        public string PlaceHolder { get => (string)GetValue(PlaceHolderProperty); set => SetValue(PlaceHolderProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }
}
