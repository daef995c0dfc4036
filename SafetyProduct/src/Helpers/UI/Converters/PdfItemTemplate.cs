/*
 * Builds a framed row for a file item: its FileName in a star-width column, at most two lines, and
 * a 45 by 45 download icon in an auto-width column at the right.
 */
using SafetyProduct.Views.PopupPages;
using Xamarin.Forms;

namespace SafetyProduct.Helpers.UI.Converters
{
    public class PdfItemTemplate
    {
        public CertificateDetailsPopupPage root;

        public object LoadDataTemplate()
        {
            var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, ColumnSpacing = 0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var tap = new TapGestureRecognizer();
            // Both tap bindings resolve against the item's own binding context, so each item must
            // expose an OnDownloadPdfTap command and a Url, which becomes the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "OnDownloadPdfTap");
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Url");
            grid.GestureRecognizers.Add(tap);
            var name = new Label { FontSize = 13, MaxLines = 2, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            name.SetBinding(Label.TextProperty, "FileName");
            // Style and background are dynamic resources, so they follow resource changes at run
            // time.
            name.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
            grid.Children.Add(name, 0, 0);
            grid.Children.Add(new Image { Source = "downloadPDF", VerticalOptions = LayoutOptions.Center, Margin = new Thickness(5), HeightRequest = 45, WidthRequest = 45 }, 1, 0);
            var frame = new Frame { Padding = new Thickness(5), BorderColor = Color.LightGray, CornerRadius = 4, HasShadow = true, Content = grid };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkAccentBackgroundColor");
            return frame;
        }
    }
}
