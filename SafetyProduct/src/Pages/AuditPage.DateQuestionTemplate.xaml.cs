/*
 * Builds the list cell for date-type audit questions: a two-column grid with the question text on
 * the left and, on the right, a date picker next to a clear button. The grid's binding context is
 * narrowed to the row's Question object, so every binding below resolves against that question.
 * Colors and the label style come from dynamic resources, so resource changes reach the cell
 * without rebuilding it.
 */
using SafetyProduct.CustomControls;
using Xamarin.Forms;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private sealed partial class AuditQuestionTemplate
        {
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                // The star column gives the question text whatever width the auto column leaves
                // after sizing to the picker and button.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{Width = GridLength.Star},
                        new ColumnDefinition{Width = GridLength.Auto}
                    }
                };
                // Padding is applied only when the resource exists and is a Thickness; otherwise
                // the grid keeps its default padding and no exception is raised.
                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue("StandardCellPadding", out var padding)
                    && padding is Thickness thickness)
                {
                    grid.Padding = thickness;
                }
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");
                grid.SetBinding(BindableObject.BindingContextProperty, new Binding("Question"));

                //Question
                var questionLabel = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn(questionLabel, 0);
                questionLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
                questionLabel.SetBinding(Label.TextProperty, new Binding("Text"));
                grid.Children.Add(questionLabel);

                var answerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                };
                Grid.SetColumn(answerLayout, 1);

                var datePicker = new LocalizedDatePicker
                {
                    FontSize = 16,
                    HeightRequest = 45,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                // Two-way, so a date the user picks is written back to the question's
                // DateResponse.
                datePicker.SetBinding(DatePicker.DateProperty, new Binding("DateResponse", BindingMode.TwoWay));
                datePicker.SetBinding(DatePicker.FormatProperty, new Binding("FormattedTemplate"));
                // Two-way so the picker's validity flag and the question's IsValidDate stay in
                // sync in both directions.
                datePicker.SetBinding(LocalizedDatePicker.IsValidProperty, new Binding("IsValidDate", BindingMode.TwoWay));
                datePicker.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
                answerLayout.Children.Add(datePicker);

                var clearButton = new ImageButton
                {
                    Padding = new Thickness(14),
                    HeightRequest = 45,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 45,
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = "red_del",
                };
                clearButton.SetBinding(ImageButton.CommandProperty, new Binding("ClearDateCommand"));
                // "." passes the current binding context, the inherited Question, so
                // ClearDateCommand knows which question's date to clear.
                clearButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                answerLayout.Children.Add(clearButton);

                grid.Children.Add(answerLayout);

                cell.View = grid;
                return cell;
            }
        }
    }
}
