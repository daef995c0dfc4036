/*
 * Lets the user confirm or cancel a drawn signature and hands the result back through
 * MessagingCenter under the "SignatureImageSource" message. The view supplies GetImageDelegate to
 * render the pad. Saving asks it for a black-on-white PNG, reads the stream into a byte array,
 * shows it through Source and sends the bytes, while cancelling sends an empty array. Both
 * commands then navigate back.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using SafetyProduct.Resources;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.Inspections
{
    public class SignaturePageViewModel : NewBaseViewModel
    {
        private ImageSource _source;
        /// <summary>
        /// Set from the view. OnSaveImage calls it without a null check, so it must be assigned
        /// before SaveImageCommand runs.
        /// </summary>
        private Func<SignatureImageFormat, ImageConstructionSettings, Task<Stream>> _getImageDelegate;

        public ImageSource Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        public ICommand SaveImageCommand { get; }
        public ICommand CancelCommand { get; }
        public Func<SignatureImageFormat, ImageConstructionSettings, Task<Stream>> GetImageDelegate
        {
            get => _getImageDelegate;
            set => SetProperty(ref _getImageDelegate, value);
        }

        public SignaturePageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            SaveImageCommand = new Command(OnSaveImage);
            CancelCommand = new Command(OnCancelCommand);
        }

        private async void OnCancelCommand()
        {
            // On cancel, subscribers still get a message, carrying an empty array.
            MessagingCenter.Send(new byte[] { }, "SignatureImageSource");
            await NavigationService.GoBackAsync();
        }

        private async void OnSaveImage()
        {
            var settings = new ImageConstructionSettings
            {
                StrokeColor = Color.Black,
                BackgroundColor = Color.White,
                StrokeWidth = 1
            };

            using Stream stream = await GetImageDelegate(SignatureImageFormat.Png, settings);
            // A null stream skips the message entirely but still navigates back.
            if (stream != null)
            {
                using var br = new BinaryReader(stream);

                // Rewinds the stream so ReadBytes reads the whole image from its start, whatever
                // position the renderer left.
                br.BaseStream.Position = 0;
                var signature = br.ReadBytes((int)stream.Length);
                if (signature != null)
                {
                    Source = ImageSource.FromStream(() => new MemoryStream(signature));
                }

                MessagingCenter.Send(signature, "SignatureImageSource");
            }

            await NavigationService.GoBackAsync();
        }
    }
}
