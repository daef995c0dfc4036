using SafetyProduct.Localization;
using SafetyProduct.Models.Tasks;
#if FOREIGN_PROGRAM
using SafetyProduct.Models.User;
#endif
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private static DataTemplate CreateReadDetailsTemplate()
        {
            return new DataTemplate(() =>
            {
                var button = new Button();
                button.SetBinding(Button.CommandProperty, "OpenWebViewCommand");
                button.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
                button.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
                button.Margin = new Thickness(5);
                button.HeightRequest = 38;
                button.CornerRadius = 8;
                button.BorderWidth = 1;
                button.BorderColor = Color.LightGray;

                var translate = new TranslateExtension { Text = "ReadDetails" };
                button.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)translate).ProvideValue(null));

                return new ViewCell { View = button };
            });
        }
    }
}
