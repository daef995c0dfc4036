/*
 * Builds the list-cell template for time questions: a grid with the question text on the left and,
 * on the right, a time picker next to a clear button. The grid's binding context is switched from
 * the list item to its Question property, and the label, picker and button inherit that context.
 * The picker writes the chosen time back to the question, and the button calls the question's
 * clear command with the question as its parameter.
 */
using SafetyProduct.Localization;
using System.IO;
using Xamarin.Forms;
using SafetyProduct.CustomControls;
using SafetyProduct.ViewModels;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private DataTemplate CreateTimeQuestionTemplate()
        {
            // The factory runs once for each cell the list creates, so each row gets its own grid,
            // picker and button instead of sharing controls.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    Padding = (Thickness)GetStaticResource("StandardCellPadding"),
                };
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");

                Binding bindQuestion = new() { Path = "Question" };
                // After this rebinding, the child bindings below (Text, FormattedTemplate,
                // IsValidTime, TimeSpanResponse, ClearTimeCommand) resolve against the question
                // object rather than the list item.
                grid.SetBinding(BindingContextProperty, bindQuestion);

                var label = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                label.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");

                label.SetBinding(Label.TextProperty, new Binding("Text"));
                Grid.SetColumn(label, 0);
                grid.Children.Add(label);

                var innerStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                };
                // Column 1 has Auto width, so the picker and button take only the width they need
                // and the star-sized column 0 gives the label the rest.
                Grid.SetColumn(innerStackLayout, 1);

                var picker = new LocalizedTimePicker
                {
                    FontSize = 16,
                    HeightRequest = 45,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                picker.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
                picker.SetBinding(TimePicker.FormatProperty, new Binding("FormattedTemplate"));
                picker.SetBinding(LocalizedTimePicker.IsValidProperty, new Binding("IsValidTime"));
                picker.SetBinding(LocalizedTimePicker.AnswerTypeModelForValidationProperty, new Binding("AnswerTypeModelForValidation"));
                // Two-way binding writes a picked time back to TimeSpanResponse, and a change to
                // that property in the model updates the picker.
                picker.SetBinding(TimePicker.TimeProperty, new Binding("TimeSpanResponse", BindingMode.TwoWay));
                innerStackLayout.Children.Add(picker);

                var imageButton = new ImageButton
                {
                    Padding = new(14),
                    HeightRequest = 45,
                    WidthRequest = 45,
                    BackgroundColor = Color.Transparent,
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = ImageSource.FromFile("red_del")
                };

                var viewModelBinding = new Binding("ClearTimeCommand");
                imageButton.SetBinding(ImageButton.CommandProperty, viewModelBinding);

                // The "." path passes the inherited binding context, which is the question, so the
                // command receives this row's question object.
                var bindingContextBinding = new Binding(".");
                imageButton.SetBinding(ImageButton.CommandParameterProperty, bindingContextBinding);

                innerStackLayout.Children.Add(imageButton);

                grid.Children.Add(innerStackLayout);

                return new ViewCell { View = grid };
            });
        }
    }
}
