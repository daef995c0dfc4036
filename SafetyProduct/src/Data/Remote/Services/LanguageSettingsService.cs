/*
 * Sends the user's chosen language id to the server through the shared HTTP base class and returns
 * the parsed response, or null when the call throws.
 */
using System.Net.Http;
using System.Threading.Tasks;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;

namespace SafetyProduct.Data.Remote.Services
{
    public class LanguageSettingsService : BaseHttpService<FendenexClientLocator>, ILanguageSettingsService
    {
        public LanguageSettingsService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        public async Task<IResponseData<bool?>> SaveLanguageAsync(int languageId)
        {
            IResponseData<bool?> resp = null;
            try
            {
                // The id is appended straight onto the endpoint path, with no separator or query
                // key and no body; for example, id 3 becomes the path constant followed by "3".
                resp = await PostAsync<bool?>($"{HttpMethods.SaveLanguageSettings}{languageId}", null, null);

            }
            catch
            {
                // ignored
            }

            return resp;
        }
    }
}
