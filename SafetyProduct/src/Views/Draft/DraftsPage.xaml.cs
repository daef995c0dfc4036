/*
 * Content page built only from its compiled XAML, with no extra logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Draft
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DraftsPage : ContentPage
    {
        public DraftsPage()
        {
            InitializeComponent();
        }
    }
}
