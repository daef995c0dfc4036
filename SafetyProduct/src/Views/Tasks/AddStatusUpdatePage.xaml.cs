/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time; it adds no
 * logic.
 */
using SafetyProduct.ViewModels.Tasks;
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddStatusUpdatePage : ContentPage
    {
        public AddStatusUpdatePage()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
