/*
 * Holds one asset entry's state for the multi-asset screens: ids, tracking text, and the damage
 * and non-conforming images. The damaged and non-conforming page view models read the FileView
 * properties in Init and overwrite them on save, together with the matching IsSelected flag. Only
 * properties with backing fields raise change notifications; the rest are plain auto-properties.
 */
using System.Collections.Generic;
using Prism.Mvvm;
using SafetyProduct.Models.Tasks;

namespace SafetyProduct.Legacy.ViewModels
{
    public class MultiAssetItemViewModel : BindableBase
    {
        bool _isSelectedDamaged;
        string _assetTemplateText;
        bool _isSelectedNonConforming;
        string _trackingId;
        bool _isFocused;

        public int Id { get; set; }

        public int? AssetId { get; set; }

        /// <summary>
        /// This Id list is separate from DamagedImages, and nothing here keeps the two in step.
        /// </summary>
        public List<int> DamagedImageIds { get; set; }

        public List<FileView> DamagedImages { get; set; }

        public int? BoLImageId { get; set; }

        public FileView BoLImage { get; set; }

        public int? DamagedPalletImageId { get; set; }

        public FileView DamagedPalletImage { get; set; }

        public int? NonConformingPalletId { get; set; }

        public FileView NonConformingPallet { get; set; }

        public bool IsSelectedNonConforming
        {
            get { return _isSelectedNonConforming; }
            set { SetProperty(ref _isSelectedNonConforming, value); }
        }

        public string AssetTemplateText
        {
            get { return _assetTemplateText; }
            set { SetProperty(ref _assetTemplateText, value); }
        }

        public bool IsSelectedDamaged
        {
            get { return _isSelectedDamaged; }
            set { SetProperty(ref _isSelectedDamaged, value); }
        }

        public string TrackingId
        {
            get { return _trackingId; }
            set { SetProperty(ref _trackingId, value); }
        }

        public int AssetTemplateId { get; set; }

        public bool IsFocused
        {
            get { return _isFocused; }
            set { SetProperty(ref _isFocused, value); }
        }
    }
}
