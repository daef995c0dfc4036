using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls;
#if FOREIGN_PROGRAM
using SafetyProduct.Helpers.AddressAPI;
using SafetyProduct.Legacy.Helpers.UI.Effects;
using SafetyProduct.Legacy.Models.Domain.GeneralInformation;
#endif
using SafetyProduct.Utilities;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.PlatformConfiguration;
#if FOREIGN_PROGRAM
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
#endif
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private void ClosePopupsAndLoadCountries()
        {
            ValidatePopViewIsOpen();

            FillCountrySelectionPopUp();
        }

        private static void ValidatePopViewIsOpen()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAllAsync();
        }

        private static void FillCountrySelectionPopUp() => CountriesHelper.GetInstance();

        private object CreateAuditQuestionCell()
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = (Thickness)GetStaticResource("StandardCellPadding")
            };
            grid.SetDynamicResource(Grid.BackgroundColorProperty, "AuditListViewBackgroundColor");
            grid.SetBinding(Grid.IsVisibleProperty,
                new Binding("IsSelectAll", converter: (IValueConverter)GetStaticResource("boolInverseConverter")));
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });

            var questionLabel = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            questionLabel.SetBinding(Label.TextProperty, "QuestionText");
            questionLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            Grid.SetColumn(questionLabel, 0);
            grid.Children.Add(questionLabel);

            var answersLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(answersLayout, 1);
            answersLayout.Children.Add(CreateAnswerCheckBox("IsPassAnswer", "PassAnswer"));
            answersLayout.Children.Add(CreateAnswerCheckBox("IsFailAnswer", "FailAnswer"));
            answersLayout.Children.Add(CreateAnswerCheckBox("IsNaAnswer", "NaAnswer"));
            grid.Children.Add(answersLayout);

            return new Xamarin.Forms.ViewCell { View = grid };
        }

        private static AuditCheckBox CreateAnswerCheckBox(string isCheckedPath, string answerPath)
        {
            var checkBox = new AuditCheckBox();
            checkBox.SetBinding(AuditCheckBox.IsCheckedProperty, isCheckedPath);
            checkBox.SetBinding(AuditCheckBox.CheckedCommandProperty, "AuditQuestionAnswerCommand");
            checkBox.SetBinding(AuditCheckBox.CheckedCommandParameterProperty, answerPath);
            checkBox.SetBinding(AuditCheckBox.UncheckedCommandProperty, "RemoveAnswerCommand");
            return checkBox;
        }
    }
}
