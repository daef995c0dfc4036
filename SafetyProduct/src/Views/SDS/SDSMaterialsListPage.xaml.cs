using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SafetyProduct.ViewModels.SDS;
#if FOREIGN_PROGRAM
using SafetyProduct.Common;
#endif
using SafetyProduct.Models;

namespace SafetyProduct.Views.SDS
{
	public partial class SDSMaterialsListPage : ContentPage
	{
		SDSMaterialsListPageViewModel _viewModel;

		public SDSMaterialsListPage()
		{
			InitializeComponent();
			ListViewSDSMaterialsList.ItemTemplate = LoadDataTemplate();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Status already applied search result ! so init status.
			searchBar.Text = string.Empty;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			_viewModel = this.BindingContext as SDSMaterialsListPageViewModel;
		}

		void searchBar_SearchButtonPressed(object sender, EventArgs e)
		{
			if( _viewModel != null )
			{
				_viewModel.OnSearchCommandAsync();
			}
		}
	}
}
