/*
 * Content page built only from its compiled XAML, with no extra logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReassignPage : ContentPage
    {
        public ReassignPage()
        {
            InitializeComponent();
        }
    }
}
