/*
 * Content page whose content comes wholly from its XAML.
 */
using Xamarin.Forms;

namespace SafetyProduct.Views.SDS
{
    public partial class MaterialDetailPage : ContentPage
    {
        public MaterialDetailPage()
        {
            InitializeComponent();
        }
    }
}
