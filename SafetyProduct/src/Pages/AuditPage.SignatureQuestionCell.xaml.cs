using SafetyProduct.Behaviors;
using SafetyProduct.CustomControls;
#if FOREIGN_PROGRAM
using SafetyProduct.Helpers.UI.Commons;
#endif
using SafetyProduct.Legacy.CustomControls;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Localization;
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private ViewCell CreateSignatureQuestionCell()
        {
            var content = new StackLayout
            {
                Margin = new Thickness(10, 0),
                Spacing = 0
            };

            var topLine = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            topLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundPageColor");
            content.Children.Add(topLine);

            var questionLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = (Thickness)FindResource("StandardCellPadding"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            questionLabel.SetBinding(Label.TextProperty, "Text");
            questionLabel.SetBinding(BindingContextProperty, "Question");
            questionLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            content.Children.Add(questionLabel);

            content.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            var signatureGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = 60 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 110 }
                }
            };
            signatureGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "summaryTileColor");
            signatureGrid.SetBinding(BindingContextProperty, "SignatureViewModel");

            var leftDivider = new BoxView
            {
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(leftDivider, 0);
            Grid.SetRow(leftDivider, 0);
            Grid.SetRowSpan(leftDivider, 3);
            signatureGrid.Children.Add(leftDivider);

            var rightDivider = new BoxView
            {
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(rightDivider, 1);
            Grid.SetRow(rightDivider, 0);
            Grid.SetRowSpan(rightDivider, 3);
            signatureGrid.Children.Add(rightDivider);

            var employeeButton = new Button
            {
                Margin = new Thickness(16, 2),
                FontSize = 14,
                HeightRequest = 40,
                BorderColor = Color.LightGray,
                BorderWidth = 1,
                CornerRadius = 8,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center
            };
            employeeButton.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
            employeeButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
            employeeButton.SetBinding(Button.CommandProperty, "SelectEmployeeCommand");
            Grid.SetColumn(employeeButton, 0);
            Grid.SetRow(employeeButton, 0);
            employeeButton.SetBinding(Button.TextProperty, "SelectedEmployeeFullName");
            signatureGrid.Children.Add(employeeButton);

            var employeeSeparator = new BoxView
            {
                Style = (Style)FindResource("SeparatorBoxView"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumnSpan(employeeSeparator, 1);
            Grid.SetRow(employeeSeparator, 0);
            signatureGrid.Children.Add(employeeSeparator);

            var labelSeparator = new BoxView
            {
                Style = (Style)FindResource("SeparatorBoxView"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(labelSeparator, 0);
            Grid.SetColumnSpan(labelSeparator, 1);
            Grid.SetRow(labelSeparator, 1);
            signatureGrid.Children.Add(labelSeparator);

            var phoneSeparator = new BoxView
            {
                Style = (Style)FindResource("SeparatorBoxView"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(phoneSeparator, 0);
            Grid.SetColumnSpan(phoneSeparator, 1);
            Grid.SetRow(phoneSeparator, 2);
            signatureGrid.Children.Add(phoneSeparator);

            var signatureArea = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 60
            };
            Grid.SetColumn(signatureArea, 1);
            Grid.SetRow(signatureArea, 0);
            Grid.SetRowSpan(signatureArea, 3);

            var signatureButton = new WrappedButton
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.Gray,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            };
            signatureButton.SetBinding(Button.CommandProperty, "SignatureTappedCommand");
            signatureButton.SetBinding(Button.TextProperty, "SignatureButtonText");
            signatureButton.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("SignatureFileUrl", converter: (IValueConverter)FindResource("IsNullConverter")));
            signatureArea.Children.Add(signatureButton);

            var signatureImage = new Image
            {
                InputTransparent = true,
                Aspect = Aspect.AspectFit
            };
            signatureImage.SetBinding(Image.SourceProperty, "SignatureImageSource");
            signatureArea.Children.Add(signatureImage);

            signatureGrid.Children.Add(signatureArea);

            var phoneLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = (Thickness)FindResource("StandardCellPadding"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            phoneLabel.SetBinding(Label.TextProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "PhoneSharp" }).ProvideValue(null));
            Grid.SetColumn(phoneLabel, 0);
            Grid.SetRow(phoneLabel, 1);
            phoneLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            signatureGrid.Children.Add(phoneLabel);

            var phoneEntry = new SYLARIAEditor
            {
                StyleId = "PhoneEntry",
                FontSize = 16,
                Margin = new Thickness(10, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Telephone,
                HeightRequest = 40,
                PlaceholderColor = Color.Gray,
                Placeholder = "(XXX)XXX-XXXX"
            };
            phoneEntry.SetBinding(Editor.TextProperty, "PhoneNumber");
            Grid.SetColumn(phoneEntry, 0);
            Grid.SetColumnSpan(phoneEntry, 1);
            Grid.SetRow(phoneEntry, 2);
            phoneEntry.SetDynamicResource(Editor.TextColorProperty, "BlueTextColor");

            var phoneValidator = new PhoneNumberValidatorBehavior();
            phoneValidator.SetBinding(BindingContextProperty, new Binding("BindingContext", source: phoneEntry));
            phoneValidator.SetBinding(PhoneNumberValidatorBehavior.IsValidProperty,
                new Binding("IsValidPhoneNumber", BindingMode.TwoWay));
            phoneEntry.Behaviors.Add(phoneValidator);
            signatureGrid.Children.Add(phoneEntry);

            content.Children.Add(signatureGrid);

            return new ViewCell { View = content };
        }
    }
}
