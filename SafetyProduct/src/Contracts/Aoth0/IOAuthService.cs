/*
 * A contract for browser-based OAuth sign-in, and a sign-out that reports the browser's result
 * type.
 */
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;

namespace SafetyProduct.Contracts.Aoth0
{
    public interface IOAuthService
    {
        Task<LoginResult> OpenLoginAsync();
        Task<BrowserResultType> LogoutAsync();
    }
}
