// Stand-in for Auth0.OidcClient (Android): no browser. LoginAsync signs in the user named by $SAFETYPRODUCT_USER (default admin@acme.test;
// an empty value is a user who cancels) with the ID token the backend replacement accepts (Server/Token.cs, secret from seed.json).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;

namespace Auth0.OidcClient
{
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }
        public string ClientId { get; set; }
        public HttpMessageHandler BackchannelHandler { get; set; }
    }

    public interface IAuth0Client
    {
        Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default);
        Task<BrowserResultType> LogoutAsync(bool federated = false, object extraParameters = null, CancellationToken cancellationToken = default);
    }

    public class Auth0Client : IAuth0Client
    {
        public const string UserVariable = "SAFETYPRODUCT_USER", DefaultUser = "admin@acme.test";
        public Auth0Client(Auth0ClientOptions options) { ArgumentNullException.ThrowIfNull(options); }

        public async Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default)
        {
            var user = Environment.GetEnvironmentVariable(UserVariable) ?? DefaultUser;
            if (user.Length == 0) return new LoginResult("access_denied", "The user cancelled the sign-in.");

            var secret = SafetyProduct.Server.BackendServer.SecretFromSeed(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var token = SafetyProduct.Server.BackendServer.TokenFor(user, secret);
            var json = JsonSerializer.Serialize(new { id_token = token, token_type = "Bearer" });
            var tokenResponse = await ProtocolResponse.FromHttpResponseAsync<TokenResponse>(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json) });

            var identity = new ClaimsIdentity(new[] { new Claim("sub", "auth0|" + user), new Claim("name", user), new Claim("email", user) }, "Auth0", "name", "role");
            // Only User, IdentityToken and TokenResponse are set, so AccessToken and RefreshToken
            // stay empty, unlike a real Auth0 sign-in.
            var result = new LoginResult();
            foreach (var (name, value) in new (string, object)[] {
                (nameof(LoginResult.User), new ClaimsPrincipal(identity)), (nameof(LoginResult.IdentityToken), token), (nameof(LoginResult.TokenResponse), tokenResponse) })
                typeof(LoginResult).GetProperty(name).SetValue(result, value); // LoginResult's setters are internal to IdentityModel.OidcClient
            return result;
        }

        /// <summary>
        /// No browser opens and nothing is cleared; Success comes back at once, whereas the real
        /// client opens the Auth0 logout page.
        /// </summary>
        public Task<BrowserResultType> LogoutAsync(bool federated = false, object extraParameters = null, CancellationToken cancellationToken = default) =>
            Task.FromResult(BrowserResultType.Success);
    }
}
