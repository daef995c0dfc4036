/*
 * Builds in code the row template for the submitted-reports list. Each item becomes a ViewCell
 * holding a padded, rounded frame whose grid stacks one label per report field. Each label joins a
 * translated title span, a space and a span bound to the item's property. Tapping the grid sends
 * the item to a command found on the item itself. Converters are looked up in the page's resources
 * before the application's.
 */
using System;

using SafetyProduct.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Draft
{
    public partial class MySubmittedReportsPage : ContentPage
    {
        private DataTemplate CreateReportTemplate()
        {
            // The factory runs for each cell the list creates, so every cell gets its own grid,
            // tap recognizer and labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 10,
                    ColumnSpacing = 0
                };
                for (int row = 0; row < 6; row++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                var tap = new TapGestureRecognizer();
                // The binding resolves against the cell's item, not the page, so each report item
                // must expose this command; "." passes the whole item as the parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectMyReportCommand");
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                grid.GestureRecognizers.Add(tap);

                grid.Children.Add(CreateFieldLabel(0, "Id", new Binding("Id")));
                // Only the date goes through a converter, and GetConverter must find it or the
                // template factory throws.
                grid.Children.Add(CreateFieldLabel(1, "ReportDate", new Binding("ReportDate", converter: GetConverter("DateTimeConverter"))));
                grid.Children.Add(CreateFieldLabel(2, "Type", new Binding("ReportType")));
                grid.Children.Add(CreateFieldLabel(3, "Classification", new Binding("Classification")));
                grid.Children.Add(CreateFieldLabel(4, "Facility", new Binding("Facility")));
                grid.Children.Add(CreateFieldLabel(5, "Location", new Binding("Location")));
                grid.Children.Add(CreateFieldLabel(6, "Description", new Binding("Description")));

                var frame = new Frame
                {
                    Padding = 15,
                    BorderColor = Color.LightGray,
                    CornerRadius = 8
                };
                // A dynamic resource follows later changes to this theme key instead of reading it
                // once.
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundMenuColor");
                frame.Content = grid;

                var container = new ContentView
                {
                    Padding = 10,
                    Content = frame
                };

                return new ViewCell { View = container };
            });
        }

        private static Label CreateFieldLabel(int row, string titleKey, BindingBase valueBinding)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13
            };
            Grid.SetRow(label, row);
            label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");

            // Title and value are separate spans, so the translated caption and the data each
            // update through their own binding.
            var title = new Span();
            title.SetBinding(Span.TextProperty, Translate(titleKey));

            var value = new Span();
            value.SetBinding(Span.TextProperty, valueBinding);

            var text = new FormattedString();
            text.Spans.Add(title);
            text.Spans.Add(new Span { Text = " " });
            text.Spans.Add(value);
            label.FormattedText = text;

            return label;
        }

        private static BindingBase Translate(string key)
        {
            var translate = new TranslateExtension
            {
                StringFormat = "{0}:",
                Text = key
            };
            // ProvideValue is called with no service provider, turning the markup extension into a
            // plain binding for use in code.
            return ((IMarkupExtension<BindingBase>)translate).ProvideValue(null);
        }

        private IValueConverter GetConverter(string key)
        {
            // Page resources win over application resources with the same key. The application
            // indexer throws if neither holds the key, and the cast throws if the entry is not a
            // converter.
            if (Resources != null && Resources.TryGetValue(key, out object converter))
            {
                return (IValueConverter)converter;
            }
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
