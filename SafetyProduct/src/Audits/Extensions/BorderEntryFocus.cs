/*
 * An entry whose focus is driven by bindings. Setting TryFocus to true calls Focus, and losing
 * focus runs UnfocusCommand with UnfocusCommandParameter when the command allows it.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SafetyProduct.Audits.Extensions
{
    public class BorderEntryFocus : CustomBorderEntry
    {
        /// <summary>
        /// Only a change to true focuses. Setting true again while it is already true raises no
        /// change, so a binding must reset it to false before it can focus again.
        /// </summary>
        public static readonly BindableProperty TryFocusProperty = BindableProperty.Create(nameof(TryFocus), typeof(bool), typeof(BorderEntryFocus), false,
            propertyChanged: (b, o, n) => { if ((bool)n) ((BorderEntryFocus)b).Focus(); });
        public static readonly BindableProperty UnfocusCommandProperty = BindableProperty.Create(nameof(UnfocusCommand), typeof(ICommand), typeof(BorderEntryFocus));
        public static readonly BindableProperty UnfocusCommandParameterProperty = BindableProperty.Create(nameof(UnfocusCommandParameter), typeof(object), typeof(BorderEntryFocus));

        public BorderEntryFocus()
        {
            Unfocused += (s, e) =>
            {
                // A null command, or CanExecute returning false, leaves the unfocus with no
                // effect.
                if (UnfocusCommand?.CanExecute(UnfocusCommandParameter) == true) UnfocusCommand.Execute(UnfocusCommandParameter);
            };
        }

        public bool TryFocus { get => (bool)GetValue(TryFocusProperty); set => SetValue(TryFocusProperty, value); }
        public ICommand UnfocusCommand { get => (ICommand)GetValue(UnfocusCommandProperty); set => SetValue(UnfocusCommandProperty, value); }
        public object UnfocusCommandParameter { get => GetValue(UnfocusCommandParameterProperty); set => SetValue(UnfocusCommandParameterProperty, value); }
    }
}
