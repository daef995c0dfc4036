/*
 * Picker subclass that adds no members and behaves as a plain Picker.
 */
using Xamarin.Forms;

namespace SafetyProduct.Custom_Rendered
{
    public class BindablePicker : Picker
    {
    }
}
