/*
 * Checks a decimal typed into an Entry as it changes. It forces the expected separator and at most
 * two decimals, then sets the read-only IsValid against MinValue and MaxValue. It passes the
 * result to a bound AuditQuestion and colors the text red when the value is invalid.
 */
using System;
using System.Globalization;
using SafetyProduct.Resources;
using SafetyProduct.Legacy.Data.Audit;
using Xamarin.Forms;


namespace SafetyProduct.Behaviors
{
	public class UnitsValidatorBehavior : Behavior<Entry>
	{
		#region Bindable Properties
		/// <summary>
		/// Created read-only, so only this behavior can set IsValid through the key, while bindings
		/// read it through IsValidProperty.
		/// </summary>
		private static readonly BindablePropertyKey IsValidPropertyKey
			= BindableProperty.CreateReadOnly("IsValid", typeof(bool), typeof(UnitsValidatorBehavior), false);

		public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;
		#endregion
		/// <summary>
		/// Both bounds are strings, parsed with the invariant culture on every text change; a bound
		/// that fails to parse counts as 0.
		/// </summary>
		public string MinValue { get; set; } = "0";
		public string MaxValue { get; set; } = "9999999.99";

		public bool IsValid
		{
			get { return (bool)GetValue(IsValidProperty); }
			private set { SetValue(IsValidPropertyKey, value); }
		}

		/// <inheritdoc />
		protected override void OnAttachedTo(Entry bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.TextChanged += HandleTextChanged;
		}

		/// <inheritdoc />
		protected override void OnDetachingFrom(Entry bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.TextChanged -= HandleTextChanged;
		}

		void HandleTextChanged(object sender, TextChangedEventArgs e)
		{
			// Validity is judged on this trimmed copy of the new text, taken before any rewrite
			// below. Setting Entry.Text raises TextChanged again, so the handler re-runs on the
			// rewritten text.
			string trimmedText = e.NewTextValue.Trim();
			if (e.NewTextValue.Contains(LocalizationStrings.IncorrectCorrectCurrencySeparatorForCulture))
				((Entry)sender).Text = e.NewTextValue.Replace(LocalizationStrings.IncorrectCorrectCurrencySeparatorForCulture, LocalizationStrings.CorrectCurrencySeparatorForCulture);

			// Cuts the text to two digits after the separator. For "12.345" with "." the separator
			// sits at index 2, and 6-1-2=3 exceeds 2, so Substring(0,5) gives "12.34".
			if ((e.NewTextValue.Contains(LocalizationStrings.CorrectCurrencySeparatorForCulture)) && ((e.NewTextValue.Length - 1 - e.NewTextValue.IndexOf(LocalizationStrings.CorrectCurrencySeparatorForCulture)) > 2))
			{
				var updatedString = e.NewTextValue.Substring(0, e.NewTextValue.IndexOf(LocalizationStrings.CorrectCurrencySeparatorForCulture) + 2 + 1);
				((Entry)sender).Text = updatedString;
				((Entry)sender).SelectionLength = updatedString.Length;
			}

			decimal.TryParse(MinValue, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal decimalMin);
			decimal.TryParse(MaxValue, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal decimalMax);


			IsValid = decimal.TryParse(trimmedText, NumberStyles.Number, CultureInfo.DefaultThreadCurrentCulture, out decimal parsedTo)
				&& parsedTo >= decimalMin && parsedTo <= decimalMax;

			// DecimalResponse changes only when the current Entry text parses as currency, so a
			// failed parse keeps the question's previous value.
			if (((Entry)sender).BindingContext is AuditQuestion q)
			{
				q.IsValidUnits = IsValid;
				if (decimal.TryParse(((Entry)sender).Text, NumberStyles.Currency, CultureInfo.DefaultThreadCurrentCulture, out decimal parcedValue))
				{
					q.DecimalResponse = parcedValue;
				}
			}
			((Entry)sender).TextColor = IsValid ? App.LookupColor("BlueTextColor") : Color.Red;
		}
	}
}
