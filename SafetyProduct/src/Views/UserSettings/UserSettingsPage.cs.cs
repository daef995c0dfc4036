/*
 * Builds, in code, three kinds of list cell for the user settings page: a dark-blue group header
 * row with email and SMS toggles, a column header row, and a body row with an on/off status
 * toggle. Each builder returns a new ViewCell typed as object, which matches the Func<object>
 * factory shape a DataTemplate accepts. Each call creates a separate control tree whose bindings
 * resolve against the item that becomes the cell's binding context. Localised text comes from
 * Translate, and image sources come from value converters. The converter looked up by key goes
 * through GetResource, which checks the page's resources before the application's.
 */
using SafetyProduct.Converters;
using SafetyProduct.CustomControls;
using SafetyProduct.Localization;
using SafetyProduct.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
namespace SafetyProduct.Views.UserSettings
{
    public partial class UserSettingsPage : ContentPage
    {
        /// <summary>
        /// Builds the group header cell at a fixed height of 65. Seven columns hold the alert name,
        /// the email label, state and toggle, and the SMS label, state and toggle. Two transparent
        /// buttons are then laid over the text columns.
        /// </summary>
        object LoadGroupHeaderTemplate ()
        {
            var cell = new ViewCell
            {
                Height = 65
            };

            // Star sizes are relative weights that sum to 0.96. The alert-name column therefore
            // gets 0.30/0.96, about 31%, of the width left after the six 5-unit gaps, and each
            // toggle column gets 0.17/0.96, about 18%.
            var grid = new Grid
            {
                ColumnSpacing = 5,
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("0.30*,0.08*,0.08*,0.17*,0.08*,0.08*,0.17*"),
                BackgroundColor = Colors.DarkBlue
            };

            var separator = new Line
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Color.White
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumn(separator, 0);
            // Spanning all seven columns stretches the 1-high white line, aligned to the bottom,
            // under the whole row as a divider.
            Grid.SetColumnSpan(separator, 7);
            grid.Children.Add(separator);

            var alertNameLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 13,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 3,
                TextColor = Color.White
            };
            // No column is set, so the label falls in column 0.
            Grid.SetRow(alertNameLabel, 0);
            alertNameLabel.SetBinding(Label.TextProperty, new Binding("AlertName"));
            grid.Children.Add(alertNameLabel);

            var emailLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = Fonts.BoldFontName,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 11,
                TextColor = Color.White
            };
            Grid.SetColumn(emailLabel, 1);
            emailLabel.SetBinding(Label.TextProperty, Translate("Email"));
            grid.Children.Add(emailLabel);

