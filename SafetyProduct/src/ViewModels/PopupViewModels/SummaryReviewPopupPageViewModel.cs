/*
 * Holds a report summary and incident id for a popup; InitAllUIData raises SummaryModel again so
 * bindings refresh even when the model was changed in place.
 */
using Prism.Mvvm;
using SafetyProduct.Models.RemoteModels.General;

namespace SafetyProduct.ViewModels.PopupViewModels
{
    public class SummaryReviewPopupPageViewModel : BindableBase
    {
        private ReportSummaryModel _summaryModel;

        public ReportSummaryModel SummaryModel
        {
            get => _summaryModel;
            set => SetProperty(ref _summaryModel, value);
        }

        public int IncidentId { get; set; }

        public void InitAllUIData()
        {
            RaisePropertyChanged(nameof(SummaryModel));
        }
    }
}
