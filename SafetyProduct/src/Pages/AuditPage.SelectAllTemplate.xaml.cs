/*
 * Builds a "select all" header row template for the audit page's item container. Each generated
 * row shows a Select All caption, then Pass and N/A captions with a check box under each, plus a
 * Fail caption. The Pass and N/A check boxes invoke commands on the page's binding context and
 * pass the category ID of the row's item. All captions get their text from TranslateBinding.
 */
using SafetyProduct.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        /// <summary>
        /// InitSelectAllTemplate attaches the row template to this container, so each item bound to
        /// it produces one row.
        /// </summary>
        readonly StackLayout myItemsContainer = new StackLayout(); // holds the select-all row template

        void InitSelectAllTemplate()
        {
            // The factory lambda runs once per generated row, so every row gets its own controls
            // and bindings.
            BindableLayout.SetItemTemplate(myItemsContainer, new DataTemplate(() =>
            {

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Padding = (Thickness)Application.Current.Resources["StandardCellPadding"]
                };
                // Dynamic resources keep following the key, so changing the resource later
                // recolours rows that already exist.
                layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");

                var row = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                row.SetBinding(Label.TextProperty, TranslateBinding("SelectAll"));
                row.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                layout.Children.Add(row);

                var passCheckbox1 = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 1
                };

                var passLabel1 = new Label() { LineBreakMode = LineBreakMode.CharacterWrap, FontSize = 12 };
                passLabel1.SetBinding(Label.TextProperty, TranslateBinding("Pass"));
                passLabel1.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                passCheckbox1.Children.Add(passLabel1);

                var SelectAllPassButton = new CustomControls.AuditCheckBox() { HorizontalOptions = LayoutOptions.End };
                // Source = this makes the path resolve against the page, so the command comes from
                // the page's view model rather than from the row's item.
                SelectAllPassButton.SetBinding(CustomControls.AuditCheckBox.CheckedCommandProperty, new Binding { Path = "BindingContext.SelectAllPassAnswerCommand", Source = this });
                // This binding has no Source, so it resolves against the row item's context, and
                // each row passes its own Question.Category.ID.
                SelectAllPassButton.SetBinding(CustomControls.AuditCheckBox.SelectAllCommandParameterProperty, new Binding { Path = "Question.Category.ID" });

                passCheckbox1.Children.Add(SelectAllPassButton);
                layout.Children.Add(passCheckbox1);

                // Unlike Pass and N/A, Fail has only a caption, placed straight in the row with a
                // fixed width of 30 and no check box.
                var failLabel1 = new Label() { FontSize = 12, WidthRequest = 30 };
                failLabel1.SetBinding(Label.TextProperty, TranslateBinding("Fail"));
                failLabel1.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                layout.Children.Add(failLabel1);

                var naCheckbox1 = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 1
                };

                var naLabel1 = new Label() { FontSize = 12 };
                naLabel1.SetBinding(Label.TextProperty, TranslateBinding("NAText"));
                naLabel1.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                naCheckbox1.Children.Add(naLabel1);

                // This mirrors the Pass check box but keeps the default horizontal options.
                var SelectAllNaButton = new CustomControls.AuditCheckBox();

                SelectAllNaButton.SetBinding(CustomControls.AuditCheckBox.CheckedCommandProperty, new Binding { Path = "BindingContext.SelectAllNaAnswerCommand", Source = this });
                SelectAllNaButton.SetBinding(CustomControls.AuditCheckBox.SelectAllCommandParameterProperty, new Binding { Path = "Question.Category.ID" });
                naCheckbox1.Children.Add(SelectAllNaButton);

                layout.Children.Add(naCheckbox1);

                return new ViewCell { View = layout };
            }));
        }

        /// <summary>
        /// Turns a localization key into a text binding. It sets the key on a TranslateExtension
        /// and calls the typed IMarkupExtension&lt;BindingBase&gt; interface, passing null as the
        /// service provider.
        /// </summary>
        private static BindingBase TranslateBinding(string key)
        {
            var translate = new TranslateExtension { Text = key };
            return ((IMarkupExtension<BindingBase>)translate).ProvideValue(null);
        }
    }
}
