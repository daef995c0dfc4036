/*
 * Shows one document's name, description and tags in a popup and lets the user open or close it.
 * The download command checks for a network connection and fetches the document's detail by id
 * from the document service. It then opens the returned file URL with the system launcher. The
 * close command pops the topmost popup.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmHelpers.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Remote.Document;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class DocumentDetailsPopupPageViewModel : BindableBase
    {
        /// <summary>
        /// Kept only for its Id, which the download command uses to request the document's current
        /// detail.
        /// </summary>
        private readonly DocumentModel _document;
        private readonly IDocumentService _documentService;
        private string _documentDescription;
        private string _documentName;
        private ICommand _downloadCommand;
        private string _tags;
        private ICommand _closeCommand;

        public DocumentDetailsPopupPageViewModel(DocumentModel document)
        {
            _document = document;
            // Application.Current must be the App type with its container already built; otherwise
            // the as-cast yields null and this line throws.
            _documentService = (Application.Current as App).Container.Resolve<IDocumentService>();

            DocumentName = document.Name;
            DocumentDescription = document.Description;
            DownloadCommand = new AsyncCommand(ExecuteDownloadCommand);
            Tags = document.Tags;

            CloseCommand = new AsyncCommand(async () =>
            {
                // Pops whatever popup is topmost, which is this page while it is displayed.
                await PopupNavigation.Instance.PopAsync();
            });
        }

        public string DocumentName
        {
            get => _documentName;
            set => SetProperty(ref _documentName, value);
        }

        public string DocumentDescription
        {
            get => _documentDescription;
            set => SetProperty(ref _documentDescription, value);
        }

        public ICommand DownloadCommand
        {
            get => _downloadCommand;
            set => SetProperty(ref _downloadCommand, value);
        }

        public string Tags
        {
            get => _tags;
            set => SetProperty(ref _tags, value);
        }

        public ICommand CloseCommand
        {
            get => _closeCommand;
            set => SetProperty(ref _closeCommand, value);
        }

        private async Task ExecuteDownloadCommand()
        {
            // Checked before the loader is shown, so an offline tap only shows the alert and never
            // leaves a spinner on screen.
            if (!WebServices.HasNetworkConnection())
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.NoInternet);

                return;
            }

            UserDialogs.Instance.ShowLoading(LocalizationStrings.Loading);

            var response = await _documentService.GetDocumentDetailAsync(_document.Id);

            // The loader is hidden before branching, so every outcome below shows its alert or
            // opens the file without the spinner still up.
            UserDialogs.Instance.HideLoading();

            if (response == null)
            {
                UserDialogs.Instance.Alert(LocalizationStrings.ErrorGetDocuments);
            }
            else if (string.IsNullOrWhiteSpace(response.File?.FileUrl))
            {
                UserDialogs.Instance.Alert(LocalizationStrings.NoDocumentFound);
            }
            else
            {
                // Hands the URL to the platform, which opens it in whatever app handles that link,
                // such as the browser.
                await Launcher.OpenAsync(response.File.FileUrl);
            }
        }
    }
}
