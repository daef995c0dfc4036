/*
 * Content page built only from its compiled XAML, with no extra logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInPage : ContentPage
    {
        public LogInPage()
        {
            InitializeComponent();
        }
    }
}
