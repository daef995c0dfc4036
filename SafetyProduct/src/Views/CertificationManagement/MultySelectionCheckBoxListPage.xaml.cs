/*
 * Code-behind for a compiled-XAML Xamarin.Forms page; its markup alone defines the layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.CertificationManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultySelectionCheckBoxListPage : ContentPage
    {
        public MultySelectionCheckBoxListPage()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
