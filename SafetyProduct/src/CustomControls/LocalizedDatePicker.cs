/*
 * Date picker whose two-way IsValid flag starts false and becomes true once a date is selected.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class LocalizedDatePicker : DatePicker
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(LocalizedDatePicker), false, BindingMode.TwoWay);

        public LocalizedDatePicker()
        {
            // Within this class IsValid is only ever set to true, so any reset to false must come
            // from whatever is bound to it.
            DateSelected += (s, e) => IsValid = true;
        }

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
    }
}
