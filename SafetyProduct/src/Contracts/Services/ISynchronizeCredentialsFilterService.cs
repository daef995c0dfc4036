/*
 * Declares saving, resetting and reading a credential filter model; save and reset report success
 * as a boolean.
 */
using System.Threading.Tasks;
using SafetyProduct.Models.Credentials;

namespace SafetyProduct.Contracts.Services
{
    public interface ISynchronizeCredentialsFilterService
    {
        Task<bool> SaveCredentilasFilter(CredentialFilterModel credentialFilter);
        Task<bool> ResetCredentilasFilter();
        Task<CredentialFilterModel> GetCredentialsFilter();
    }
}
