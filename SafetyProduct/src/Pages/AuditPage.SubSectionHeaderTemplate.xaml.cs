#if FOREIGN_PROGRAM
using SafetyProduct.Legacy.DependencyServices;
#endif
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.ViewModels;
#if FOREIGN_PROGRAM
using SafetyProductHSE.Extensions;
#endif
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private DataTemplate CreateSubSectionHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label();
                label.Margin = (Thickness)FindStaticResource("StandardCellPadding");
                label.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");
                label.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
                label.FontSize = 16;
                label.SetBinding(Label.TextProperty, "SubSectionHeaderText");
                return new ViewCell { View = label };
            });
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
