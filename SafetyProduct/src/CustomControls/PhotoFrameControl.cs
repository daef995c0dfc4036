/*
 * Frame with a thin grey border that shows one image, filled and cropped to fit. The image comes
 * from either an ImageSource or a file path string.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class PhotoFrameControl : Frame
    {
        /// <summary>
        /// Both properties call the same UpdateImage, so the shown image is recomputed whichever of
        /// them changes.
        /// </summary>
        public static readonly BindableProperty MainPhotoImageProperty = BindableProperty.Create(nameof(MainPhotoImage), typeof(ImageSource), typeof(PhotoFrameControl), null,
            propertyChanged: (b, o, n) => ((PhotoFrameControl)b).UpdateImage());
        public static readonly BindableProperty MainPhotoImageSourceProperty = BindableProperty.Create(nameof(MainPhotoImageSource), typeof(string), typeof(PhotoFrameControl), null,
            propertyChanged: (b, o, n) => ((PhotoFrameControl)b).UpdateImage());

        readonly Image _image = new Image { Aspect = Aspect.AspectFill };

        public PhotoFrameControl()
        {
            Padding = new Thickness(2);
            HasShadow = false;
            BorderColor = Color.LightGray;
            Content = _image;
        }

        public ImageSource MainPhotoImage { get => (ImageSource)GetValue(MainPhotoImageProperty); set => SetValue(MainPhotoImageProperty, value); }
        public string MainPhotoImageSource { get => (string)GetValue(MainPhotoImageSourceProperty); set => SetValue(MainPhotoImageSourceProperty, value); }

        /// <summary>
        /// MainPhotoImage wins whenever it is set. Otherwise a non-empty path becomes a file
        /// source, and a null or empty path clears the image. Example: with the image null and the
        /// path "a.jpg", the file is shown; setting the image later replaces it.
        /// </summary>
        void UpdateImage() => _image.Source = MainPhotoImage ?? (string.IsNullOrEmpty(MainPhotoImageSource) ? null : ImageSource.FromFile(MainPhotoImageSource));
    }
}
