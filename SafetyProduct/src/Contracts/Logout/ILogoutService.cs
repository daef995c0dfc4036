/*
 * Declares one asynchronous call that logs the user out and clears data.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Contracts.Logout
{
    public interface ILogoutService
    {
        Task LogoutUserAndCleanAllDataAsync();
    }
}
