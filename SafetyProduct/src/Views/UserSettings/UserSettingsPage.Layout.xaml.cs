/*
 * Builds the notification settings page in code: a grouped alert list whose header holds phone
 * entry, verification and text-message toggle, and whose footer holds cancel and save, all bound
 * to the view model.
 */
namespace SafetyProduct.Views.UserSettings
{
    using Prism.Mvvm;
    using SafetyProduct.Converters;
    using SafetyProduct.CustomControls;
    using SafetyProduct.CustomControls.CountrySelectionControl;
    using SafetyProduct.Localization;
    using SafetyProduct.Resources;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class UserSettingsPage : ContentPage
    {
        private MultyLineButton CloseButton;

        private void InitializeComponent()
        {
            CloseButton = new MultyLineButton();
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("CloseButton", CloseButton);
            CloseButton.StyleId = "CloseButton";

            // Page resources
            var pageResources = new ResourceDictionary();
            var converters = new ResourceDictionary();
            converters.Add("BoolNullToImageSourceConverter", new BoolToStringConverter { PositiveText = "on", NegativeText = "off" });
            converters.Add("MultiBindingToSourceConverter", new MultiBindingToSourceConverter());
            pageResources.Add(converters);

            var headerTemplate = new DataTemplate(LoadHeaderTemplate);
            pageResources.Add("headerTemplate", headerTemplate);
            var bodyTemplate = new DataTemplate(LoadBodyTemplate);
            pageResources.Add("bodyTemplate", bodyTemplate);

            var notificationSelector = new NotificationsDataTemplateSelector
            {
                HeaderTemplate = headerTemplate,
                BodyTemplate = bodyTemplate
            };
            pageResources.Add("notificationDataTemplateSelector", notificationSelector);

            // Page
            NavigationPage.SetHasNavigationBar(this, true);
            SetBinding(NavigationPage.BackButtonTitleProperty, Translate("Back"));
            SetDynamicResource(BackgroundColorProperty, "backgroundPageColor");
            SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?)true);
            SetBinding(TitleProperty, Translate("NotificationSettings"));
            Resources = pageResources;

