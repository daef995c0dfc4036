/*
 * Declares the state an implementer keeps between pages: a report state stored with an int report
 * type and cleared on its own, an audit form with its view model, and a call to clear the saved
 * audit.
 */
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.ViewModels;

namespace SafetyProduct.Views.UserSettings
{
    public interface ICurrentUserState
    {
        StatementData CurrentReportState { get; }
        int CurredtSavedReportType { get; }
        AuditForm CurrentAuditForm { get; set; }
        AuditViewModel CurrentAuditFormViewModel { get; set; }
        AuditForm IncompleteSavedForms { get; }
        void SaveCurrentReport(StatementData currentReportState, int reportType);
        void ClearCurrentReportState();
        void ClearSavedAudit();
    }
}
