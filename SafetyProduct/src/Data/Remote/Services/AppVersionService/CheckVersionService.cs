/*
 * Asks the server for the list of supported app versions and hands the raw response to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models;
using SafetyProduct.Resources;

namespace SafetyProduct.Data.Remote.Services.AppVersionService
{
    public class CheckVersionService : BaseHttpService<FendenexClientLocator>, ICheckVersionService
    {
        public CheckVersionService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        public async Task<IResponseData<List<VersionModel>>> GetLoginUserStatusAsync()
        {
            IResponseData<List<VersionModel>> resp = null;

            try
            {
                // Any exception from the request leaves resp null, so callers receive null rather
                // than an exception.
                resp = await GetAsync<List<VersionModel>>("APIMobileVersion/GetSupportedVersions");
            }
            catch (Exception exception)
            {
                var parameters = new Dictionary<string, string>
                {
                    { "Class => CheckVersionService.cs", "method => GetLoginUserStatusAsync()" }
                };
            }

            return resp;
        }
    }
}
