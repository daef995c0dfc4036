/*
 * Checkbox that, after each tap, runs one of two bound commands, chosen by the new checked state.
 * Setting IsChecked from code runs no command, because only OnTapped triggers them.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class AuditCheckBox : CheckboxView
    {
        public static readonly BindableProperty CheckedCommandProperty = BindableProperty.Create(nameof(CheckedCommand), typeof(ICommand), typeof(AuditCheckBox));
        public static readonly BindableProperty CheckedCommandParameterProperty = BindableProperty.Create(nameof(CheckedCommandParameter), typeof(object), typeof(AuditCheckBox));
        public static readonly BindableProperty UncheckedCommandProperty = BindableProperty.Create(nameof(UncheckedCommand), typeof(ICommand), typeof(AuditCheckBox));
        public static readonly BindableProperty SelectAllCommandParameterProperty = BindableProperty.Create(nameof(SelectAllCommandParameter), typeof(object), typeof(AuditCheckBox));

        public ICommand CheckedCommand { get => (ICommand)GetValue(CheckedCommandProperty); set => SetValue(CheckedCommandProperty, value); }
        public object CheckedCommandParameter { get => GetValue(CheckedCommandParameterProperty); set => SetValue(CheckedCommandParameterProperty, value); }
        public ICommand UncheckedCommand { get => (ICommand)GetValue(UncheckedCommandProperty); set => SetValue(UncheckedCommandProperty, value); }
        public object SelectAllCommandParameter { get => GetValue(SelectAllCommandParameterProperty); set => SetValue(SelectAllCommandParameterProperty, value); }

        protected override void OnTapped()
        {
            // The base call toggles IsChecked first, so the command follows the state after the
            // tap: a tap that checks the box runs CheckedCommand.
            base.OnTapped();
            var command = IsChecked ? CheckedCommand : UncheckedCommand;
            // CheckedCommandParameter wins when set, with SelectAllCommandParameter as the
            // fallback; the same parameter goes to both commands.
            var parameter = CheckedCommandParameter ?? SelectAllCommandParameter;
            // A missing command, or one whose CanExecute is false, is skipped silently; the toggle
            // has already happened either way.
            if (command?.CanExecute(parameter) == true) command.Execute(parameter);
        }
    }
}
