/*
 * Filters an input down to digits, with an optional leading minus. It then checks that the text
 * parses as an int inside MinValue..MaxValue, and pushes the result to IsValid, to an audit
 * question or contractor work item in the binding context, and to the text colour. Validate reruns
 * the same check on the current text.
 */
using System.Linq;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Forms;

namespace SafetyProduct.Behaviors
{
    public class IntegerValidatorBehavior : Behavior<InputView>, IInputValidatorBehavior
    {
        /// <summary>
        /// Passes the current text as both the old and new value, so the text-changed path runs
        /// without any edit.
        /// </summary>
        public void Validate(InputView input) => HandleTextChanged(input, new TextChangedEventArgs(input.Text, input.Text));

        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(IntegerValidatorBehavior), true, BindingMode.TwoWay);

        public bool IsCanBeNegative { get; set; } = true;
        public int MinValue { get; set; } = int.MinValue;
        public int MaxValue { get; set; } = int.MaxValue;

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
            var text = e.NewTextValue?.Trim() ?? string.Empty;
            // A minus is kept only at index 0 and only when negatives are allowed. For example,
            // "12a-3" becomes "123", and "-5" stays when IsCanBeNegative is true.
            var allowed = new string(text.Where((c, i) => char.IsDigit(c) || (c == '-' && i == 0 && IsCanBeNegative)).ToArray());
            if (allowed != text)
            {
                // Writing Text raises TextChanged again, and that pass validates the filtered
                // text, so this pass stops here.
                input.Text = allowed;
                return;
            }

            // Empty text counts as valid. A lone "-" or an overflowing value such as "99999999999"
            // fails TryParse and is marked invalid.
            IsValid = text.Length == 0 || (int.TryParse(text, out var value) && value >= MinValue && value <= MaxValue);
            if (input.BindingContext is AuditQuestion question) question.IsValidUnits = IsValid;
            if (input.BindingContext is ContractorWorkItemViewModel contractorWork) contractorWork.WorkItemModel.IsValidIntValue = IsValid;
            input.TextColor = IsValid ? App.LookupColor("BlueTextColor") : Color.Red;
        }
    }
}
