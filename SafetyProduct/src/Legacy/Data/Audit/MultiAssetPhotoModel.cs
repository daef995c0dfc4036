/*
 * A photo of a multi-asset entry, with its id, image kind, file path, image source and two
 * description texts. Only PhotoImageSource raises a change notification, so swapping the image
 * updates a bound view.
 */
using Prism.Mvvm;
using SafetyProduct.Enums;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class MultiAssetPhotoModel : BindableBase
    {
        private ImageSource _photoImageSource;

        public int Id { get; set; }

        public ImageDataType Type { get; set; }

        public string ImagePath { get; set; }

        public ImageSource PhotoImageSource
        {
            get => _photoImageSource;
            set => SetProperty(ref _photoImageSource, value);
        }

        public string Description { get; set; }

        public string OriginDescription { get; set; }
    }
}
