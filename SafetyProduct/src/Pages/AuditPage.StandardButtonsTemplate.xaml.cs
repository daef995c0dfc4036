using System.Runtime.CompilerServices;
#if FOREIGN_PROGRAM
using DataBase;
using DataBase.Models;
using SafetyProduct.CustomControls.CheckBoxControl;
using DataBase.Repositories;
using SafetyProduct.Helpers.Dependency;
using SafetyProduct.Helpers.Validation;
using SafetyProduct.Repositories;
using SafetyProductMobile.ViewModels;
#endif
using Prism.Common;
using SafetyProduct.CustomControls;
using SafetyProduct.Helpers;
using SafetyProduct.Helpers.UI;
using SafetyProduct.Helpers.UI.Effects;
using SafetyProduct.Localization;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private readonly DataTemplate standardButtonsTemplate = new DataTemplate(() =>
        {
            RowDefinition rowDefinition1 = new RowDefinition() {Height = new GridLength(18)};
            ColumnDefinition columnDefinition1 = new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)};
            ColumnDefinition columnDefinition2 = new ColumnDefinition() {Width = 80};
            ColumnDefinition columnDefinition3 = new ColumnDefinition() {Width = 70};

            Grid rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness { Left = 16, Right = 16, Top = 10, Bottom = 0 },
                RowDefinitions =
                {
                    rowDefinition1
                },
                ColumnDefinitions =
                {
                    columnDefinition1,
                    columnDefinition2,
                    columnDefinition3
                }
            };

            StandardLabel yesLabel = new StandardLabel
            {
                FontSize = 12,
                WidthRequest = 25
            };
            yesLabel.SetBinding(Label.TextProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension() {Text = "Yes"}).ProvideValue(null));
            yesLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");

            StandardLabel noLabel = new StandardLabel
            {
                FontSize = 12,
                WidthRequest = 25
            };
            noLabel.SetBinding(Label.TextProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension() {Text = "No"}).ProvideValue(null));
            noLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");

            StackLayout stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 11,
                HorizontalOptions = LayoutOptions.End,
                Children =
                {
                    yesLabel,
                    noLabel
                }
            };

            rootGrid.Children.Add(stackLayout, 2, 0);

            return new ViewCell()
            {
                View = rootGrid
            };
        });
    }
}
