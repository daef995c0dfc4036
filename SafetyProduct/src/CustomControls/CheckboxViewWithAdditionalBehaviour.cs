/*
 * Checkbox that also runs a bound command, with no parameter, after each tap once the checked
 * state has flipped.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class CheckboxViewWithAdditionalBehaviour : CheckboxView
    {
        public static readonly BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(CheckboxViewWithAdditionalBehaviour));

        public ICommand ItemSelectedCommand { get => (ICommand)GetValue(ItemSelectedCommandProperty); set => SetValue(ItemSelectedCommandProperty, value); }

        protected override void OnTapped()
        {
            base.OnTapped();
            // The command runs for both checking and unchecking; only IsChecked tells which one
            // happened.
            if (ItemSelectedCommand?.CanExecute(null) == true) ItemSelectedCommand.Execute(null);
        }
    }
}
