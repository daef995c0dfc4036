/*
 * Checks numeric text typed into a Xamarin.Forms input against a numeric range and writes the
 * outcome to a bindable IsValid flag and to whichever audit question or contractor work item is
 * the input's binding context. Each text change runs one handler, which first captures that
 * context object. It then adjusts the sign, the MaxLength and the decimal digits, picks min and
 * max bounds, parses the text and sets IsValid. Finally it pushes the validity, an alert message
 * and the text color back to the context. Validate runs the same handler on demand, without a text
 * change.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Essentials;

namespace SafetyProduct.Behaviors
{
    public class CurrencyValidatorBehavior : Behavior<InputView>, IInputValidatorBehavior
    {
        /// <summary>
        /// Passes the current text as both old and new value, so the full check runs once against
        /// what is already in the input.
        /// </summary>
        public void Validate(InputView input) => HandleTextChanged(input, new TextChangedEventArgs(input.Text, input.Text));

        #region Fields

        /// <summary>
        /// Taken from the first binding context that is an AuditQuestion and then kept, so later
        /// context changes do not replace it.
        /// </summary>
        private AuditQuestion _questionObj;
        private ContractorWorkItemViewModel _contractorWork;
        
        /// <summary>
        /// Written on every handler run and then used for the range check and the alert message.
        /// </summary>
        private decimal _minValue;
        private decimal _maxValue;

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Overwritten by SetNoNegativeTypes on every text change once a question is captured, so a
        /// value set in XAML holds only when there is no question.
        /// </summary>
        public bool IsCanBeNegative { get; set; } = true;

        /// <summary>
        /// Parsed with the invariant culture as the default bounds; their string lengths (16
        /// characters for the defaults) also serve as fallback MaxLength caps.
        /// </summary>
        public string MinValue { get; set; } = "-9999999999999.99";
        public string MaxValue { get; set; } = "9999999999999.99";

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        #endregion

        /// <summary>
        /// Defaults to false and binds two-way, so a bound view-model property receives each result
        /// the handler assigns.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create("IsValid", typeof(bool), typeof(CurrencyValidatorBehavior), false, BindingMode.TwoWay);

        #region Methods

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += HandleTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= HandleTextChanged;
        }

        /// <summary>
        /// The order matters: capture the context, settle whether negatives are allowed, fix up the
        /// text and length, choose bounds, then validate and report.
        /// </summary>
        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            var context = ((InputView)sender).BindingContext;
            
            // Runs before the null-text check, so even a cleared input can supply the context
            // object.
            if (_questionObj == null)
                _questionObj = context as AuditQuestion;
            
            if (context as ContractorWorkItemViewModel != null && _contractorWork == null)
                _contractorWork = context as ContractorWorkItemViewModel;
            
            // A null text counts as valid and is reported as empty, which also resets a contractor
            // work item's percent.
            if (e.NewTextValue is null)
            {
                IsValid = true;
                SetIsValidValues(string.Empty);
                return;
            }

            // Runs before the sign checks below, so IsCanBeNegative matches the current question's
            // unit and limits.
            SetNoNegativeTypes();

            var text = e.NewTextValue?.Trim() ?? string.Empty;

            // With negatives not allowed, a trailing minus reverts the input to its previous text
            // and ends this run.
            if (text?.Length > 0 && text[text.Length - 1] == '-' && !IsCanBeNegative)
            {
                ((InputView)sender).Text = e.OldTextValue;
                return;
            }
            
            // A minus anywhere else is stripped from the control's text, but the checks below
            // still use the local text read before the strip.
            if (text.Contains("-") && !IsCanBeNegative)
            {
                //remove the wrong character
                ((InputView)sender).Text = text.Replace("-", String.Empty);
            }
            
            // For formatted answers with a configured MaxLength, the cap grows by one for a
            // separator or a sign and by two for both. For example, MaxLength 10 gives 10 for
            // "123", 11 for "12.5" or "-123", and 12 for "-12.5". Each branch assigns only when
            // the cap differs, so a repeated run does not set it again.
            if ((_questionObj != null 
                 && _questionObj.AnswerTypeModelForValidation?.MaxLength != null) 
                && _questionObj.SubCategoryType == EAuditSubCategoryType.FormattedAnswer
                && _questionObj.AnswerTypeModelForValidation != null 
                && (text.Contains(',') || text.Contains('.')) 
                && !text.Contains('-') && ((InputView)sender).MaxLength != _questionObj.AnswerTypeModelForValidation.MaxLength + 1)
            {
                ((InputView)sender).MaxLength = (int)_questionObj.AnswerTypeModelForValidation.MaxLength + 1;
            }
            else if ((_questionObj != null 
                      && _questionObj.AnswerTypeModelForValidation?.MaxLength != null) 
                     && _questionObj.SubCategoryType == EAuditSubCategoryType.FormattedAnswer
                     && _questionObj.AnswerTypeModelForValidation != null 
                     && (!text.Contains(',') && !text.Contains('.')) 
                     && (!text.Contains('-') && ((InputView)sender).MaxLength != _questionObj.AnswerTypeModelForValidation.MaxLength))
            {
                ((InputView) sender).MaxLength = (int) _questionObj.AnswerTypeModelForValidation.MaxLength;
            }
            else if ((_questionObj != null 
                      && _questionObj.AnswerTypeModelForValidation?.MaxLength != null) 
                     && _questionObj.SubCategoryType == EAuditSubCategoryType.FormattedAnswer
                     && _questionObj.AnswerTypeModelForValidation != null 
                     && (text.Contains(',') || text.Contains('.')) 
                     && (text.Contains('-') && ((InputView)sender).MaxLength != _questionObj.AnswerTypeModelForValidation.MaxLength + 2))
            {
                ((InputView)sender).MaxLength = (int)_questionObj.AnswerTypeModelForValidation.MaxLength + 2;
            }
            else if ((_questionObj != null 
                      && _questionObj.AnswerTypeModelForValidation?.MaxLength != null) 
                     && _questionObj.SubCategoryType == EAuditSubCategoryType.FormattedAnswer
                     && _questionObj.AnswerTypeModelForValidation != null 
                     && (!text.Contains(',') && !text.Contains('.')) 
                     && text.Contains('-') && ((InputView)sender).MaxLength != _questionObj.AnswerTypeModelForValidation.MaxLength + 1)
            {
                ((InputView)sender).MaxLength = (int)_questionObj.AnswerTypeModelForValidation.MaxLength + 1;
            }
            
            // hardcoded MaxTextLength fallback
            else if (text.Length > MaxValue.Length && !text.Contains(',') 
                                                   && !text.Contains('.') 
                                                   && !text.Contains('-') 
                                                   && ((InputView)sender).MaxLength != MaxValue.Length)
            {
                ((InputView)sender).MaxLength = MaxValue.Length;
            }
            //with '-'
            else if (text.Length - 1 > MaxValue.Length && !text.Contains(',') 
                                                       && !text.Contains('.')
                                                       && text.Contains('-')
                                                       && ((InputView)sender).MaxLength != MaxValue.Length + 1)
            {
                ((InputView)sender).MaxLength = MaxValue.Length + 1;
            }
            //with decimal
            else if (text.Length - 2 > MinValue.Length && (text.Contains(',') || text.Contains('.'))
                                                       && text.Contains('-')
                                                       && ((InputView)sender).MaxLength != MinValue.Length + 2)
            {
                ((InputView)sender).MaxLength = MaxValue.Length + 2;
            }
            else if (text.Length - 1 > MaxValue.Length && (text.Contains(',') || text.Contains('.'))
                                                       && !text.Contains('-')
                                                       && ((InputView)sender).MaxLength != MaxValue.Length + 1)
            {
                ((InputView)sender).MaxLength = MaxValue.Length + 1;
            }

            // Replaces the culture's other separator with the expected one in the control. The
            // local text keeps the original separator for the checks that follow.
            if (text.Contains(LocalizationStrings.IncorrectCorrectCurrencySeparatorForCulture))
            {
                ((InputView) sender).Text = text?.Replace(LocalizationStrings.IncorrectCorrectCurrencySeparatorForCulture,
                    LocalizationStrings.CorrectCurrencySeparatorForCulture);
            }

            // Trims the fraction to the question's Digits. For "12.345" with the separator at
            // index 2 and Digits 2, lastDigits is 5 − 2 = 3. That exceeds 2, so lastIndex = 2 + 2
            // + 1 = 5 and the text becomes "12.34".
            if (text.Contains(LocalizationStrings.CorrectCurrencySeparatorForCulture))
            {
                var textLength = text.Length - 1;
                var indexOfSeparator = text?.IndexOf(LocalizationStrings.CorrectCurrencySeparatorForCulture);
                var lastDigits = textLength - indexOfSeparator;
                
                // Null when there is no question or no validation model, and then no trimming
                // happens.
                var digits = _questionObj?.AnswerTypeModelForValidation?.Digits;

                if (lastDigits > digits && digits != null && lastDigits != null)
                {
                    var fullText = text;
                    var startIndex = 0;
                    var indexOf = text.IndexOf(LocalizationStrings.CorrectCurrencySeparatorForCulture);
                    var lastIndex = indexOf + (int)_questionObj?.AnswerTypeModelForValidation?.Digits + 1;
                    var resultText = fullText.Substring(startIndex, lastIndex);
                    
                    ((InputView)sender).Text = resultText;
                }
            }
            
            // Configured limits take precedence. A missing side falls back to the MinValue or
            // MaxValue string, and both sides go through an invariant-culture string so one parse
            // path handles them.
            if (_questionObj?.SubCategoryType == EAuditSubCategoryType.FormattedAnswer 
                && _questionObj.AnswerTypeModelForValidation != null 
                && (_questionObj.AnswerTypeModelForValidation.MaxValue.HasValue 
                    || _questionObj.AnswerTypeModelForValidation.MinValue.HasValue))
            {
                var minVal = _questionObj.AnswerTypeModelForValidation.MinValue.HasValue 
                    ? _questionObj.AnswerTypeModelForValidation.MinValue.Value.ToString(CultureInfo.InvariantCulture) : MinValue;
                var maxVal = _questionObj.AnswerTypeModelForValidation.MaxValue.HasValue
                    ? _questionObj.AnswerTypeModelForValidation.MaxValue.Value.ToString(CultureInfo.InvariantCulture) : MaxValue;
                
                decimal.TryParse(minVal, NumberStyles.Currency, CultureInfo.InvariantCulture, out _minValue);
                decimal.TryParse(maxVal, NumberStyles.Currency, CultureInfo.InvariantCulture, out _maxValue);
            }
            else
            {
                // Without configured limits the string defaults apply. Celsius and Fahrenheit
                // questions then replace only the lower bound with a fixed value for that unit.
                decimal.TryParse(MinValue, NumberStyles.Currency, CultureInfo.InvariantCulture, out _minValue);
                decimal.TryParse(MaxValue, NumberStyles.Currency, CultureInfo.InvariantCulture, out _maxValue);

                if (_questionObj?.UnitType == AuditUnitType.Celsius || _questionObj?.UnitType == AuditUnitType.Fahrenheit)
                {
                    decimal.TryParse(_questionObj?.UnitType == AuditUnitType.Celsius ? "-273.15" : "-459.67" ,
                        NumberStyles.Currency, CultureInfo.InvariantCulture, out _minValue);
                }
            }
            
            // Commas are turned into dots before the invariant parse, so "1,5" is read as 1.5.
            // Text that fails to parse, such as "abc", is invalid and leaves result at 0.
            IsValid =
                decimal.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture,
                    out decimal result) && result >= _minValue && result <= _maxValue;
            
            // Must follow the IsValid assignment, because the alert text and the stored validity
            // are both derived from it.
            SetAlertText(result, _minValue, _maxValue);
            SetIsValidValues(text);

            ((InputView)sender).TextColor = IsValid ? App.LookupColor("BlueTextColor") : Color.Red;
            
            // Runs last, so a valid value clears any message that an earlier invalid run left on
            // the question.
            ClearAlertValidation();
        }

        /// <summary>
        /// Sets a message only for an invalid value that lies outside the bounds, below the minimum
        /// or above the maximum. An invalid value that sits inside the range leaves the existing
        /// message unchanged.
        /// </summary>
        private void SetAlertText(decimal result, decimal minVal, decimal maxVal)
        {
            if (_questionObj != null)
            {
                if (!IsValid && result < minVal)
                {
                    _questionObj.AlertValidationText = string.Format(LocalizationStrings.MinTextAlertDigit,
                        _questionObj.Text,
                        minVal);
                }
                else if (!IsValid && result > maxVal)
                {
                    _questionObj.AlertValidationText = string.Format(LocalizationStrings.MaxTextAlertDigit,
                        _questionObj.Text,
                        maxVal);
                }
            }
        }

        /// <summary>
        /// Leaves the message untouched while the value is invalid, so the text from SetAlertText
        /// stays visible.
        /// </summary>
        private void ClearAlertValidation()
        {
            if (IsValid && _questionObj != null)
                _questionObj.AlertValidationText = string.Empty;
        }
        
        
        /// <summary>
        /// Writes the validity to whichever context objects were captured; a question and a work
        /// item can both receive it.
        /// </summary>
        private void SetIsValidValues(string enteredText)
        {
            if (_questionObj != null)
                _questionObj.IsValidUnits = IsValid;

            if (_contractorWork != null)
            {
                _contractorWork.WorkItemModel.IsValidDecimalValue = IsValid;
                // Empty input on a work item clears its percent and is treated as valid whatever
                // IsValid says.
                if (string.IsNullOrEmpty(enteredText))
                {
                    _contractorWork.WorkItemModel.FinishedPercent = null;
                    _contractorWork.WorkItemModel.IsValidDecimalValue = true;
                }
            }
        }

        /// <summary>
        /// Negatives are allowed for Celsius, Fahrenheit and Undefined units. A formatted answer
        /// can also allow them, depending on whether its minimum or maximum is negative or its
        /// minimum is absent. With no question captured the flag is left as it is.
        /// </summary>
        private void SetNoNegativeTypes()
        {
            if (_questionObj != null)
            {
                if ((_questionObj?.UnitType == AuditUnitType.Celsius ||
                     _questionObj?.UnitType == AuditUnitType.Fahrenheit ||
                     _questionObj?.UnitType == AuditUnitType.Undefined) 
                     || _questionObj?.SubCategoryType == EAuditSubCategoryType.FormattedAnswer
                     && _questionObj?.AnswerTypeModelForValidation != null 
                     && (_questionObj.AnswerTypeModelForValidation.MinValue.HasValue 
                         && _questionObj.AnswerTypeModelForValidation.MinValue.Value < 0 
                         || !_questionObj.AnswerTypeModelForValidation.MinValue.HasValue) 
                         || (_questionObj.AnswerTypeModelForValidation.MaxValue.HasValue 
                             && _questionObj.AnswerTypeModelForValidation.MaxValue.Value < 0))
                {
                    IsCanBeNegative = true;
                }
                else
                {
                    IsCanBeNegative = false;
                }
            }
        }
        
        #endregion
    }
}
