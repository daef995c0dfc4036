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
        object LoadDataTemplate ()
        {
            var cell = new ViewCell
            {
                Height = 65
            };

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
            smsButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("SMSAlertEnabled"));
            Grid.SetColumn(smsButton, 6);
            smsButton.SetBinding(ImageButton.CommandProperty, new Binding("TapOnTextCommand"));
            var smsSource = new MultiBinding
            {
                Converter = new MultiBindingToSourceConverter()
            };
            smsSource.Bindings.Add(new Binding("SMSAlertEnabledIntFlag"));
            smsSource.Bindings.Add(new Binding("IsText", BindingMode.TwoWay));
            smsButton.SetBinding(ImageButton.SourceProperty, smsSource);
            grid.Children.Add(smsButton);

            var emailHeaderButton = new Button
            {
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(emailHeaderButton, 0);
            Grid.SetColumnSpan(emailHeaderButton, 3);
            emailHeaderButton.SetBinding(Button.CommandProperty, new Binding("TapOnHeaderCommand"));
            emailHeaderButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(emailHeaderButton);

            var smsHeaderButton = new Button
            {
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(smsHeaderButton, 4);
            Grid.SetColumnSpan(smsHeaderButton, 2);
            smsHeaderButton.SetBinding(Button.CommandProperty, new Binding("TapOnHeaderCommand"));
            smsHeaderButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(smsHeaderButton);

            var container = new ContentView
            {
                Content = grid
            };
            cell.View = container;
            return cell;
        }

        static BindingBase Translate (string text)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = text }).ProvideValue(null);
        }

        T GetResource<T> (string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
