using System;
using System.Net.Http;
using System.Net.Http.Headers;
using SafetyProduct.Contracts.Data;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.Data.Remote.Services.ClientLocators
{
    /// <summary>
    /// Class FendenexClientLocator.
    /// </summary>
    /// <seealso cref="SafetyProduct.Data.Remote.Services.ClientLocators.IClientLocator" />
    public class FendenexClientLocator : IClientLocator, IDisposable
    {
        /// <summary>
        /// The settings manager
        /// </summary>
        private readonly ISettingsManager _settings;

        /// <summary>
        /// The default client timeout
        /// </summary>
        #region Constants

        private static readonly TimeSpan DefaultClientTimeout = TimeSpan.FromSeconds(200);

        #endregion

        /// <summary>
        /// Gets or sets the client.
        /// </summary>
        /// <value>The client.</value>
        public HttpClient Client { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FendenexClientLocator" /> class.
        /// </summary>
        /// <param name="settingsManager">The settings manager.</param>
        public FendenexClientLocator(ISettingsManager settingsManager)
        {
            // This must be assigned before ConfigureClient, which reads the token values from it.
            _settings = settingsManager;
            ConfigureClient();
        }

        /// <summary>
        /// Refreshes the client configuration.
        /// </summary>
        public void RefreshClientConfig()
        {
            ConfigureClient();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Client.Dispose();
        }

        /// <summary>
        /// Configures the client.
        /// </summary>
        private void ConfigureClient()
        {
            // Each call builds a new client. A token change in settings takes effect only after
            // RefreshClientConfig or a new locator.
            Client = new HttpClient();
            var tokenType = _settings.TokenType;
            var authToken = _settings.IdToken;

            Client.DefaultRequestHeaders.Clear();

            // Authorization and the user-agent entries are sent only when both token type and
            // token are non-blank. Otherwise requests carry neither.
            if (!string.IsNullOrWhiteSpace(tokenType) && !string.IsNullOrWhiteSpace(authToken))
            {
                // The value is "<tokenType> <token>", for example "Bearer abc".
                Client.DefaultRequestHeaders.Add("Authorization", tokenType + " " + authToken);
                // Add the user agent
                var versionUserAgent = new ProductInfoHeaderValue("version", AppInfo.VersionString);
                Client.DefaultRequestHeaders.UserAgent.Add(versionUserAgent);
                var platformHeaderValue = new ProductInfoHeaderValue("platform", Device.RuntimePlatform);
                Client.DefaultRequestHeaders.UserAgent.Add(platformHeaderValue);
                // The language code becomes the product version of a third user-agent entry.
                var userLanguageCode = new ProductInfoHeaderValue("userLanguageCode", _settings?.UsersLanguageCode.ToString());
                Client.DefaultRequestHeaders.UserAgent.Add(userLanguageCode);
            }

            // WebServiceBaseUrl is used as it stands, so it must include its scheme, unlike
            // AuthApiUrl. HttpClient rejects changes to BaseAddress and Timeout once a request has
            // been sent, so they are set on the fresh client.
            Client.BaseAddress = new Uri(App.AppConfig.WebServiceBaseUrl);
            // 200 seconds, overriding HttpClient's default of 100 seconds.
            Client.Timeout = DefaultClientTimeout;
        }
    }
}
