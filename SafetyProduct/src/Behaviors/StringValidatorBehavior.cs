/*
 * Checks audit-question text against the question's validation rules. It truncates text to
 * MaxLength, and treats text as valid when it is empty, has no mask, or has exactly the mask's
 * length.
 */
using SafetyProduct.Legacy.Data.Audit;
using Xamarin.Forms;

namespace SafetyProduct.Behaviors
{
    public class StringValidatorBehavior : Behavior<InputView>
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(StringValidatorBehavior), true, BindingMode.TwoWay);

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += HandleTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            var input = (InputView)sender;
            var text = e.NewTextValue ?? string.Empty;
            var rules = (input.BindingContext as AuditQuestion)?.AnswerTypeModelForValidation;
            // With no rules, or a MaxLength that is null or 0, nothing is cut. With MaxLength 5,
            // "abcdefg" becomes "abcde", and setting Text re-raises TextChanged to validate it.
            if (rules?.MaxLength > 0 && text.Length > rules.MaxLength)
            {
                input.Text = text.Substring(0, rules.MaxLength.Value);
                return;
            }

            // Only the length is compared to the mask, not the characters. With mask "###-##",
            // "123-45" is valid and "123" is not.
            IsValid = text.Length == 0 || string.IsNullOrEmpty(rules?.Mask) || text.Length == rules.Mask.Length;
            input.TextColor = IsValid ? App.LookupColor("BlueTextColor") : Color.Red;
        }
    }
}
