/*
 * Phone input made of a tappable country control and a telephone entry, which validates the number
 * with libphonenumber whenever the text or the country changes. Validation puts the calling code
 * in front of the typed text, stores the parsed PhoneNumber and sets the two-way IsValid flag.
 * Picking a country is left to TapOnCountryControlCommand.
 */
using System;
using System.Windows.Input;
using PhoneNumbers;
using SafetyProduct.CustomControls.CountrySelectionControl;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class ChooseCountryWithPhoneNumberControl : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ChooseCountryWithPhoneNumberControl), string.Empty, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ChooseCountryWithPhoneNumberControl)b).OnTextChanged());
        public static readonly BindableProperty CountryProperty = BindableProperty.Create(nameof(Country), typeof(CountryModel), typeof(ChooseCountryWithPhoneNumberControl), null,
            propertyChanged: (b, o, n) => ((ChooseCountryWithPhoneNumberControl)b).OnCountryChanged());
        /// <summary>
        /// Set on every validation; it is null when input is missing or parsing fails.
        /// </summary>
        public static readonly BindableProperty PhoneObjectProperty = BindableProperty.Create(nameof(PhoneObject), typeof(PhoneNumber), typeof(ChooseCountryWithPhoneNumberControl));
        /// <summary>
        /// Two-way, so a bound view model receives the result; it stays false until both a country
        /// and text are present.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ChooseCountryWithPhoneNumberControl), false, BindingMode.TwoWay);
        public static readonly BindableProperty TapOnCountryControlCommandProperty = BindableProperty.Create(nameof(TapOnCountryControlCommand), typeof(ICommand), typeof(ChooseCountryWithPhoneNumberControl));

        readonly CountryControl _countryControl = new CountryControl { VerticalOptions = LayoutOptions.Center };

        public event EventHandler TextChanged;

        public ChooseCountryWithPhoneNumberControl()
        {
            var entry = new Entry { Keyboard = Keyboard.Telephone, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
            entry.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
            // The entry is bound to this control's own Text, so typing goes through the property
            // callback and raises TextChanged.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _countryControl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (TapOnCountryControlCommand?.CanExecute(null) == true) TapOnCountryControlCommand.Execute(null);
                })
            });
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10, Children = { _countryControl, entry } };
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public CountryModel Country { get => (CountryModel)GetValue(CountryProperty); set => SetValue(CountryProperty, value); }
        public PhoneNumber PhoneObject { get => (PhoneNumber)GetValue(PhoneObjectProperty); set => SetValue(PhoneObjectProperty, value); }
        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public ICommand TapOnCountryControlCommand { get => (ICommand)GetValue(TapOnCountryControlCommandProperty); set => SetValue(TapOnCountryControlCommandProperty, value); }

        /// <summary>
        /// Validates before raising TextChanged, so listeners see the current PhoneObject and
        /// IsValid.
        /// </summary>
        void OnTextChanged()
        {
            Validate();
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnCountryChanged()
        {
            // The visible control gets the new country before the existing text is revalidated
            // against it.
            _countryControl.Country = Country;
            Validate();
        }

        void Validate()
        {
            PhoneNumber phone = null;
            var util = PhoneNumberUtil.GetInstance();
            // No country or blank text skips parsing, which leaves PhoneObject null and IsValid
            // false.
            if (Country != null && !string.IsNullOrWhiteSpace(Text))
            {
                // The text is treated as the national part, so code 44 with text 7911123456 parses
                // "+447911123456"; because of the leading plus, the calling code decides the
                // region.
                try { phone = util.ParseAndKeepRawInput("+" + Country.CountryCode + Text, Country.TwoLetterISORegionName?.ToUpperInvariant()); }
                catch (NumberParseException) { }
            }
            PhoneObject = phone;
            // IsPossibleNumber checks length plausibility rather than full validity.
            IsValid = phone != null && util.IsPossibleNumber(phone);
        }
    }
}
