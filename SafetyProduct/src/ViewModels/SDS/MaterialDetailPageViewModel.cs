/*
 * Shows one SDS material received through navigation and opens its PDF on request. OpenPdfAsync
 * checks connectivity, downloads the document by the material's id under a loading dialog, saves
 * it to a file and hands that file to the system launcher. On a failed or empty download, it
 * alerts with the server's message or a default one.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using SafetyProduct.Data.Remote.Services.SavePdfFileService;
using SafetyProduct.Data.Remote.Services.SdsService;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.SDS;
using SafetyProduct.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.SDS
{
    public class MaterialDetailPageViewModel : NewBaseViewModel
    {
        private readonly IMaterialService _materialService;
        private readonly ISaveAndOpenFile _saveAndOpenFile;
        private SDSMaterialModel _material;

        public MaterialDetailPageViewModel(INavigationService navigationService, IMaterialService materialService, ISaveAndOpenFile saveAndOpenFile)
            : base(navigationService)
        {
            _materialService = materialService;
            _saveAndOpenFile = saveAndOpenFile;
            OpenPdfCommand = new Command(async () => await OpenPdfAsync());
            CloseCommand = new Command(async () => await NavigationService.GoBackAsync());
        }

        public ICommand OpenPdfCommand { get; }

        public ICommand CloseCommand { get; }

        public SDSMaterialModel Material
        {
            get => _material;
            private set => SetProperty(ref _material, value);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Without this key, Material stays as it was, and OpenPdfAsync does nothing while
            // Material is null.
            if (parameters.TryGetValue("SDSMaterialModel", out SDSMaterialModel material))
            {
                Material = material;
            }
        }

        private async Task OpenPdfAsync()
        {
            if (Material == null)
            {
                return;
            }

            // The connectivity check comes before the loading dialog, so offline users see only
            // the alert.
            if (!WebServices.HasNetworkConnection())
            {
                await DialogService.AlertAsync(LocalizationStrings.NoInternet, LocalizationStrings.Info, LocalizationStrings.OK);
                return;
            }

            IResponseData<SDSDocument> response;
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                response = await _materialService.GetPDFStreamAsync(Material.Id);
                // Requires a success flag and non-empty content; anything else falls through to
                // the alert after the dialog closes.
                if (response?.IsSuccess == true && response.Data?.Content?.Length > 0)
                {
                    // Uses the server's file name when given, otherwise the sheet code, so
                    // SheetCode "A12" gives "A12.pdf".
                    var path = await _saveAndOpenFile.SaveFilesAsync(response.Data.FileName ?? $"{Material.SheetCode}.pdf", response.Data.Content);
                    await Launcher.OpenAsync(new OpenFileRequest(Material.Name, new ReadOnlyFile(path)));
                    return;
                }
            }

            // Reached on a failed response, a null response or an empty document, with defaults
            // filling any missing message or title.
            await DialogService.AlertAsync(response?.ErrorMessage ?? LocalizationStrings.SDSServerAlert, response?.TitleMessage ?? LocalizationStrings.SomethingWentWrong, LocalizationStrings.OK);
        }
    }
}
