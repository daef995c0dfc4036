/*
 * Fetches the attribute data of one asset from the server, returning null when offline, on failure
 * or when the response carries no data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Resources;

namespace SafetyProduct.Data.Remote.Asset
{
    public class AssetService : BaseHttpService<FendenexClientLocator>, IAssetService
    {
        public AssetService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        /// <summary>
        /// For assetId 42 the request goes to HttpMethods.GetAssetAttrigutes with "?id=42"
        /// appended.
        /// </summary>
        public async Task<List<AssetAttributeDataApiModel>> GetAssetAttributeByIdAsync(long assetId)
        {
            try
            {
                // With no network connection no request is made and the method falls through to
                // return null.
                if (WebServices.WebServices.HasNetworkConnection())
                {
                    var url = $"{HttpMethods.GetAssetAttrigutes}?id={assetId}";
                    var list = await GetAsync<List<AssetAttributeDataApiModel>>(url);

                    // A null response gives null, otherwise the payload list is returned.
                    return list?.Data;
                }
            }
            catch (Exception e)
            {
            }

            return null;
        }
    }
}
