/*
 * Picker that only applies the shared editor background and blue text colors when it is created.
 */
using SafetyProduct.Custom_Rendered;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class StandardBindablePicker : BindablePicker
    {
        public StandardBindablePicker()
        {
            BackgroundColor = App.LookupColor("backgroundEditorColor");
            TextColor = App.LookupColor("BlueTextColor");
        }
    }
}
