/*
 * ListView that turns a row selection into a bound command call with the selected item, then
 * clears the selection.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class CommandListView : ListView
    {
        public static readonly BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(CommandListView));

        public CommandListView()
        {
            ItemSelected += (s, e) =>
            {
                // Clearing the selection raises ItemSelected again with null, and this return ends
                // that second pass.
                if (e.SelectedItem == null) return;
                if (ItemSelectedCommand?.CanExecute(e.SelectedItem) == true) ItemSelectedCommand.Execute(e.SelectedItem);
                // The reset lets a tap on the same row fire the command again.
                SelectedItem = null;
            };
        }

        public ICommand ItemSelectedCommand { get => (ICommand)GetValue(ItemSelectedCommandProperty); set => SetValue(ItemSelectedCommandProperty, value); }
    }
}
