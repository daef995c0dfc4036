using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace SafetyProduct.Data.Remote.Services.ClientLocators
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;

    /// <summary>
    /// Class Auth0ClientLocator.
    /// </summary>
    /// <seealso cref="SafetyProduct.Data.Remote.Services.ClientLocators.IClientLocator" />
    public class Auth0ClientLocator : IClientLocator, IDisposable
    {
        /// <summary>
        /// The client.
        /// </summary>
        private static HttpClient _client;

        /// <summary>
        /// Gets or sets the client.
        /// </summary>
        /// <value>The client.</value>
        public HttpClient Client
        {
            // The backing field is static, so every instance reads and replaces one shared client.
            get => _client;

            set => _client = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Auth0ClientLocator" /> class.
        /// </summary>
        public Auth0ClientLocator()
        {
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
        /// Configures the client.
        /// </summary>
        private void ConfigureClient()
        {
            _client = new HttpClient
            {
                BaseAddress = new Uri("https://" + App.AppConfig.AuthApiUrl)
            };
            _client.DefaultRequestHeaders.Accept.Clear();
            // Requests from this client ask only for JSON responses.
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes the static client that all instances share, until ConfigureClient next
            // builds a new one.
            Client.Dispose();
        }
    }
}
