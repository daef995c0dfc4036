/*
 * Slide-out menu page whose list holds a single localized Home entry; the XAML-named list is
 * exposed through a property so code outside the page can reach it.
 */
using System.Collections.Generic;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditSlideOutMenuPage : ContentPage
    {
        public AuditSlideOutMenuPage()
        {
            InitializeComponent();
            listView.ItemsSource = new List<MasterPageItem> { new MasterPageItem { Title = LocalizationStrings.Home } };
        }

        public ListView ListView => listView;
    }
}
