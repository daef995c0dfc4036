/*
 * Content page from compiled XAML; the injected ScoreSetNumberPageViewModel becomes its binding
 * context once the XAML has loaded.
 */
using SafetyProduct.ViewModels.Inspections.Score;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Inspections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreSetNumberPage : ContentPage
    {
        public ScoreSetNumberPage(ScoreSetNumberPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