            // Alerts list
            var alertsList = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                HasUnevenRows = true,
                IsGroupingEnabled = true
            };
            Grid.SetRow(alertsList, 0);
            alertsList.SetBinding(ListView.ItemsSourceProperty, "AlertsCollection");
            alertsList.ItemTemplate = notificationSelector;

            // List header
            var headerGrid = new Grid
            {
                RowSpacing = 10,
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("0.20*, 45, 0.15*, auto, 0.05*,0.15*, 0.05*, auto,auto,auto"),
                Padding = new Thickness(16, 40, 16, 10)
            };

            var phoneTitleLabel = new Label();
            Grid.SetRow(phoneTitleLabel, 0);
            phoneTitleLabel.SetDynamicResource(StyleProperty, "RegularLabelStyle");
            phoneTitleLabel.BackgroundColor = Color.Transparent;
            phoneTitleLabel.FontFamily = Fonts.BoldFontName;
            phoneTitleLabel.VerticalTextAlignment = TextAlignment.Center;
            phoneTitleLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            phoneTitleLabel.FontSize = 22;
            phoneTitleLabel.VerticalOptions = LayoutOptions.Center;
            phoneTitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            phoneTitleLabel.SetBinding(Label.TextProperty, Translate("MobilePhoneNumber"));
            headerGrid.Children.Add(phoneTitleLabel);

            var phoneLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(phoneLayout, 1);

            var phoneControl = new ChooseCountryWithPhoneNumberControl
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 270,
                HorizontalOptions = LayoutOptions.Center
            };
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControl.PhoneObjectProperty, new Binding("PhoneObject", BindingMode.OneWayToSource));
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControl.IsValidProperty, "IsValidPhoneNumber");
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControl.TapOnCountryControlCommandProperty, "TappedOnSelectedCountry");
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControl.TextProperty, new Binding("PhoneNumber", BindingMode.TwoWay));
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControl.CountryProperty, "SelectedCountry");
            phoneLayout.Children.Add(phoneControl);

            var clearPhoneButton = new ImageButton
            {
                Source = ImageSource.FromFile("red_del"),
                HeightRequest = 40,
                Padding = new Thickness(10),
                WidthRequest = 40,
                BackgroundColor = Color.Transparent
            };
            clearPhoneButton.SetBinding(ImageButton.CommandProperty, "ClearPhoneCommand");
            phoneLayout.Children.Add(clearPhoneButton);
            headerGrid.Children.Add(phoneLayout);

            var alertTextLabel = new Label();
            Grid.SetRow(alertTextLabel, 2);
            alertTextLabel.SetDynamicResource(StyleProperty, "RegularLabelStyle");
            alertTextLabel.BackgroundColor = Color.Transparent;
            alertTextLabel.VerticalOptions = LayoutOptions.Center;
            alertTextLabel.VerticalTextAlignment = TextAlignment.Center;
            alertTextLabel.FontSize = 18;
            alertTextLabel.TextColor = Color.Red;
            alertTextLabel.HorizontalTextAlignment = TextAlignment.Center;
            alertTextLabel.SetBinding(Label.TextProperty, "AlertText");
            var validPhoneTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsValidPhoneNumber"),
                Value = "True"
            };
            validPhoneTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Transparent });
            alertTextLabel.Triggers.Add(validPhoneTrigger);
            headerGrid.Children.Add(alertTextLabel);

            var verifyButton = new MultyLineButton();
            Grid.SetRow(verifyButton, 3);
            verifyButton.SetBinding(Button.TextProperty, Translate("PressHere"));
            verifyButton.IsEnabled = true;
            verifyButton.Style = (Style)Application.Current.Resources["StandardButtonStyle"];
            verifyButton.BorderWidth = 1;
            verifyButton.BackgroundColor = Color.Red;
            verifyButton.TextColor = Color.White;
            verifyButton.FontSize = 18;
            verifyButton.SetBinding(Button.CommandProperty, "VerifyCommand");
            verifyButton.HorizontalOptions = LayoutOptions.Center;
            verifyButton.VerticalOptions = LayoutOptions.Fill;
            verifyButton.WidthRequest = 320;
            var invalidPhoneTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsValidPhoneNumber"),
                Value = "False"
            };
            invalidPhoneTrigger.Setters.Add(new Setter { Property = IsEnabledProperty, Value = false });
            verifyButton.Triggers.Add(invalidPhoneTrigger);
            var verifiedTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsVerified"),
                Value = "True"
            };
            verifiedTrigger.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Color.FromHex("#43bdac") });
            verifiedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = Translate("Verified") });
            verifyButton.Triggers.Add(verifiedTrigger);
            headerGrid.Children.Add(verifyButton);

            var alertsTitleLabel = new Label();
            Grid.SetRow(alertsTitleLabel, 5);
            alertsTitleLabel.FontFamily = Fonts.BoldFontName;
            alertsTitleLabel.SetDynamicResource(StyleProperty, "RegularLabelStyle");
            alertsTitleLabel.BackgroundColor = Color.Transparent;
            alertsTitleLabel.VerticalOptions = LayoutOptions.Center;
            alertsTitleLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            alertsTitleLabel.FontSize = 22;
            alertsTitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            alertsTitleLabel.SetBinding(Label.TextProperty, Translate("AlertsAndNotifications"));
            headerGrid.Children.Add(alertsTitleLabel);

            var alertsExplanationLabel = new Label();
            Grid.SetRow(alertsExplanationLabel, 7);
            alertsExplanationLabel.SetDynamicResource(StyleProperty, "RegularLabelStyle");
            alertsExplanationLabel.BackgroundColor = Color.Transparent;
            alertsExplanationLabel.VerticalOptions = LayoutOptions.Center;
            alertsExplanationLabel.HorizontalTextAlignment = TextAlignment.Start;
            alertsExplanationLabel.HorizontalOptions = LayoutOptions.Start;
            alertsExplanationLabel.Margin = new Thickness(0, 0, 0, 10);
            alertsExplanationLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            alertsExplanationLabel.FontSize = 13;
            alertsExplanationLabel.SetBinding(Label.TextProperty, Translate("AlertsAndNotificationsExplanation"));
            headerGrid.Children.Add(alertsExplanationLabel);

            var smsDisclaimerLabel = new Label();
            Grid.SetRow(smsDisclaimerLabel, 8);
            smsDisclaimerLabel.VerticalOptions = LayoutOptions.Center;
            smsDisclaimerLabel.HorizontalOptions = LayoutOptions.Start;
            smsDisclaimerLabel.HorizontalTextAlignment = TextAlignment.Start;
            smsDisclaimerLabel.SetBinding(Label.TextProperty, Translate("SMSDisclamer"));
            smsDisclaimerLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            smsDisclaimerLabel.FontSize = 12;
            headerGrid.Children.Add(smsDisclaimerLabel);

            var textMessageGrid = new Grid
            {
                ColumnSpacing = 10,
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("1.0*,60,66"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(textMessageGrid, 9);

            var textMessageLabel = new Label();
            Grid.SetColumn(textMessageLabel, 0);
            textMessageLabel.SetDynamicResource(StyleProperty, "RegularLabelStyle");
            textMessageLabel.VerticalTextAlignment = TextAlignment.Center;
            textMessageLabel.FontFamily = Fonts.BoldFontName;
            textMessageLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            textMessageLabel.FontSize = 12;
            textMessageLabel.MaxLines = 3;
            textMessageLabel.LineBreakMode = LineBreakMode.WordWrap;
            textMessageLabel.HorizontalTextAlignment = TextAlignment.Start;
            textMessageLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            textMessageLabel.SetBinding(Label.TextProperty, Translate("ReceiveEmailConfirmation"));
            textMessageGrid.Children.Add(textMessageLabel);

            var textMessageStateLabel = new Label();
            Grid.SetColumn(textMessageStateLabel, 1);
            textMessageStateLabel.VerticalOptions = LayoutOptions.Center;
            textMessageStateLabel.HorizontalOptions = LayoutOptions.End;
            textMessageStateLabel.TextTransform = TextTransform.Uppercase;
            textMessageStateLabel.SetBinding(Label.TextProperty, Translate("Off"));
            textMessageStateLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            textMessageStateLabel.FontSize = 10;
            var textMessageOnTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsEnableTextMessage"),
                Value = "True"
            };
            textMessageOnTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("On") });
            textMessageStateLabel.Triggers.Add(textMessageOnTrigger);
            textMessageGrid.Children.Add(textMessageStateLabel);

            var textMessageSwitch = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 45,
                WidthRequest = 58,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("off")
            };
            Grid.SetColumn(textMessageSwitch, 2);
            textMessageSwitch.SetBinding(ImageButton.CommandProperty, "EnableTextMessageCommand");
            textMessageSwitch.VerticalOptions = LayoutOptions.Center;
            var textMessageSwitchTrigger = new DataTrigger(typeof(ImageButton))
            {
                Binding = new Binding("IsEnableTextMessage"),
                Value = "True"
            };
            textMessageSwitchTrigger.Setters.Add(new Setter { Property = ImageButton.SourceProperty, Value = ImageSource.FromFile("on") });
            textMessageSwitch.Triggers.Add(textMessageSwitchTrigger);
            textMessageGrid.Children.Add(textMessageSwitch);
            headerGrid.Children.Add(textMessageGrid);

            alertsList.Header = headerGrid;
            alertsList.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);

            // List footer
            var footerGrid = new Grid
            {
                HeightRequest = 100,
                ColumnSpacing = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Grid.SetColumn(CloseButton, 0);
            CloseButton.WidthRequest = 100;
            CloseButton.SetBinding(Button.TextProperty, Translate("Cancel"));
            CloseButton.SetDynamicResource(Button.BorderColorProperty, "BlueTextColor");
            CloseButton.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
            CloseButton.BorderWidth = 1;
            CloseButton.VerticalOptions = LayoutOptions.Center;
            CloseButton.CornerRadius = 8;
            CloseButton.SetDynamicResource(BackgroundColorProperty, "summaryTileColor");
            CloseButton.HorizontalOptions = LayoutOptions.End;
            CloseButton.SetBinding(Button.CommandProperty, "CloseCommand");
            footerGrid.Children.Add(CloseButton);

            var saveButton = new MultyLineButton();
            Grid.SetColumn(saveButton, 1);
            saveButton.SetBinding(Button.TextProperty, Translate("Save"));
            saveButton.Style = (Style)Application.Current.Resources["StandardButtonStyle"];
            saveButton.BorderWidth = 1;
            saveButton.VerticalOptions = LayoutOptions.Center;
            saveButton.CornerRadius = 8;
            saveButton.SetBinding(Button.CommandProperty, "SaveSettingsCommand");
            saveButton.HorizontalOptions = LayoutOptions.Start;
            saveButton.WidthRequest = 100;
            footerGrid.Children.Add(saveButton);

            alertsList.Footer = footerGrid;
            Content = alertsList;
        }

        private static BindingBase Translate(string key)
        {
            // Produces the localized text as a binding rather than a fixed string, with no service
            // provider passed.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
