/*
 * Builds, in code, the list-row template for a yes/no audit question: a two-column grid with the
 * bound question text on the left and two checkboxes on the right. Both checkboxes read the same
 * boolean response, one of them through an inverse converter. Shared padding and the converter
 * come from a lookup that tries the page's resources before the application's.
 */
namespace SafetyProduct.Pages
{
    using SafetyProduct.CustomControls;
    using Xamarin.CommunityToolkit.Behaviors;
    using Xamarin.CommunityToolkit.UI.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;

    [XamlFilePath("Legacy/Pages/AuditPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditPage : ContentPage
    {
        private DataTemplate CreateQuestionCellTemplate()
        {
            // The factory runs once per created cell, so each row gets its own views, and the
            // bindings resolve against that row's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = (Thickness)GetStaticResource("StandardCellPadding")
                };
                // Rows whose item has IsSelectAll true are hidden, because the inverse converter
                // turns true into false for IsVisible.
                grid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsSelectAll", converter: (IValueConverter)GetStaticResource("boolInverseConverter")));
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // The fixed 110-unit column holds two 25-wide checkboxes, 11 spacing and a 6 right
                // margin (67 in total). The star column gives the question text all remaining
                // width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });

                var questionLabel = new Label
                {
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                questionLabel.SetBinding(Label.TextProperty, new Binding("QuestionText"));
                questionLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                Grid.SetColumn(questionLabel, 0);
                grid.Children.Add(questionLabel);

                var answerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0, 0, 6, 0),
                    HorizontalOptions = LayoutOptions.End,
                    Spacing = 11
                };
                Grid.SetColumn(answerLayout, 1);

                var yesCheckbox = new CheckboxView
                {
                    HeightRequest = 25,
                    WidthRequest = 25
                };
                // TargetNullValue gives IsChecked a false value when the response is null, instead
                // of leaving it unresolved.
                yesCheckbox.SetBinding(CheckboxView.IsCheckedProperty,
                    new Binding("Question.BoolResponse") { TargetNullValue = "False" });
                answerLayout.Children.Add(yesCheckbox);

                var noCheckbox = new CheckboxView
                {
                    HeightRequest = 25,
                    WidthRequest = 25
                };
                // Same source path as the yes box but inverted, so a true response checks only yes
                // and a false response checks only no.
                noCheckbox.SetBinding(CheckboxView.IsCheckedProperty,
                    new Binding("Question.BoolResponse", converter: (IValueConverter)GetStaticResource("boolInverseConverter"))
                    {
                        TargetNullValue = "False"
                    });
                answerLayout.Children.Add(noCheckbox);

                grid.Children.Add(answerLayout);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Page resources take precedence over application resources. A key found in neither makes
        /// the application dictionary's indexer throw.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
