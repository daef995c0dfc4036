/*
 * Each time the page appears, it waits briefly, asks its view model to check saved form state and,
 * if no modal page is open, saved incident state.
 */
using SafetyProduct.ViewModels;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectReportPage : ContentPage
    {

        SelectReportPageViewModel _contextViewModel;

        public SelectReportPage()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which sets the BindingContext; the cast gives null
            // if that context is another type.
            _contextViewModel = BindingContext as SelectReportPageViewModel;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await Task.Delay(300);
            // The form check is skipped while the shared report data marks the user as working on
            // the audit page.
            if (!ReportData.SharedInstance.IsUserWorkingOnAuditPage)
            {
                await _contextViewModel?.FormsSavedstateInfoAsync();
            }

            // Incident state is checked only when no modal page is on the stack.
            if (Navigation.ModalStack.Count == 0)
                await _contextViewModel.IncidentSavedStateInfoAsync();
        }
    }
}
