/*
 * Builds the list cell for one yes/no audit question: a two-column grid holding the question text
 * and a pair of checkboxes. Every binding names a path, so the cell shows data from whatever item
 * it is bound to. Both checkboxes read the same Question.BoolResponse value, and both route a
 * selection to the item's ShowConfirmPopupCommand.
 */
using System;
using SafetyProduct.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage: ContentPage
    {
        private ViewCell CreateQuestionCell()
        {
            var grid = new Grid
            {
                Padding = (Thickness)GetStaticResource("StandardCellPadding"),
                ColumnSpacing = 0d,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The grid's visibility follows IsSelectAll through the converter resource named
            // boolInverseConverter, the same one the no checkbox applies to BoolResponse.
            grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelectAll")
            {
                Converter = (IValueConverter)GetStaticResource("boolInverseConverter")
            });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The fixed 80-unit column has room for the checkbox row: 25 + 11 spacing + 25 + 6
            // right margin = 67 units.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var questionLabel = new Label
            {
                FontSize = 14d,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The star column lets the word-wrapped question take all width left over by the
            // 80-unit column.
            questionLabel.SetBinding(Label.TextProperty, new Binding("QuestionText"));
            questionLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            Grid.SetColumn(questionLabel, 0);
            grid.Children.Add(questionLabel);

            var checkboxLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0d, 0d, 6d, 0d),
                HorizontalOptions = LayoutOptions.End,
                Spacing = 11d
            };
            Grid.SetColumn(checkboxLayout, 1);

            var yesCheckbox = new CheckboxViewWithAdditionalBehaviour
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 25d,
                WidthRequest = 25d
            };
            yesCheckbox.SetBinding(CheckboxViewWithAdditionalBehaviour.ItemSelectedCommandProperty, new Binding("ShowConfirmPopupCommand"));
            // If BoolResponse is null, the binding supplies the TargetNullValue instead of passing
            // null to IsChecked.
            yesCheckbox.SetBinding(CheckboxViewWithAdditionalBehaviour.IsCheckedProperty, new Binding("Question.BoolResponse")
            {
                TargetNullValue = "False"
            });
            checkboxLayout.Children.Add(yesCheckbox);

            var noCheckbox = new CheckboxViewWithAdditionalBehaviour
            {
                HeightRequest = 25d,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25d
            };
            noCheckbox.SetBinding(CheckboxViewWithAdditionalBehaviour.ItemSelectedCommandProperty, new Binding("ShowConfirmPopupCommand"));
            // Routing the shared value through the converter lets one BoolResponse field drive
            // both boxes. Neither box stores its own answer.
            noCheckbox.SetBinding(CheckboxViewWithAdditionalBehaviour.IsCheckedProperty, new Binding("Question.BoolResponse")
            {
                Converter = (IValueConverter)GetStaticResource("boolInverseConverter"),
                TargetNullValue = "False"
            });
            checkboxLayout.Children.Add(noCheckbox);

            grid.Children.Add(checkboxLayout);

            // The grid is wrapped in a ViewCell so list items can use it. Each call builds a new
            // set of views.
            return new ViewCell { View = grid };
        }
    }
}
