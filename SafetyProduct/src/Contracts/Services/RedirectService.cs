/*
 * Opens web pages in the system browser: password change and reset pages built from the configured
 * web service base URL, plus fixed privacy and terms links from Constants. Each method opens its
 * URL only when Launcher.CanOpenAsync reports it can and otherwise does nothing.
 */
using System;
using System.Threading.Tasks;
using SafetyProduct.Resources;
using Xamarin.Essentials;

namespace SafetyProduct.Contracts.Services
{
    using Constants = SafetyProduct.Resources.Constants;

    public class RedirectService : IRedirectService
    {
        public async Task OpenChangePasswordAsync()
        {
            // WebServiceBaseUrl serves as a format string whose {0} placeholder receives the page
            // path.
            string url = string.Format(App.AppConfig.WebServiceBaseUrl, "FendenexLogin/RequireChangePassword");

            if (await Launcher.CanOpenAsync(url))
                await Launcher.OpenAsync(url);
        }

        public async Task OpenForgotPasswordPageAsync()
        {
            string url = string.Format(App.AppConfig.WebServiceBaseUrl, "FendenexLogin/RequestPasswordReset");

            if (await Launcher.CanOpenAsync(url))
                await Launcher.OpenAsync(url);
        }

        public async Task OpenPrivacyPolicyAsync()
        {
            if (await Launcher.CanOpenAsync(Constants.PrivacyPolicy))
            {
                await Launcher.OpenAsync(Constants.PrivacyPolicy);
            }
        }

        public async Task OpenTermsAndConditionsAsync()
        {
            if (await Launcher.CanOpenAsync(Constants.TermsAndConditions))
            {
                await Launcher.OpenAsync(Constants.TermsAndConditions);
            }
        }
    }
}
