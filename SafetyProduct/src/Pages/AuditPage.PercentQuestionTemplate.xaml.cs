/*
 * Builds the list cell template that audit percent questions use: a question label, a numeric
 * entry for values from 0 to 100, and a fixed "%" sign. The template's factory makes a new grid
 * for each cell. It rebinds the grid to the item's Question, so every child binding reads from
 * that question object. The entry's text changes are passed to the page's Entry_OnTextChanged
 * handler.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyProduct.Resources;
using SafetyProduct.Behaviors;
using SafetyProduct.CustomControls;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private DataTemplate CreatePercentQuestionTemplate()
        {
            // The lambda runs once for each cell the list creates, so each cell gets its own
            // controls and its own event subscription.
            return new DataTemplate(() => {
                Grid grid = new Grid()
                {
                    Padding = (Thickness)FindStaticResource("StandardCellPadding")
                };
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");
                // Rebinding here means "Text", "DecimalResponse" and "PlaceholderForText" below
                // resolve against the question, not the list item itself.
                grid.SetBinding(BindableObject.BindingContextProperty, new Binding("Question"));
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Columns 1 and 2 have fixed widths of 115 and 38, so column 0 takes whatever
                // width is left for the wrapping question text.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(115, GridUnitType.Absolute) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(38, GridUnitType.Absolute) });

                Label questionLabel = new Label()
                {
                    FontSize = 14,
                };
                Grid.SetColumn(questionLabel, 0);
                questionLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");

                questionLabel.SetBinding(Label.TextProperty, new Binding("Text"));
                questionLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                questionLabel.VerticalOptions = LayoutOptions.Center;

                grid.Children.Add(questionLabel);

                // The validator rejects negative values and keeps input between 0 and 100.0.
                // MaxLength 6 still allows a value such as "100.00".
                SYLARIACurrencyEntry value = new SYLARIACurrencyEntry
                {
                    Keyboard = Keyboard.Numeric,
                    Behaviors = { new CurrencyValidatorBehavior { IsCanBeNegative = false, MinValue = "0", MaxValue = "100.0" } },
                    MaxLength = 6,
                    FontSize = 14,
                    HeightRequest = 45,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(value, 1);
                value.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
                value.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");

                // Entry.Text binds two-way by default, so typed text goes back through the
                // converter into DecimalResponse.
                value.SetBinding(Entry.TextProperty, new Binding("DecimalResponse", converter: (IValueConverter)FindStaticResource("DecimalToStringWithSignDigitConverter")));
                value.SetBinding(Entry.PlaceholderProperty, new Binding("PlaceholderForText"));

                value.TextChanged += Entry_OnTextChanged;

                grid.Children.Add(value);

                Label multiplier = new Label()
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "%"
                };
                Grid.SetColumn(multiplier, 2);
                multiplier.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");

                grid.Children.Add(multiplier);

                // Wrapping the grid in a ViewCell is what lets it be used as a list row.
                return new ViewCell { View = grid };
            });
        }
    }
}
