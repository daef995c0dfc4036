/*
 * A view model for a page that shows one employee's certifications. On navigation it receives a
 * CertifiedEmployeeModel, fetches that user's photo and per-certification images and PDF
 * documents, counts revoked and archived certificates, and builds the bound list, filtered unless
 * hidden ones are shown. Each list item gets commands wired back here for launching e-learning and
 * showing a locked-course alert. Launching e-learning records the started certificate on the
 * e-learning service; when the page reappears, OnAppearing reads that state, refreshes the
 * matching item from the server, re-sorts and clears the status. Changing the profile picture
 * takes a photo, uploads it as base64 and swaps the displayed source.
 */
using Acr.UserDialogs;
using Prism.AppModel;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.ELerningService;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Contracts.Utilities;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.Certifications;
using SafetyProduct.Models.Credentials;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Resources;
using SafetyProduct.Utilities.DeviceServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SafetyProduct.ViewModels.CertificationManagement
{
    /// <summary>
    /// Implements Prism's IPageLifecycleAware so that OnAppearing runs each time the page comes
    /// back into view, including after returning from the browser opened for e-learning.
    /// </summary>
    public class EmployeeCertificationDetailsPageViewModel : NewBaseViewModel, IPageLifecycleAware
    {
        #region -- Private helpers --

        private readonly IPhotoService _photoService;
        private readonly ITplPopupNavigation _popupNavigation;
        private readonly ISettingsManager _settingsManager;        
        private readonly ICertificationManagementService _certificationManagementService;
        private readonly IMobileFileManager _fileManager;
        private readonly IUserDialogs _userDialogs;
        private readonly IElerningService _iELearningService;
        /// <summary>
        /// The full sorted list and the filtered sorted list from the last
        /// SetupCertificateCollectionFilter run; CertificationsList is set to whichever one matches
        /// ShowHiddenCertificates.
        /// </summary>
        private ObservableCollection<AssignCertificationModel> _allCertsList;
        private ObservableCollection<AssignCertificationModel> _onlyVisibleCetsList;
        private CertifiedEmployeeModel _employeeModelModel;
        private bool _showHiddenCertificates;
        /// <summary>
        /// Stays null when the employee has no Certifications collection, because the count is
        /// taken through a null-conditional.
        /// </summary>
        private int? _hiddenCertificatesCount;


        #endregion

        #region -- Public properties --

        /// <summary>
        /// Raising CertificationsList here only re-notifies the current list; the list itself is
        /// rebuilt by SetupCertificateCollectionFilter.
        /// </summary>
        public CertifiedEmployeeModel EmployeeModel
        {
            get => _employeeModelModel;

            set
            {
                SetProperty(ref _employeeModelModel, value);

                RaisePropertyChanged(nameof(CertificationsList));
            }
        }

        /// <summary>
        /// Flipped by ShowHiddenCertificatesCommand; the matching list swap happens in
        /// SetupCertificateCollectionFilter, not in this setter.
        /// </summary>
        public bool ShowHiddenCertificates
        {
            get => _showHiddenCertificates;

            set
            {
                SetProperty(ref _showHiddenCertificates, value);

                RaisePropertyChanged(nameof(CertificationsList));
            }
        }

        public int? HiddenCertificatesCount
        {
            get => _hiddenCertificatesCount;

            set
            {
                SetProperty(ref _hiddenCertificatesCount, value);

                RaisePropertyChanged(nameof(HiddenCertificatesCount));
            }
        }

        /// <summary>
        /// Starts as the placeholder image, then holds either a server URL or a local photo path.
        /// </summary>
        public string ProfilePictureSource
        {
            get => _profilePictureSource;
            set => SetProperty(ref _profilePictureSource, value);
        }

        public ObservableCollection<AssignCertificationModel> CertificationsList
        {
            get => _certificationsList;
            set => SetProperty(ref _certificationsList, value);
        }
        #endregion

        #region -- Public Commands --
        private ICommand _changeProfilePictureCommand;
        private string _profilePictureSource;
        private ObservableCollection<AssignCertificationModel> _certificationsList;
        private ICommand _certificateSelectedCommand;
        private ICommand _showHiddenCertificatesCommand;

        /// <summary>
        /// The command parameter is the tapped item; certificates with Required status open
        /// nothing.
        /// </summary>
        public ICommand CertificateSelectedCommand =>
            _certificateSelectedCommand ??= new Command<AssignCertificationModel>(async (certificateModel) =>
                await CertificateSelectedAsync(certificateModel));

        public ICommand ShowHiddenCertificatesCommand =>
            _showHiddenCertificatesCommand ??= new Command(OnShowHiddenCertificatesCommand);

        public ICommand ChangeProfilePictureCommand =>
              _changeProfilePictureCommand ??= new Command(async () => await ChangeProfilePictureAsync());

        /// <summary>
        /// Re-evaluated from the current user roles on every read.
        /// </summary>
        public bool CanChangeProfilePicture => _settingsManager.UserRoles.IsCertificationAdminOrSuperVisorOrSafetyPro;

        #endregion
   
        #region -- Constructor --

        public EmployeeCertificationDetailsPageViewModel(
            INavigationService navigationService,
            IPhotoService photoService,
            ITplPopupNavigation popupNavigation,
            ISettingsManager settingsManager,
            ICertificationManagementService certificationManagementService,
            IMobileFileManager fileManager,
            IUserDialogs userDialogs,
            IElerningService iELearningService)
            : base(navigationService)
        {
            _photoService = photoService;
            _popupNavigation = popupNavigation;
            _settingsManager = settingsManager;            
            _certificationManagementService = certificationManagementService;
            _fileManager = fileManager;
            _userDialogs = userDialogs;
            _iELearningService = iELearningService;
            ProfilePictureSource = ImageResources.ProfilePicturePlaceholder;
        }

        #endregion
        #region -- Overrides --
        /// <summary>
        /// A single loading dialog spans the whole sequence. Images and files are attached to the
        /// certification items before the list is filtered and sorted.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                if (parameters.ContainsKey(nameof(CertifiedEmployeeModel)))
                {
                    if (parameters.TryGetValue(nameof(CertifiedEmployeeModel), out CertifiedEmployeeModel user))
                    {
                        EmployeeModel = user;

                        if (EmployeeModel != null)
                        {
                            await LoadUsersImagesAndFilesAsync();
                            // Example: five certifications, one Revoked and one Archived, give a
                            // count of 2.
                            HiddenCertificatesCount = EmployeeModel.Certifications?.Where(c => c.CertificationStatus == CertificationStatuses.Revoked || c.CertificationStatus == CertificationStatuses.Archived).Count();
                            SetupCertificateCollectionFilter();
                        }
                    }
                }
            }
        }
        #endregion

        #region -- Private helper methods --

        /// <summary>
        /// The flag must change first, because the rebuild picks its branch from it.
        /// </summary>
        private void OnShowHiddenCertificatesCommand()
        {
            ShowHiddenCertificates = !ShowHiddenCertificates;
            SetupCertificateCollectionFilter();
        }

        /// <summary>
        /// Rebuilds the bound list on the main thread because it replaces a collection the UI is
        /// bound to. The work is posted, so the caller returns before CertificationsList changes.
        /// Both branches sort by GetCertificationOrder and attach the same commands and flags to
        /// each item.
        /// </summary>
        private void SetupCertificateCollectionFilter()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (ShowHiddenCertificates)
                {
                    // A null employee or null Certifications collection produces an empty list
                    // instead of throwing.
                    _allCertsList = new ObservableCollection<AssignCertificationModel>(EmployeeModel?.Certifications ?? new List<AssignCertificationModel>());
                    _allCertsList = new ObservableCollection<AssignCertificationModel>(_allCertsList.OrderBy(c => c.GetCertificationOrder()));
                    _allCertsList.ForEach(cert => { cert.GoToELearningCommand = new Command<AssignCertificationModel>(async (certId) => await GoToELeraningCommandAsync(certId)); });
                    _allCertsList.ForEach(cert => { cert.ShowInfoCommand = new Command<AssignCertificationModel>(async (a) => await OnShowInfoCommand(a)); });
                    // True only when the shown employee is the signed-in user and e-learning is
                    // enabled.
                    _allCertsList.ForEach(cert => { cert.IsUsersOwnProfileElearning = _settingsManager.MyCertifiedEmployeeModel.Id == EmployeeModel.Id && _settingsManager.UserRoles.IsElearningEnabled; });
                    _allCertsList.ForEach(cert => { cert.IsElearningModuleEnabled = _settingsManager.UserRoles.IsElearningEnabled; });
                    CertificationsList = _allCertsList;
                }
                else
                {
                    // Keeps every status except Revoked and Archived; for example, three
                    // certifications with one Revoked leave two.
                    _onlyVisibleCetsList = new ObservableCollection<AssignCertificationModel>(EmployeeModel?.Certifications?.Where(c => c.CertificationStatus != CertificationStatuses.Revoked && c.CertificationStatus != CertificationStatuses.Archived) ?? new List<AssignCertificationModel>());
                    _onlyVisibleCetsList = new ObservableCollection<AssignCertificationModel>(_onlyVisibleCetsList.OrderBy(c => c.GetCertificationOrder()));
                    _onlyVisibleCetsList.ForEach(cert => { cert.GoToELearningCommand = new Command<AssignCertificationModel>(async (a) => await GoToELeraningCommandAsync(a)); });
                    _onlyVisibleCetsList.ForEach(cert => { cert.ShowInfoCommand = new Command<AssignCertificationModel>(async (a) => await OnShowInfoCommand(a)); });
                    _onlyVisibleCetsList.ForEach(cert => { cert.IsElearningModuleEnabled = _settingsManager.UserRoles.IsElearningEnabled; });
                    _onlyVisibleCetsList.ForEach(cert => { cert.IsUsersOwnProfileElearning = _settingsManager.MyCertifiedEmployeeModel.Id == EmployeeModel.Id && _settingsManager.UserRoles.IsElearningEnabled; });
                    CertificationsList = _onlyVisibleCetsList;
                }
            });
        }

        /// <summary>
        /// Uses the certification name as the alert title; a null item shows nothing.
        /// </summary>
        private async Task OnShowInfoCommand(AssignCertificationModel cert)
        {
            if (cert != null)
                await DialogService.AlertAsync(LocalizationStrings.CourseLocked + " - " + LocalizationStrings.ContactTrainingManager, cert.CertificationName, LocalizationStrings.OK);
        }

        /// <summary>
        /// Returns silently when e-learning is disabled. Online with the course unlocked (null or
        /// false) and a positive Id, it asks the server for a launch link. Online with the course
        /// locked, it shows the locked alert; offline, it shows the online-only alert. An unlocked
        /// item whose Id is zero or negative does nothing.
        /// </summary>
        private async Task GoToELeraningCommandAsync(AssignCertificationModel certification)
        {
            if (!_settingsManager.UserRoles.IsElearningEnabled)
                return;

            if (certification != null)
            {
                var cert = certification;

                if (WebServices.HasNetworkConnection() && (cert.IsCourseLocked == null || cert.IsCourseLocked == false))
                {
                    if (cert.Id > 0)
                    {
                        IResponseData<ELearningTrainingModel> elearningResponseData = null;
                        using (DialogService.Loading(LocalizationStrings.Loading))
                        {
                            elearningResponseData = await _iELearningService.LaunchElerningTrainig(cert.Id);
                        }
                        // An empty link and a server answer that the course is locked shows the
                        // alert. Any other empty answer is ignored.
                        if (!string.IsNullOrEmpty(elearningResponseData?.Data?.Link))
                        {
                            // OnAppearing reads these two values back after the user returns from
                            // the browser.
                            _iELearningService.IsElearningStarted = true;
                            _iELearningService.StartedCertificateId = cert.Id;

                            await Browser.OpenAsync(elearningResponseData?.Data?.Link);
                        }
                        else
                        {
                            if (elearningResponseData != null && elearningResponseData?.Data?.IsCourseLocked == true)
                                await DialogService.AlertAsync(LocalizationStrings.CourseLocked + " - " + LocalizationStrings.ContactTrainingManager, cert.CertificationName, LocalizationStrings.OK);
                        }
                    }
                }
                else if (WebServices.HasNetworkConnection() && cert.IsCourseLocked.HasValue && cert.IsCourseLocked == true)
                {
                    await DialogService.AlertAsync(LocalizationStrings.CourseLocked + " - " + LocalizationStrings.ContactTrainingManager, cert.CertificationName, LocalizationStrings.OK);
                }
                else
                {
                    await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);
                }
            }
        }

        /// <summary>
        /// Matches images and documents to certifications by EntityId equal to the certification
        /// Id. Items with Required status are left untouched. If the response is missing or
        /// unsuccessful, nothing changes and the placeholder stays.
        /// </summary>
        private async Task LoadUsersImagesAndFilesAsync()
        {
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                var imagesAndFiles = await _certificationManagementService.GetAllUsersFilesAndImagesAsync(EmployeeModel.Id);

                if (imagesAndFiles != null && imagesAndFiles.IsSuccess && imagesAndFiles.Data != null)
                {
                    // Updates both the model and the bound source, so the employee object passed
                    // on later carries the same URL.
                    if (!string.IsNullOrEmpty(imagesAndFiles.Data.UserPhoto?.Url))
                    {
                        EmployeeModel.ProfilePictureUrl = imagesAndFiles.Data.UserPhoto?.Url;
                        ProfilePictureSource = imagesAndFiles.Data.UserPhoto?.Url;
                    }

                    foreach (var item in EmployeeModel.Certifications ?? new List<AssignCertificationModel>())
                    {
                        if (item.CertificationStatus != CertificationStatuses.Required)
                        {
                            // Example: two images with EntityId 7 and one with EntityId 9 give
                            // certification 7 two URLs. An item with no matches gets an empty
                            // list, or null if the server sent no Images.
                            item.CertificationImageUrls = imagesAndFiles.Data.Images?.Where(cert => cert.EntityId == item.Id).Select(cert => cert.Url).ToList();
                            item.PdfCertificates = imagesAndFiles.Data.Documents?.Where(cert => cert.EntityId == item.Id).ToList();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the item to the certificate details popup and awaits the popup task.
        /// </summary>
        private async Task CertificateSelectedAsync(AssignCertificationModel certificateModel)
        {
            if (certificateModel != null && certificateModel.CertificationStatus != CertificationStatuses.Required)
            {
                var navigationParameters = new NavigationParameters()
                {
                    {
                        nameof(AssignCertificationModel),
                        certificateModel
                    }
                };

                await _popupNavigation
                    .GetPopupTask<ViewModels.PopupViewModels.CertificateDetailsPopupPageViewModel>(navigationParameters);
            }
        }

        /// <summary>
        /// Requires a network connection up front. With one, it takes a photo, shows it locally at
        /// once, and then uploads it.
        /// </summary>
        private async Task ChangeProfilePictureAsync()
        {
            if (WebServices.HasNetworkConnection())
            {
                string filePath = await _photoService.TakePhotoAsync(true);
                // When no path comes back, the current picture stays on screen.
                ProfilePictureSource = filePath ?? ProfilePictureSource;
                var base64String = _fileManager.GetBase64FromFile(filePath);

                // The upload runs only when the file produced non-blank base64 content.
                if (!string.IsNullOrWhiteSpace(base64String))
                {
                    IResponseData<string> uploadsResult = null;

                    using (DialogService.Loading(LocalizationStrings.Loading))
                    {
                        uploadsResult = await _certificationManagementService.UploadProfilePicture(EmployeeModel.Id, base64String);

                    }
                    if (uploadsResult != null && uploadsResult.IsSuccess)
                    {
                        // The server returns the stored picture URL, which replaces the local path
                        // shown so far.
                        ProfilePictureSource = uploadsResult.Data;
                        EmployeeModel.ProfilePictureUrl = uploadsResult.Data;
                    }
                    else
                    {
                        await _userDialogs.AlertAsync(LocalizationStrings.CouldntUploadProfilePicture, LocalizationStrings.Warning, LocalizationStrings.OK);
                        // On failure the picture falls back to the placeholder, not to the picture
                        // shown before.
                        ProfilePictureSource = ImageResources.ProfilePicturePlaceholder;
                    }
                }
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.NoNetworkCheckConnectionWarning, LocalizationStrings.Warning, LocalizationStrings.OK);
            }
        }
        #endregion

        /// <summary>
        /// Refreshes only the certificate recorded when e-learning was launched. An Id of 0 means
        /// nothing was started.
        /// </summary>
        public async void OnAppearing()
        {
            if (_iELearningService.IsElearningStarted && _iELearningService.StartedCertificateId != 0)
            {
                IResponseData<ELearningTrainingModel> courseInfoModel = await _iELearningService.GetElerningTrainig(_iELearningService.StartedCertificateId);

                if (courseInfoModel?.Data != null)
                {
                    // The item is looked up in whatever list is currently bound. If it is not
                    // shown, for example because it is hidden, no fields are updated.
                    var currentCert = CertificationsList?.FirstOrDefault(cert => cert.Id == _iELearningService.StartedCertificateId);
                   
                    var index = CertificationsList.IndexOf(cert => cert.Id == _iELearningService.StartedCertificateId);
                    if (currentCert != null)
                    {
                        // Copies the server's progress, lock, status and issuer fields onto the
                        // existing item before re-sorting.
                        CertificationsList[index].InProcess = courseInfoModel?.Data.InProcess;
                        CertificationsList[index].IsCourseLocked = courseInfoModel?.Data.IsCourseLocked;
                        CertificationsList[index].CertificationStatusId = courseInfoModel != null ? courseInfoModel.Data.CertificationStatusId : default(int?);
                        CertificationsList[index].IsShowLaunchLink = courseInfoModel?.Data.IsShowLaunchLink;
                        CertificationsList[index].IssuedBy = courseInfoModel?.Data.IssuedBy;
                        CertificationsList[index].CertifiedBy = courseInfoModel?.Data.CertifiedBy;
                        // Re-sorts because a status change can move the item. The result is a new
                        // collection and not one of the two cached lists.
                        CertificationsList = new ObservableCollection<AssignCertificationModel>(CertificationsList.OrderBy(c => c.GetCertificationOrder()));
                    }
                }
                // Cleared whether or not the fetch succeeded, so later appearances do not fetch
                // again.
                _iELearningService.ClearElearningStatus();
            }
        }

        /// <summary>
        /// Nothing needs undoing when the page leaves view; the e-learning state is kept for
        /// OnAppearing.
        /// </summary>
        public void OnDisappearing()
        {
        }        
    }
}
