/*
 * Drives the screen where a user fills in and sends one audit form. The constructor resolves
 * services from the App container, publishes the form and this instance to the shared user state,
 * wraps each question in an AuditQuestionViewModel and groups the questions into collapsible
 * categories. Facility, location and asset pickers write into shared ReportData state, and the
 * Locations list and the save path read that state back. Tapping a header expands a category by
 * building utility rows, sub-section headers and score totals around its questions. Save and
 * submit both run Validate, then CompleteForm to copy view-model state into the AuditForm, then
 * call the web service or queue offline, and finally clear the locally saved copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmHelpers;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Interfaces;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Mappers;
using SafetyProduct.Data.Offline_Queue;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Legacy.Data;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Enums;
using SafetyProduct.Legacy.Pages;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Models;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.ViewModels.PopupViewModels;
using SafetyProduct.Views;
using SafetyProduct.Views.UserSettings;
using Xamarin.Forms;
using static IdentityModel.OidcClient.Browser.BrowserResultType;
using SafetyProduct.Contracts.Aoth0;
using SafetyProduct.Data.Remote.Asset;

namespace SafetyProduct.ViewModels
{
    /// <summary>
    /// Each question view model gets this instance as ParentViewModel. Only the public helpers
    /// (SetCategoryStatus, UnselectNone, UnselectAllExceptNone, SaveLocalFormStateAsync and
    /// ShowValidationAlertAsync) and the bound properties and commands can be reached from outside
    /// the class.
    /// </summary>
    public class AuditViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// These five services are resolved in the constructor from the App container. If
        /// Application.Current is not an App, each of them stays null.
        /// </summary>
        private readonly ICurrentUserState _currentUserState;
        private readonly ITplPopupNavigation _popupService;
        private readonly IPhotoHelperService _photoHelperService;
        private readonly IOAuthService _ioAuthService;
        private readonly IAssetService _assetService;
        /// <summary>
        /// Captured when the view model is built and written to AuditForm.CreatedDate by every
        /// CompleteForm call. Reopening a saved form in a new view model therefore sets CreatedDate
        /// to the time it was reopened.
        /// </summary>
        private DateTime _startedDate = DateTime.Now;
        /// <summary>
        /// Filled by the background geolocation task started in Initialize. It stays null if that
        /// task throws before the position arrives.
        /// </summary>
        private Position _currentLocation;
        /// <summary>
        /// True only while the constructor restores a saved form. FacilitySelected checks it, so
        /// restoring the facility does not clear the restored location or overwrite the shared
        /// facility id.
        /// </summary>
        private bool _isLoading;
        private AssetModelRmt _selectedAsset;
        /// <summary>
        /// These two backing fields are only written by the LocationText and FacilityText setters.
        /// Both getters derive their text from the current selection, so a set only stores the
        /// value and raises PropertyChanged.
        /// </summary>
        private string _locationText = SafetyProduct.Resources.LocalizationStrings.SelectLocation;
        private string _facilityText = LocalizationStrings.SelectFacility;

        /// <summary>
        /// Holds one AuditQuestionViewModel per AuditQuestion, in the order of AuditForm.Questions.
        /// Every validation, save and category-status pass walks this list, while Categories holds
        /// only the rows currently shown.
        /// </summary>
        public List<AuditQuestionViewModel> _questionViewModels;

        /// <summary>
        /// Invoked after each header toggle with the index of the toggled group in Categories and a
        /// flag for animation. HeaderSelected calls it through a null check, so it may be left
        /// unset.
        /// </summary>
        public Action<int, bool> ShowCurrentCategoryItems;

        public AssetModelRmt SelectedAsset
        {
            get => _selectedAsset;
            set => SetProperty(ref _selectedAsset, value);
        }
        

        /// <summary>
        /// Shows the selected location's name. It falls back to the localized prompt when no
        /// location is selected or the name is null.
        /// </summary>
        public string LocationText
        {
            get {
                var text = SafetyProduct.Resources.LocalizationStrings.SelectLocation;
                if (SelectedLocation != null)
                {
                    text = SelectedLocation.Name ?? SafetyProduct.Resources.LocalizationStrings.SelectLocation;
                } 
                return text;
            }
            set => SetProperty(ref _locationText, value);
        }

        /// <summary>
        /// Unlike LocationText, a selected facility whose FacilityName is null yields null here,
        /// not the prompt.
        /// </summary>
        public string FacilityText
        {
            get
            {
                var text = SafetyProduct.Resources.LocalizationStrings.SelectFacility;
                if (SelectedFacility != null)
                {
                    text = SelectedFacility.FacilityName;
                }

                return text;
            }
            set => SetProperty(ref _facilityText, value);
        }

        /// <summary>
        /// For asset forms the constructor fills this with the active assets of the form's asset
        /// category, and the asset picker lists it. For other form types it stays null, which
        /// IsMotorVehicle and IsSubstationAndFeeder handle through null checks.
        /// </summary>
        public List<AssetModelRmt> AssetsList { get; set; }

        public AuditForm AuditForm { get; set; }

        public Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel> WorkProcedureCategory { get; set; }

        /// <summary>
        /// Holds one group per distinct category id among the questions. A group's item list is
        /// empty while collapsed and is rebuilt by HeaderSelected when it expands.
        /// </summary>
        public ObservableCollection<Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel>> Categories { get; set; }

        #endregion

        #region Constructor       

        public AuditViewModel(AuditForm auditForm, INavigation navigation) : base(navigation)
        {
            // progress is declared outside the try, so the finally block can dismiss the loading
            // dialog even when resolving services or restoring the form throws.
            IProgressDialog progress = null;
            try
            {
                progress = GetUserDialogService().Loading(LocalizationStrings.Loading);
                if (_popupService == null)
                {
                    _popupService = (Application.Current as App)?.Container.Resolve<ITplPopupNavigation>();
                }
                if (_currentUserState == null)
                {
                    _currentUserState = (Application.Current as App)?.Container.Resolve<ICurrentUserState>();
                }
                if (_photoHelperService == null)
                {
                    _photoHelperService = (Application.Current as App)?.Container.Resolve<IPhotoHelperService>();
                }
                if (_ioAuthService == null)
                {
                    _ioAuthService = (Application.Current as App)?.Container.Resolve<IOAuthService>();
                }

                if (_assetService == null)
                {
                    _assetService = (Application.Current as App)?.Container.Resolve<IAssetService>();
                }

                // The form and this instance are published to the shared user state, and any
                // previously saved audit snapshot there is cleared, before the questions are
                // built.
                AuditForm = auditForm;
                _currentUserState.CurrentAuditForm = AuditForm;
                _currentUserState.CurrentAuditFormViewModel = this;
                _currentUserState.ClearSavedAudit();
                // Initialize needs AuditForm to be set already, because its background task writes
                // AuditForm.GPS.
                Initialize(auditForm.Questions);
                // For asset forms the picker list keeps only active assets, but the preselected
                // asset is looked up among all assets of the category. An inactive asset
                // referenced by a saved form is therefore still shown as selected.
                if (auditForm.AuditFormType == EAuditFormTypes.Asset)
                {
                    if (auditForm.AssetCategoryId.HasValue)
                    {
                        var assets = ReportData.SharedInstance.AssetsList
                            .Where(a => a.AssetCategoryId == auditForm.AssetCategoryId.Value).ToList();
                        AssetsList = assets.Where(a => a.IsActive).ToList();
                        SelectedAsset = auditForm.AssetId == null
                            ? null
                            : assets.FirstOrDefault(a => a.ID == auditForm.AssetId);
                    }
                }
                // A nonzero InstanceID means an existing form is being reopened, so its facility,
                // notes, tracking id and location are restored. A zero InstanceID gets the default
                // facility selection instead.
                if (auditForm.InstanceID != 0) {
                    // With _isLoading set, assigning SelectedFacility does not run
                    // FacilitySelected's clearing logic, so the shared facility id has to be set
                    // by hand below.
                    _isLoading = true;
                    // The restore matches the form's string FacilityID against FacilityId, whereas
                    // SelectDefaultFacilityAndLocation matches DefaultFacilityId against ID.
                    SelectedFacility = Facilities.FirstOrDefault(t => t.FacilityId == auditForm.FacilityID);
                    // This must run before the location lookup, because Locations filters on
                    // ReportData.SharedInstance.SelectedFacilityId. If FacilityID does not parse,
                    // unitId is 0, Locations returns an empty list and no location is restored.
                    long.TryParse(auditForm.FacilityID, out var unitId);
                    ReportData.SharedInstance.SelectedFacilityId = unitId;
                    Notes = auditForm.Notes;
                    TrackingID = auditForm.TrackingID;
                    // Only standard forms restore a location here. Asset forms take their location
                    // from the selected asset in CompleteForm.
                    if (auditForm.AuditFormType == EAuditFormTypes.Standard) {
                        SelectedLocation = Locations.FirstOrDefault(t => t.ID == auditForm.FacilityLocationID);
                        // An 'Other' location reveals the free-text entry and restores its text
                        // from AuditForm.Location.
                        if (_selectedLocation != null && _selectedLocation.IsOther) {
                            IsOtherLocationEntryVisible = true;
                            OtherLocation = auditForm.Location;
                        }
                    }
                    // Runs after the answers are restored, so sub-questions pick up the saved
                    // parent text.
                    FillAdditionalQuestions();
                    _isLoading = false;
                } else {
                    SelectDefaultFacilityAndLocation(auditForm);
                }
                // Only forms that arrive without an id reach this point. They get a random
                // temporary id from RandomNumberGenerator.GetInt(10000, int.MaxValue) and are
                // flagged IsTempInstanceID. IsFreshForm is false when the incoming form was
                // already flagged IsTempInstanceID.
                if (AuditForm.InstanceID == 0) { 
                    IsFreshForm = !AuditForm.IsTempInstanceID;
                    AuditForm.InstanceID = RandomNumberGenerator.GetInt(10000, int.MaxValue);
                    AuditForm.IsTempInstanceID = true;
                }
                ((Command)SaveAndSubmitCommand).ChangeCanExecute();
            }
            finally
            {
                progress?.Dispose();
            }
        }


        /// <summary>
        /// Applies the form's default facility only when no facility is selected yet and a
        /// DefaultFacilityId is set. It then picks the first 'Other' location and fills the
        /// free-text field with "-", which already meets the other-location requirement in
        /// IsSubmitEnabled and Validate.
        /// </summary>
        private void SelectDefaultFacilityAndLocation(AuditForm auditForm)
        {
            if (SelectedFacility != null)
            {
                return;
            }

            if (auditForm.DefaultFacilityId != null)
            {
                // Setting SelectedFacility runs FacilitySelected, which updates the shared
                // facility id that Locations filters on. The location lookup on the next line
                // therefore sees the new facility's locations.
                SelectedFacility = Facilities.FirstOrDefault(t => t.ID == auditForm.DefaultFacilityId);
                SelectedLocation = Locations.FirstOrDefault(t => t.IsOther);
                if (_selectedLocation != null && _selectedLocation.IsOther)
                {
                    IsOtherLocationEntryVisible = true;
                    OtherLocation = "-";
                }
            }
        }
        
        /// <summary>
        /// For each answered yes/no question, copies the parent's StringResponse into each
        /// sub-question shown for that answer whose own answer is still empty; an answer that is
        /// already filled is left alone. Example: with BoolResponse true and parent text "ladder",
        /// a DisplayOnYes sub-question with an empty YesAnswer gets "ladder", and a DisplayOnNo
        /// sub-question is untouched.
        /// </summary>
        private void FillAdditionalQuestions()
        {
            foreach (var question in _questionViewModels)
            {
                if (question.Question.AdditionalQuestionsList != null)
                {
                    foreach (var subQuestion in question.Question.AdditionalQuestionsList)
                    {
                        if (question.Question.BoolResponse == true && subQuestion.DisplayOnYes == true && string.IsNullOrEmpty(subQuestion.YesAnswer))
                        {
                            subQuestion.YesAnswer = question.Question.StringResponse;
                        }

                        if (question.Question.BoolResponse == false && subQuestion.DisplayOnNo == true && string.IsNullOrEmpty(subQuestion.NoAnswer))
                        {
                            subQuestion.NoAnswer = question.Question.StringResponse;
                        }
                    }
                }
            }
        }

        private bool _isOtherLocationEntryVisible;

        /// <summary>
        /// Changing visibility re-evaluates SaveAndSubmitCommand, because IsSubmitEnabled refuses
        /// while the entry is visible and empty.
        /// </summary>
        public bool IsOtherLocationEntryVisible
        {
            get => _isOtherLocationEntryVisible;
            set
            {
                _isOtherLocationEntryVisible = value;
                RaisePropertyChanged();
                ((Command)SaveAndSubmitCommand).ChangeCanExecute();
            }
        }

        private List<FacilityResponse> _facilites;

        /// <summary>
        /// Copied once from ReportData.SharedInstance.UserFacilities and cached for the life of
        /// this view model. The first load also raises PropertyChanged for SelectedFacility.
        /// </summary>
        public List<FacilityResponse> Facilities
        {
            get
            {
                if (_facilites != null)
                {
                    return _facilites;
                }

                _facilites = ReportData.SharedInstance.UserFacilities.ToList();
                RaisePropertyChanged(nameof(SelectedFacility));
                return _facilites;
            }
        }

        private FacilityResponse _selectedFacility;

        /// <summary>
        /// Assigning the same instance is ignored. Otherwise FacilitySelected runs before the
        /// change notification, so listeners already see the cleared location.
        /// </summary>
        public FacilityResponse SelectedFacility
        {
            get => _selectedFacility;
            set
            {
                if (value == _selectedFacility)
                {
                    return;
                }

                _selectedFacility = value;
                FacilitySelected();
                RaisePropertyChanged(nameof(SelectedFacility));
            }
        }

        private List<LocationResponse> _locations;

        /// <summary>
        /// Recomputed on every read from the shared LocationList and filtered by
        /// ReportData.SharedInstance.SelectedFacilityId, not by SelectedFacility. Reading it while
        /// that id is 0 has a side effect: it sets SelectedLocation to null, which also hides the
        /// other-location entry, and returns a new empty list.
        /// </summary>
        public List<LocationResponse> Locations
        {
            get
            {
                if (ReportData.SharedInstance.SelectedFacilityId == 0)
                {
                    SelectedLocation = null;
                    return new List<LocationResponse>();
                }

                _locations = ReportData.SharedInstance.LocationList
                    .Where(t => t.FacilityID == ReportData.SharedInstance.SelectedFacilityId).ToList();
                return _locations;
            }
        }

        private LocationResponse _selectedLocation;

        /// <summary>
        /// Not guarded against equal values, so every assignment runs LocationSelected and raises
        /// PropertyChanged. Assigning null keeps the last shared FacilitiesLocationId.
        /// </summary>
        public LocationResponse SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                _selectedLocation = value;
                if (_selectedLocation != null)
                {
                    // The shared FacilitiesLocationId changes as soon as a location is picked, not
                    // only on save.
                    ReportData.SharedInstance.FacilitiesLocationId = _selectedLocation.FacilitiesLocationId;
                }
                LocationSelected();
                RaisePropertyChanged(nameof(SelectedLocation));
            }
        }

        private string _otherLocation;

        /// <summary>
        /// Every change re-evaluates SaveAndSubmitCommand, because an empty value blocks submit
        /// while the other-location entry is visible.
        /// </summary>
        public string OtherLocation
        {
            get => _otherLocation;
            set
            {
                _otherLocation = value;
                RaisePropertyChanged(nameof(OtherLocation));
                ((Command)SaveAndSubmitCommand).ChangeCanExecute();
            }
        }

        private string _trackingID;

        public string TrackingID
        {
            get => _trackingID;
            set
            {
                _trackingID = value;
                RaisePropertyChanged(nameof(TrackingID));
            }
        }

        private string _notes;
        
        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }

        private ICommand _headerSelectedCommand;

        /// <summary>
        /// Each command is created on first read and cached in its backing field. The header
        /// command passes the tapped group to HeaderSelected with animation on.
        /// </summary>
        public ICommand HeaderSelectedCommand => _headerSelectedCommand ?? (_headerSelectedCommand =
            new Command<Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel>>(c => HeaderSelected(c)));

        private ICommand _saveCommand;

        /// <summary>
        /// SaveCommand has no CanExecute, so saving is always offered and relies on Validate(false)
        /// for its checks.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async obj => await SaveAsync()));

        private ICommand _saveAndSubmitCommand;

        /// <summary>
        /// Only this command has a CanExecute, IsSubmitEnabled. Code that changes answers,
        /// visibility or the other-location text calls ChangeCanExecute on it so the enabled state
        /// is read again.
        /// </summary>
        public ICommand SaveAndSubmitCommand => _saveAndSubmitCommand ?? (_saveAndSubmitCommand =
                                                    new Command(async obj => await SaveAndSubmitAsync(), IsSubmitEnabled));


        private ICommand _photosCommand;

        public ICommand PhotosCommand => _photosCommand ?? (_photosCommand =
                                                new Command(async obj => await GoToPhotosAsync()));

        private ICommand _cancelCommand;

        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new Command(async obj => await CancelAsync()));

        private ICommand _selectAllPassAnswerCommand;

        /// <summary>
        /// The three select-all commands take the category id as an int parameter and apply the
        /// same answer to each question in that category.
        /// </summary>
        public ICommand SelectAllPassAnswerCommand =>
            _selectAllPassAnswerCommand ?? (_selectAllPassAnswerCommand =
                new Command<int>(SelectAllPassForCategory));

        private ICommand _selectAllFailAnswerCommand;

        public ICommand SelectAllFailAnswerCommand =>
            _selectAllFailAnswerCommand ?? (_selectAllFailAnswerCommand =
                new Command<int>(SelectAllFailForCategory));

        private ICommand _selectAllNaAnswerCommand;

        public ICommand SelectAllNaAnswerCommand =>
            _selectAllNaAnswerCommand ?? (_selectAllNaAnswerCommand =
                new Command<int>(SelectAllNAForCategory));

        private ICommand _pickAssetCommand;

        public ICommand PickAssetCommand => _pickAssetCommand ?? (_pickAssetCommand =
                                                new Command(async () => await OnOpenAssetPickerAync()));

        private ICommand _selectFacilityCommand;

        public ICommand SelectFacilityCommand => _selectFacilityCommand ?? (_selectFacilityCommand =
                                                     new Command(async () => await OnSelectFacilityCommandAync()));
        
        private ICommand _selectLocationCommand;

        public ICommand SelectLocationCommand => _selectLocationCommand ?? (_selectLocationCommand =
                                                     new Command(async () => await OnSelectlocationCommandAsync()));

        #endregion

        /// <summary>
        /// Set only in the constructor, for forms that arrive without an InstanceID.
        /// </summary>
        public bool IsFreshForm { get; set; }

        /// <summary>
        /// True when any choosing question has no answer, any yes/no question has no BoolResponse,
        /// or any employee-list question has an empty collection. The non-short-circuit | evaluates
        /// all three scans every time. An employee-list question whose EmployeeCollection is null
        /// does not count, because the lifted comparison null == 0 is false.
        /// </summary>
        private bool _hasUnansweredQuestions =>
            _questionViewModels.Any(t =>
                    t.Question?.AnswerType == FormatTypes.CHOOSING && t.Question?.AuditAnswer == AuditAnswer.None) |
            _questionViewModels.Any(t =>
                    (t.Question?.SubCategoryType == EAuditSubCategoryType.YesNo ||
                     t.Question?.SubCategoryType == EAuditSubCategoryType.YesNoWithAdditionalText) &&
                    t.Question?.BoolResponse is null)
            | _questionViewModels.Any(question =>
                question.Question?.SubCategoryType == EAuditSubCategoryType.EployeeList &&
                question.MultyEmployeeListVM.EmployeeCollection?.Count == 0);


        /// <summary>
        /// Both flags are false when AuditForm is null or has any other form type.
        /// </summary>
        public bool IsAssetForm => AuditForm?.AuditFormType == EAuditFormTypes.Asset;
        public bool IsLocationForm => AuditForm?.AuditFormType == EAuditFormTypes.Standard;
        /// <summary>
        /// Both flags are read from the first asset of AssetsList only, and are false when the list
        /// is null or empty.
        /// </summary>
        public bool IsMotorVehicle => AssetsList?.FirstOrDefault()?.IsMotorVehicle ?? false;
        public bool IsSubstationAndFeeder => AssetsList?.FirstOrDefault()?.IsSubstationAndFeeder ?? false;
        public AuditAnswer PassAnswer => AuditAnswer.Pass;
        public AuditAnswer FailAnswer => AuditAnswer.Fail;
        public AuditAnswer NaAnswer => AuditAnswer.NA;

        /// <summary>
        /// Initializes the specified audit form questions.
        /// </summary>
        /// <param name="data">The data.</param>
        private void Initialize(List<AuditQuestion> data)
        {
            // Each question is wrapped in its own view model, linked back to this one through
            // ParentViewModel.
            _questionViewModels = data.Select(question => new AuditQuestionViewModel(Navigation, question) { ParentViewModel = this }).ToList();
            Categories = new ObservableCollection<Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel>>();
            // One category view model is created per question, then deduplicated by category id
            // keeping the first, so Categories follows the order in which categories first appear
            // among the questions. Example: questions in categories 7, 3, 7 give the groups 7 and
            // then 3.
            var categories = data.Select(x => new AuditSelectCategoryViewModel(null) { Category = x.Category, IsSelected = false }).GroupBy(sc => new { sc.Category.ID }).Select(g => g.First()).ToList();
            foreach (var sc in categories)
            {
                var items = new List<AuditQuestionViewModel>();
                // Categories with a sub-category whose WidgetId is 5 start expanded with their
                // questions, unsorted and without the utility rows HeaderSelected adds. All other
                // categories start collapsed with no items.
                if (sc.Category?.SubCategories?.Any(s => s.WidgetId == 5) ?? false)
                {
                    items = _questionViewModels.Where(q => q.Question?.CategoryID == sc.Category?.ID).ToList();
                    sc.IsSelected = true;
                }
                var g = new Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel>(sc, items);
                Categories.Add(g);
                // Status is computed right away, so each header shows its state before any tap.
                SetCategoryStatus(sc.Category.ID);
            }
            // The GPS lookup runs on a background thread and is not awaited. It asks for a
            // position with a 10-second timeout and writes "latitude,longitude" in invariant
            // culture into AuditForm.GPS, for example "52.5,13.4". Any exception is swallowed,
            // which leaves GPS unchanged.
            Task.Run(async () => 
            {
                try
                {
                    var locator = CrossGeolocator.Current;
                    locator.DesiredAccuracy = 50;
                    _currentLocation = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));
                    AuditForm.GPS = $"{_currentLocation?.Latitude.ToString(CultureInfo.InvariantCulture)},{_currentLocation?.Longitude.ToString(CultureInfo.InvariantCulture)}";
                }
                catch (Exception)
                {
                } 
            });
        }

        /// <summary>
        /// Maps a changed question to its category group and runs HeaderSelected on it without
        /// animation. Because HeaderSelected toggles, this collapses an expanded group (except
        /// procedure groups) and expands a collapsed one; if no group matches, HeaderSelected gets
        /// null and returns.
        /// </summary>
        private void ItemContentChangedHandler(object sender, EventArgs e)
        {
            if (sender is AuditQuestionViewModel viewModel)
            {
                var group = Categories.FirstOrDefault(c => viewModel.Question.Category.ID == c.Key.Category.ID);
                HeaderSelected(group, false);
            }
        }

        /// <summary>
        /// Skipped while restoring and for a facility whose ID is 0. A null facility passes this
        /// guard, since null?.ID == 0 is false, but it leaves the shared facility id unchanged.
        /// Otherwise the location and other-location text are cleared and Locations is
        /// re-announced, so the list is read again for the new facility.
        /// </summary>
        private void FacilitySelected()
        {
            if (_isLoading || _selectedFacility?.ID == 0)
            {
                return;
            }

            if (_selectedFacility?.ID > 0)
            {
                ReportData.SharedInstance.SelectedFacilityId = _selectedFacility.ID;
            }

            SelectedLocation = null;
            OtherLocation = string.Empty;
            RaisePropertyChanged(nameof(Locations));
        }

        /// <summary>
        /// Re-evaluates submit and shows the free-text entry only for an 'Other' location.
        /// </summary>
        private void LocationSelected()
        {
            ((Command)SaveAndSubmitCommand).ChangeCanExecute();
            IsOtherLocationEntryVisible = _selectedLocation != null && _selectedLocation.IsOther;
            RaisePropertyChanged(nameof(OtherLocation));
        }

        /// <summary>
        /// Handles the header selected.
        /// </summary>
        /// <param name="g">The g.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        private void HeaderSelected(Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel> g,
            bool animated = true)
        {
            if (g == null)
            {
                return;
            }
            // Tapping a MultiAsset header always opens the multi-asset page, whether the group is
            // being expanded or collapsed.
            OpenMultiAssetPage(g);
            if (g.Key.IsSelected)
            {
                //a procedure group is not collapsed
                if (g.Key.Category.WidgetType == AuditWidgetType.Procedure)
                {
                    return;
                }

                // Collapsing only clears the group's rows. The question view models stay in
                // _questionViewModels and are added again on the next expand.
                g.Key.IsSelected = !g.Key.IsSelected;
                g.Clear();
            }
            else
            {
                g.Key.IsSelected = !g.Key.IsSelected;
                var items = new List<AuditQuestionViewModel>();
                var category = g.Key.Category;

                // groupsQuestions is a deferred query, so each Any, ToList and Count below runs it
                // again.
                var groupsQuestions = _questionViewModels.Where(q => q.Question.CategoryID == g.Key.Category.ID);
                // Questions are ordered by Order, then AnswerType, and grouped by sub-category.
                // The groups are then ordered by the sub-category's OrderId, and a sub-category id
                // not found in category.SubCategories sorts as -1. GroupBy keeps the first-seen
                // order inside each group, so questions stay sorted within their sub-category.
                var subGroups = groupsQuestions
                    .OrderBy(q => q.Question.Order)
                    .ThenBy(q => q.Question.AnswerType)
                    .GroupBy(q => q.Question.SubCategoryId)
                    .OrderBy(gr =>
                        category.SubCategories.FirstOrDefault(s => s.Id == gr.Key)?.OrderId ?? -1);

                // Up to three utility rows go first: a select-all row when any question is of the
                // choosing type, and a select-all yes/no row or a yes/no title row when any
                // question uses those sub-category types. The last two carry all of the category's
                // questions as HeaderQuestions.
                if (groupsQuestions.Any(q => q.Question.AnswerType == FormatTypes.CHOOSING))
                {
                    items.Add(new AuditQuestionViewModel(null, new AuditQuestion()
                    {
                        IsSelectAll = true,
                        CategoryID = category.ID,
                        Category = category
                    })
                    { UtilityType = UtilityType.SelectAllQuestion });
                }

                if (groupsQuestions.Any(q => q.Question.SubCategoryType == EAuditSubCategoryType.YesNo))
                {
                    items.Add(new AuditQuestionViewModel(null, new AuditQuestion()
                    {
                        CategoryID = category.ID,
                        Category = category
                    })
                    {
                        UtilityType = UtilityType.SelectAllYesNoQuestion,
                        HeaderQuestions = groupsQuestions.ToList()
                    });
                }

                if (groupsQuestions.Any(q => q.Question.SubCategoryType == EAuditSubCategoryType.YesNoWithAdditionalText))
                {
                    items.Add(new AuditQuestionViewModel(null, new AuditQuestion()
                    {
                        CategoryID = category.ID,
                        Category = category
                    })
                    {
                        UtilityType = UtilityType.YesNoTitleQuestion,
                        HeaderQuestions = groupsQuestions?.ToList()
                    });
                }
                
                foreach (var subGroup in subGroups)
                {
                    var widgets = subGroup.ToList();
                    var subGroupCategory = category.SubCategories.FirstOrDefault(s => s.Id == subGroup.Key);
                    // A sub-section header row is added only when the sub-category has a name and
                    // at least one of its questions falls outside the excluded types: choosing,
                    // string, yes/no (with or without text), personnel assignment, employee list,
                    // photo list, signature, one-to-five and check-with-none. For MultiAsset
                    // categories the header text is empty.
                    if (subGroupCategory?.Name != null)
                    {
                        if (subGroup.Any(i => i.Question.AnswerType != FormatTypes.CHOOSING && i.Question.AnswerType != FormatTypes.STRING &&
                                              i.Question.SubCategoryType != EAuditSubCategoryType.YesNo && i.Question.SubCategoryType != EAuditSubCategoryType.YesNoWithAdditionalText &&
                                              i.Question.SubCategoryType != EAuditSubCategoryType.PersonnelAssignment && i.Question.SubCategoryType != EAuditSubCategoryType.EployeeList &&
                                              i.Question.SubCategoryType != EAuditSubCategoryType.PhotoList && i.Question.SubCategoryType != EAuditSubCategoryType.Signature &&
                                              i.Question.SubCategoryType != EAuditSubCategoryType.OneToFive && !(i.Question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone)))
                        {
                            var item = new AuditQuestionViewModel(null, null)
                            {
                                UtilityType = UtilityType.SubSectionHeader,
                                SubSectionHeaderText = GetCategoryName(g, subGroupCategory)
                            };
                            items.Add(item);
                        }
                    }

                    items.AddRange(widgets);
                    // When any question in the category is a score question, each sub-group's
                    // questions get all of the category's questions as HeaderQuestions and the
                    // same score label. The totals are computed over the whole category again for
                    // each sub-group.
                    if (groupsQuestions.Any(q => q.Question.AnswerType == FormatTypes.SCORE))
                    {
                        widgets.ForEach(q => q.HeaderQuestions = groupsQuestions.ToList());

                        int total = 0;
                        // max allows 5 points per question in the category, and total is the
                        // integer percentage. Example: four questions scored 3, 4, 5 and 2 give
                        // current 14, max 20 and total 14*100/20 = 70. A missing ScoreValue counts
                        // as 0.
                        int max = groupsQuestions?.Count() * 5 ?? 0;
                        var onefive = groupsQuestions?.Select(t => t.OneToFiveScoreItem);
                        int current = 0;
                        int showFooterIndex = 0;
                        foreach (var one in onefive)
                        {
                            current += one.ScoreValue ?? 0;
                            // Only the last score item in the category shows its footer.
                            one.IsVisibleFooter = showFooterIndex == groupsQuestions?.Count() - 1;
                            showFooterIndex++;
                        }
                        if (max > 0)
                        {
                            total = current * 100 / max;
                        }

                        string scoreText = string.Format(SafetyProduct.Resources.LocalizationStrings.ScoreInfoText,
                            current,
                            max,
                            total);
                        widgets.ForEach(q => q.OneToFiveScoreItem.ScoreCountLabel = scoreText);
                    }
                }

                // The rows are added in one batch with an Add notification.
                g.AddRange(items, NotifyCollectionChangedAction.Add);
            }
            // The index passed is that of g in Categories, or -1 if g is not in it.
            ShowCurrentCategoryItems?.Invoke(Categories.IndexOf(g), animated);
        }

        /// <summary>
        /// Opens the page for the first question that has a MultiAssetPageViewModel. The push is
        /// not awaited, and nothing happens when no such question exists.
        /// </summary>
        private void OpenMultiAssetPage(Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel> g)
        {
            if (g.Key.Category.WidgetType == AuditWidgetType.MultiAsset)
            {
                var question = _questionViewModels?.FirstOrDefault(x => x.MultiAssetPageViewModel != null);
                if (question != null)
                {
                    Navigation.PushAsync(new MultiAssetPage(question.MultiAssetPageViewModel));
                }
            }
        }
        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        /// <param name="g">The g.</param>
        /// <param name="subCategory">The <see cref="AuditSubCategoryModel"/>.</param>
        /// <returns>
        /// System.String.
        /// </returns>
        private static string GetCategoryName(Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel> g
            , AuditSubCategoryModel  subCategory)
        {
            // MultiAsset categories get an empty header text. Other categories use the
            // sub-category name, or null when the sub-category is null.
            if (g.Key.Category.WidgetType == AuditWidgetType.MultiAsset)
            {
                return string.Empty;
            }
            return subCategory?.Name;
        }

        /// <summary>
        /// Determines whether [is submit enabled] [the specified par].
        /// </summary>
        /// <param name="par">The par.</param>
        /// <returns>
        ///   <c>true</c> if [is submit enabled] [the specified par]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsSubmitEnabled(object par)
        {
            // Serves as the CanExecute of SaveAndSubmitCommand, and par is ignored. It applies
            // only the other-location and unanswered-question checks; the full rule set runs in
            // Validate(true) when the command executes.
            if (IsOtherLocationEntryVisible && string.IsNullOrWhiteSpace(OtherLocation))
            {
                return false;
            }

            return _hasUnansweredQuestions ? false : true;
        }


        /// <summary>
        /// Cancels this instance.
        /// </summary>
        /// <returns></returns>
        private async Task CancelAsync()
        {
            // The form is stored as not unsaved before the confirmation appears, so this happens
            // even when the user answers No. The alert is shown on the first page of the modal
            // stack, so that stack must not be empty.
            AuditForm.IsThisFormIsUnsaved = false;
            AuditFormRepository.SharedInstance.StoreSavedForms(new[] { AuditForm });
            if (await Navigation.ModalStack[0].DisplayAlert(LocalizationStrings.Warning,
                SafetyProduct.Resources.LocalizationStrings.CancelConfirmationDialog,
                SafetyProduct.Resources.LocalizationStrings.Yes, SafetyProduct.Resources.LocalizationStrings.No))
            {
                // Only on Yes is the current form removed from shared state and the page popped.
                _currentUserState.CurrentAuditForm = null;
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Saves the local form state asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task SaveLocalFormStateAsync()
        {
            // Stores a local snapshot of the form without validation or network: it clears any
            // earlier saved audit, copies view-model state in, marks the form unsaved and stores
            // it. Nothing inside is awaited, so the method completes synchronously.
            _currentUserState.ClearSavedAudit();
            CompleteForm();
            AuditForm.IsThisFormIsUnsaved = true;
            foreach (var item in _questionViewModels)
            {
                if (item != null)
                {
                    // A time answer is stored as a DateTime on the fixed date 2000-10-10, keeping
                    // only hours, minutes and seconds. It is null when the TimeSpan is missing or
                    // IsValidTime is false. Example: 14:30:05 becomes 2000-10-10 14:30:05, and a
                    // span of 1 day 2 hours keeps only 02:00:00.
                    item.Question.TimeResponse = item.Question.TimeSpanResponse.HasValue && item.Question.IsValidTime
                        ? new DateTime(2000, 10, 10, item.Question.TimeSpanResponse.Value.Hours,
                            item.Question.TimeSpanResponse.Value.Minutes, item.Question.TimeSpanResponse.Value.Seconds)
                        : (DateTime?)null;
                }
            }

            // Fail details are copied onto the matching AuditForm question by id, skipping
            // one-to-five score questions. Missing photo ids become an empty list and missing
            // contractor ids become 0.
            var failResults = _questionViewModels.Select(t => t.FailResult).ToList();
            failResults = failResults.Where(f => f != null).ToList();
            if (failResults.Any())
            {
                foreach (var failResult in failResults)
                {
                    var question = AuditForm?.Questions?.FirstOrDefault(q => q.ID == failResult.QuestionID && q.SubCategoryType != EAuditSubCategoryType.OneToFive);
                    if (question != null)
                    {
                        question.Problem = failResult?.Problem;
                        question.IsResolved = failResult.IsResolved;
                        question.Resolution = failResult?.Resolution;
                        question.ResolvedBy = failResult?.AssignedTo;
                        question.ResolvedByID = failResult?.ResolvedByID;
                        question.CompletedDate = failResult.DueDate;
                        question.DueDate = failResult?.DueDate;
                        question.AssignedToID = failResult?.AssignedToID;
                        question.ImageIDs = failResult?.PhotoIDs ?? new List<long>();
                        question.ResolvedByContractorID = failResult?.ResolvedByContractorID ?? 0;
                        question.AssignedToContractorID = failResult?.AssignedToContractorID ?? 0;
                    }
                }
            }
            AuditFormRepository.SharedInstance.StoreSavedForms(new[] { AuditForm });
        }

        /// <summary>
        /// Saves the asynchronous.
        /// </summary>
        /// <returns></returns>
        private async Task SaveAsync()
        {
            ResponseObject response = null;
            // Save uses Validate(false), which applies only the on-save rules. A failed check
            // shows its own alert and leaves the form untouched.
            if (!await Validate(false))
            {
                return;
            }

            bool isSuccessful;
            IProgressDialog progress = GetUserDialogService().Loading(LocalizationStrings.Loading);
            try
            {
                CompleteForm();
                AuditForm.IsThisFormIsUnsaved = false;
                // These three lists run parallel to _questionViewModels, with null entries for
                // questions that have no fail result or score item.
                var questions = _questionViewModels.Select(t => t.Question).ToList();

                var failResults = _questionViewModels.Select(t => t.FailResult).ToList();
                var scores = _questionViewModels.Select(t => t.OneToFiveScoreItem?.ScoreItemFullModel).ToList();
                // Online, the form goes to the web service and the response's IsSuccessful decides
                // the outcome. Offline, the request is queued as a save rather than a submit, the
                // user is warned, and the save counts as successful.
                if (WebServices.HasNetworkConnection())
                {
                    response = await WebServices.SaveAuditFormAsync(AuditForm, questions, failResults, 
                        scores);
                    isSuccessful = response.IsSuccessful;
                }
                else
                {
                    OfflineQueue.SharedInstance.EnqueueAudition(AuditForm, questions, failResults, 
                        scores, false);
                    await ShowErrorAlertAsync(
                        LocalizationStrings.AuditionOfflineUploadWarning, LocalizationStrings.Warning);
                    isSuccessful = true;
                    ClearedSavedLocallyFormState();
                }

                // After sending, fail details are copied onto the form's questions as in
                // SaveLocalFormStateAsync, but one-to-five questions are included and image ids of
                // 0 are dropped.
                failResults = failResults.Where(f => f != null).ToList();
                if (failResults.Any())
                {
                    foreach (var failResult in failResults)
                    {
                        var question = AuditForm?.Questions?.FirstOrDefault(q => q.ID == failResult.QuestionID);
                        if (question != null)
                        {
                            question.Problem = failResult.Problem;
                            question.IsResolved = failResult.IsResolved;
                            question.Resolution = failResult.Resolution;
                            question.ResolvedBy = failResult.AssignedTo;
                            question.ResolvedByID = failResult.ResolvedByID;
                            question.CompletedDate = failResult.DueDate;
                            question.DueDate = failResult.DueDate;
                            question.AssignedToID = failResult.AssignedToID;
                            question.ImageIDs = failResult.PhotoIDs ?? new List<long>();
                            question.ResolvedByContractorID = failResult.ResolvedByContractorID ?? 0;
                            question.AssignedToContractorID = failResult.AssignedToContractorID ?? 0;
                            question.ImageIDs?.RemoveAll(i => i == 0);
                        }
                    }
                }

                // The local copy is cleared here whether or not the send succeeded, and once more
                // after the result alerts.
                ClearedSavedLocallyFormState();
            }
            finally
            {
                progress?.Dispose();
            }

            // Exception code 6 shows the no-longer-active-account message and logs the user out.
            // Any other failure shows the response's message and title. The ?. is needed because
            // response stays null on the offline path, where isSuccessful is already true.
            if (!isSuccessful && response?.ExceptionCode == 6)
            {
                await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings
                    .NoLongerActiveAccount, SafetyProduct.Resources.LocalizationStrings.Error);
                await LogoutUserAsync();
            }
            else if (!isSuccessful)
            {
                await ShowErrorAlertAsync(response?.ErrorMessage, response?.Error);
            }

            ClearedSavedLocallyFormState();
            if (isSuccessful)
            {
                // Navigate back to audits page
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Completes the form.
        /// Moves the data from the view model into the content model
        /// </summary>
        private void CompleteForm()
        {
            // Standard forms take facility, free-text location and location id from the pickers;
            // other types take them from the selected asset. A missing selection keeps the
            // previous value, except Location on standard forms, which is always overwritten with
            // OtherLocation.
            if (AuditForm.AuditFormType == EAuditFormTypes.Standard)
            {
                if (_selectedFacility != null)
                {
                    AuditForm.FacilityID = _selectedFacility.FacilityId;
                }
                AuditForm.Location = OtherLocation;

                if (_selectedLocation != null)
                {
                    AuditForm.FacilityLocationID = _selectedLocation.ID;
                }
            }
            else
            {
                if (SelectedAsset != null)
                {
                    // The asset id is narrowed to int, and the asset's facility id is turned into
                    // the form's string FacilityID.
                    AuditForm.AssetId = (int)SelectedAsset.ID;
                    AuditForm.FacilityID = SelectedAsset.FacilityId.ToString();
                    AuditForm.Location = SelectedAsset.Location;
                    AuditForm.FacilityLocationID = SelectedAsset.FacilityLocationId;
                }
            }
            // FacilitiesLocationId comes from the selected location for every form type.
            if (_selectedLocation != null)
            {
                AuditForm.FacilitiesLocationId = _selectedLocation.FacilitiesLocationId;
            }
            AuditForm.Notes = Notes;
            AuditForm.CreatedDate = _startedDate;
            AuditForm.TrackingID = TrackingID;

            // Each sub-view-model a question owns is converted back into its question model
            // through an adapter. The signature and score adapters return a question that replaces
            // the one the view model holds.
            foreach (var question in _questionViewModels)
            {
                if (question != null)
                {
                    if (question.MultyEmployeeListVM != null)
                    {
                        question.Question.EmployeeLists =
                            EmloyeeListAdapter.EmployeeListVMToBackModel(question.MultyEmployeeListVM
                                .EmployeeCollection);
                    }

                    if (question.PersonnelAssignmentVM != null)
                    {
                        question.Question.PersonnelAssignments =
                            PersonnelAssignMentAdapter.PersonnelAssignmentListVMToBackModel(question
                                .PersonnelAssignmentVM.PersonnelAssignmentCollection);
                    }

                    if (question.SignatureViewModel != null)
                    {
                        question.Question = SignatureAdapter.FromSignatureViewModelToQuestion(question.Question,
                            question.SignatureViewModel);
                    }

                    if (question.ProductPhotoListVM != null)
                    {
                        question.Question.ImageTasks =
                            PhotoListAdapter.PhototListVMToBackEndModel(question.ProductPhotoListVM.PhotoCollection);
                    }

                    if (question.OneToFiveScoreItem != null)
                    {
                        question.Question = ScoreAdapter.FromScoreViewModelToQuestion(question.Question,
                            question.OneToFiveScoreItem);
                    }

                    if (question.AuditFormContractorWorkItemCollection != null)
                    {
                        question.Question.ContractorWorkItemsCollection =
                            new List<AuditFormContractorWorkItem>(
                                question.AuditFormContractorWorkItemCollection
                            );
                    }

                    if (question.PhoneWithCountriesViewModel != null)
                    {
                        question.Question.Phone = question.PhoneWithCountriesViewModel?.Phone;
                        // The country is stored as its two-letter region name in lower case, for
                        // example "US" becomes "us".
                        question.Question.PhoneISOCode = question.PhoneWithCountriesViewModel?.SelectedCountry
                            ?.TwoLetterISORegionName.ToLower();
                    }
                    
                    // Multi-asset data is mapped to request models, along with the project and
                    // asset template ids; BolShipment goes into StringResponse and TransactionDate
                    // into DateTimeResponse.
                    if (question.MultiAssetPageViewModel != null)
                    {
                      question.Question.AssetModels = MultiAssetsMapper.ToRequestModel(question.MultiAssetPageViewModel
                          .AssetsList);
                      question.Question.ProjectId = question.MultiAssetPageViewModel.SelectedProjectTemplate.Id;
                      question.Question.DefaultAssetTemplateId = question.MultiAssetPageViewModel.SelectedAssetTemplate.Id;
                      question.Question.StringResponse = question.MultiAssetPageViewModel.BolShipment;
                      question.Question.DateTimeResponse = question.MultiAssetPageViewModel.TransactionDate;
                    }
                }
            }
        }

        /// <summary>
        /// Cleareds the saved locally form state.
        /// </summary>
        private void ClearedSavedLocallyFormState()
        {
            // Marks the form as saved, stores it, then removes the current form and the saved
            // audit from shared user state. Calling it again stores the same form again.
            AuditForm.IsThisFormIsUnsaved = false;
            AuditFormRepository.SharedInstance.StoreSavedForms(new[] { AuditForm });
            _currentUserState.CurrentAuditForm = null;
            _currentUserState.ClearSavedAudit();
        }

        /// <summary>
        /// Logouts the user asynchronous.
        /// </summary>
        /// <returns></returns>
        private async Task LogoutUserAsync()
        {
            // Only a Success result from the OAuth logout continues; any other result leaves the
            // user on this page.
            if (await _ioAuthService.LogoutAsync() == Success)
            {
                var message = string.Empty;
                if (OfflineQueue.SharedInstance.ReportsCount > 0)
                {
                    message = string.Format(" {0} report(s) are yet to be uploaded",
                        OfflineQueue.SharedInstance.ReportsCount);
                }

                using (var progress = GetUserDialogService().Loading(SafetyProduct.Resources.LocalizationStrings.LogoutLoading))
                {
                    // Remove all the stored user data when logout is successful
                    (Xamarin.Forms.Application.Current as App)?.EraseUserData();

                    // The navigation is posted to the main thread and not awaited, so the loading
                    // dialog can be dismissed before the pop and push run.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await ClearNavigationStackAsync();
                        await Navigation.PushAsync(new LogInPage());
                    });
                }
            }
        }

        /// <summary>
        /// Clears the navigation stack.
        /// </summary>
        /// <returns></returns>
        private async Task ClearNavigationStackAsync()
        {
            // Pops to the root of the current navigation stack, and the login page is then pushed
            // on top of that root.
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Saves and submit audit async
        /// </summary>
        /// <returns></returns>
        private async Task SaveAndSubmitAsync()
        {
            ResponseObject response = null;
            // Submit runs Validate(true), the full rule set. A failed validation does nothing
            // beyond showing its alert.
            if (await Validate(true))
            {
                bool isSuccessful;
                var progress = GetUserDialogService().Loading(LocalizationStrings.Loading);
                try
                {
                    CompleteForm();
                    
                    var questions = _questionViewModels.Select(t => t.Question).ToList();
                    var failResults = _questionViewModels.Select(t => t.FailResult).ToList();
                    var scores = _questionViewModels.Select(t => t.OneToFiveScoreItem?.ScoreItemFullModel).ToList();

                    // Offline, the request is queued with the submit flag set, the local copy is
                    // cleared, and the submit counts as successful.
                    if (WebServices.HasNetworkConnection())
                    {
                        // Submit request if connection exists
                        response = await WebServices.SubmitAuditFormAsync(AuditForm, questions, failResults, 
                            scores);
                        isSuccessful = response.IsSuccessful;
                    }
                    else
                    {
                        // Save request send later if no connection
                        OfflineQueue.SharedInstance.EnqueueAudition(AuditForm, questions, failResults, 
                            scores, true);
                        await ShowErrorAlertAsync(LocalizationStrings.AuditionOfflineUploadWarning, LocalizationStrings.Warning);
                        ClearedSavedLocallyFormState();
                        isSuccessful = true;
                    }
                }
                finally
                {
                    progress?.Dispose();
                }

                // The same failure handling as in SaveAsync applies here; response stays null on
                // the offline path.
                if (!isSuccessful && response?.ExceptionCode == 6)
                {
                    await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings
                        .NoLongerActiveAccount, SafetyProduct.Resources.LocalizationStrings.Error);
                    await LogoutUserAsync();
                }
                else if (!isSuccessful)
                {
                    await ShowErrorAlertAsync(response?.ErrorMessage, response?.Error);
                }

                // A successful submit deletes the saved copy from the repository, clears shared
                // state and leaves the page. After an online failure neither the saved copy nor
                // the shared state is touched.
                if (isSuccessful)
                {
                    AuditFormRepository.SharedInstance.DeleteSavedAudition(AuditForm);
                    ClearedSavedLocallyFormState();
                    await Navigation.PopAsync();
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows one alert and returns false.
        /// The helpers return bool?: null means no objection so the next check runs, and false
        /// stops with that result. With requireAllQuestions false (save) only on-save rules apply;
        /// with true (submit) on-submit rules and extra completeness checks are added.
        /// </summary>
        private async Task<bool> Validate(bool requireAllQuestions)
        {
            // Standard forms need a facility, a location and, for an 'Other' location, free text.
            // Asset forms need a selected asset.
            if (AuditForm.AuditFormType == EAuditFormTypes.Standard)
            {
                if (SelectedFacility == null)
                {
                    await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.FacilityRequiredWarning,
                        SafetyProduct.Resources.LocalizationStrings.Warning);
                    return false;
                }

                if (SelectedLocation == null)
                {
                    await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.LocationRequiredWarning,
                        SafetyProduct.Resources.LocalizationStrings.Warning);
                    return false;
                }

                if (IsOtherLocationEntryVisible && string.IsNullOrWhiteSpace(OtherLocation))
                {
                    await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.OtherLocationRequired,
                        SafetyProduct.Resources.LocalizationStrings.Warning);
                    return false;
                }
            }
            else
            {
                if (AuditForm.AuditFormType == EAuditFormTypes.Asset)
                {
                    if (SelectedAsset == null)
                    {
                        await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.AssetShouldBeSelected,
                            SafetyProduct.Resources.LocalizationStrings.Warning);
                        return false;
                    }
                }
            }
    
            // A question fails unit validation when IsValidUnits is false and it holds a decimal
            // or integer answer; unanswered number fields are not flagged here. The alert title is
            // singular for one question and plural otherwise.
            var wrongQuestions = _questionViewModels.Where(t =>
                (!t.Question.IsValidUnits && t.Question.DecimalResponse != null) ||
                (!t.Question.IsValidUnits && t.Question.IntResponse != null));

            if (wrongQuestions != null && wrongQuestions.Count() > 0)
            {
                string textWrong = wrongQuestions.Count() == 1
                    ? SafetyProduct.Resources.LocalizationStrings.IsntValidValueOne
                    : SafetyProduct.Resources.LocalizationStrings.IsntValidValuePlural;
                await ShowValidationAlertAsync(wrongQuestions, textWrong);
                return false;
            }

            if (requireAllQuestions)
            {
                // On submit only, an unanswered choosing or yes/no question, or a checked 'Other'
                // option without text in a check, weather or soil question, fails with one general
                // message.
                var choosingNotAnswered = _questionViewModels.Any(t =>
                    t.Question.AnswerType == FormatTypes.CHOOSING && t.Question.AuditAnswer == AuditAnswer.None);
                var yesNoNotAnswered = _questionViewModels.Any(t =>
                    (t.Question.SubCategoryType == EAuditSubCategoryType.YesNo ||
                     t.Question.SubCategoryType == EAuditSubCategoryType.YesNoWithAdditionalText) &&
                    t.Question.BoolResponse == null);
                bool isOther = _questionViewModels.Any(t =>
                    (t.Question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone ||
                    t.Question.SubCategoryType == EAuditSubCategoryType.Weather ||
                    t.Question.SubCategoryType == EAuditSubCategoryType.SoilConditions) &&
                    t.Question.AnswerType == FormatTypes.BOOL &&
                    (t.Question.BoolResponse == true) &&
                    t.Question.IsOther &&
                    string.IsNullOrWhiteSpace(t.Question.StringResponse));
                // True only when every question in the form is a bool check-with-none question
                // that is unchecked or unanswered, so a form with any other question never trips
                // it. On an empty question list All returns true.
                var isNoneWithOutAnotherPoint = _questionViewModels.All(t =>
                    (t.Question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone) &&
                    t.Question.AnswerType == FormatTypes.BOOL &&
                    (t.Question.BoolResponse == false || t.Question.BoolResponse == null));

                if (choosingNotAnswered ||
                    yesNoNotAnswered ||
                    isOther || isNoneWithOutAnotherPoint)
                {
                    await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.AllQuestionsRequriedWarning,
                        SafetyProduct.Resources.LocalizationStrings.Warning);
                    return false;
                }

                // Signatures and score items are checked only on submit. The `is var x &&
                // x.HasValue` pattern returns the helper's result only when it is not null.
                if (await ValidatePersonnelSignatureAsync() is var personnelSignature  && personnelSignature.HasValue)
                {
                    return personnelSignature.Value;
                }

                if (await ValidateScoreViewModeAsync() is var scoreViewModelValidation && scoreViewModelValidation.HasValue)
                {
                    return scoreViewModelValidation.Value;
                }
            }

            // This other-text check also runs on save, with its own message. On submit, the
            // earlier general check has already caught the same questions.
            if (_questionViewModels.Any(t =>
                (t.Question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone ||
                t.Question.SubCategoryType == EAuditSubCategoryType.Weather ||
                t.Question.SubCategoryType == EAuditSubCategoryType.SoilConditions) &&
                t.Question.AnswerType == FormatTypes.BOOL &&
                (t.Question.BoolResponse == true) &&
                t.Question.IsOther &&
                string.IsNullOrWhiteSpace(t.Question.StringResponse)))
            {
                await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.OtherIsRequiried,
                    SafetyProduct.Resources.LocalizationStrings.Warning);
                return false;
            }
            
            // The remaining helpers run in both modes, each choosing its save or submit variant
            // from requireAllQuestions. ValidatePhotoListRulesAsync can upload images, and since
            // it comes after the personnel and employee checks, no upload happens when those
            // checks fail.
            if (await ValidatePhoneInPersonnelSignatureAsync() is var phoneSignature && phoneSignature.HasValue)
            {
               return phoneSignature.Value;
            }
            
            if (await ValidatePersonnelAssignmentRulesAsync(requireAllQuestions) is var personnelSignatureRules && personnelSignatureRules.HasValue)
            {
                return personnelSignatureRules.Value;
            }
            
            if (await ValidateEmployeeListAsync() is var employeLists && employeLists.HasValue)
            {
                return employeLists.Value;
            }
            
            if (await ValidatePhotoListRulesAsync(requireAllQuestions) is var phototList && phototList.HasValue)
            {
                return phototList.Value;
            }

            if (await ValidatePhoneWithCountryCodeControlAsync(requireAllQuestions) is var phoneControl && phoneControl.HasValue)
            {
                return phoneControl.Value;
            }

            if (await ValidatestringVithRegexAsync(requireAllQuestions) is var regExp && regExp.HasValue)
            {
                return regExp.Value;
            }

            if (await ValidateTimeControlAsync(requireAllQuestions) is var timeValidation && timeValidation.HasValue)
            {
                return timeValidation.Value;
            }
            
            if (await ValidateDecimalRequiriedControlAsync(requireAllQuestions) is var decimalValidation && decimalValidation.HasValue)
            {
                return decimalValidation.Value;
            }
            
            if (await ValidateIntControlRequiriedAsync(requireAllQuestions) is var intValidation && intValidation.HasValue)
            {
                return intValidation.Value;
            }
            
            if (await ValidateFormattedBoolOtherAsync() is var formattedBool && formattedBool.HasValue)
            {
                return formattedBool.Value;
            }
            
            if (await ValidateFormattedBoolReqAsync(requireAllQuestions) is var formattedBoolRequiried && formattedBoolRequiried.HasValue)
            {
                return formattedBoolRequiried.Value;
            }
            
            if (await ValidateDateAsync(requireAllQuestions) is var dateValidation && dateValidation.HasValue)
            {
                return dateValidation.Value;
            }

            // Multi-asset checks come last: first an empty tracking id, then duplicate tracking
            // ids listed with commas. Example: ids A, B, A give the duplicate error followed by ":
            // A".
            if (ValidateAssetFormEmptyTrackingId())
            {
                await ShowErrorAlertAsync(LocalizationStrings.SerialNumberRequired, LocalizationStrings.Warning);
                return false;
            }

            var duplicates = ValidateAssetFormDuplicates();
            if (duplicates != null && duplicates.Any())
            {
                await ShowErrorAlertAsync(LocalizationStrings.DuplicateAssetError + ": " + string.Join(',', duplicates)
                    , LocalizationStrings.Warning);
                return false;
            }

            return true;
        }

        public async Task ShowValidationAlertAsync(IEnumerable<AuditQuestionViewModel> wrongQuestions,
            string titleText)
        {
            // Builds one bullet line per question, followed by its AlertValidationText in
            // parentheses when present, and appends " :" to the title. Example: "Depth" with text
            // "0-10" and "Width" with none give "* Depth \n(0-10) \n* Width \n".
            var text = new StringBuilder();

            foreach (var question in wrongQuestions)
            {
                text.Append("* " + question.QuestionText + " \n");
                if (!string.IsNullOrEmpty(question.Question.AlertValidationText))
                {
                    text.Append("(" + question.Question.AlertValidationText + ") \n");
                }
            }

            await ShowErrorAlertAsync(text.ToString(), titleText + " :");
        }
        private async Task<bool?> ValidateFormattedBoolReqAsync(bool requireAllQuestions)
        {
            // A formatted bool counts as missing unless BoolResponse is true, so both false and
            // unanswered fail. The first query covers IsRequiredOnSave on save and the second
            // IsRequiredOnSubmit on submit; because requireAllQuestions sits inside each
            // predicate, the other query matches nothing.
            var formattedBoolRequired = _questionViewModels.Where(t =>
                (t.Question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer) &&
                t.Question.AnswerType == FormatTypes.BOOL && t.Question.BoolResponse != true &&
                t.Question.AnswerTypeModelForValidation?.IsRequiredOnSave == true && !requireAllQuestions);

            if (formattedBoolRequired != null && formattedBoolRequired.Any())
            {
                await ShowValidationAlertAsync(formattedBoolRequired,
                    SafetyProduct.Resources.LocalizationStrings.FieldsRequired);

                return false;
            }

            var fornattedBoolrequiredOnSave = _questionViewModels.Where(t =>
                (t.Question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer) &&
                t.Question.AnswerType == FormatTypes.BOOL && t.Question.BoolResponse != true &&
                t.Question.AnswerTypeModelForValidation?.IsRequiredOnSubmit == true && requireAllQuestions);
            if (fornattedBoolrequiredOnSave != null && fornattedBoolrequiredOnSave.Any())
            {
                await ShowValidationAlertAsync(fornattedBoolrequiredOnSave,
                    SafetyProduct.Resources.LocalizationStrings.FieldsRequired);

                return false;
            }

            return null;
        }
        
        private async Task<bool?> ValidateDateAsync(bool requireAllQuestions)
        {
            // The same save and submit split applies to formatted date questions without a
            // DateResponse. Each Any test is repeated as a Where to collect the questions listed
            // in the alert.
            if (!requireAllQuestions &&
                _questionViewModels.Any(q =>
                    q.Question.AnswerType == FormatTypes.DATE &&
                    q.Question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer &&
                    (!q.Question.DateResponse.HasValue && q.Question.AnswerTypeModelForValidation.IsRequiredOnSave)))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == FormatTypes.DATE &&
                    q.Question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer &&
                    (!q.Question.DateResponse.HasValue && q.Question.AnswerTypeModelForValidation.IsRequiredOnSave));

                await
                    ShowValidationAlertAsync(wrongDateQuestion,
                        SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            if (requireAllQuestions && _questionViewModels.Any(q =>
                    q.Question.AnswerType == FormatTypes.DATE &&
                    q.Question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer &&
                    (!q.Question.DateResponse.HasValue && q.Question.AnswerTypeModelForValidation.IsRequiredOnSubmit)))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == FormatTypes.DATE &&
                    q.Question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer &&
                    (!q.Question.DateResponse.HasValue && q.Question.AnswerTypeModelForValidation
                         .IsRequiredOnSubmit));

                await
                    ShowValidationAlertAsync(wrongDateQuestion,
                        SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            return null;
        }
        private async Task<bool?> ValidateFormattedBoolOtherAsync()
        {
            // Runs in both modes: any checked 'Other' option among formatted, weather or soil bool
            // questions needs text in StringResponse.
            var formattedBoolOther = _questionViewModels.Where(t =>
                (t.Question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer ||
                 t.Question.SubCategoryType == EAuditSubCategoryType.Weather ||
                 t.Question.SubCategoryType == EAuditSubCategoryType.SoilConditions) &&
                t.Question.AnswerType == FormatTypes.BOOL &&
                (t.Question.BoolResponse == true) &&
                t.Question.IsOther &&
                string.IsNullOrWhiteSpace(t.Question.StringResponse));

            if (formattedBoolOther != null && formattedBoolOther.Count() > 0)
            {
                await ShowValidationAlertAsync(formattedBoolOther,
                    SafetyProduct.Resources.LocalizationStrings.PleaseSpecifyOther);
                return false;
            }

            return null;
        }
        
        private async Task<bool?> ValidateIntControlRequiriedAsync(bool requireAllQuestions)
        {
            // Both branches require requireAllQuestions, so no integer check runs on save. On
            // submit, a missing IntResponse fails when the question is required on submit, and
            // then when it is required on save.
            if (requireAllQuestions && _questionViewModels.Any(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.INTEGER &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (q.Question.IntResponse == null && q.Question.AnswerTypeModelForValidation.IsRequiredOnSubmit)))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.INTEGER &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (q.Question.IntResponse == null && q.Question.AnswerTypeModelForValidation.IsRequiredOnSubmit));

                await
                    ShowValidationAlertAsync(wrongDateQuestion,
                        SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            if (requireAllQuestions && _questionViewModels.Any(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.INTEGER &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (q.Question.IntResponse == null && q.Question.AnswerTypeModelForValidation.IsRequiredOnSave)))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.INTEGER &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (q.Question.IntResponse == null && q.Question.AnswerTypeModelForValidation.IsRequiredOnSave));

                await
                    ShowValidationAlertAsync(wrongDateQuestion,
                        SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            return null;
        }
        
        private async Task<bool?> ValidateDecimalRequiriedControlAsync(bool requireAllQuestions)
        {
            // Same structure as the integer checks: nothing runs on save, and on submit a missing
            // DecimalResponse fails when the question is required on submit or on save.
            if (requireAllQuestions && _questionViewModels.Any(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.DECIMAL &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (q.Question.DecimalResponse == null &&
                     q.Question.AnswerTypeModelForValidation.IsRequiredOnSubmit)))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.DECIMAL &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (q.Question.DecimalResponse == null &&
                     q.Question.AnswerTypeModelForValidation.IsRequiredOnSubmit));

                await
                    ShowValidationAlertAsync(wrongDateQuestion,
                        SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            if (requireAllQuestions && _questionViewModels.Any(q =>
                q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.DECIMAL &&
                q.Question.SubCategoryType == SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                (q.Question.DecimalResponse == null && q.Question.AnswerTypeModelForValidation.IsRequiredOnSave)))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.DECIMAL &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (q.Question.DecimalResponse == null && q.Question
                         .AnswerTypeModelForValidation.IsRequiredOnSave));

                await
                    ShowValidationAlertAsync(wrongDateQuestion,
                        SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            return null;
        }
        
        private async Task<bool?> ValidateTimeControlAsync(bool requireAllQuestions)
        {
            // Same structure again, but based on IsValidTime, so on submit an entered but invalid
            // time also counts as missing for a required question.
            if (requireAllQuestions && _questionViewModels.Any(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.TIME &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (!q.Question.IsValidTime &&
                     q.Question.AnswerTypeModelForValidation.IsRequiredOnSubmit)))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.TIME &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (!q.Question.IsValidTime && q.Question.AnswerTypeModelForValidation.IsRequiredOnSubmit));

                await
                    ShowValidationAlertAsync(wrongDateQuestion,
                        SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            if (requireAllQuestions && _questionViewModels.Any(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.TIME &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (!q.Question.IsValidTime && q.Question.AnswerTypeModelForValidation.IsRequiredOnSave)))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.TIME &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    (!q.Question.IsValidTime && q.Question.AnswerTypeModelForValidation.IsRequiredOnSave));

                await
                    ShowValidationAlertAsync(wrongDateQuestion,
                        SafetyProduct.Resources.LocalizationStrings.FieldsRequired);

                return false;
            }

            return null;
        }
        
        private async Task<bool?> ValidatestringVithRegexAsync(bool requireAllQuestions)
        {
            // A non-empty string that fails IsValidText is rejected in both modes before any
            // required check, so a badly formatted answer is reported even on save. After that, an
            // empty answer fails on submit when required on submit, and on save when required on
            // save.
            var regexWrong = _questionViewModels.Where(q => q.Question.AnswerType ==
                                                            SafetyProduct.Legacy.Data.Enums.FormatTypes.STRING &&
                                                            q.Question.SubCategoryType ==
                                                            SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType
                                                                .FormattedAnswer &&
                                                            !string.IsNullOrWhiteSpace(q.Question.StringResponse) &&
                                                            !q.Question.IsValidText);
            if (regexWrong != null && regexWrong.Any())
            {
                await
                    ShowValidationAlertAsync(regexWrong, SafetyProduct.Resources.LocalizationStrings.IncorrectData);
                return false;
            }

            if (requireAllQuestions && _questionViewModels.Any(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.STRING &&
                    q.Question.SubCategoryType == SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    string.IsNullOrWhiteSpace(q.Question.StringResponse) && q.Question.AnswerTypeModelForValidation
                        .IsRequiredOnSubmit))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.STRING &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    string.IsNullOrWhiteSpace(q.Question.StringResponse) && q.Question.AnswerTypeModelForValidation
                        .IsRequiredOnSubmit);

                await ShowValidationAlertAsync(wrongDateQuestion,
                    SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            if (!requireAllQuestions && _questionViewModels.Any(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.STRING &&
                    q.Question.SubCategoryType == SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    string.IsNullOrWhiteSpace(q.Question.StringResponse) && q.Question.AnswerTypeModelForValidation
                        .IsRequiredOnSave))
            {
                var wrongDateQuestion = _questionViewModels.Where(q =>
                    q.Question.AnswerType == SafetyProduct.Legacy.Data.Enums.FormatTypes.STRING &&
                    q.Question.SubCategoryType ==
                    SafetyProduct.Legacy.Data.Audit.EAuditSubCategoryType.FormattedAnswer &&
                    string.IsNullOrWhiteSpace(q.Question.StringResponse) && q.Question.AnswerTypeModelForValidation
                        .IsRequiredOnSave);

                await ShowValidationAlertAsync(wrongDateQuestion,
                    SafetyProduct.Resources.LocalizationStrings.FieldsRequired);
                return false;
            }

            return null;
        }
        
        private async Task<bool?> ValidatePhoneWithCountryCodeControlAsync(bool requireAllQuestions)
        {
            // A non-empty phone that is not valid fails in both modes, with each question listed.
            // An empty phone fails with one general message when required in the current mode. The
            // ?. on AnswerTypeModelForValidation makes a missing model count as not required.
            var phoneIncorrect = _questionViewModels.Where(t =>
                t.PhoneWithCountriesViewModel != null &&
                !t.PhoneWithCountriesViewModel.IsValidPhoneNumber &&
                !string.IsNullOrWhiteSpace(t.PhoneWithCountriesViewModel.Phone));
            
            if (phoneIncorrect != null && phoneIncorrect.Any())
            {
                await ShowValidationAlertAsync(phoneIncorrect,
                    SafetyProduct.Resources.LocalizationStrings.IncorrectPhone);
                return false;
            }

            if (requireAllQuestions && _questionViewModels.Any(t =>
                    t.PhoneWithCountriesViewModel != null &&
                    t.Question.AnswerTypeModelForValidation?.IsRequiredOnSubmit == true &&
                    string.IsNullOrWhiteSpace(t.PhoneWithCountriesViewModel.Phone)) ||
                !requireAllQuestions && _questionViewModels.Any(t =>
                    t.PhoneWithCountriesViewModel != null &&
                    t.Question.AnswerTypeModelForValidation?.IsRequiredOnSave == true &&
                    string.IsNullOrWhiteSpace(t.PhoneWithCountriesViewModel.Phone)))
            {
                await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.PhoneRequired,
                    SafetyProduct.Resources.LocalizationStrings.Warning);
                return false;
            }

            return null;
        }
        
        private async Task<bool?> ValidateScoreViewModeAsync()
        {
            // Submit only: every score item must have a ScoreId other than null and 0.
            if (_questionViewModels.Any(t =>
                t.OneToFiveScoreItem != null &&
                (t.OneToFiveScoreItem.ScoreItemFullModel.ScoreId == null ||
                 t.OneToFiveScoreItem.ScoreItemFullModel.ScoreId == 0)))
            {
                await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.FillScoresForSubmit,
                    SafetyProduct.Resources.LocalizationStrings.Warning);
                return false;
            }
            return null;
        }
        
        private async Task<bool?> ValidateEmployeeListAsync()
        {
            // Runs in both modes. An employee list with no rows fails first, then any row without
            // a SelectedEmployee; lists whose collection is null are skipped.
            if (_questionViewModels.Any(t => t.MultyEmployeeListVM != null))
            {
                if (_questionViewModels.Any(t =>
                    t.MultyEmployeeListVM?.EmployeeCollection != null &&
                    t.MultyEmployeeListVM?.EmployeeCollection.Count == 0))
                {
                    await ShowErrorAlertAsync(
                        SafetyProduct.Resources.LocalizationStrings.YouMustSelectOneEmployee,
                        SafetyProduct.Resources.LocalizationStrings.Warning);
                    return false;
                }

                if (_questionViewModels.Any(t => t.MultyEmployeeListVM?.EmployeeCollection != null &&
                                                 t.MultyEmployeeListVM?.EmployeeCollection.FirstOrDefault(e =>
                                                     e.SelectedEmployee == null) != null))
                {
                    await ShowErrorAlertAsync(
                        SafetyProduct.Resources.LocalizationStrings.FillEmployeesAlert,
                        SafetyProduct.Resources.LocalizationStrings.Warning);
                    return false;
                }
            }
            return null;
        }


        private async Task<bool?> ValidatePersonnelSignatureAsync()
        {
            if (_questionViewModels.Any(t => t.SignatureViewModel != null))
            {
                // Submit only: every signature needs an image, either Base64Signature or
                // SignatureFileUrl, and an employee. The loop then stops at the first signature,
                // in question order, whose phone is invalid: a non-empty phone gets the format
                // message naming PrintNameText, and an empty one gets the required-field message.
                if (_questionViewModels.Any(t => (t.SignatureViewModel != null &&
                        t.SignatureViewModel.Base64Signature == null &&
                        string.IsNullOrEmpty(t.SignatureViewModel.SignatureFileUrl)) ||
                    (t.SignatureViewModel != null && t.SignatureViewModel.SelectedEmployee == null))
                )
                {
                    await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.EmployeeAndSignatureSubmitAlert,
                        SafetyProduct.Resources.LocalizationStrings.Warning);
                    return false;
                }

                foreach (var item in _questionViewModels)
                {
                    if (item.SignatureViewModel != null && !item.SignatureViewModel.IsValidPhoneNumber &&
                        !string.IsNullOrWhiteSpace(item.SignatureViewModel.PhoneNumber))
                    {
                        await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.PhoneIsInIncorrectFormat +
                                                 "\n'" + item.SignatureViewModel.PrintNameText + " (" +
                                                 SafetyProduct.Resources.LocalizationStrings.PhoneSharp + ")'. ",
                            SafetyProduct.Resources.LocalizationStrings.Warning);
                        return false;
                    }

                    if (item.SignatureViewModel != null && !item.SignatureViewModel.IsValidPhoneNumber && 
                        string.IsNullOrWhiteSpace(item.SignatureViewModel.PhoneNumber))
                    {
                        await ShowErrorAlertAsync(String.Format(SafetyProduct.Resources.LocalizationStrings.SpecificFieldRequired,
                            item.SignatureViewModel.PrintNameText + " (" +
                            SafetyProduct.Resources.LocalizationStrings.PhoneSharp + ")"),
                            SafetyProduct.Resources.LocalizationStrings.Warning);
                        return false;
                    }
                }
            }
            return null;
        }
        
        private async Task<bool?> ValidatePhoneInPersonnelSignatureAsync()
        {
            // Runs in both modes: any signature with a non-empty phone that IsValidPhoneNumber
            // rejects.
            if (_questionViewModels.Any(t => t.SignatureViewModel != null &&
                    !string.IsNullOrEmpty(t.SignatureViewModel.PhoneNumber) && !t.SignatureViewModel.IsValidPhoneNumber))
            {
                await ShowErrorAlertAsync(SafetyProduct.Resources.LocalizationStrings.PhoneIsInIncorrectFormat
                    , SafetyProduct.Resources.LocalizationStrings.Warning);
                return false;
            }
            return null;
        }
        
        private async Task<bool?> ValidatePhotoListRulesAsync(bool requireAllQuestions)
        {
            // Runs only when some question has a ProductPhotoListVM, but it walks each question's
            // PhotoCollection. Online, each photo with a Base64Image and no positive ImageId is
            // uploaded under a loading dialog and gets the returned id cast to int. This upload
            // happens on save too.
            if (_questionViewModels.Any(t => t.ProductPhotoListVM != null))
            {
                string alertText = string.Empty;
                foreach (var item in _questionViewModels)
                {
                    // upload all images in the question
                    if (WebServices.HasNetworkConnection() && item.PhotoCollection != null)
                    {
                        // The connection is checked again for each question, so once it is lost,
                        // later questions are not uploaded.
                        for (int i = 0; i < item.PhotoCollection.Count; i++)
                        {
                            if (item.PhotoCollection[i] != null &&
                                !string.IsNullOrEmpty(item.PhotoCollection[i].Base64Image) &&
                                (item.PhotoCollection[i].ImageId == null || item.PhotoCollection[i].ImageId <= 0))
                            {
                                var data = new PhotoData()
                                {
                                    ImageURI = item.PhotoCollection[i]?.FileUrl,
                                    ImageDescription = string.Empty
                                };
                                using (UserDialogs.Instance.Loading(SafetyProduct.Resources.LocalizationStrings.UploadingImage))
                                {
                                    item.PhotoCollection[i].ImageId =
                                        (int) await WebServices.UploadAuditImageAsync(data,
                                            item.PhotoCollection[i].Base64Image);
                                }
                            }
                        }
                    }

                    OneProductPhotoViewModel oneProductPhotoUnselect = null;

                    // On submit, a photo counts as missing when it is not skipped and has a blank
                    // SkipReasonText. Online it must also lack an ImageId (null or 0); offline it
                    // must lack both Base64Image and FileUrl.
                    if (requireAllQuestions && item.PhotoCollection != null)
                    {
                        if (WebServices.HasNetworkConnection())
                        {
                            oneProductPhotoUnselect = item.PhotoCollection.FirstOrDefault(pa =>
                                pa != null && (pa.ImageId == null || pa.ImageId == 0) && !pa.IsSkipped &&
                                string.IsNullOrWhiteSpace(pa.SkipReasonText));
                        }
                        else // No internet connection
                        {
                            oneProductPhotoUnselect = item.PhotoCollection.FirstOrDefault(pa =>
                                pa != null &&
                                string.IsNullOrEmpty(pa.Base64Image) &&
                                string.IsNullOrEmpty(pa.FileUrl) &&
                                (!pa.IsSkipped &&
                                 string.IsNullOrWhiteSpace(pa.SkipReasonText)));
                        }

                        alertText = SafetyProduct.Resources.LocalizationStrings.PhotoQuestionAlert;
                    }

                    // The alert names the question text and the missing photo's title. On save,
                    // oneProductPhotoUnselect stays null, so nothing is reported.
                    if (oneProductPhotoUnselect != null)
                    {
                        await ShowErrorAlertAsync(alertText + ": *" + item.Question.Text +
                                                  " (" + oneProductPhotoUnselect.ImageTitle + ")",
                            SafetyProduct.Resources.LocalizationStrings.Warning);
                        return false;
                    }
                }
        }
            return null;
        }
        private async Task<bool?> ValidatePersonnelAssignmentRulesAsync(bool requireAllQuestions)
        {
            // On submit, an entry fails without a first signature (Base64FirstSignature null and
            // FirstFileUrl empty) or without an employee. On save, it fails without an employee or
            // with a blank AssignedTask. An empty list asks the user to confirm a report with no
            // crew: No returns false, and Yes moves on to the next question.
            if (_questionViewModels.Any(t => t.PersonnelAssignmentListVM != null))
            {
                string alertText = string.Empty;
                foreach (var item in _questionViewModels)
                {
                    // Personnel Assignment Validation
                    PersonnelAssignmentListViewModel onePersonnelUnassigned = null;
                    if (requireAllQuestions && item.PersonnelAssignmentListVM != null)
                    {
                        onePersonnelUnassigned = item.PersonnelAssignmentListVM.FirstOrDefault(pa =>
                            (pa.Base64FirstSignature == null &&
                             string.IsNullOrEmpty(pa.FirstFileUrl)) || pa.SelectedEmployee == null);
                        alertText = SafetyProduct.Resources.LocalizationStrings
                            .PersonnelAssignmentSubmitAlert;
                        
                        if (item.PersonnelAssignmentListVM.Count == 0 &&
                            !await ShowConfirmAsync(SafetyProduct.Resources.LocalizationStrings
                                .NoCrewReportAlertQuestion,
                                SafetyProduct.Resources.LocalizationStrings.Yes,
                                SafetyProduct.Resources.LocalizationStrings.No,
                                SafetyProduct.Resources.LocalizationStrings.Warning))
                        {
                            return false;
                        }
                    }
                    else if (!requireAllQuestions && item.PersonnelAssignmentListVM != null)
                    {
                        onePersonnelUnassigned = item.PersonnelAssignmentListVM.FirstOrDefault(pa =>
                            (string.IsNullOrWhiteSpace(pa.AssignedTask) || pa.SelectedEmployee == null));
                        alertText = SafetyProduct.Resources.LocalizationStrings
                            .EmployeeAndSignatureSavingAlert;
                        
                        if (item.PersonnelAssignmentListVM.Count == 0)
                        {
                            if (!await ShowConfirmAsync(SafetyProduct.Resources.LocalizationStrings
                                .NoCrewReportAlertQuestion,
                                SafetyProduct.Resources.LocalizationStrings.Yes,
                                SafetyProduct.Resources.LocalizationStrings.No,
                                SafetyProduct.Resources.LocalizationStrings.Warning))
                            {
                                return false;
                            }
                        }
                    }

                    // Questions are checked in order, and the first one with a failing entry stops
                    // validation.
                    if (onePersonnelUnassigned != null)
                    {
                        await ShowErrorAlertAsync(alertText,
                            SafetyProduct.Resources.LocalizationStrings.Warning);
                        return false;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Unselects the all except none.
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        public void UnselectAllExceptNone(long categoryId)
        {
            // When the category's None option is checked, unchecks every other checked
            // check-with-none question in that category. Nothing changes while None is unchecked.
            var noneQuestion = _questionViewModels.FirstOrDefault(q =>
                q.Question.IsNone && q.Question.BoolResponse == true && q.Question.CategoryID == categoryId);
            if (noneQuestion != null)
            {
                foreach (var question in _questionViewModels)
                {
                    if (_questionViewModels.FirstOrDefault(q =>
                        q.Question.IsNone && q.Question.CategoryID == categoryId) != null)
                    {
                        if (!question.Question.IsNone && question.Question.BoolResponse == true && question.Question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone && question.Question.CategoryID == categoryId)
                        {
                            question.Question.BoolResponse = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Uns the select none.
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        public void UnselectNone(long categoryId)
        {
            // When the category's None option is checked, unchecks None itself, provided it is a
            // check-with-none question. The other options keep their state.
            var noneQuestion = _questionViewModels.FirstOrDefault(q =>
                q.Question.IsNone && q.Question.BoolResponse == true && q.Question.CategoryID == categoryId);
            if (noneQuestion != null)
            {
                foreach (var question in _questionViewModels)
                {
                    if (_questionViewModels.FirstOrDefault(q =>
                            q.Question.IsNone && q.Question.CategoryID == categoryId) != null &&
                        question.Question.IsNone)
                    {
                        if (question.Question.BoolResponse == true &&
                            question.Question.SubCategoryType ==
                            EAuditSubCategoryType.CheckQuestionsWithNone &&
                            question.Question.CategoryID == categoryId)
                        {
                            question.Question.BoolResponse = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects all pass for category.
        /// </summary>
        /// <param name="categoryID">The category identifier.</param>
        private void SelectAllPassForCategory(int categoryID)
        {
            SelectAllForCategory(categoryID, AuditAnswer.Pass);
        }

        /// <summary>
        /// Selects all fail for category.
        /// </summary>
        /// <param name="categoryID">The category identifier.</param>
        private void SelectAllFailForCategory(int categoryID)
        {
            SelectAllForCategory(categoryID, AuditAnswer.Fail);
        }

        /// <summary>
        /// Selects all na for category.
        /// </summary>
        /// <param name="categoryID">The category identifier.</param>
        private void SelectAllNAForCategory(int categoryID)
        {
            SelectAllForCategory(categoryID, AuditAnswer.NA);
        }

        /// <summary>
        /// Selects all for category.
        /// </summary>
        /// <param name="categoryID">The category identifier.</param>
        /// <param name="answer">The answer.</param>
        private void SelectAllForCategory(int categoryID, AuditAnswer answer)
        {
            // Matches on Question.Category.ID and skips select-all rows. Each remaining question's
            // own answer command is executed rather than setting AuditAnswer directly.
            var qs = _questionViewModels.Where(i => i.Question.Category.ID == categoryID);
            foreach (var question in qs)
            {
                if (!question.IsSelectAll)
                {
                    question.AuditQuestionAnswerCommand.Execute(answer);
                }
            }
        }

        private async Task OnOpenAssetPickerAync()
        {
            // Opens the searchable asset picker over AssetsList; a null result keeps the current
            // asset. Whenever an asset is then selected, including after a cancelled pick, its
            // attributes are fetched by id when online and stored on the asset. Offline, an alert
            // is shown and the attributes loaded earlier stay.
            var pickerConfigurationModel = new PickerConfigurationModel<AssetModelRmt>
            {
                EnableSearch = true,
                Items = AssetsList,
                DisplayNameSelector = m => m.ToString(),
                IsVisibleFilter = true,
            };

            var navigationParams = new NavigationParameters
            {
                {"AssetModelRmt", pickerConfigurationModel}
            };

            var result = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<AssetModelRmt>,
                AssetModelRmt>
                (navigationParams);

            SelectedAsset = result ?? SelectedAsset;
            if (SelectedAsset == null)
            {
                return;
            }

            using (GetUserDialogService().Loading(LocalizationStrings.Loading))
            {
                if (!WebServices.HasNetworkConnection())
                {
                    await UserDialogs.Instance.AlertAsync(LocalizationStrings.NoInternet,
                        LocalizationStrings.Warning);
                    return;
                }

                List<AssetAttributeDataApiModel> attributes =
                    await _assetService.GetAssetAttributeByIdAsync(SelectedAsset.ID);
                SelectedAsset.AssetAttributeDataModels = attributes;
                RaisePropertyChanged(nameof(SelectedAsset));
            }
        }

        private async Task OnSelectlocationCommandAsync()
        {
            // Does nothing until a facility is chosen. The picker lists Locations for the shared
            // facility id, and cancelling keeps the previous location. Setting LocationText only
            // raises PropertyChanged, since its getter derives from SelectedLocation.
            if (SelectedFacility != null)
            {
                var pickerConfigurationModel = new PickerConfigurationModel<LocationResponse>
                {
                    EnableSearch = true,
                    Items = Locations,
                    DisplayNameSelector = m => m.ToString(),
                };

                var navigationParams = new NavigationParameters
                {
                    {"LocationResponse", pickerConfigurationModel}
                };

                var result = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<LocationResponse>,
                    LocationResponse>
                    (navigationParams);

                SelectedLocation = result ?? SelectedLocation;

                if (SelectedLocation != null)
                {
                    LocationText = SelectedLocation.Name;
                }
                else
                {
                    LocationText = SafetyProduct.Resources.LocalizationStrings.SelectLocation;
                }
            }
        }


        private async Task OnSelectFacilityCommandAync()
        {
            // Facility, location and other-location text are cleared before the picker opens. A
            // cancelled pick therefore leaves no facility selected instead of restoring the old
            // one, because result ?? SelectedFacility is then null.
            SelectedFacility = null;
            SelectedLocation = null;
            LocationText = SafetyProduct.Resources.LocalizationStrings.SelectLocation;
            FacilityText = LocalizationStrings.SelectFacility;
            OtherLocation = string.Empty;
            var pickerConfigurationModel = new PickerConfigurationModel<FacilityResponse>
            {
                EnableSearch = true,
                Items = Facilities,
                DisplayNameSelector = m => m.ToString(),
                IsVisibleFilter = true,
            };

            var navigationParams = new NavigationParameters
            {
                {"FacilityResponse", pickerConfigurationModel}
            };

            var result = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<FacilityResponse>,
                FacilityResponse>
                (navigationParams);

            SelectedFacility = result ?? SelectedFacility;

            if (SelectedFacility != null)
            {
                FacilityText = SelectedFacility.FacilityName;
            }
            else
            {
                FacilityText = SafetyProduct.Resources.LocalizationStrings.SelectFacility;
            }

            // LocationText is re-announced because clearing the facility also cleared the
            // location.
            RaisePropertyChanged(nameof(LocationText));
        }

        /// <summary>
        /// Goes to photos asynchronous.
        /// </summary>
        private async Task GoToPhotosAsync()
        {
            var auditImageListViewModel = new AuditImageListViewModel(Navigation, AuditForm);
            await Navigation.PushAsync(new AuditImagesListPage(auditImageListViewModel));
        }

        /// <summary>
        /// Sets the category status.
        /// </summary>
        /// <param name="categoryID">The category identifier.</param>
        public void SetCategoryStatus(long categoryID)
        {
            ((Command)SaveAndSubmitCommand).ChangeCanExecute();
            // The submit button is re-evaluated even when the id has no group. If the category has
            // any yes/no question, it is Fail while any of its questions lacks a BoolResponse and
            // Pass otherwise. Otherwise the first match wins, ignoring select-all rows: any Fail,
            // then any FailResolved, then any None (Incomplete), then all NA, then all Pass or NA.
            // Example: Pass, NA and FailResolved give FailResolved. If nothing matches, the status
            // is left unchanged.
            var group = Categories.FirstOrDefault(t => t.Key.Category.ID == categoryID);
            if (group == null)
            {
                return;
            }
            var items = _questionViewModels.Where(t => t.Question.CategoryID == categoryID).ToList();

            if (items.Any(q => q.Question.SubCategoryType == EAuditSubCategoryType.YesNo))
            {
                var anyoneUnassignedYesNo = items.Any(q => q.Question.BoolResponse == null);
                group.Key.Status = anyoneUnassignedYesNo ? CategoryStatus.Fail : CategoryStatus.Pass;
                return;
            }
            else
            {
                if (items.Any(t => !t.IsSelectAll && t.Question.AuditAnswer == AuditAnswer.Fail))
                {
                    group.Key.Status = CategoryStatus.Fail;
                    return;
                }

                if (items.Any(t => !t.IsSelectAll && t.Question.AuditAnswer == AuditAnswer.FailResolved))
                {
                    group.Key.Status = CategoryStatus.FailResolved;
                    return;
                }

                if (items.Any(t => !t.IsSelectAll && t.Question.AuditAnswer == AuditAnswer.None))
                {
                    group.Key.Status = CategoryStatus.Incomplete;
                    return;
                }

                if (items.Where(t => !t.IsSelectAll).All(t => t.Question.AuditAnswer == AuditAnswer.NA))
                {
                    group.Key.Status = CategoryStatus.NA;
                    return;
                }

                if (items.All(t => t.IsSelectAll 
                || t.Question.AuditAnswer == AuditAnswer.Pass 
                || t.Question.AuditAnswer == AuditAnswer.NA))
                {
                    group.Key.Status = CategoryStatus.Pass;
                    return;
                }
            }
        }

        private bool ValidateAssetFormEmptyTrackingId()
        {
            // The collection has one entry per question, null for questions without a multi-asset
            // page, so Any is true for every non-empty form. Only pages with an AssetsList are
            // asked, and the first page reporting an empty tracking id returns true.
            var multiAssets = GetMultiAssetCollection();

            if (!multiAssets.Any())
            {
                return false;
            }
            
            foreach (var multiAsset in multiAssets)
            {
                if (multiAsset?.AssetsList != null)
                {
                    if (multiAsset.ValidateAssetFormEmptyTrackingId())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private IEnumerable<string> ValidateAssetFormDuplicates()
        {
            // Collects tracking ids that repeat within one multi-asset page. An id used once on
            // each of two pages is not reported, while an id duplicated on two pages appears
            // twice.
            var multiAssets = GetMultiAssetCollection();

            if (multiAssets == null || !multiAssets.Any())
            {
                return new List<string>();
            }

            var result = new List<string>();

            foreach (var multiAsset in multiAssets)
            {
                if (multiAsset?.AssetsList != null)
                {
                    // Grouping by TrackingId: ids A, B, A on one page give [A].
                    var duplicates = multiAsset
                        .AssetsList
                        .GroupBy(asset => asset.TrackingId)
                        .Where(asset => asset.Count() > 1)
                        .Select(name => name.Key)
                        .ToList();

                    if (duplicates.Any())
                    {
                        result.AddRange(duplicates);
                    }
                }
            }

            return result;
        }

        private List<MultiAssetPageViewModel> GetMultiAssetCollection()
        {
            // Returns one entry per question in question order, with null where the question has
            // no multi-asset page.
            return _questionViewModels.Select(x => x.MultiAssetPageViewModel).ToList();
        }
    }

}