            var emailStateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextTransform = TextTransform.Uppercase,
                MaxLines = 2,
                FontSize = 9,
                TextColor = Color.White
            };
            Grid.SetColumn(emailStateLabel, 2);
            emailStateLabel.SetBinding(Label.TextProperty, Translate("Off"));
            // The label shows the "Off" text unless the bound IsEmail value matches "True". In
            // that case the setter replaces it with the "On" text, and the label reverts when the
            // value stops matching.
            var emailTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsEmail"),
                Value = "True"
            };
            emailTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("On") });
            emailStateLabel.Triggers.Add(emailTrigger);
            grid.Children.Add(emailStateLabel);

            var emailButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 46,
                WidthRequest = 58,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(emailButton, 3);
            // The image comes from IsEmail through a converter looked up by key. If neither the
            // page nor the application defines that key, GetResource throws while the cell is
            // being built.
            emailButton.SetBinding(ImageButton.SourceProperty, new Binding("IsEmail", converter: GetResource<IValueConverter>("BoolNullToImageSourceConverter")));
            emailButton.SetBinding(ImageButton.CommandProperty, new Binding("TapOnEmailCommand"));
            grid.Children.Add(emailButton);

            var smsLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = Fonts.BoldFontName,
                FontSize = 11,
                TextColor = Color.White
            };
            Grid.SetColumn(smsLabel, 4);
            smsLabel.SetBinding(Label.TextProperty, Translate("SMS"));
            grid.Children.Add(smsLabel);

            var smsStateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                TextTransform = TextTransform.Uppercase,
                FontSize = 9,
                TextColor = Color.White
            };
            Grid.SetColumn(smsStateLabel, 5);
            smsStateLabel.SetBinding(Label.TextProperty, Translate("Off"));
            // The OneTime binding reads SMSAlertEnabled only once, when the binding context is
            // applied. Later changes to it do not show or hide this label.
            smsStateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SMSAlertEnabled", BindingMode.OneTime));
            var smsTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsText"),
                Value = "True"
            };
            smsTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("On") });
            smsStateLabel.Triggers.Add(smsTrigger);
            grid.Children.Add(smsStateLabel);

            var smsButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 45,
                WidthRequest = 58,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // This binding uses the default mode, so unlike the state label's visibility, the
            // button's enabled state follows later changes to SMSAlertEnabled.
            smsButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("SMSAlertEnabled"));
            Grid.SetColumn(smsButton, 6);
            smsButton.SetBinding(ImageButton.CommandProperty, new Binding("TapOnTextCommand"));
            // The image source combines two values, the SMS-enabled integer flag and IsText. The
            // converter receives them in the order they are added.
            var smsSource = new MultiBinding
            {
                Converter = new MultiBindingToSourceConverter()
            };
            smsSource.Bindings.Add(new Binding("SMSAlertEnabledIntFlag"));
            smsSource.Bindings.Add(new Binding("IsText", BindingMode.TwoWay));
            smsButton.SetBinding(ImageButton.SourceProperty, smsSource);
            grid.Children.Add(smsButton);

            // This button is added after the labels, so it is drawn above columns 0–2 and receives
            // taps on that area. Column 3 stays uncovered so that the email image button keeps its
            // own command.
            var emailHeaderButton = new Button
            {
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(emailHeaderButton, 0);
            Grid.SetColumnSpan(emailHeaderButton, 3);
            emailHeaderButton.SetBinding(Button.CommandProperty, new Binding("TapOnHeaderCommand"));
            // The "." path passes the whole binding context, the group item itself, as the command
            // parameter. This lets the single TapOnHeaderCommand tell which group was tapped.
            emailHeaderButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(emailHeaderButton);

            var smsHeaderButton = new Button
            {
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(smsHeaderButton, 4);
            // The span covers columns 4–5 only, so taps on the SMS image button in column 6 still
            // reach TapOnTextCommand.
            Grid.SetColumnSpan(smsHeaderButton, 2);
            smsHeaderButton.SetBinding(Button.CommandProperty, new Binding("TapOnHeaderCommand"));
            smsHeaderButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(smsHeaderButton);

            // The grid is wrapped in a ContentView before it becomes the cell's view.
            var container = new ContentView
            {
                Content = grid
            };
            cell.View = container;
            return cell;
        }

        /// <summary>
        /// Builds the column header cell: two underlined, localised captions, with a star-sized
        /// margin column on each side.
        /// </summary>
        object LoadHeaderTemplate ()
        {
            // The fixed 93-wide column matches the 93-wide status-button column in the body cell.
            // The star columns share what remains: at a width of 400, before spacing, that is 307,
            // split 15.35 / 276.3 / 15.35.
            var grid = new Grid { HeightRequest = 50, ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("0.05*,0.9*,93,0.05*") };
            // Each tuple places one translated caption: FacilityBU goes in the wide column 1, and
            // Status goes in the 93-wide column 2.
            foreach (var (column, key) in new[] { (1, "FacilityBU"), (2, "Status") })
            {
                var label = new Label { FontSize = 13, FontFamily = Fonts.BoldFontName, TextDecorations = TextDecorations.Underline, MaxLines = 2, LineBreakMode = LineBreakMode.WordWrap, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };
                Grid.SetColumn(label, column);
                label.SetBinding(Label.TextProperty, Translate(key));
                // A dynamic resource keeps the text colour in step if the BlueTextColor resource
                // is replaced at runtime.
                label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                grid.Children.Add(label);
            }
            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Builds the per-item body cell: the item name, an on/off state label and a status toggle
        /// image button.
        /// </summary>
        object LoadBodyTemplate ()
        {
            // Compared with the header, an extra 70-wide column holds the state label. The star
            // columns therefore share 163 less: at a width of 400, before spacing, 237 remains,
            // giving 11.85 / 213.3 / 11.85.
            var grid = new Grid { HeightRequest = 55, ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("0.05*,0.9*,70,93,0.05*") };
            var nameLabel = new Label { FontSize = 12, LineBreakMode = LineBreakMode.WordWrap, MaxLines = 2, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            grid.Children.Add(nameLabel);

            var stateLabel = new Label { FontSize = 9, MaxLines = 2, TextTransform = TextTransform.Uppercase, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(stateLabel, 2);
            stateLabel.SetBinding(Label.TextProperty, Translate("Off"));
            // Visibility follows IsOnOffTextVisible in the default mode, so the label can appear
            // and disappear as that value changes.
            stateLabel.SetBinding(VisualElement.IsVisibleProperty, "IsOnOffTextVisible");
            stateLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            // As in the group header, the "Off" text is replaced by the "On" text whenever the
            // bound Status matches "True".
            var stateTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Status"), Value = "True" };
            stateTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("On") });
            stateLabel.Triggers.Add(stateTrigger);
            grid.Children.Add(stateLabel);

            var statusButton = new ImageButton { BackgroundColor = Color.Transparent, HeightRequest = 46, WidthRequest = 58, Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(statusButton, 3);
            statusButton.SetBinding(ImageButton.CommandProperty, "TapOnStatusCommand");
            // The button image is derived from StatusEnabled and Status together, passed to the
            // converter in that order.
            var statusSource = new MultiBinding { Converter = new MultiBindingToSourceConverter() };
            statusSource.Bindings.Add(new Binding("StatusEnabled"));
            statusSource.Bindings.Add(new Binding("Status", BindingMode.TwoWay));
            statusButton.SetBinding(ImageButton.SourceProperty, statusSource);
            grid.Children.Add(statusButton);
            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Returns the resource stored under the key, checking the page's own dictionary first and
        /// then the application's. If the key is in neither, the application indexer throws. If the
        /// stored value is not a T, the cast throws.
        /// </summary>
        T GetResource<T> (string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
