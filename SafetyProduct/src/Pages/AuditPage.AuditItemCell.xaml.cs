/*
 * Builds in code the list cell for one audit item. It is a four-row grid with "caption: value"
 * labels in the wide left column and a delete image button in a narrow right column. Thin gray
 * lines draw the border, and a transparent button over the left column opens the item's details.
 * Both buttons take their commands from the cell's binding context and pass that context itself as
 * the command parameter. CreateSummaryLabel builds each label, Translate supplies its localized
 * caption as a binding, and FindResource looks up the percentage converter on the page first, then
 * on the application.
 */
using SafetyProduct.Localization;
using SafetyProduct.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages {
    public partial class AuditPage : ContentPage {
        /// <summary>
        /// Each call returns a new cell with its own controls. Every binding path is relative to
        /// the cell's BindingContext, so the bound item must expose WorkTypeName, ContractorName,
        /// WorkersNumber, BindableFinishedPercent, DeleteCommand and
        /// OpenDetailedWorkItemPopupCommand.
        /// </summary>
        private ViewCell CreateAuditItemCell() {
            Grid grid = new Grid();
            grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "summaryTileColor");
            grid.ColumnSpacing = 0;
            grid.RowSpacing = 2;
            // The fixed rows need 131 units in all: 35 + 3 × 30 for the rows, plus 3 × 2 of row
            // spacing between them.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The right column is fixed at 50 units, enough for the 32-unit delete button. The
            // star column takes all remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            grid.Children.Add(CreateSummaryLabel(0, new Thickness(10, 5, 0, 0), "Craft",
                new Binding("WorkTypeName") { TargetNullValue = "" }));
            grid.Children.Add(CreateSummaryLabel(1, new Thickness(10, 0, 0, 0), "Contractor",
                new Binding("ContractorName")));
            grid.Children.Add(CreateSummaryLabel(2, new Thickness(10, 0, 0, 0), "NumberOfWorkers",
                new Binding("WorkersNumber")));
            grid.Children.Add(CreateSummaryLabel(3, new Thickness(10, 0, 0, 0), "PercentageFinished",
                new Binding("BindableFinishedPercent") {
                    Converter = (IValueConverter)FindResource("DecimalToStringWithSignDigitConverter")
                }));

            ImageButton deleteButton = new ImageButton {
                Padding = new Thickness(8),
                HeightRequest = 32,
                BackgroundColor = Color.Transparent,
                WidthRequest = 32,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = "red_del"
            };
            // Spanning all four rows centers the button vertically across the whole cell height.
            Grid.SetRow(deleteButton, 0);
            Grid.SetRowSpan(deleteButton, 4);
            Grid.SetColumn(deleteButton, 1);
            deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("DeleteCommand"));
            // The "." path passes the bound item itself to DeleteCommand, so the command knows
            // which item to act on.
            deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            grid.Children.Add(deleteButton);

            // The top and bottom lines span both columns. The three vertical lines sit at the
            // start of column 0, the start of column 1 (the separator before the delete button)
            // and the end of column 1.
            BoxView bottomLine = new BoxView {
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(bottomLine, 0);
            Grid.SetRow(bottomLine, 3);
            Grid.SetColumnSpan(bottomLine, 2);
            grid.Children.Add(bottomLine);

            BoxView topLine = new BoxView {
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(topLine, 0);
            Grid.SetRow(topLine, 0);
            Grid.SetColumnSpan(topLine, 2);
            grid.Children.Add(topLine);

            BoxView rightLine = new BoxView {
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(rightLine, 1);
            Grid.SetRow(rightLine, 0);
            Grid.SetRowSpan(rightLine, 4);
            grid.Children.Add(rightLine);

            BoxView buttonSeparatorLine = new BoxView {
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(buttonSeparatorLine, 1);
            Grid.SetRow(buttonSeparatorLine, 0);
            Grid.SetRowSpan(buttonSeparatorLine, 4);
            grid.Children.Add(buttonSeparatorLine);

            BoxView leftLine = new BoxView {
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(leftLine, 0);
            Grid.SetRow(leftLine, 0);
            Grid.SetRowSpan(leftLine, 4);
            grid.Children.Add(leftLine);

            // This button is added after the labels and lines, so it is drawn above them and
            // catches taps anywhere in column 0. Because it stays in column 0, it never covers the
            // delete button.
            Button openDetailsButton = new Button {
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(openDetailsButton, 0);
            Grid.SetRow(openDetailsButton, 0);
            Grid.SetRowSpan(openDetailsButton, 4);
            openDetailsButton.SetBinding(Button.CommandProperty, new Binding("OpenDetailedWorkItemPopupCommand"));
            openDetailsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(openDetailsButton);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Places a label in the given row of column 0 and composes its text from three spans: a
        /// bold 14-point caption, a literal ": " and the bound value. For example, "Contractor"
        /// yields the translated caption followed by ": " and the item's ContractorName.
        /// </summary>
        private static Label CreateSummaryLabel(int row, Thickness margin, string captionKey, BindingBase valueBinding) {
            Label label = new Label {
                Margin = margin,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");

            Span caption = new Span();
            caption.SetBinding(Span.TextProperty, Translate(captionKey));
            caption.FontSize = 14;
            caption.FontFamily = Fonts.BoldFontName;

            Span value = new Span();
            value.SetBinding(Span.TextProperty, valueBinding);

            FormattedString text = new FormattedString();
            text.Spans.Add(caption);
            text.Spans.Add(new Span { Text = ": " });
            text.Spans.Add(value);
            label.FormattedText = text;
            return label;
        }

        /// <summary>
        /// The caption span binds to the BindingBase returned here rather than receiving a fixed
        /// string. ProvideValue is called with no service provider.
        /// </summary>
        private static BindingBase Translate(string key) {
            TranslateExtension translation = new TranslateExtension { Text = key };
            return ((IMarkupExtension<BindingBase>)translation).ProvideValue(null);
        }

        /// <summary>
        /// Page resources take precedence over application resources. The method returns null when
        /// neither dictionary contains the key or when Application.Current is null.
        /// </summary>
        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
