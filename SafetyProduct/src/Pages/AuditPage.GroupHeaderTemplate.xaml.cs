/*
 * Builds the header cell template for the audit page's grouped list. Each header is a dark blue
 * three-column grid holding an arrow image, a category name and a status image, with the name and
 * status bound through the header's Key. A transparent button laid over all three columns sends
 * taps to the page's HeaderSelectedCommand, passing the header's own binding context as the
 * parameter.
 */
using Xamarin.Forms;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs for each header cell created, so every header gets its own grid and
            // views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 1,
                    BackgroundColor = SafetyProduct.Resources.Colors.DarkBlue,
                    Padding = new Thickness(10, 0),
                    Margin = new Thickness(0, 1),
                    MinimumHeightRequest = 48,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The fixed 30 and 40 unit side columns frame the arrow and status icons, and the
                // star column gives the label all remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

                var headerArrowImage = new Image
                {
                    StyleId = "HeaderArrowImage",
                    Source = "header_arrow",
                    HeightRequest = 30,
                    WidthRequest = 30,
                    Margin = new Thickness(0, 5, 0, 0),
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(headerArrowImage, 0);
                grid.Children.Add(headerArrowImage);

                var categoryLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                // The header's binding context exposes Key, so the path reaches through Key to the
                // category's name.
                categoryLabel.SetBinding(Label.TextProperty, new Binding("Key.Category.Name"));
                Grid.SetColumn(categoryLabel, 1);
                grid.Children.Add(categoryLabel);

                var statusImage = new Image
                {
                    HeightRequest = 30,
                    WidthRequest = 30,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                statusImage.SetBinding(Image.SourceProperty, new Binding("Key.StatusImage"));
                Grid.SetColumn(statusImage, 2);
                grid.Children.Add(statusImage);

                // Transparent background and text keep the button invisible while it still catches
                // taps. Because it is added last, it sits on top of the other children.
                var headerButton = new Button
                {
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Transparent
                };
                Grid.SetColumn(headerButton, 0);
                Grid.SetColumnSpan(headerButton, 3);
                // With the page as source, the command is read from the page's BindingContext
                // rather than from the header's context.
                headerButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.HeaderSelectedCommand", source: this));
                // The "." path passes the cell's own binding context as the command parameter.
                headerButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                grid.Children.Add(headerButton);

                return new ViewCell { View = grid };
            });
        }
    }
}
