/*
 * Drives a page for recording several tracked assets against one audit question, with a project
 * template, an asset template and a transaction date. The constructor starts InitAssetsAsync
 * without awaiting it. That method loads project and asset templates from the server when online,
 * saving them into the local database, or from that database when offline. It then selects the
 * default project and asset, and only after that builds the asset rows, so AssetsList and the
 * selections are filled after construction returns. Editing rows keeps one blank row at the end
 * for typing a new tracking id. Each picker opens a DataListViewPage popup and handles the next
 * "ItemSelected" message. Saving validates the form, copies image ids onto each row and pops the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.Remote.Services.Audit;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Pages;
using SafetyProduct.Pages;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class MultiAssetPageViewModel : BaseViewModel
    {
        private readonly IAuditService _auditService;
        private readonly IUserDialogs _userDialogs;
        private readonly INavigation _navigation;
        private readonly Contracts.Dependencies.IKeyboardService _keyboardService;
        private ICommand _projectsDropdownCommand;
        private ICommand _defaultAssetTemplateCommand;
        private ObservableCollection<MultiAssetItemViewModel> _assetsList;
        private ICommand _removeTrackingCommand;
        private ObservableCollection<ProjectsAssetsTemplateModel> _projectsAssetsTemplates;
        /// <summary>
        /// Project and asset template ids that the question already holds;
        /// SetDefaultProjectAndAsset selects these if they are set.
        /// </summary>
        private int? _defaultProjectId;
        private int? _defaultAssetId;
        private ProjectsAssetsTemplateModel _selectedProjectTemplate;
        private AssetModel _selectedAssetTemplate;
        private ICommand _assetItemClickCommand;
        private ICommand _unfocusCommand;
        private ICommand _saveCommand;
        /// <summary>
        /// Set to true by AddAsset each time a row is appended.
        /// </summary>
        private bool _triggerScroll;
        private string _bolShipment;
        private ICommand _damagedCommand;
        private ICommand _nonConfirmCommand;
        private ICommand _closeCommand;
        private string _transactionDateString;
        private DateTime _transactionDate;
        private DateTime _maxDate;

        public MultiAssetPageViewModel(INavigation navigation, AuditQuestion question)
        {
            _navigation = navigation;
            _defaultProjectId = question.ProjectId;
            _defaultAssetId = question.DefaultAssetTemplateId;
            _userDialogs = UserDialogs.Instance;
            // The audit service is taken from the application's container, which requires
            // Application.Current to be this app's App type.
            _auditService = (Application.Current as App)?.Container.Resolve<IAuditService>();
            ProjectsDropdownCommand = new AsyncCommand(ExecuteProjectsDropdownCommandAsync);
            DefaultAssetTemplateCommand = new AsyncCommand(ExecuteDefaultAssetTemplateCommand);
            RemoveTrackingCommand = new Xamarin.Forms.Command<MultiAssetItemViewModel>(ExecuteRemoveTrackingId);
            AssetItemClickCommand = new AsyncCommand<MultiAssetItemViewModel>(ExecuteAssetItemClickCommand);
            UnfocusCommand = new Xamarin.Forms.Command<MultiAssetItemViewModel>(ExecuteUnfocusCommand);
            SaveCommand = new AsyncCommand(ExecuteSaveCommandAsync);
            BolShipment = question.StringResponse;
            DamagedCommand = new Xamarin.Forms.Command<MultiAssetItemViewModel>(ExecuteDamagedCommand);
            NonConfirmCommand = new Xamarin.Forms.Command<MultiAssetItemViewModel>(ExecuteNonConfirmCommand);
            _keyboardService = (Application.Current as App).Container.Resolve<Contracts.Dependencies.IKeyboardService>();

            CloseCommand = new MvvmHelpers.Commands.Command(async () =>
            {
                await _navigation.PopModalAsync().ConfigureAwait(true);
            });
            // The question's DateTimeResponse is read through its DateTime part, which is the
            // clock time without the offset; when it has no value, the current local time is used.
            TransactionDate = question.DateTimeResponse != null ? question.DateTimeResponse.Value.DateTime : DateTime.Now;
            // Not awaited, so the asset rows and template selections are set later, once loading
            // ends, while MaxDate is assigned right away.
            InitAssetsAsync(question.AssetModels);
            MaxDate = DateTime.Now;
        }

        public ICommand ProjectsDropdownCommand
        {
            get => _projectsDropdownCommand;
            set => SetProperty(ref _projectsDropdownCommand, value);
        }

        public ICommand DefaultAssetTemplateCommand
        {
            get => _defaultAssetTemplateCommand;
            set => SetProperty(ref _defaultAssetTemplateCommand, value);
        }

        public ObservableCollection<MultiAssetItemViewModel> AssetsList
        {
            get => _assetsList;
            set => SetProperty(ref _assetsList, value);
        }

        public ICommand RemoveTrackingCommand
        {
            get => _removeTrackingCommand;
            set => SetProperty(ref _removeTrackingCommand, value);
        }

        public ObservableCollection<ProjectsAssetsTemplateModel> ProjectsAssetsTemplates
        {
            get => _projectsAssetsTemplates;
            set => SetProperty(ref _projectsAssetsTemplates, value);
        }

        public ProjectsAssetsTemplateModel SelectedProjectTemplate
        {
            get => _selectedProjectTemplate;
            set => SetProperty(ref _selectedProjectTemplate, value);
        }

        public AssetModel SelectedAssetTemplate
        {
            get => _selectedAssetTemplate;
            set => SetProperty(ref _selectedAssetTemplate, value);
        }

        public ICommand AssetItemClickCommand
        {
            get => _assetItemClickCommand;
            set => SetProperty(ref _assetItemClickCommand, value);
        }

        public ICommand UnfocusCommand
        {
            get => _unfocusCommand;
            set => SetProperty(ref _unfocusCommand, value);
        }

        public bool TriggerScroll
        {
            get => _triggerScroll;
            set => SetProperty(ref _triggerScroll, value);
        }

        public ICommand SaveCommand
        {
            get => _saveCommand;
            set => SetProperty(ref _saveCommand, value);
        }

        public string BolShipment
        {
            get => _bolShipment;
            set => SetProperty(ref _bolShipment, value);
        }

        public ICommand NonConfirmCommand
        {
            get => _nonConfirmCommand;
            set => SetProperty(ref _nonConfirmCommand, value);
        }

        public ICommand DamagedCommand
        {
            get => _damagedCommand;
            set => SetProperty(ref _damagedCommand, value);
        }

        public ICommand CloseCommand
        {
            get => _closeCommand;
            set => SetProperty(ref _closeCommand, value);
        }

        public string TransactionDateString
        {
            get => _transactionDateString;
            set => SetProperty(ref _transactionDateString, value);
        }

        public DateTime TransactionDate
        {
            get => _transactionDate;
            // Setting the date also refreshes TransactionDateString, formatted as full month name,
            // two-digit day and four-digit year in the current culture, so the two never drift
            // apart.
            set
            {
                SetProperty(ref _transactionDate, value);
                TransactionDateString = value.ToString("MMMM dd, yyyy");
            }
        }

        public DateTime MaxDate
        {
            get => _maxDate;
            set => SetProperty(ref _maxDate, value);
        }

        /// <summary>
        /// Network or service failures are swallowed and handled like an empty result. The user is
        /// alerted and an empty project list is used in their place, so the steps after this always
        /// get a non-null Data list.
        /// </summary>
        private async Task InitAssetsAsync(List<AuditFormInstanceMultipleAssetModel> questionAssetModels)
        {
            IResponseData<List<ProjectsAssetsTemplateModel>> projects = null;
            try
            {
                if (WebServices.HasNetworkConnection())
                    projects = await LoadDataFromServerAsync();
                else
                    projects = LoadDataFromLocalDb();
            }
            catch (Exception)
            {
                projects = null;
            }

            if (projects?.Data == null || projects.Data.Count == 0)
            {
                _userDialogs.Alert(Resources.LocalizationStrings.ErrorGettingProjects);
                projects = new ResponseData<List<ProjectsAssetsTemplateModel>>(EResponseCode.Ok) { Data = new List<ProjectsAssetsTemplateModel>() };
            }
            // The default selections must be made before SetAssetsList, because new rows copy
            // SelectedAssetTemplate and saved rows look up labels in the selected project's
            // templates.
            SetDefaultProjectAndAsset(projects);
            SetAssetsList(questionAssetModels);
        }

        /// <summary>
        /// Returns the server response unchanged when it has no data. Otherwise it publishes the
        /// list and saves each project and its asset templates as local rows, which is what
        /// LoadDataFromLocalDb reads when offline.
        /// </summary>
        private async Task<IResponseData<List<ProjectsAssetsTemplateModel>>> LoadDataFromServerAsync()
        {
            var projects = await _auditService.GetProjectsAssetsTemplatesAsync();
            if (projects?.Data == null)
                return projects;
            ProjectsAssetsTemplates = new ObservableCollection<ProjectsAssetsTemplateModel>(projects.Data);
            foreach (var project in projects?.Data)
            {
                var projectTemplateResponse = new ProjectTemplateResponse { ID = project.Id, Name = project.Name, IsClosed = project.IsClosed };
                DataAccess.Instance.SaveItem(projectTemplateResponse);
                foreach (var asset in project.AssetTemplates)
                {
                    // The cache key packs the project id into the high 32 bits and the asset id
                    // into the low bits, so the same asset id under two projects stays distinct;
                    // for project 3 and asset 7 the ID is 3 × 2^32 + 7 = 12884901895.
                    var assetTemplateResponse = new AssetTemplateResponse
                    {
                        ID = ((long)project.Id << 32) + asset.Id,
                        AssetId = asset.Id,
                        Label = asset.Label,
                        ProjectId = project.Id
                    };
                    DataAccess.Instance.SaveItem(assetTemplateResponse);
                }
            }
            return projects;
        }

        /// <summary>
        /// Rebuilds the project models from the cached rows, matching asset rows to a project by
        /// ProjectId. Unlike the server path, it does not fill ProjectsAssetsTemplates.
        /// </summary>
        private static IResponseData<List<ProjectsAssetsTemplateModel>> LoadDataFromLocalDb()
        {
            return new ResponseData<List<ProjectsAssetsTemplateModel>>(EResponseCode.Ok)
            {
                Data = DataAccess.Instance.GetItems<ProjectTemplateResponse>().Select(project => new ProjectsAssetsTemplateModel
                {
                    Id = Convert.ToInt32(project.ID),
                    Name = project.Name,
                    IsClosed = project.IsClosed,
                    AssetTemplates = DataAccess.Instance.GetItems<AssetTemplateResponse>().Where(asset => asset.ProjectId == project.ID).Select(y => new AssetModel
                    {
                        Id = y.AssetId,
                        Label = y.Label
                    }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// When a default id is set but not found in the loaded data, a placeholder is selected
        /// that keeps the id and shows the "please specify" text. When no default is set, a
        /// placeholder without an id is selected, so ExecuteSaveCommandAsync rejects it until the
        /// user picks a template.
        /// </summary>
        private void SetDefaultProjectAndAsset(IResponseData<List<ProjectsAssetsTemplateModel>> projects)
        {
            if (_defaultProjectId != null)
                SelectedProjectTemplate = projects.Data.FirstOrDefault(x => x.Id == _defaultProjectId.Value)
                    ?? new ProjectsAssetsTemplateModel { Id = _defaultProjectId.Value, Name = Resources.LocalizationStrings.PleaseSpecify };
            else if (SelectedProjectTemplate == null)
            {
                var pleaseSpecifyItem = new ProjectsAssetsTemplateModel { Name = Resources.LocalizationStrings.PleaseSpecify };
                SelectedProjectTemplate = pleaseSpecifyItem;
            }
            if (_defaultAssetId != null)
            {
                // Looks the asset up only among the selected project's templates; a placeholder
                // project has no templates, so this falls back to the placeholder asset.
                SelectedAssetTemplate = _selectedProjectTemplate?.AssetTemplates?.FirstOrDefault(x => x.Id == _defaultAssetId.Value)
                    ?? new AssetModel { Id = _defaultAssetId.Value, Label = Resources.LocalizationStrings.PleaseSpecify };
            }
            else if (SelectedAssetTemplate == null)
            {
                var pleaseSpecifyItem = new AssetModel { Label = Resources.LocalizationStrings.PleaseSpecify };
                SelectedAssetTemplate = pleaseSpecifyItem;
            }
        }

        /// <summary>
        /// The list is replaced, not cleared. With no saved models it starts with one blank row
        /// from AddAsset; otherwise each saved model becomes a row.
        /// </summary>
        private void SetAssetsList(List<AuditFormInstanceMultipleAssetModel> questionAssetModels)
        {
            AssetsList = new ObservableCollection<MultiAssetItemViewModel>();
            if (questionAssetModels == null || questionAssetModels.Count == 0)
            {
                AddAsset();
            }
            else
            {
                foreach (var model in questionAssetModels)
                {
                    // The label comes from the selected project's templates; if the template id is
                    // not there, the row's template text is left null.
                    var defaultAssetTemplate = _selectedProjectTemplate?.AssetTemplates?.FirstOrDefault(x => x.Id == model.AssetTemplateId);
                    var multiAssetItemViewModel = new MultiAssetItemViewModel
                    {
                        TrackingId = model.SerialNumber,
                        AssetTemplateText = defaultAssetTemplate?.Label,
                        IsSelectedDamaged = model.Damaged,
                        IsSelectedNonConforming = model.NonConforming,
                        Id = model.Id,
                        AssetId = model.AssetId,
                        AssetTemplateId = model.AssetTemplateId,
                        DamagedImageIds = model.DamagedImageIds,
                        DamagedImages = model.DamagedImages,
                        BoLImageId = model.BoLImageId,
                        BoLImage = model.BoLImage,
                        DamagedPalletImageId = model.DamagedPalletImageId,
                        DamagedPalletImage = model.DamagedPalletImage,
                        NonConformingPalletId = model.NonConformingPalletId,
                        NonConformingPallet = model.NonConformingPallet
                    };
                    AssetsList.Add(multiAssetItemViewModel);
                }
            }
            // Normalises the rows as if a field lost focus: when every saved row has a tracking
            // id, this appends the blank row for new input.
            ExecuteUnfocusCommand(null);
        }

        private async Task ExecuteProjectsDropdownCommandAsync()
        {
            // Subscribing after the popup is pushed still works, because the selection message is
            // only sent once the user picks an item.
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.ProjectTemplate, lookForFile: false, defaultAssetTemplateId: null)).ConfigureAwait(true);
            // All three pickers use the same "ItemSelected" key and subscriber. Unsubscribing
            // first drops any handler still pending from an earlier picker, so only the latest one
            // reacts. The handler also unsubscribes itself, so only the first selection is
            // handled.
            MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                if (obj is ProjectTemplateResponse selected)
                {
                    SelectProject(selected);
                    // Choosing a new project resets the asset template to a placeholder without an
                    // id, so Save requires a fresh asset choice for that project.
                    SelectedAssetTemplate = new AssetModel { Label = Resources.LocalizationStrings.PleaseSpecify };
                    return;
                }
            });
        }

        /// <summary>
        /// The new selection carries no AssetTemplates list; only its Id, Name and IsClosed are
        /// copied from the cached row.
        /// </summary>
        private void SelectProject(ProjectTemplateResponse defaultProejct)
        {
            SelectedProjectTemplate = new ProjectsAssetsTemplateModel
            {
                Id = Convert.ToInt32(defaultProejct.ID),
                Name = defaultProejct.Name,
                IsClosed = defaultProejct.IsClosed,
            };
        }

        private async Task ExecuteDefaultAssetTemplateCommand()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.AssetTemplate, lookForFile: false, defaultAssetTemplateId: null, projectId: SelectedProjectTemplate.Id)).ConfigureAwait(true);
            MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                if (obj is AssetTemplateResponse selected)
                {
                    SelectAsset(selected);
                    return;
                }
            });
        }

        /// <summary>
        /// Besides selecting the template, this fills in the template on every row whose
        /// AssetTemplateId is 0, meaning rows that have none yet. Rows that already have a template
        /// are left as they are.
        /// </summary>
        private void SelectAsset(AssetTemplateResponse defaultAsset)
        {
            SelectedAssetTemplate = new AssetModel
            {
                Id = Convert.ToInt32(defaultAsset.AssetId),
                Label = defaultAsset.Label,
            };

            foreach (var asset in AssetsList)
            {
                if (asset.AssetTemplateId == 0)
                {
                    asset.AssetTemplateId = SelectedAssetTemplate.Id;
                    asset.AssetTemplateText = SelectedAssetTemplate.Label;
                }
            }
        }

        private void AddAsset()
        {
            // A new row inherits the currently selected asset template and asks for focus;
            // TriggerScroll tells the view that a row was appended.
            var newAsset = new MultiAssetItemViewModel
            {
                AssetTemplateId = SelectedAssetTemplate.Id,
                AssetTemplateText = SelectedAssetTemplate.Label,
                IsFocused = true,
            };
            AssetsList.Add(newAsset);
            TriggerScroll = true;
        }

        /// <summary>
        /// Runs when a tracking id field loses focus, and after the rows are built. If any tracking
        /// id is duplicated, it alerts and leaves the rows unchanged. Otherwise it keeps exactly
        /// one blank row.
        /// </summary>
        private void ExecuteUnfocusCommand(MultiAssetItemViewModel asset)
        {
            var duplicateNames = GetDuplicates();
            if (duplicateNames.Any())
            {
                _userDialogs.Alert(Resources.LocalizationStrings.DuplicateAssetError + ": " + string.Join(',', duplicateNames), null, Resources.LocalizationStrings.OK);
                return;
            }

            var assetsMissingId = AssetsList.Count(x => string.IsNullOrWhiteSpace(x.TrackingId));
            // No blank rows: append one. Exactly one blank row: nothing changes.
            if (assetsMissingId == 0)
                AddAsset();
            // With several blank rows, the last blank one is removed each pass until one is left;
            // for 3 blank rows the loop runs twice and the first blank row stays.
            if (assetsMissingId >= 2)
            {
                for (int i = 0; i < assetsMissingId - 1; i++)
                {
                    var lastEmptyItem = AssetsList.LastOrDefault(x => string.IsNullOrWhiteSpace(x.TrackingId));
                    AssetsList.Remove(lastEmptyItem);
                }
            }
        }

        /// <summary>
        /// Blank ids are ignored, and ids are compared exactly, including case and whitespace. For
        /// rows "A1", "A1", "B" the result is ["A1"].
        /// </summary>
        private List<string> GetDuplicates()
        {
            return AssetsList.Where(asset => !string.IsNullOrWhiteSpace(asset.TrackingId))
                .GroupBy(asset => asset.TrackingId)
                .Where(asset => asset.Count() > 1)
                .Select(name => name.Key).ToList();
        }

        private void ExecuteRemoveTrackingId(MultiAssetItemViewModel item)
        {
            // At least one row must stay, so removing the only row is refused with an alert.
            if (AssetsList.Count == 1)
            {
                UserDialogs.Instance.Alert(Resources.LocalizationStrings.RemoveLastAssetLimitation);
                return;
            }
            AssetsList.Remove(item);
        }

        /// <summary>
        /// Sets the template for one row: the chosen item's AssetId is written to both AssetId and
        /// AssetTemplateId of the row captured by the handler.
        /// </summary>
        private async Task ExecuteAssetItemClickCommand(MultiAssetItemViewModel asset)
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.AssetTemplate, lookForFile: false, defaultAssetTemplateId: null, projectId: SelectedProjectTemplate.Id)).ConfigureAwait(true);
            MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                if (obj is AssetTemplateResponse selected)
                {
                    asset.AssetId = selected.AssetId;
                    asset.AssetTemplateText = selected.Label;
                    asset.AssetTemplateId = selected.AssetId;
                    return;
                }
            });
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: project, then asset template (a
        /// placeholder without an id counts as missing), then blank tracking ids, then duplicates.
        /// Only when all pass are image ids copied and the page popped.
        /// </summary>
        private async Task ExecuteSaveCommandAsync()
        {
            if (SelectedProjectTemplate.Id == 0)
            {
                await DisplayErrorAsync(Resources.LocalizationStrings.ProjectTemplateRequired).ConfigureAwait(true);
                return;
            }
            if (SelectedAssetTemplate.Id == 0)
            {
                await DisplayErrorAsync(Resources.LocalizationStrings.AssetTemplateRequired).ConfigureAwait(true);
                return;
            }
            if (ValidateAssetFormEmptyTrackingId())
            {
                await DisplayErrorAsync(Resources.LocalizationStrings.SerialNumberRequired).ConfigureAwait(true);
                return;
            }
            var duplicateNames = GetDuplicates();
            if (duplicateNames.Any())
            {
                await DisplayErrorAsync(Resources.LocalizationStrings.DuplicateAssetError + ": " + string.Join(',', duplicateNames)).ConfigureAwait(true);
                return;
            }

            AddImagesIds();
            await _navigation.PopAsync().ConfigureAwait(true);
        }

        private Task DisplayErrorAsync(string message)
        {
            return UserDialogs.Instance.AlertAsync(message, Resources.LocalizationStrings.Warning, Resources.LocalizationStrings.OK);
        }

        /// <summary>
        /// Derives each row's id fields from its image objects just before leaving the page,
        /// replacing any ids loaded from the question. An empty damaged image list is stored as
        /// null, not as an empty list.
        /// </summary>
        private void AddImagesIds()
        {
            foreach (var asset in AssetsList)
            {
                asset.DamagedImageIds = asset.DamagedImages != null && asset.DamagedImages.Any() ? asset.DamagedImages.Select(x => x.Id).ToList() : null;
                asset.BoLImageId = asset.BoLImage?.Id;
                asset.DamagedPalletImageId = asset.DamagedPalletImage?.Id;
                asset.NonConformingPalletId = asset.NonConformingPallet?.Id;
            }
        }

        /// <summary>
        /// Returns true when a blank tracking id is in any row except the last, or when every row
        /// is blank. The last row may stay blank because it is the entry row. For rows "A", "" the
        /// result is false; for "A", "", "" it is true. For an empty list it is also true, since
        /// All holds on no items.
        /// </summary>
        internal bool ValidateAssetFormEmptyTrackingId()
        {
            if (AssetsList.Take(AssetsList.Count - 1).Any(asset => string.IsNullOrWhiteSpace(asset.TrackingId))
                || AssetsList.All(asset => string.IsNullOrWhiteSpace(asset.TrackingId)))
                return true;
            return false;
        }

        /// <summary>
        /// Closes the keyboard, then opens the damage page for this row with its own view model,
        /// built on the same navigation and initialised with the row. The push is not awaited.
        /// </summary>
        private void ExecuteDamagedCommand(MultiAssetItemViewModel asset)
        {
            _keyboardService.DismissKeyboard();
            var page = new MultiAssetDamagedPageViewModel(_navigation);
            page.Init(asset);
            _navigation.PushAsync(new MultiAssetDamagedPage(page));
        }

        /// <summary>
        /// Works like ExecuteDamagedCommand, but opens the non-conforming page for the row.
        /// </summary>
        private void ExecuteNonConfirmCommand(MultiAssetItemViewModel asset)
        {
            _keyboardService.DismissKeyboard();
            var page = new MultiAssetNonConformingPageViewModel(_navigation);
            page.Init(asset);
            _navigation.PushAsync(new MultiAssetNonConformingPage(page));
        }
    }
}
