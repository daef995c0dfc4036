/*
 * Shows a popup that hands a report summary and an incident id to its view model, which then
 * builds its UI data.
 */
using Rg.Plugins.Popup.Pages;
using SafetyProduct.Models.RemoteModels;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryReviewPopupPage : PopupPage
    {
        public SummaryReviewPopupPage(ReportSummaryModel reportSummaryModel, int incidentId)
        {
            InitializeComponent();

            // If the context is another type or the summary is null, nothing is passed on, not
            // even the incident id; the summary is set before InitAllUIData runs.
            if (BindingContext is SummaryReviewPopupPageViewModel && reportSummaryModel != null)
            {
                (BindingContext as SummaryReviewPopupPageViewModel).SummaryModel = reportSummaryModel;
                (BindingContext as SummaryReviewPopupPageViewModel).InitAllUIData();
                (BindingContext as SummaryReviewPopupPageViewModel).IncidentId = incidentId;
            }
        }
    }
}
