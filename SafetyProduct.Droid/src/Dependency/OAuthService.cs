/*
 * Wraps an Auth0 OIDC client for login and logout, and is registered as a Xamarin.Forms dependency
 * so shared code can resolve it. The constructor builds the client once from App.AppConfig's auth
 * domain and client id, so that configuration must be loaded before the service is first resolved.
 * Both methods await the client and return its result unchanged.
 */
using Auth0.OidcClient;
using SafetyProduct.Contracts.Aoth0;
using SafetyProduct.Droid.Dependency;
using System;
using System.Net.Http;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(OAuthService))]

namespace SafetyProduct.Droid.Dependency
{
    public class OAuthService : IOAuthService
    {
        public OAuthService()
        {

            var options = new Auth0ClientOptions
            {
                Domain = App.AppConfig.AuthApiUrl,
                ClientId = App.AppConfig.AuthClientId,
                BackchannelHandler = new HttpClientHandler()
            };

            Auth0Client = new Auth0Client(options);
        }

        public IAuth0Client Auth0Client { get; }

        public async Task<IdentityModel.OidcClient.Browser.BrowserResultType> LogoutAsync()
        {
            var browserResult = await Auth0Client.LogoutAsync();

            return browserResult;
        }

        public async Task<IdentityModel.OidcClient.LoginResult> OpenLoginAsync()
        {
            var loginResult = await Auth0Client.LoginAsync();

            return loginResult;
        }

    }
}
