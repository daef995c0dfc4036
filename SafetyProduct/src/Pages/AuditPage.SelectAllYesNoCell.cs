/*
 * Builds, in code, the list cell for a question row that offers "select all" Yes and No checkboxes
 * beside the question text. LoadDataTemplate assembles a three-column grid: question text, a
 * translated "Select All" caption, and a stack with Yes/No captions above two checkboxes. Plain
 * bindings resolve against the cell's binding context, the list item. Caption text comes from
 * Translate. Colors are dynamic resources, so they follow later changes to those resource keys.
 */
namespace SafetyProduct.Pages {
    using SafetyProduct.CustomControls;
    using SafetyProduct.Localization;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class AuditPage : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class dr {
            
            /// <summary>
            /// Each call returns a new ViewCell with its own controls, so cells never share views.
            /// The resources "StandardCellPadding" and "boolInverseConverter" are read directly
            /// from Application.Current.Resources, so they must be registered before the first cell
            /// is built.
            /// </summary>
            internal object LoadDataTemplate() {
                var grid = new Grid {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = (Thickness)Application.Current.Resources["StandardCellPadding"]
                };
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");
                // Row visibility follows IsSelectAll through the boolInverseConverter resource,
                // not the raw value.
                grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelectAll", converter: (IValueConverter)Application.Current.Resources["boolInverseConverter"]));
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The star column takes whatever the two fixed columns leave, e.g. a 400-unit-wide
                // content area leaves 400 - 80 - 70 = 250 for the question.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                
                var questionLabel = new Label {
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                questionLabel.SetBinding(Label.TextProperty, new Binding("QuestionText"));
                questionLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                Grid.SetColumn(questionLabel, 0);
                grid.Children.Add(questionLabel);
                
                var selectAllLabel = new Label {
                    FontSize = 12,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 16, 0, 0)
                };
                Grid.SetColumn(selectAllLabel, 1);
                // Unlike the other labels, the text is a binding produced by the translation
                // markup extension rather than a fixed string.
                selectAllLabel.SetBinding(Label.TextProperty, Translate("SelectAll"));
                selectAllLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                grid.Children.Add(selectAllLabel);
                
                var answersStack = new StackLayout {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 6, 0),
                    Spacing = 0
                };
                Grid.SetColumn(answersStack, 2);
                
                // Each caption is 25 units wide with 11 spacing, matching the checkbox stack
                // below, so "Yes" and "No" sit over their checkboxes.
                var captionsStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 11
                };
                
                var yesLabel = new Label {
                    FontSize = 12,
                    WidthRequest = 25
                };
                yesLabel.SetBinding(Label.TextProperty, Translate("Yes"));
                yesLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                captionsStack.Children.Add(yesLabel);
                
                var noLabel = new Label {
                    FontSize = 12,
                    WidthRequest = 25
                };
                noLabel.SetBinding(Label.TextProperty, Translate("No"));
                noLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                captionsStack.Children.Add(noLabel);
                
                answersStack.Children.Add(captionsStack);
                
                // Two 25-unit checkboxes plus 11 spacing need 61 units, which fits in the 70-unit
                // column less the parent stack's 6-unit right margin (64).
                var checkboxStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Spacing = 11
                };
                
                var checkAllYes = new CheckboxView {
                    HeightRequest = 25,
                    WidthRequest = 25
                };
                // Checking this box only sets the item's IsCheckAllYes. Any effect on other
                // answers depends on the bound item.
                checkAllYes.SetBinding(CheckboxView.IsCheckedProperty, new Binding("IsCheckAllYes"));
                checkboxStack.Children.Add(checkAllYes);
                
                var checkAllNo = new CheckboxView {
                    HeightRequest = 25,
                    WidthRequest = 25
                };
                checkAllNo.SetBinding(CheckboxView.IsCheckedProperty, new Binding("IsCheckAllNo"));
                checkboxStack.Children.Add(checkAllNo);
                
                answersStack.Children.Add(checkboxStack);
                grid.Children.Add(answersStack);
                
                return new ViewCell { View = grid };
            }
            
            /// <summary>
            /// Calls ProvideValue on a TranslateExtension with the given key, outside XAML, so it
            /// gets a null service provider. The result is used as a Label.Text binding.
            /// </summary>
            private static BindingBase Translate(string text) {
                return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = text }).ProvideValue(null);
            }
        }
    }
}
