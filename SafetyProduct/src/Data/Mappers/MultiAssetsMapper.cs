/*
 * Turns the multi-asset rows of an audit screen into the request models sent with a form instance.
 * Rows without a tracking id are left out, and each kept row copies its asset ids, damage and
 * non-conformance flags and their image ids and images.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;

namespace SafetyProduct.Data.Mappers
{
    public static class MultiAssetsMapper
    {
        /// <summary>
        /// The input collection must not be null, because the foreach reads it directly; an empty
        /// collection yields an empty list.
        /// </summary>
        public static List<AuditFormInstanceMultipleAssetModel> ToRequestModel(this ObservableCollection<MultiAssetItemViewModel> list)
        {
            var assets = new List<AuditFormInstanceMultipleAssetModel>();

            foreach (var asset in list)
            {
                // A row whose TrackingId is null, empty or whitespace is skipped, so blank rows on
                // screen produce no request entry.
                if (!string.IsNullOrWhiteSpace(asset.TrackingId))
                {
                    var request = new AuditFormInstanceMultipleAssetModel
                    {
                        Id = asset.Id,
                        AssetId = asset.AssetId,
                        NonConforming = asset.IsSelectedNonConforming,
                        Damaged = asset.IsSelectedDamaged,
                        SerialNumber = asset.TrackingId,
                        AssetTemplateId = asset.AssetTemplateId,
                        DamagedImageIds = asset.DamagedImageIds,
                        DamagedImages = asset.DamagedImages,
                        BoLImageId = asset.BoLImageId,
                        BoLImage = asset.BoLImage,
                        DamagedPalletImageId = asset.DamagedPalletImageId,
                        DamagedPalletImage = asset.DamagedPalletImage,
                        NonConformingPalletId = asset.NonConformingPalletId,
                        NonConformingPallet = asset.NonConformingPallet
                    };

                    assets.Add(request);
                }
            }

            return assets;
        }
    }
}
