/*
 * Builds the list cell for phone-number audit questions: a padded, themed stack holding a top
 * divider, the question text, a country-and-phone entry control and a lower divider. The template
 * factory builds a fresh cell for each item it is asked for. Each cell looks up its padding
 * through a search that tries page resources before application resources, and its bindings
 * resolve against the item's binding context.
 */
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.Legacy.ViewModels;
using Xamarin.Forms;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private DataTemplate CreatePhoneQuestionTemplate()
        {
            // Passing a factory makes the template call it for each cell it creates, so cells
            // never share controls.
            return new DataTemplate(CreatePhoneQuestionCell);
        }

        private object CreatePhoneQuestionCell()
        {
            var layout = new StackLayout { Spacing = 10d };
            // Padding is applied only when the key exists and holds a Thickness; otherwise the
            // layout keeps its default padding.
            if (TryFindResource("StandardCellPadding", out var padding) && padding is Thickness thickness)
            {
                layout.Padding = thickness;
            }
            layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");

            layout.Children.Add(new BoxView
            {
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.LightGray
            });

            var questionLabel = new Label();
            // Rebinding the label's context to the item's Question makes the Text binding below
            // read Question.Text.
            questionLabel.SetBinding(BindableObject.BindingContextProperty, "Question");
            questionLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
            questionLabel.FontSize = 14d;
            questionLabel.SetBinding(Label.TextProperty, "Text");
            questionLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            questionLabel.VerticalOptions = LayoutOptions.Center;
            layout.Children.Add(questionLabel);

            var phoneControl = new ChooseCountryWithPhoneNumberControlForms();
            // Every binding set after this one resolves against the item's
            // PhoneWithCountriesViewModel, not the item itself.
            phoneControl.SetBinding(BindableObject.BindingContextProperty, "PhoneWithCountriesViewModel");
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControlForms.IsValidProperty, "IsValidPhoneNumber");
            // OneWayToSource lets the control push its phone object into the view model without
            // the view model ever writing it back.
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControlForms.PhoneObjectProperty, "PhoneObject", BindingMode.OneWayToSource);
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControlForms.TapOnCountryControlCommandProperty, "TappedOnSelectedCountry");
            // TwoWay keeps typed input and view model changes to Phone in step.
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControlForms.TextProperty, "Phone", BindingMode.TwoWay);
            phoneControl.SetBinding(ChooseCountryWithPhoneNumberControlForms.CountryProperty, "SelectedCountry");
            phoneControl.HeightRequest = 45d;
            phoneControl.VerticalOptions = LayoutOptions.Center;
            phoneControl.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.Children.Add(phoneControl);

            layout.Children.Add(new BoxView
            {
                Margin = new Thickness(0d, 30d, 0d, 0d),
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.LightGray
            });

            return new ViewCell { View = layout };
        }

        private bool TryFindResource(string key, out object value)
        {
            // Checking page resources first lets a page-level value win over an application-wide
            // one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return true;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return true;
            }
            // The out value must be assigned before returning false.
            value = null;
            return false;
        }
    }
}
