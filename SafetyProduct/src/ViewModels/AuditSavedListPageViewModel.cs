/*
 * View model for the saved-audits list. GetSavedAuditForms loads forms from the audit service on
 * refresh, or from the shared repository otherwise, and keeps the saved ones newest first in a
 * master list. ApplySearch rebuilds the bound collection from that list whenever the list or the
 * search text changes. Opening a form fetches a fresh server copy when possible before pushing the
 * audit page, and deleting a form removes it remotely before removing it locally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Ioc;
using SafetyProduct.Data.Remote.Services.Audit;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Views.UserSettings;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels
{
    public class AuditSavedListPageViewModel : BaseViewModel
    {
        private readonly IAuditService _auditService;
        private readonly ICurrentUserState _currentUserState;
        /// <summary>
        /// Master list after filtering and sorting; searching never changes it, only
        /// SavedAuditForms.
        /// </summary>
        private List<AuditForm> _allSavedForms = new List<AuditForm>();
        private ObservableCollection<AuditForm> _savedAuditForms = new ObservableCollection<AuditForm>();
        private string _searchText;
        private bool _isRefreshing;

        public AuditSavedListPageViewModel(INavigation navigation) : base(navigation)
        {
            // Services come from the App's container, so Application.Current must be an App whose
            // container can resolve both of them.
            _auditService = ((App)Application.Current).Container.Resolve<IAuditService>();
            _currentUserState = ((App)Application.Current).Container.Resolve<ICurrentUserState>();
            // Refresh passes true, so a refresh goes to the audit service instead of the
            // repository.
            RefreshCommand = new Command(async () => await GetSavedAuditForms(true));
            SelectSavedAuditCommand = new Command<AuditForm>(async form => await OpenSavedAuditAsync(form));
            DeleteSavedAuditCommand = new Command<AuditForm>(async form => await DeleteSavedAuditAsync(form));
            CloseCommand = new Command(async () => await CloseAsync());
        }

        public ICommand RefreshCommand { get; }

        public ICommand SelectSavedAuditCommand { get; }

        public ICommand DeleteSavedAuditCommand { get; }

        public ICommand CloseCommand { get; }

        public ObservableCollection<AuditForm> SavedAuditForms
        {
            get => _savedAuditForms;
            private set => SetProperty(ref _savedAuditForms, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Filters again only when the text actually changes.
                if (SetProperty(ref _searchText, value))
                {
                    ApplySearch();
                }
            }
        }

        public async Task GetSavedAuditForms(bool isRefresh)
        {
            IsRefreshing = true;
            try
            {
                var forms = isRefresh
                    ? await _auditService.GetSavedAuditFormsAsync()
                    : AuditFormRepository.SharedInstance.GetAllSavedForms();
                // Forms flagged unsaved are dropped and the rest sorted by CreatedDate, newest
                // first; a null result becomes an empty list.
                _allSavedForms = forms?.Where(form => !form.IsThisFormIsUnsaved).OrderByDescending(form => form.CreatedDate).ToList() ?? new List<AuditForm>();
                ApplySearch();
            }
            finally
            {
                // Reset in finally, so IsRefreshing returns to false even when loading throws; the
                // exception still reaches the caller.
                IsRefreshing = false;
            }
        }

        private void ApplySearch()
        {
            // Builds a new collection each time instead of editing the old one, so the binding
            // sees a single property change.
            SavedAuditForms = new ObservableCollection<AuditForm>(_allSavedForms.WhereNameContains(SearchText, form => form.NameWithId));
        }

        private async Task OpenSavedAuditAsync(AuditForm savedForm)
        {
            if (savedForm == null)
            {
                return;
            }

            try
            {
                var form = savedForm;
                // A form is fetched again only when it has a server instance id and the device is
                // online; temp-id forms and offline opens use the list copy.
                if (WebServices.HasNetworkConnection() && !savedForm.IsTempInstanceID)
                {
                    using (GetUserDialogService().Loading(LocalizationStrings.Loading))
                    {
                        var response = await _auditService.GetSavedAuditFormAsync(savedForm.InstanceID);
                        // A failed or empty response falls back to the list copy instead of
                        // stopping.
                        if (response?.IsSuccess == true && response.Data != null)
                        {
                            form = response.Data;
                            form.SetChildren();
                        }
                    }
                }

                var auditPage = new AuditPage(new AuditViewModel(form, Navigation));
                // The audit page is pushed without a back button.
                NavigationPage.SetHasBackButton(auditPage, false);
                await Navigation.PushAsync(auditPage);
            }
            catch (Exception ex)
            {
                // Any failure while fetching or navigating is shown as an alert with the exception
                // message.
                await ShowErrorAlertAsync(ex.Message, LocalizationStrings.Error);
            }
        }

        private async Task DeleteSavedAuditAsync(AuditForm savedForm)
        {
            if (savedForm == null || !await ShowConfirmAsync(LocalizationStrings.DeleteQuestion, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                return;
            }

            // Server-backed forms are deleted remotely first, so an offline or failed attempt
            // returns before the local copy is touched; temp-id forms are deleted only locally.
            if (!savedForm.IsTempInstanceID)
            {
                if (!WebServices.HasNetworkConnection())
                {
                    await ShowErrorAlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info);
                    return;
                }

                using (GetUserDialogService().Loading(LocalizationStrings.Loading))
                {
                    var response = await _auditService.DeleteOpenedInspectionsAsync(savedForm.InstanceID);
                    if (response == null || !response.IsSuccess)
                    {
                        // Uses the response's own message and title when present, falling back to
                        // the generic texts.
                        await ShowErrorAlertAsync(response?.ErrorMessage ?? LocalizationStrings.SomethingWentWrong, response?.TitleMessage ?? LocalizationStrings.Error);
                        return;
                    }
                }
            }

            AuditFormRepository.SharedInstance.DeleteSavedAudition(savedForm);
            // The form is also removed from the master list, and the search runs again so the
            // visible list matches.
            _allSavedForms.Remove(savedForm);
            ApplySearch();
        }

        private async Task CloseAsync()
        {
            // Clears the saved-audit state and the current form before popping the top modal page.
            _currentUserState.ClearSavedAudit();
            _currentUserState.CurrentAuditForm = null;
            await Navigation.PopModalAsync();
        }
    }
}
