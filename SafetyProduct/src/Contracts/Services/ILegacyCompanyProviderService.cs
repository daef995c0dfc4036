/*
 * Declares fetching company configuration as a user roles model, and refreshing client
 * configuration.
 */
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices.Response_Objects;

namespace SafetyProduct.Contracts.Services
{
    public interface ILegacyCompanyProviderService
    {
        Task<IResponseData<UserRolesModel>> GetCompanyConfigurationAsync();
        void RefreshClientConfig();
    }
}
