/*
 * Copies the search bar's text into the page's bound view model when the search button is pressed.
 */
using SafetyProduct.ViewModels.SDS;
using System;
using Xamarin.Forms;

namespace SafetyProduct.Views.SDS
{
    public partial class SDSMaterialsListPage : ContentPage
    {
        public SDSMaterialsListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must already be an SDSMaterialsListPageViewModel when this runs, because
        /// the direct cast throws otherwise.
        /// </summary>
        private void searchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            ((SDSMaterialsListPageViewModel)BindingContext).SearchText = searchBar.Text;
        }
    }
}
