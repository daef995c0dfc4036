/*
 * Builds, in code, the visual cell for one certification item: a padded container holding a
 * rounded frame whose background follows the item's status, with a three-column, four-row grid
 * inside. Every element binds to properties of the item set as the cell's binding context, and
 * triggers on those properties show or hide the e-learning icon, info button, due date and launch
 * button. The status label's visibility is bound to the launch button's own visibility. Converters
 * are looked up by key, first in the page resources and then in the application resources, while
 * the cell is built.
 */
using SafetyProduct.CustomControls;
using SafetyProduct.Localization;
using SafetyProduct.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.CertificationManagement
{
    public partial class EmployeeCertificationDetailsPage : ContentPage
    {
        /// <summary>
        /// Each call creates a new ViewCell and element tree, so cells never share controls. The
        /// layout uses columns of 30, star and 30 units; the star column holds the four text rows,
        /// and the icons sit in the narrow side columns.
        /// </summary>
        private object LoadCertificationItemTemplate()
        {
            var cell = new ViewCell();
            var container = new ContentView { Padding = new Thickness(5) };

            var frame = new Frame
            {
                Padding = new Thickness(5, 0, 0, 5),
                CornerRadius = 8,
                BorderColor = Color.Gray,
                HasShadow = false
            };
            // The converter is looked up once, here; if no resource has this key, FindConverter
            // returns null and the binding gets no converter.
            frame.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("DynamicCertificationStatus", converter: FindConverter("StatusToColorConverter")));

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(30) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            // Play icon for courses available as e-learning
            var playImage = new Image
            {
                Source = "playImg",
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                IsVisible = false
            };
            Grid.SetColumn(playImage, 0);
            Grid.SetRow(playImage, 0);
            // Spanning rows 0 to 2 keeps the icon beside the name, due date and status rows, but
            // not the launch button row.
            Grid.SetRowSpan(playImage, 3);
            // A MultiTrigger applies its setter only while every condition holds, so the icon
            // shows only when the item is e-learning and the module is enabled. When either
            // condition turns false, the trigger puts IsVisible back to false.
            playImage.Triggers.Add(new MultiTrigger(typeof(Image))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("ELearning"), Value = true },
                    new BindingCondition { Binding = new Binding("IsElearningModuleEnabled"), Value = true }
                },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            grid.Children.Add(playImage);

            // Certificate name
            var nameLabel = new Label
            {
                Margin = new Thickness(5, 5, 0, 0),
                TextColor = Color.Black,
                FontFamily = Fonts.RegularFontName,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 14
            };
            Grid.SetColumn(nameLabel, 1);
            Grid.SetRow(nameLabel, 0);
            // The status triggers only change text colour for Archived and Revoked; any other
            // status keeps the black set above.
            AddStatusColorTriggers(nameLabel);
            var nameText = new FormattedString();
            var nameCaption = new Span();
            // Translate supplies a binding for the localized caption, so the caption can follow
            // the translation source instead of being fixed text.
            nameCaption.SetBinding(Span.TextProperty, Translate("Certificate"));
            nameText.Spans.Add(nameCaption);
            nameText.Spans.Add(new Span { Text = ": " });
            var nameValue = new Span { FontFamily = Fonts.BoldFontName };
            nameValue.SetBinding(Span.TextProperty, "CertificationName");
            nameText.Spans.Add(nameValue);
            nameLabel.FormattedText = nameText;
            grid.Children.Add(nameLabel);

            // Info button for locked courses
            var infoButton = new ImageButton
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                WidthRequest = 30,
                Source = "tooltip.png",
                HeightRequest = 30,
                IsVisible = false
            };
            Grid.SetRow(infoButton, 0);
            Grid.SetRowSpan(infoButton, 2);
            Grid.SetColumn(infoButton, 2);
            // Only iOS and Android get an explicit padding; on other platforms the button keeps
            // its default padding.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    infoButton.Padding = new Thickness(5);
                    break;
                case Device.Android:
                    infoButton.Padding = new Thickness(7);
                    break;
            }
            infoButton.SetBinding(ImageButton.CommandProperty, "ShowInfoCommand");
            // The path "." passes the whole item as the command parameter, so the command knows
            // which certification was tapped.
            infoButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            infoButton.Triggers.Add(new MultiTrigger(typeof(ImageButton))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("IsCourseLocked"), Value = true },
                    new BindingCondition { Binding = new Binding("IsElearningModuleEnabled"), Value = true }
                },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            grid.Children.Add(infoButton);

            // Due date, shown only when required or up for renewal
            var dueDateLabel = new Label
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 14,
                Margin = new Thickness(5, 0, 0, 0),
                IsVisible = false
            };
            Grid.SetRow(dueDateLabel, 1);
            Grid.SetColumn(dueDateLabel, 1);
            // Two DataTriggers on the same property act as an OR: the label appears while the
            // status is either Required or Renewal, and hides again for any other value.
            dueDateLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("DynamicCertificationStatus"),
                Value = "Required",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            dueDateLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("DynamicCertificationStatus"),
                Value = "Renewal",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            var dueDateText = new FormattedString();
            var dueDateCaption = new Span();
            dueDateCaption.SetBinding(Span.TextProperty, Translate("DueDate"));
            dueDateText.Spans.Add(dueDateCaption);
            dueDateText.Spans.Add(new Span { Text = ": " });
            var dueDateValue = new Span { FontFamily = Fonts.BoldFontName };
            // DueDate is formatted through the DateConverter resource; without that resource the
            // binding has no converter.
            dueDateValue.SetBinding(Span.TextProperty, new Binding("DueDate", converter: FindConverter("DateConverter")));
            dueDateText.Spans.Add(dueDateValue);
            dueDateLabel.FormattedText = dueDateText;
            grid.Children.Add(dueDateLabel);

            // The button is created before the status label because the label's visibility binding
            // below needs this instance as its source. Its properties are set further down.
            var learningButton = new StandardButton();

            // Status, hidden while the e-learning button is shown
            var statusLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = Fonts.RegularFontName,
                FontSize = 14,
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(statusLabel, 2);
            Grid.SetColumn(statusLabel, 1);
            // Binding to another element with source makes the label follow the button's IsVisible
            // as it changes. The button starts hidden, so the label's first value comes from the
            // converter applied to false.
            statusLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsVisible", converter: FindConverter("boolInverseConverter"), source: learningButton));
            AddStatusColorTriggers(statusLabel);
            var statusText = new FormattedString();
            var statusCaption = new Span();
            statusCaption.SetBinding(Span.TextProperty, Translate("Status"));
            statusText.Spans.Add(statusCaption);
            statusText.Spans.Add(new Span { Text = ": " });
            var statusValue = new Span { FontFamily = Fonts.BoldFontName };
            statusValue.SetBinding(Span.TextProperty, "ExpiryStatusFormatted");
            statusText.Spans.Add(statusValue);
            statusLabel.FormattedText = statusText;
            grid.Children.Add(statusLabel);

            // Launch e-learning course
            learningButton.VerticalOptions = LayoutOptions.Center;
            // FillAndExpand stretches the button across the middle column. The 20-unit side
            // padding keeps the text away from its edges.
            learningButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            learningButton.TextColor = Color.White;
            learningButton.SetBinding(Button.CommandProperty, "GoToELearningCommand");
            learningButton.SetBinding(Button.CommandParameterProperty, ".");
            learningButton.SetBinding(Button.TextProperty, "ElearningButtonText");
            learningButton.Padding = new Thickness(20, 0);
            learningButton.HeightRequest = 35;
            learningButton.Margin = new Thickness(0, 5, 0, 0);
            learningButton.IsVisible = false;
            Grid.SetRow(learningButton, 3);
            Grid.SetColumn(learningButton, 1);
            learningButton.Triggers.Add(new MultiTrigger(typeof(Button))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("IsShowLaunchLink"), Value = true },
                    new BindingCondition { Binding = new Binding("IsUsersOwnProfileElearning"), Value = true }
                },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            // While InProcess is true this trigger replaces the background with a fixed colour,
            // and the button's own background comes back once InProcess turns false.
            learningButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("InProcess"),
                Value = true,
                Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#34bdac") } }
            });
            grid.Children.Add(learningButton);

            // The nesting is cell, then container, then frame, then grid. The container's padding
            // of 5 spaces the cells apart, and the frame draws the border and status colour.
            frame.Content = grid;
            container.Content = frame;
            cell.View = container;
            return cell;
        }

        /// <summary>
        /// Both triggers bind to DynamicCertificationStatus on the label's binding context, so the
        /// label must sit inside an item cell for them to fire. Archived sets black, which matches
        /// the labels' default, and Revoked sets Colors.RevokedRedText.
        /// </summary>
        private static void AddStatusColorTriggers(Label label)
        {
            label.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("DynamicCertificationStatus"),
                Value = "Archived",
                Setters = { new Setter { Property = Label.TextColorProperty, Value = Color.Black } }
            });
            label.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("DynamicCertificationStatus"),
                Value = "Revoked",
                Setters = { new Setter { Property = Label.TextColorProperty, Value = Colors.RevokedRedText } }
            });
        }

        /// <summary>
        /// Calls the extension's ProvideValue through its generic interface with a null service
        /// provider, and returns the BindingBase it produces for the given key.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// The page resources are checked before Application.Current.Resources, so a page entry
        /// overrides an application entry with the same key. If the key is missing in both, or the
        /// value found is not an IValueConverter, the result is null.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            // The null-conditional check covers the case where there is no current application or
            // it has no resource dictionary. In either case the method returns null instead of
            // throwing.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
