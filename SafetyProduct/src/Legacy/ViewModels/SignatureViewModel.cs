/*
 * Drives the signature section: choosing an employee, capturing a drawn signature, and uploading
 * it through the audit service. The signature page and the employee picker both send their result
 * back over MessagingCenter; each handler is subscribed after its page is pushed and unsubscribes
 * on its first message, so one result is handled per open. A captured signature is kept as an
 * image, a base64 string and a UTC timestamp, and the upload sets IDSignature. Picking a different
 * employee clears all signature state, so a signature always belongs to the current employee.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using PhoneNumbers;
using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.Data.Remote.Services.Audit;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.Views.Inspections;
using SafetyProduct.Views.PopupPages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Ioc;

namespace SafetyProduct.Legacy.ViewModels
{
    public class SignatureViewModel : BaseViewModel
    {
        #region Services
        private readonly IAuditService _auditService;
        #endregion
        #region Properties

        PhoneNumber _phoneObject;
        public PhoneNumber PhoneObject
        {
            get => _phoneObject;
            set => SetProperty(ref _phoneObject, value);
        }

        string _printNameText;
        public string PrintNameText
        {
            get => _printNameText;
            set => SetProperty(ref _printNameText, value);
        }
        /// <summary>
        /// Zero means no uploaded signature; ClearSignatureState resets it to 0 as well.
        /// </summary>
        public int? IDSignature { get; set; } = 0;
        public string Base64Signature { get; set; }
        public DateTimeOffset? TimeStampSignature { get; set; }
        string _phoneNumber;
        public string PhoneNumber
        {
            get => _phoneNumber;
            // An empty string is stored as null so a blank number reads as no number; whitespace
            // is kept as typed.
            set
            {
                if (value == "")
                {
                    value = null;
                }

                SetProperty(ref _phoneNumber, value);
            }
        }
        bool _isValidPhoneNumber;
        public bool IsValidPhoneNumber
        {
            get => _isValidPhoneNumber;
            set => SetProperty(ref _isValidPhoneNumber, value);
        }

        string _signatureButtonText;
        public string SignatureButtonText
        {
            get => _signatureButtonText;
            set => SetProperty(ref _signatureButtonText, value);
        }

        string _selectedEmployeeFullName;
        public string SelectedEmployeeFullName
        {
            get => _selectedEmployeeFullName;
            set => SetProperty(ref _selectedEmployeeFullName, value);
        }

        string _signatureFileUrl;
        public string SignatureFileUrl
        {
            get => _signatureFileUrl;
            set => SetProperty(ref _signatureFileUrl, value);
        }

        EmployeeResponse _selectedSelectedEmployee;
        public EmployeeResponse SelectedEmployee
        {
            get => _selectedSelectedEmployee;
            set => SetProperty(ref _selectedSelectedEmployee, value);
        }

        bool _isJustSelected;
        public bool IsJustSelected
        {
            get => _isJustSelected;
            set => SetProperty(ref _isJustSelected, value);
        }

        ImageSource _signatureImageSource;
        public ImageSource SignatureImageSource
        {
            get => _signatureImageSource;
            set => SetProperty(ref _signatureImageSource, value);
        }

        #endregion
        #region Commands
        private ICommand _signatureTappedCommand;
        public ICommand SignatureTappedCommand => _signatureTappedCommand ?? (_signatureTappedCommand = new Command(async () =>
                                                           await OpenSignaturePageAsync()));

        private ICommand _selectEmployeeCommand;
        public ICommand SelectEmployeeCommand => _selectEmployeeCommand ?? (_selectEmployeeCommand = new Command(async () =>
                                                           await ChooseNewEmployeeAsync()));
        #endregion

        #region Constructors
        public SignatureViewModel(INavigation navigation) : base(navigation)
        {
            var app = App.Current as App;
            // Resolved from the app's Prism container; if the current application is not this App
            // type the service stays null.
            _auditService = app?.Container.Resolve<IAuditService>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// The handler is registered only after the modal push completes; a message sent before
        /// then would not reach it.
        /// </summary>
        private async Task OpenSignaturePageAsync()
        {

            await this.Navigation.PushModalAsync(new SignaturePage());
            MessagingCenter.Subscribe<byte[]>(this, "SignatureImageSource", async (obj) =>
             {
                 UserDialogs.Instance.Loading(LocalizationStrings.Loading);
                 // Unsubscribing first means later signature messages are ignored until the page
                 // is opened again.
                 MessagingCenter.Unsubscribe<byte[]>(this, "SignatureImageSource");
                 // Empty data or a signature that already has a file URL leaves the existing
                 // signature unchanged, but the loading dialog is still hidden.
                 if (obj != null && obj.Length > 0 && string.IsNullOrEmpty(SignatureFileUrl))
                 {
                     this.SignatureImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(obj));
                     this.SignatureButtonText = string.Empty;
                     Base64Signature = Convert.ToBase64String(obj);
                     TimeStampSignature = DateTimeOffset.UtcNow;
                     // The image, base64 text and timestamp are already set before the upload, so
                     // a failed upload leaves them in place with the previous IDSignature.
                     try
                     {
                         int signatureId = await _auditService.UploadSignatureAsync(Base64Signature);
                         IDSignature = signatureId;
                     }
                     catch (Exception ex)
                     {
                         // Upload errors are shown to the user as an alert with the exception
                         // message and are not rethrown.
                         UserDialogs.Instance.Alert(ex.Message);
                     }
                 }
                 UserDialogs.Instance.Loading(null).Hide();
             });
        }
        /// <summary>
        /// Confirmation is asked only when an employee is already chosen, because picking again
        /// wipes the signature.
        /// </summary>
        private async Task ChooseNewEmployeeAsync()
        {
            if (SelectedEmployee != null)
            {
                var confirm = await ShowConfirmAsync(LocalizationStrings.ConfirmChangeEmployee, LocalizationStrings.Yes, LocalizationStrings.No, LocalizationStrings.AreYouSurQuestion);
                if (confirm)
                {
                    // The returned task is not awaited, so this command ends once the popup push
                    // begins.
                    OpenEmployeeSelectionAsync();
                }
            }
            else
            {
                OpenEmployeeSelectionAsync();
            }
        }

        private async Task OpenEmployeeSelectionAsync()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees, null, true));
            // The picker reports its choice as a ResponseObject under "ItemSelected"; the handler
            // removes itself on the first one.
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                // A direct cast: a selected item of any other ResponseObject type throws here.
                var emp = (EmployeeResponse)obj;

                this.SelectedEmployee = emp;
                SelectedEmployeeFullName = this.SelectedEmployee.FullName;

                // Drops the prior employee's signature so it cannot be filed under the new
                // employee.
                ClearSignatureState();
            });
        }

        /// <summary>
        /// Returns every signature field to its unsigned state, with the button showing the
        /// two-line sign prompt again.
        /// </summary>
        private void ClearSignatureState()
        {
            SignatureImageSource = null;
            SignatureButtonText = LocalizationStrings.SignNowInTwoLines;
            Base64Signature = null;
            TimeStampSignature = null;
            IDSignature = 0;
            SignatureFileUrl = null;
        }

        #endregion
    }
}
