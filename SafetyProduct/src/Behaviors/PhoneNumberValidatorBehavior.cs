/*
 * Limits a phone entry to digits, "+", "(", ")", "-" and space, then asks libphonenumber whether
 * the text is a possible number. IsValid starts false, and the text turns red only when it is
 * non-empty and invalid.
 */
using System.Linq;
using PhoneNumbers;
using Xamarin.Forms;

namespace SafetyProduct.Behaviors
{
    public class PhoneNumberValidatorBehavior : Behavior<InputView>
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(PhoneNumberValidatorBehavior), false, BindingMode.TwoWay);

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
            var allowed = new string(text.Where(c => char.IsDigit(c) || "+()- ".IndexOf(c) >= 0).ToArray());
            if (allowed != text)
            {
                input.Text = allowed;
                return;
            }

            var util = PhoneNumberUtil.GetInstance();
            // Text starting with "+" is parsed by its own country code and any other text with
            // region "US". Empty or unparseable text throws NumberParseException, which makes it
            // invalid.
            try { IsValid = util.IsPossibleNumber(util.Parse(text, text.StartsWith("+") ? null : "US")); }
            catch (NumberParseException) { IsValid = false; }
            // Empty text stays in the normal colour even though IsValid is false.
            input.TextColor = IsValid || text.Length == 0 ? App.LookupColor("BlueTextColor") : Color.Red;
        }
    }
}
