/*
 * Fetches submitted incident reports from the server: a summary for one incident by id, and a page
 * of reports driven by a request model posted as JSON. Both methods go through the shared HTTP
 * base class and return the parsed response, or null when the call throws.
 */
using System.Net.Http;
using System.Threading.Tasks;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.RemoteModels.General;

namespace SafetyProduct.Data.Remote.Services.SubmittedReports
{
    public class SubmittedReportsService : BaseHttpService<FendenexClientLocator>, ISubmittedReportsService
    {
        public SubmittedReportsService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        public async Task<IResponseData<ReportSummaryModel>> GetReportSummary(int incidentId)
        {
            IResponseData<ReportSummaryModel> resp = null;
            try
            {
                // The incident id travels as the id query value.
                resp = await GetAsync<ReportSummaryModel>($"/api/ReportSummaryApi/GetSubmittedReportSummary?id={incidentId}");
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<PageResult<SubmittedReportModel>>> GetSubmittetReportsAsync(SubmittedReportRequest request)
        {
            IResponseData<PageResult<SubmittedReportModel>> resp = null;
            try
            {
                // The request model is serialized as the whole POST body, and the reply is read as
                // a PageResult of report models.
                resp = await PostAsync<PageResult<SubmittedReportModel>>("/api/SubmittedReportsApi/LoadReports", null, new JsonContent(request));
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }
    }
}
