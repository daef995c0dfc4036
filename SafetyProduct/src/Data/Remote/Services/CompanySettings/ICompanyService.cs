/*
 * Contract whose one call asynchronously returns the company settings wrapped in a response.
 */
using System.Threading.Tasks;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Data.Remote.Services.CompanySettings
{
    public interface ICompanyService
    {
        Task<IResponseData<CompanySettingsApiModel>> GetCompanySettingsAsync();
    }
}
