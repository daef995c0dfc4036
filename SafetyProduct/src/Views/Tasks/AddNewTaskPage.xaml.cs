/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML; it adds no behaviour
 * of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SafetyProduct.Localization;
using SafetyProduct.ViewModels.Tasks;
using SafetyProduct.Resources;
using SafetyProduct.Legacy.Converters;

namespace SafetyProduct.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewTaskPage : ContentPage
    {
        public AddNewTaskPage()
        {
            // Builds the elements declared in the XAML, so named controls are only usable after
            // this call.
            InitializeComponent();
        }
    }
}
