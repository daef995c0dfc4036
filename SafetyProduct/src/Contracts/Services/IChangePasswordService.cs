/*
 * Declares submitting a password change model and receiving a response that wraps a nullable
 * integer.
 */
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Contracts.Services
{
    public interface IChangePasswordService
    {
        Task<IResponseData<int?>> ChangePasswordAsync(ChangePasswordViewModel passwordModel);
    }
}
