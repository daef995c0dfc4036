/*
 * Contract for bulk loading: company data with a result, plus audit-form data and language
 * settings.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Data.Remote.Services.GetAllDataService
{
    public interface IGetAllData
    {
        Task<ResponseResult> GetAllCompanyDataAsync();
        Task GetAllAuditFormsCompanyDataAsync();
        Task GetLanguageSettingsAsync();
    }
}
