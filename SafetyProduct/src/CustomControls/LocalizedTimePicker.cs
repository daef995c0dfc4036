/*
 * Time picker with a two-way IsValid flag that becomes true whenever Time changes. It also carries
 * bindable OK and Cancel captions and an AnswerTypeModel slot, all of which this class only
 * stores.
 */
using SafetyProduct.Models.DomainModels.Audit;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class LocalizedTimePicker : TimePicker
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(LocalizedTimePicker), false, BindingMode.TwoWay);
        public static readonly BindableProperty AnswerTypeModelForValidationProperty = BindableProperty.Create(nameof(AnswerTypeModelForValidation), typeof(AnswerTypeModel), typeof(LocalizedTimePicker));
        /// <summary>
        /// The captions "OK" and "Cancel" apply until a binding or setter supplies other text.
        /// </summary>
        public static readonly BindableProperty PositiveActionTextProperty = BindableProperty.Create(nameof(PositiveActionText), typeof(string), typeof(LocalizedTimePicker), "OK");
        public static readonly BindableProperty NegativeActionTextProperty = BindableProperty.Create(nameof(NegativeActionText), typeof(string), typeof(LocalizedTimePicker), "Cancel");

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public AnswerTypeModel AnswerTypeModelForValidation { get => (AnswerTypeModel)GetValue(AnswerTypeModelForValidationProperty); set => SetValue(AnswerTypeModelForValidationProperty, value); }
        public string PositiveActionText { get => (string)GetValue(PositiveActionTextProperty); set => SetValue(PositiveActionTextProperty, value); }
        public string NegativeActionText { get => (string)GetValue(NegativeActionTextProperty); set => SetValue(NegativeActionTextProperty, value); }

        /// <summary>
        /// Every bindable property change arrives here by name. Comparing with nameof(Time)
        /// therefore catches user picks and also programmatic or binding-driven changes to Time.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Setting IsValid comes back into this override under IsValid's own name, which fails
            // the check, so the call does not recurse.
            if (propertyName == nameof(Time)) IsValid = true;
        }
    }
}
