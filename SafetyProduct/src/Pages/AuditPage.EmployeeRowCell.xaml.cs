using SafetyProduct.Behaviors;
using SafetyProduct.CustomControls;
#if FOREIGN_PROGRAM
using SafetyProduct.Helpers.Constants;
using SafetyProduct.Helpers.Extensions;
using SafetyProduct.Models.System.Global;
using Xamarin.Forms.Xaml.Diagnostics;
#endif
using SafetyProduct.Helpers.TemplateSelectors;
using SafetyProduct.Helpers.UI.Effects;
using SafetyProduct.Localization;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage: ContentPage
    {              
            private object CreateEmployeeRowCell()
        {
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            Button btnAssetSummary = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = 8,
                FontSize = 14,
                HeightRequest = 40,
                BorderColor = Color.LightGray,
                BorderWidth = 1,
                CornerRadius = 8,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(btnAssetSummary, 0);
            btnAssetSummary.SetBinding(Button.TextColorProperty, "EmployeeColor");
            btnAssetSummary.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
            btnAssetSummary.SetBinding(Button.CommandProperty, "SelectEmployeeCommand");
            btnAssetSummary.SetBinding(Button.TextProperty, "SelectedEmployeeFullName");
            grid.Children.Add(btnAssetSummary);

            ImageButton imageButtonDeleteAsset = new ImageButton
            {
                Padding = 8,
                HeightRequest = 32,
                BackgroundColor = Color.Transparent,
                WidthRequest = 32,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = "red_del"
            };
            Grid.SetRow(imageButtonDeleteAsset, 0);
            Grid.SetColumn(imageButtonDeleteAsset, 1);
            imageButtonDeleteAsset.SetBinding(ImageButton.CommandProperty, "DeleteCommand");
            imageButtonDeleteAsset.SetBinding(ImageButton.CommandParameterProperty, ".");
            grid.Children.Add(imageButtonDeleteAsset);


            BoxView boxViewLineSeparator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(boxViewLineSeparator, 1);
            Grid.SetColumn(boxViewLineSeparator, 0);
            Grid.SetColumnSpan(boxViewLineSeparator, 2);
            grid.Children.Add(boxViewLineSeparator);

            ViewCell viewCell = new ViewCell
            {
                View = grid
            };

            return viewCell;
        }
    }
}
