/*
 * Contract that asynchronously fetches the list of attribute data for one asset by its long id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Models.RemoteModels.General;

namespace SafetyProduct.Data.Remote.Asset
{
    public interface IAssetService
    {
        Task<List<AssetAttributeDataApiModel>> GetAssetAttributeByIdAsync(long assetId);
    }
}
