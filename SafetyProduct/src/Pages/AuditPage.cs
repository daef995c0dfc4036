/*
 * Builds, in code, a list cell for a question answered with a decimal number: a three-column grid
 * holding the question text, a numeric entry and a unit label. The grid rebinds its context to the
 * item's Question, so every child binding below resolves against that question. Static resources
 * are looked up on the page before the application.
 */
#pragma warning disable CS0234
#pragma warning disable CS1574

using SafetyProduct.Behaviors;
using SafetyProduct.CustomControls;
using SafetyProduct.Helpers.UI.Effects;
using Xamarin.Forms;

namespace SafetyProduct.Pages {
	public partial class AuditPage : global::Xamarin.Forms.ContentPage {
		/// <summary>
		/// Page resources win over application resources with the same key; a key found in neither
		/// is left to the application dictionary's indexer, which throws.
		/// </summary>
		private object GetStaticResource(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		private ViewCell LoadDecimalQuestionCell() {
			var grid = new Grid();
			grid.Padding = (Thickness)GetStaticResource("StandardCellPadding");
			grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");
			grid.SetBinding(BindableObject.BindingContextProperty, "Question");
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			// The entry column is fixed at 115 units and the unit column at 38, so the question
			// column gets whatever width remains after those 153.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(115) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(38) });

			var questionLabel = new Label();
			Grid.SetColumn(questionLabel, 0);
			questionLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
			questionLabel.FontSize = 14;
			questionLabel.SetBinding(Label.TextProperty, "Text");
			questionLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
			questionLabel.VerticalOptions = LayoutOptions.Center;
			grid.Children.Add(questionLabel);

			var responseEntry = new SYLARIACurrencyEntry();
			Grid.SetColumn(responseEntry, 1);
			responseEntry.Keyboard = Keyboard.Numeric;
			// Entry text is bound two ways, so typed text reaches DecimalResponse only in the form
			// the converter turns it into.
			responseEntry.SetBinding(Entry.TextProperty, new Binding("DecimalResponse",
				converter: (IValueConverter)GetStaticResource("DecimalToStringWithSignDigitConverter")));
			responseEntry.SetBinding(Entry.PlaceholderProperty, "PlaceholderForText");
			responseEntry.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
			responseEntry.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
			responseEntry.SetBinding(Element.AutomationIdProperty, "UnitType");
			// Every text change also reaches Entry_OnTextChanged, alongside the validator behavior
			// added below.
			responseEntry.TextChanged += Entry_OnTextChanged;
			responseEntry.HorizontalTextAlignment = TextAlignment.Center;
			responseEntry.VerticalOptions = LayoutOptions.Center;
			responseEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
			responseEntry.Effects.Add(new ToolbarEntryEffect());
			responseEntry.Behaviors.Add(new CurrencyValidatorBehavior());
			grid.Children.Add(responseEntry);

			var unitLabel = new Label();
			Grid.SetColumn(unitLabel, 2);
			unitLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
			unitLabel.VerticalOptions = LayoutOptions.Center;
			unitLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
			unitLabel.LineBreakMode = LineBreakMode.WordWrap;
			unitLabel.HorizontalOptions = LayoutOptions.Start;
			unitLabel.HorizontalTextAlignment = TextAlignment.Start;
			// When HasUnitType is false the label is hidden, but its 38-unit column still takes up
			// space.
			unitLabel.SetBinding(VisualElement.IsVisibleProperty, "HasUnitType");
			unitLabel.SetBinding(Label.TextProperty, "QuestionUnitTypeText");
			grid.Children.Add(unitLabel);

			return new ViewCell { View = grid };
		}
	}
}
