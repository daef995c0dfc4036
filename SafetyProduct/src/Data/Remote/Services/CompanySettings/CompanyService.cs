/*
 * Fetches the company settings with one GET through the inherited base service and hands back the
 * raw response without mapping or status checks.
 */
using System;
using System.Threading.Tasks;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Data.Remote.Services.CompanySettings
{
    /// <summary>Class CompanyService.</summary>
    /// <seealso cref="SafetyProduct.Data.Remote.Services.BaseHttpService{SafetyProduct.Data.Remote.Services.ClientLocators.FendenexClientLocator}" />
    /// <seealso cref="SafetyProduct.Data.Remote.Services.CompanySettings.ICompanyService" />
    public class CompanyService : BaseHttpService<FendenexClientLocator>, ICompanyService
    {
        /// <summary>Initializes a new instance of the <see cref="CompanyService"/> class.</summary>
        /// <param name="clientLocator">The client locator.</param>
        public CompanyService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        /// <summary>Gets the company settings asynchronous.</summary>
        /// <returns>Task&lt;IResponseData&lt;CompanySettingsApiModel&gt;&gt;.</returns>
        public async Task<IResponseData<CompanySettingsApiModel>> GetCompanySettingsAsync()
        {
            IResponseData<CompanySettingsApiModel> resp = null;

            try
            {
                // resp is set only when the awaited call completes. The catch below therefore
                // returns null for any exception, while a completed but failed response still
                // reaches the caller.
                resp = await GetAsync<CompanySettingsApiModel>(HttpMethods.GetCompanySettingsUrl);
            }
            catch (Exception ex)
            {
                return resp;
            }

            return resp;
        }
    }
}
