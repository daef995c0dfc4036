/*
 * Collects a new SDS request: product name, manufacturer, a contact email prefilled from settings,
 * and an optional attached file. The file is read whole into the request model as base64. On
 * submit, the required fields are checked in a fixed order, the email and timestamp are stamped,
 * and the model is posted through SendAsync. On success the user is told and taken back; on any
 * failure the page stays open with its data for another try.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Files;
using SafetyProduct.Data.Remote.Services.SdsService;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.SDS;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels
{
    public class NewSDSRequestPageViewModel : NewBaseViewModel
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);
        private readonly INewSdsService _newSdsService;
        private readonly IFilePickerService _filePickerService;
        private string _sdsEmail;
        private string _fileDescription = string.Empty;
        private string _filterResultText;

        public NewSDSRequestPageViewModel(INavigationService navigationService, INewSdsService newSdsService,
            IFilePickerService filePickerService, ISettingsManager settingsManager) : base(navigationService)
        {
            _newSdsService = newSdsService;
            _filePickerService = filePickerService;
            _sdsEmail = settingsManager.UsersEmail;
            PickFileCommand = new Command(async () => await PickFileAsync());
            DeleteFileCommand = new Command(DeleteFile);
            SubmitCommand = new Command(async () => await SubmitAsync());
            CancelCommand = new Command(async () => await NavigationService.GoBackAsync());
        }

        public SDSRequestModel SDSRequestModel { get; } = new SDSRequestModel();

        public ICommand PickFileCommand { get; }

        public ICommand DeleteFileCommand { get; }

        public ICommand SubmitCommand { get; }

        public ICommand CancelCommand { get; }

        public string SDSEmail
        {
            get => _sdsEmail;
            set
            {
                if (SetProperty(ref _sdsEmail, value))
                {
                    // IsValidEmail is computed from SDSEmail, so bindings on it only refresh if it
                    // is raised here.
                    RaisePropertyChanged(nameof(IsValidEmail));
                }
            }
        }

        public bool IsValidEmail => !string.IsNullOrWhiteSpace(SDSEmail) && EmailRegex.IsMatch(SDSEmail.Trim());

        public string FileDescription
        {
            get => _fileDescription;
            // A null value is stored as an empty string, so FileDescription is never null.
            set => SetProperty(ref _fileDescription, value ?? string.Empty);
        }

        public string FilterResultText
        {
            get => _filterResultText;
            set
            {
                // Writes straight through to the model's ProductName and raises SDSRequestModel so
                // bindings into the model refresh; no change is raised for FilterResultText
                // itself.
                _filterResultText = value;
                SDSRequestModel.ProductName = value;
                RaisePropertyChanged(nameof(SDSRequestModel));
            }
        }

        private async Task PickFileAsync()
        {
            // A null result means the user cancelled, and the current attachment is left as it
            // was.
            var file = await _filePickerService.PickFileNoPhotoAsync();
            if (file == null)
            {
                return;
            }

            using (var stream = await file.OpenReadAsync())
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                // The whole file is base64-encoded in memory; Type is the extension without its
                // dot, so "sheet.pdf" gives "pdf" and a name without an extension gives an empty
                // string.
                SDSRequestModel.File = new FileApiModel
                {
                    Content = Convert.ToBase64String(memory.ToArray()),
                    Type = Path.GetExtension(file.FileName)?.TrimStart('.'),
                    Description = file.FileName
                };
            }

            // Set only after the streams are closed and the model holds the new file.
            FileDescription = file.FileName;
        }

        private void DeleteFile()
        {
            SDSRequestModel.File = null;
            FileDescription = string.Empty;
        }

        private async Task SubmitAsync()
        {
            // Only the first failing field is reported; with a blank product name and an invalid
            // email, the alert names just the product name.
            var missingField = string.IsNullOrWhiteSpace(SDSRequestModel.ProductName) ? LocalizationStrings.ProductName
                : string.IsNullOrWhiteSpace(SDSRequestModel.ManufacturerName) ? LocalizationStrings.ManufacturerName
                : !IsValidEmail ? LocalizationStrings.ContactEmail
                : null;
            if (missingField != null)
            {
                await DialogService.AlertAsync(string.Format(LocalizationStrings.SpecificFieldRequired, missingField), LocalizationStrings.Warning, LocalizationStrings.OK);
                return;
            }

            // SDSEmail cannot be null here because IsValidEmail has already passed, and the
            // trimmed form is what gets sent.
            SDSRequestModel.ContactEmail = SDSEmail.Trim();
            SDSRequestModel.CreatedDate = DateTimeOffset.Now;
            if (!await SendAsync(LocalizationStrings.NoInternet, LocalizationStrings.ExceptionCodeSDSError, () => _newSdsService.PostNewSDSAsync(SDSRequestModel)))
            {
                return;
            }

            await DialogService.AlertAsync(LocalizationStrings.SavedSuccesfylly, LocalizationStrings.Success, LocalizationStrings.OK);
            await NavigationService.GoBackAsync();
        }
    }
}
