/*
 * The Prism application. It registers services, pages and pop-ups in the container, picks the
 * first page by whether a stored token exists, and starts the offline queue when the internet is
 * reachable. Pages are navigated by their view model's full name. Sign-out runs in a set order: an
 * optional warning, OAuth logout, then EraseUserData, which clears stored user settings,
 * web-service user data and saved report and audit state, and finally an absolute navigation to
 * the login page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Contracts.Aoth0;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Offline_Queue;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.Repositories.ConnectionLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.Views.UserSettings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Read once, during App's static initialization. A missing or unreadable appconfig.json
        /// makes that read throw.
        /// </summary>
        public static AppConfiguration AppConfig { get; } = AppConfiguration.Load();

        public static string AppTheme { get; set; } = "light";

        /// <summary>
        /// Null until OnInitialized resolves it. It gives static access to the same singleton the
        /// container hands out.
        /// </summary>
        public static ISettingsManager SettingsManagerInstance { get; private set; }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// Returns the app resource only when it exists and is a Color. A missing key, a non-Color
        /// value or no current Application gives Color.Default. The validator behaviours colour
        /// their text through this.
        /// </summary>
        public static Color LookupColor(string key) =>
            Current != null && Current.Resources.TryGetValue(key, out var value) && value is Color color ? color : Color.Default;

        protected override async void OnInitialized()
        {
            // Loads the XAML resources first, so colours looked up by pages and LookupColor exist
            // before any navigation.
            InitializeComponent();
            SettingsManagerInstance = Container.Resolve<ISettingsManager>();
            // A null or empty token means no one is signed in, so the login page becomes the root.
            if (string.IsNullOrEmpty(SettingsManagerInstance.IdToken))
            {
                await NavigationService.SetRoot<LogInPageViewModel>();
            }
            else
            {
                // still signed in from the last run: its token, and home as the first page (where it offers to resume an unfinished report)
                WebServices.TokenString = SettingsManagerInstance.IdToken;
                // Copied into WebServices before navigating, so requests made by the home page
                // carry the stored token and its type.
                WebServices.TokenType = SettingsManagerInstance.TokenType;
                // The leading "/" makes this an absolute navigation, so the stack is reset to a
                // navigation page hosting the report-selection page.
                await NavigationService.NavigateAsync($"/{typeof(BaseNavigationPageViewModel).FullName}/{typeof(SelectReportPageViewModel).FullName}");
            }
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Started without awaiting, so start-up does not wait for the queue to finish.
                _ = OfflineQueue.SharedInstance.RunQueueAsync();
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // services: each I<Name> of this assembly with the class <Name> that implements it
            var types = typeof(App).Assembly.GetTypes();
            // Abstract classes and open generic definitions are skipped because the container
            // cannot construct them.
            foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                // Only interfaces from this assembly named exactly "I" plus the class name match.
                // For example, a class CompanyDataService implementing ICompanyDataService is
                // registered, while its other interfaces are not.
                foreach (var contract in type.GetInterfaces().Where(i => i.Assembly == typeof(App).Assembly && i.Name == "I" + type.Name))
                {
                    // Register maps the pair as transient, giving a new instance on each resolve.
                    containerRegistry.Register(contract, type);
                }
            }
            // These come after the convention loop, so these singleton lifetimes replace any
            // transient mapping it made for the same interface; SettingsManager, for one, also
            // matches the convention.
            containerRegistry.RegisterSingleton<ISettingsManager, SettingsManager>();
            containerRegistry.RegisterSingleton<ICurrentUserState, CurrentUserState>();
            containerRegistry.RegisterSingleton<ITplPopupNavigation, TplPopupNavigation>();
            containerRegistry.RegisterSingleton<Contracts.LocalisationServices.ILocalizationService, Contracts.LocalisationServices.LocalizationService>();
            containerRegistry.RegisterSingleton<FendenexClientLocator>();
            containerRegistry.RegisterSingleton<ICredentialsFilterService, Legacy.Adapters.CredentialsFilterService>();
            // The same instance is registered under both the interface and its concrete type, so
            // either resolves to one object.
            containerRegistry.RegisterInstance<IDbConnectionLocator>(MainRepositoryConnectionLocator.Instance);
            containerRegistry.RegisterInstance(MainRepositoryConnectionLocator.Instance);
            containerRegistry.RegisterInstance<IPopupNavigation>(PopupNavigation.Instance);
            containerRegistry.RegisterInstance<IUserDialogs>(UserDialogs.Instance);
            // Explicit because the class name does not match its interface, so the convention loop
            // cannot pair them.
            containerRegistry.Register<ICompanyDataProviderService, Data.Remote.Services.General.CompanyDataDataProviderService>();

            // pages and pop-ups, found by their view model's full name
            foreach (var (page, viewModel) in Pages)
            {
                // The view model's full name is the navigation key, which is why OnInitialized and
                // LogoutAsync build their URIs from typeof(...).FullName.
                containerRegistry.RegisterTypeForViewModelNavigation(page, viewModel);
            }

            // pages created with `new` that autowire a view model outside Prism's naming convention
            Prism.Mvvm.ViewModelLocationProvider.Register<Views.PopupPages.VerifyPhonePopupPage, ViewModels.PopupViewModels.VerifyPhonePopupPageViewModel>();
            Prism.Mvvm.ViewModelLocationProvider.Register<Views.PopupPages.ChooseCountryPopupPage, ViewModels.PopupViewModels.ChooseCountryPopupPageViewModel>();
            Prism.Mvvm.ViewModelLocationProvider.Register<Views.PopupPages.WebViewPopupPage, ViewModels.WebViewPopupPageViewModel>(); // inspections' help
            Prism.Mvvm.ViewModelLocationProvider.Register<Views.PopupPages.ShowPhotoPopupPage, ViewModels.WebViewPopupPageViewModel>(); // the full-size photo: its Close pops it as the help's does
            Prism.Mvvm.ViewModelLocationProvider.Register<Legacy.Pages.MaterialAmountPopupPage, ViewModels.PopupViewModels.MaterialAmountPopupPageViewModel>();
            Prism.Mvvm.ViewModelLocationProvider.Register<Views.PopupPages.SummaryReviewPopupPage, ViewModels.PopupViewModels.SummaryReviewPopupPageViewModel>(); // a submitted report's summary
        }

        /// <summary>
        /// Each pair joins a page with its view model for the registration loop; a page needs an
        /// entry here to be reachable by navigation.
        /// </summary>
        static readonly (Type Page, Type ViewModel)[] Pages =
        {
            (typeof(Views.BaseNavigationPage), typeof(BaseNavigationPageViewModel)),
            (typeof(Views.SelectReportPage), typeof(SelectReportPageViewModel)),
            (typeof(Views.LogInPage), typeof(LogInPageViewModel)),
            (typeof(Views.LogIn.ChangePasswordPage), typeof(ViewModels.LogIn.ChangePasswordPageViewModel)),
            (typeof(Views.UserSettings.UserSettingsMenuPage), typeof(ViewModels.UserSettings.UserSettingsMenuPageViewModel)),
            (typeof(Views.UserSettings.LanguageSettingsPage), typeof(ViewModels.UserSettings.LanguageSettingsPageViewModel)),
            (typeof(Views.UserSettings.UserSettingsPage), typeof(ViewModels.UserSettings.UserSettingsPageViewModel)),

            // safety data sheets and the documents library
            (typeof(Views.SDS.SDSMaterialsListPage), typeof(ViewModels.SDS.SDSMaterialsListPageViewModel)),
            (typeof(Views.SDS.MaterialDetailPage), typeof(ViewModels.SDS.MaterialDetailPageViewModel)),
            (typeof(Views.SDS.NewSDSRequestPage), typeof(NewSDSRequestPageViewModel)),
            (typeof(Legacy.Pages.DocumentPage), typeof(Legacy.ViewModels.DocumentPageViewModel)),

            // credentials
            (typeof(Views.CertificationManagement.CertificationsDashboardPage), typeof(ViewModels.CertificationManagement.CertificationsDashboardPageViewModel)),
            (typeof(Views.CertificationManagement.MultySelectionCheckBoxListPage), typeof(ViewModels.CertificationManagement.MultySelectionCheckBoxListPageViewModel)),
            (typeof(Views.CertificationManagement.CertificationsEmployeesListPage), typeof(ViewModels.CertificationManagement.CertificationEmployeesListPageViewModel)),
            (typeof(Views.CertificationManagement.EmployeeCertificationDetailsPage), typeof(ViewModels.CertificationManagement.EmployeeCertificationDetailsPageViewModel)),

            // tasks: my assigned tasks, working on a task, creating a task
            (typeof(Views.Tasks.MyAssignedTasksPage), typeof(ViewModels.Tasks.MyAssignedTasksPageViewModel)),
            (typeof(Views.Tasks.ActionTaskPage), typeof(ViewModels.Tasks.ActionTaskPageViewModel)),
            (typeof(Views.Tasks.AddStatusUpdatePage), typeof(ViewModels.Tasks.AddStatusUpdatePageViewModel)),
            (typeof(Views.Tasks.ReassignPage), typeof(ViewModels.Tasks.ReassignPageViewModel)),
            (typeof(Views.Tasks.CompleteWitnessTaskPage), typeof(ViewModels.Tasks.CompleteWitnessTaskPageViewModel)),
            (typeof(Views.Tasks.AddNewTaskPage), typeof(ViewModels.Tasks.AddNewTaskPageViewModel)),

            // pop-ups opened through ITplPopupNavigation
            (typeof(Views.PopupPages.PickerPopupPage), typeof(ViewModels.PopupViewModels.PickerPopupPageViewModel<>)),
            (typeof(Views.PopupPages.ContractorWorkItemPopupPage), typeof(ViewModels.PopupViewModels.ContractorWorkItemViewModel)),
            (typeof(Views.PopupPages.CertificateDetailsPopupPage), typeof(ViewModels.PopupViewModels.CertificateDetailsPopupPageViewModel)),
            (typeof(Views.PopupPages.ImageViewPopupPage), typeof(ViewModels.PopupViewModels.ImageViewPopupPageViewModel)),

            // inspections: forms, saved inspections
            (typeof(Pages.AuditMasterDetailPage), typeof(AuditMasterDetailPageViewModel)),

            // drafts and my submitted reports (MySubmittedReportsPage is a tab of DraftTabPage)
            (typeof(Views.Draft.DraftTabPage), typeof(ViewModels.Draft.DraftTabPageViewModel)),
            (typeof(Views.Draft.DraftsPage), typeof(ViewModels.Draft.DraftsPageViewModel)),
        };

        /// <summary>
        /// Setting a value to null removes its stored key, so getters then return their defaults,
        /// while UsersId is stored as 0. Company fields, language code and email are not touched
        /// here.
        /// </summary>
        public void EraseUserData()
        {
            var settings = Container.Resolve<ISettingsManager>();
            settings.IdToken = null;
            settings.TokenType = null;
            settings.UsersId = 0;
            settings.UserName = null;
            settings.UserRoles = null;
            settings.MyCertifiedEmployeeModel = null;
            settings.UsersCredentialsFilter = null;
            WebServices.ClearCurrentUserData();
            ClearAllSavedStates();
        }

        public async Task LogoutAsync(bool companyDisabled)
        {
            if (companyDisabled)
            {
                // Awaited, so the user dismisses the warning before sign-out begins.
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.RestrictedAccountErrorText, LocalizationStrings.Warning, LocalizationStrings.OK);
            }
            await Container.Resolve<IOAuthService>().LogoutAsync();
            EraseUserData();
            // The absolute URI replaces the whole stack with the login page, so back navigation
            // cannot return to signed-in pages.
            await NavigationService.NavigateAsync("/" + typeof(LogInPageViewModel).FullName);
        }

        public void UploadUserAndCompanySettingsInBackgroundThread()
        {
            var companyDataService = Container.Resolve<ICompanyDataService>();
            // Returns at once without a task for the caller; company settings and then language
            // settings are fetched one after the other on a thread-pool thread.
            Task.Run(async () =>
            {
                await companyDataService.GetCompanySettingsAsync();
                await Container.Resolve<Data.Remote.Services.GetAllDataService.IGetAllData>().GetLanguageSettingsAsync();
            });
        }

        public void ClearAllSavedStates()
        {
            var currentUserState = Container.Resolve<ICurrentUserState>();
            // Both clears act on the single shared ICurrentUserState, so every holder of it sees
            // the cleared report and audit state.
            currentUserState.ClearCurrentReportState();
            currentUserState.ClearSavedAudit();
        }
    }

    public static class ApplicationExtensions
    {
        /// <summary>
        /// Casts to App, so it throws InvalidCastException for any other Application type.
        /// </summary>
        public static IContainerProvider AppContainer(this Application application) => ((App)application).Container;
    }
}
