/*
 * Contract for submitted reports: a summary for one incident id, and a paged list driven by a
 * request model.
 */
using System.Threading.Tasks;
using SafetyProduct.Models.RemoteModels.General;

namespace SafetyProduct.Data.Remote.Services.SubmittedReports
{
    public interface ISubmittedReportsService
    {
        Task<IResponseData<ReportSummaryModel>> GetReportSummary(int incidentId);
        Task<IResponseData<PageResult<SubmittedReportModel>>> GetSubmittetReportsAsync(SubmittedReportRequest request);
    }
}
