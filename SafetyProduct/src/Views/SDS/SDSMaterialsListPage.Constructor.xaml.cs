/*
 * Builds the SDSMaterialsListPage by loading the layout its XAML markup declares.
 */
using SafetyProduct.Extentions;
using SafetyProduct.Interfaces;
using SafetyProduct.ViewModels.SDS;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.SDS
{
    public partial class SDSMaterialsListPage : ContentPage
    {
        public SDSMaterialsListPage()
        {
            // Controls named in the XAML stay null until this call creates them.
            this.InitializeComponent();
        }
    }
}
