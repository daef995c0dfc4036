/*
 * Image-based checkbox whose tap toggles a two-way IsChecked and swaps between the check_on and
 * check_off images.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class CheckboxView : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckboxView), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckboxView)b)._image.Source = (bool)n ? "check_on" : "check_off");

        readonly Image _image = new Image { Source = "check_off", Aspect = Aspect.AspectFit };

        public CheckboxView()
        {
            Content = _image;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
        }

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        /// <summary>
        /// Virtual so that subclasses can add work; the subclasses here call the base first, then
        /// act on the new state.
        /// </summary>
        protected virtual void OnTapped() => IsChecked = !IsChecked;
    }
}
