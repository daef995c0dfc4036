/*
 * Shows a popup with the details of one assigned certification, which arrives through navigation
 * parameters. When the parameters are read, each PDF certificate in the model gets a tap command
 * that opens its path through the platform launcher. Image taps open a further image popup, and
 * the close command dismisses this popup.
 */
using System;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Prism.Navigation;
using Acr.UserDialogs;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using SafetyProduct.Data.Remote.Services.CertificationManagement;

namespace SafetyProduct.ViewModels.PopupViewModels
{
  public class CertificateDetailsPopupPageViewModel : BasePopupPageViewModel
  {
    private readonly ICertificationsPdfFilesService _pdfFilesService;
    private readonly IUserDialogs _userDialog;

    private AssignCertificationModel _model;
    private ICommand _closeCommand;
    private ICommand _imageSelectedCommand;

    public AssignCertificationModel Model
    {
      get => _model;
      set => SetProperty(ref _model, value);
    }

    /// <summary>
    /// Both commands are created on first access and reused after that.
    /// </summary>
    public ICommand CloseCommand => _closeCommand ??= new Command(Close);
    public ICommand ImageSelectedCommand => _imageSelectedCommand ??= new Command<string>(ImageSelected);
    
    public CertificateDetailsPopupPageViewModel(ITplPopupNavigation popupNavigation, ICertificationsPdfFilesService pdfFilesService, IUserDialogs userDialogs) : base(popupNavigation)
    {
      _pdfFilesService = pdfFilesService;
      _userDialog = userDialogs;
    }

    public override void OnNavigatingFrom(NavigationParameters parameters)
    {
      // The model is read from the key AssignCertificationModel; a missing value or one of another
      // type leaves Model null, and then no PDF commands are wired.
      Model = parameters["AssignCertificationModel"] as AssignCertificationModel;

      if (Model != null && Model.PdfCertificates != null)
      {
        Model.PdfCertificates.ForEach(c =>
        {
          // Each certificate's command passes the tapped path on to OpenPdfCommandAsync.
          c.OnDownloadPdfTap = new Command<string>(async (string fullPdfPath) => {
            await OpenPdfCommandAsync(fullPdfPath);
          });
        });
      }
    }


    private async Task OpenPdfCommandAsync(string fullPdfPath)
    {
      // A null or empty path is ignored, and a string that is not an absolute URI makes the Uri
      // constructor throw.
      if (!string.IsNullOrEmpty(fullPdfPath))
      {
        var pdfUrl = new Uri(fullPdfPath);
        // The document opens only when the launcher reports a handler for the URI; otherwise the
        // tap has no effect.
        if(await Launcher.CanOpenAsync(pdfUrl))
        {
          await Launcher.OpenAsync(pdfUrl);
        }
      }
    }

    private async void ImageSelected(string s)
    {
      // The image popup reads the tapped value under the key String.
      var parameters = new NavigationParameters() { { "String", s } };

      await _popupNavigation.GetPopupTask<ImageViewPopupPageViewModel>(parameters);
    }

    private void Close()
    {
      DismissPopup();
    }
  }
}
