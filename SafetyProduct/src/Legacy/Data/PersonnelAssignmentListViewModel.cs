/*
 * Backs one personnel-assignment row: the chosen employee plus a first and second signature. The
 * employee is picked in a popup list whose choice comes back as an "ItemSelected" MessagingCenter
 * message; accepting a new employee resets both signatures. Each signature is drawn on a modal
 * SignaturePage and returns as a byte[] "SignatureImageSource" message. The bytes are then
 * previewed, Base64-encoded, timestamped in UTC and uploaded through IAuditService, and the
 * returned id is stored. The second signature can only be started once the first has a preview.
 * The static _activeSelector is shared by all rows so that only the row that opened the popup
 * takes the selection, and deletion is handed to the parent view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.Remote.Services.Audit;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Pages;
using SafetyProduct.ViewModels;
using SafetyProduct.Views.Inspections;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Data
{
    public partial class PersonnelAssignmentListViewModel : BaseViewModel
    {
        private PersonnelAssignmentViewModel _parentVM;
        /// <summary>
        /// Static and shared by every row: it points to the row whose employee popup is open, so an
        /// "ItemSelected" message is applied to that row alone; it is cleared once consumed.
        /// </summary>
        private static PersonnelAssignmentListViewModel _activeSelector;
        public int MainAssignmentId { get; set; }
        /// <summary>
        /// Holds the id returned by UploadSignatureAsync; ClearSignatureState resets it to 0, not
        /// null, and a failed upload leaves its previous value.
        /// </summary>
        public int? IDFirstSignature { get; set; }
        public int? IDSecondSignature { get; set; }

        public string Base64FirstSignature { get; set; }
        public string Base64SecondSignature { get; set; }

        public DateTimeOffset? TimeStampFirstSignature { get; set; }
        public DateTimeOffset? TimeStampSecondSignature { get; set; }

        readonly IAuditService _auditService;

        public PersonnelAssignmentListViewModel(INavigation navigation, PersonnelAssignmentViewModel parentVM, bool isNew) : base(navigation)
        {
            _parentVM = parentVM;
            // The audit service is resolved from the container of the running App rather than
            // injected.
            _auditService = (Application.Current as App).Container.Resolve<IAuditService>();
        }

        ImageSource _firstImageSource;
        ImageSource _secondImageSource;
        string _selectedEmployeeFullName;
        string _firstFileUrl;
        string _secondFileUrl;
        EmployeeResponse _selectedSelectedEmployee;
        Color _employeeColor = Color.Red, _firstButtonTextColor = Color.Red, _secondButtonTextColor = Color.Gray;

        ICommand _deleteCommand;
        public ICommand DeleteCommand
        {
            // Each command is created on first access and cached in its backing field, so bindings
            // always receive the same instance.
            get => _deleteCommand ?? (_deleteCommand = new Command<object>(async (obj) => await DeleteItemAsync(obj)));
        }

        ICommand _selectSuperintendentCommand;
        public ICommand SelectSuperintendentCommand
        {
            get => _selectSuperintendentCommand ?? (_selectSuperintendentCommand = new Command(async () => await ChooseNewEmployeeAsync()));
        }

        ICommand _firtsAssignmentTappedCommand;
        public ICommand FirtsAssignmentTappedCommand
        {
            get => _firtsAssignmentTappedCommand ?? (_firtsAssignmentTappedCommand = new Command(OpenFirstAssignmentPage));
        }

        ICommand _secondAssignmentTappedCommand;
        public ICommand SecondAssignmentTappedCommand
        {
            get => _secondAssignmentTappedCommand ?? (_secondAssignmentTappedCommand = new Command(OpenSecondAssignmentPage));
        }

        public Color EmployeeColor { get => _employeeColor; set=>SetProperty(ref _employeeColor, value); }
        public Color FirstButtonTextColor { get => _firstButtonTextColor; set => SetProperty(ref _firstButtonTextColor, value); }
        public Color SecondButtonTextColor { get => _secondButtonTextColor; set => SetProperty(ref _secondButtonTextColor, value); }

        public ImageSource FirstImageSource
        {
            get => _firstImageSource;

            set
            {
                SetProperty(ref _firstImageSource, value);
            }
        }

        public ImageSource SecondImageSource
        {
            get => _secondImageSource;

            set
            {
                SetProperty(ref _secondImageSource, value);
            }
        }

        public string SelectedEmployeeFullName
        {
            get => _selectedEmployeeFullName;
            set
            {
                SetProperty(ref _selectedEmployeeFullName, value);
                // A name equal to the placeholder text, or an empty name, leaves EmployeeColor as
                // it was; any other name turns it blue. Nothing here turns it back to red.
                if (_selectedEmployeeFullName != Resources.LocalizationStrings.SelectEmployee)
                {
                    if (!String.IsNullOrEmpty(_selectedEmployeeFullName))
                    {
                        EmployeeColor = App.LookupColor("BlueTextColor");
                    }
                }
            }
        }

        public string FirstFileUrl
        {
            get => _firstFileUrl;

            set
            {
                SetProperty(ref _firstFileUrl, value);
                // A non-empty file URL also turns the employee colour blue, the same as choosing
                // an employee does.
                if (!string.IsNullOrEmpty(_firstFileUrl))
                {
                    EmployeeColor = App.LookupColor("BlueTextColor");
                }
            }
        }
        public string SecondFileUrl { get => _secondFileUrl; set => SetProperty(ref _secondFileUrl, value); }
        public EmployeeResponse SelectedEmployee { get => _selectedSelectedEmployee; set => SetProperty(ref _selectedSelectedEmployee, value); }

        string _assignedTask;
        public string AssignedTask { get => _assignedTask; set => SetProperty(ref _assignedTask, value); }


        string _firstButtonText;
        public string FirstButtonText { get => _firstButtonText; set => SetProperty(ref _firstButtonText, value); }
        string _secondButtonText;
        public string SecondButtonText { get => _secondButtonText; set => SetProperty(ref _secondButtonText, value); }

       
        /// <summary>
        /// When an employee is already set, the user must confirm first, because a new choice wipes
        /// both signatures through ClearSignatureState.
        /// </summary>
        async Task ChooseNewEmployeeAsync() 
        {
            if (SelectedEmployee!=null)
            {
                if (await ShowConfirmAsync(Resources.LocalizationStrings.ChangingSignatureAlert,Resources.LocalizationStrings.Yes,Resources.LocalizationStrings.No,Resources.LocalizationStrings.AreYouSurQuestion))
                {
                    OpenEmployeeSelection();
                }
            }
            else
            {
                OpenEmployeeSelection();
            }
        }

        async void OpenEmployeeSelection()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(SafetyProduct.Legacy.Data.Audit.EListDataType.Employees, null, true),true);


            // Marks this row as the selector before subscribing. Unsubscribing first means
            // repeated taps leave exactly one handler for this row.
            _activeSelector = this;
            MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) =>
            {
                // The handler removes itself on the first message, so it runs at most once. It
                // ignores the message if another row has since become the active selector.
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                if (_activeSelector != this)
                    return;
                _activeSelector = null;

                EmployeeResponse employee = (EmployeeResponse)obj;
                SelectedEmployee = employee;
                SelectedEmployeeFullName = SelectedEmployee.FullName;
                EmployeeColor = App.LookupColor("BlueTextColor");
                // Signatures made for the previous employee no longer apply, so both slots go back
                // to unsigned.
                ClearSignatureState();
            });
        }

        /// <summary>
        /// Returns both signature slots to their starting state: no preview, the sign-now button
        /// text, no Base64 data, no timestamp, id 0 and no file URL. The first button text becomes
        /// red and the second gray, matching the field initializers.
        /// </summary>
        void ClearSignatureState()
        {
            // first signature state clearing
            FirstImageSource = null;
            FirstButtonText = Resources.LocalizationStrings.SignNowInTwoLines;
            Base64FirstSignature = null;
            TimeStampFirstSignature = null;
            IDFirstSignature = 0;
            FirstButtonTextColor = Color.Red;
            FirstFileUrl = null;
            // second signature state clearing
            SecondImageSource = null;
            SecondButtonText = Resources.LocalizationStrings.SignNowInTwoLines;
            TimeStampSecondSignature = null;
            Base64SecondSignature = null;
            IDSecondSignature = 0;
            SecondButtonTextColor = Color.Gray;
            SecondFileUrl = null;
        }

        async void OpenFirstAssignmentPage()
        {
            await Navigation.PushModalAsync(new SignaturePage());
            // Passing null as the sender accepts the message from any sender. Because the handler
            // unsubscribes on the first message, each tap captures at most one signature.
            MessagingCenter.Subscribe<byte[]>(this, "SignatureImageSource", async obj =>
            {
                UserDialogs.Instance.Loading(Resources.LocalizationStrings.Loading);
                MessagingCenter.Unsubscribe<byte[]>(this, "SignatureImageSource");

                if (obj != null && obj.Length > 0)
                {
                    // When FirstFileUrl is already set, the new drawing is discarded and the
                    // existing stored signature is kept.
                    if (string.IsNullOrEmpty(FirstFileUrl))
                    {
                        // The factory opens a new MemoryStream over the same bytes each time the
                        // image is loaded.
                        FirstImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(obj));
                        FirstButtonText =String.Empty;
                        Base64FirstSignature = Convert.ToBase64String(obj);
                        TimeStampFirstSignature = DateTimeOffset.UtcNow;

                        try
                        {
                            // The upload returns the server id of the image. If it throws, the
                            // message is shown, the preview and Base64 data stay set, and
                            // IDFirstSignature keeps its old value.
                            var imageID = await _auditService.UploadSignatureAsync(Base64FirstSignature);
                            IDFirstSignature = imageID;
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.Alert(ex.Message);
                        }
                    }
                }
                // The loading overlay is hidden on every path: empty bytes, an existing file URL,
                // or an upload that finished or failed.
                UserDialogs.Instance.Loading().Hide();
            }, null);
        }

        async void OpenSecondAssignmentPage()
        {
            // The second signature requires a first preview; without one the tap does nothing.
            if (FirstImageSource != null || FirstImageSource?.IsEmpty == false)
            {
                await Navigation.PushModalAsync(new SignaturePage());
                MessagingCenter.Subscribe<byte[]>(this, "SignatureImageSource", async obj =>
                {
                    UserDialogs.Instance.Loading(Resources.LocalizationStrings.Loading);
                    MessagingCenter.Unsubscribe<byte[]>(this, "SignatureImageSource");

                    if (obj != null && obj.Length > 0)
                    {
                        if (string.IsNullOrEmpty(SecondFileUrl))
                        {
                            // Repeats the first-signature check when the image arrives, so a
                            // second signature is stored only while a first preview still exists.
                            if (FirstImageSource != null || FirstImageSource?.IsEmpty == false)
                            {
                                SecondImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(obj));
                                SecondButtonText = String.Empty;
                                TimeStampSecondSignature = DateTimeOffset.UtcNow;
                                Base64SecondSignature = Convert.ToBase64String(obj);
                                try
                                {
                                    var imageID = await _auditService.UploadSignatureAsync(Base64SecondSignature);

                                    IDSecondSignature = imageID;
                                }
                                catch (Exception ex)
                                {
                                    UserDialogs.Instance.Alert(ex.Message);
                                }
                            }
                        }
                       
                    }
                    UserDialogs.Instance.Loading().Hide();
                }, null);
            }
           
        }


        /// <summary>
        /// Acts only when the command parameter is a row view model; the parent view model performs
        /// the actual removal.
        /// </summary>
        async Task DeleteItemAsync(object itemToDelete)
        {
            if (itemToDelete is PersonnelAssignmentListViewModel)
            {
                _parentVM.DeleteItemAsync((PersonnelAssignmentListViewModel)itemToDelete);
            }
        }
    }
}
