/*
 * Image button that flips a two-way bindable IsChecked on each tap and swaps the check image to
 * match. The tap command only toggles the property. OnPropertyChanged sees each change, whether it
 * came from a tap or a binding, and calls ChangeButtonState.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class SimpleCheckButton : ImageButton
    {

        public bool IsChecked
        {
            set { SetValue(IsCheckedProperty, value); }
            get { return (bool)GetValue(IsCheckedProperty); }
        }

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
           propertyName: "IsChecked",
           returnType: typeof(bool),
           declaringType: typeof(SimpleCheckButton),
           defaultValue: false, defaultBindingMode: BindingMode.TwoWay);

        public SimpleCheckButton()
        {
            Command = new Command(TapOnButton);

            HeightRequest = 30;
            WidthRequest = 30;
            Aspect = Aspect.AspectFit;
            // Matches the false default, because setting the default does not raise a property
            // change.
            Source = "check_off";
            BackgroundColor = App.LookupColor("backgroundEditorColor");
        }

        private void TapOnButton()
        {
            IsChecked = !IsChecked;
        }

        private void ChangeButtonState(bool isSelected)
        {
            if (isSelected)
            {
                Source = "check_on";
                return;
            }

            Source = "check_off";
        }


        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsChecked))
                ChangeButtonState(IsChecked);
        }
    }
}
