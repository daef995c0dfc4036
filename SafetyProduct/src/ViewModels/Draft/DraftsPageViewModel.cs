/*
 * Loads the user's report drafts, shows them newest first, and lets the user open or delete one.
 * GetDraftsAsync is the single loading path. With a network connection it fetches from
 * IDraftService and replaces the local DataAccess table with the result; without one it reads that
 * cached table instead. Every loaded item then gets select and delete commands that route back
 * into this class. Opening a draft fetches its details and optional audio, stores the audio on the
 * shared ReportData instance, and goes back to the previous page with the draft in the navigation
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models;
using SafetyProduct.Resources;
using SafetyProduct.Services.Draft;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.Draft
{
    public class DraftsPageViewModel : NewBaseViewModel
    {
        #region -- Private helpers --
        private readonly IDraftService _draftService;
        #endregion

        #region -- Public properties --

        private List<ReportDraftViewModel> _drafts;

        public List<ReportDraftViewModel> Drafts
        {
            get { return _drafts; }
            set
            {
                // The field is assigned before SetProperty runs, so SetProperty sees no change and
                // raises nothing; GetDraftsAsync raises Drafts explicitly after loading.
                _drafts = value;
                SetProperty(ref _drafts, value);
            }
        }

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }

        #endregion

        #region --Commands--

        private System.Windows.Input.ICommand _refreshCommand;
        /// <summary>
        /// The command is created lazily on first read and then reused; executing it reruns the
        /// whole load, network or cache, through GetDraftsAsync.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand =>
            _refreshCommand ?? (_refreshCommand = new Command(async () => await GetDraftsAsync()));
    

        #endregion

        public DraftsPageViewModel(INavigationService navigationService,
            IDraftService draftService) : base(navigationService)
        {
            _draftService = draftService;
        }

          
        #region -- Private helpers --

        /// <summary>
        /// Public so that the refresh command, OnNavigatingTo and the delete flow all share one
        /// loading path.
        /// </summary>
        public async Task GetDraftsAsync()
        {
            // The loading dialog is disposed when the using block ends, including on the early
            // return when nothing was loaded.
            using (DialogService.Loading(LocalizationStrings.GettingDrafts))
            {
                IsRefreshing = true;
                List<ReportDraftViewModel> draftsCollection = null;

                if (Data.WebServices.WebServices.HasNetworkConnection())
                {
                    var draftsResult = await _draftService.GetDraftsAsync();
                    if (draftsResult != null && draftsResult.Data != null)
                    {
                        draftsCollection = draftsResult.Data;
                        // The cached table is cleared and refilled with the server list, so an
                        // offline load later shows exactly what the last successful online load
                        // returned.
                        DataAccess.Instance.DeleteTable<ReportDraftViewModel>();
                        DataAccess.Instance.InsertItems(draftsCollection);
                    }
                }
                else
                {
                    // This ascending order is overridden by the descending sort below, so online
                    // and offline results end up in the same order.
                    draftsCollection = DataAccess.Instance.GetItems<ReportDraftViewModel>()?.OrderBy(i => i.CreatedDate)
                        .ToList();
                }

                // Null means the online call returned no data or the cache read returned null; the
                // previously shown Drafts list is then kept unchanged.
                if (draftsCollection == null)
                {
                    IsRefreshing = false;
                    return;
                }
              
                // Newest first: drafts created on the 3rd and the 5th are listed as the 5th, then
                // the 3rd.
                draftsCollection = draftsCollection.OrderByDescending(d => d.CreatedDate).ToList();
                Drafts = draftsCollection;
                // Items from the service or the cache carry no commands, so select and delete are
                // attached on every load; each one calls back into this view model with the tapped
                // draft.
                Drafts.ForEach(audit => audit.SelectDraftCommand = new Command<ReportDraftViewModel>(async draftForms => await ItemSelectCommandAsync(draftForms)));
                Drafts.ForEach(audit => audit.DeleteDraftCommand = new Command<ReportDraftViewModel>(async draftForms => await DeleteDraftCommandAsync(draftForms)));

                IsRefreshing = false;

                RaisePropertyChanged("IsRefreshing");
                // Explicit notification is needed because the Drafts setter does not raise it
                // itself.
                RaisePropertyChanged("Drafts");
            }
        }

        /// <summary>
        /// The draft is deleted only after the user confirms; answering No leaves the list
        /// untouched and skips the reload.
        /// </summary>
        private async Task DeleteDraftCommandAsync(ReportDraftViewModel draft)
        {
            if (draft != null)
            {
                if (await DialogService.ConfirmAsync(
                    LocalizationStrings.DeleteDraftQuestion,
                    okText: LocalizationStrings.Yes,
                    cancelText: LocalizationStrings.No))
                {
                    // try delete draft
                    var deleteResult = await _draftService.DeleteDrafrAsync(draft.ID);
                    // A null result is treated like success, so no alert is shown; the list is
                    // reloaded whether the delete succeeded or not.
                    if (deleteResult != null && !deleteResult.IsSuccess)
                    {
                        await DialogService.AlertAsync(deleteResult.ErrorMessage, deleteResult.TitleMessage,
                            LocalizationStrings.OK);
                    }

                    // Reload the drafts list
                    await GetDraftsAsync();
                }
            }
        }

        /// <summary>
        /// Opening a draft needs a connection because its details and audio are fetched from the
        /// server; offline, only an alert is shown.
        /// </summary>
        private async Task ItemSelectCommandAsync(ReportDraftViewModel draft)
        {
            if (draft != null)
            {
                if (Data.WebServices.WebServices.HasNetworkConnection())
                {
                    IResponseData<object> result_deatails = null;
                    IResponseData<Legacy.Data.Models.AudioInfo> result_audioById = null;
                    StatementData draftStatementModel = null;
                    using (DialogService.Loading(LocalizationStrings.Loading))
                    {
                        result_deatails = await _draftService.GetDraftDataDetailsByIdNewAPI(draft.ID);
                    }

                    if (result_deatails != null && result_deatails.IsSuccess && result_deatails.Data != null)
                    {
                        // The details payload is stored as text on the draft so the adapter can
                        // convert that JSON into StatementData.
                        draft.DraftData = result_deatails.Data.ToString();
                        using (DialogService.Loading(LocalizationStrings.Loading))
                        {
                           draftStatementModel = DraftDataAdapter.ConvertDraftJsonToStatementData(draft);
                        }

                        if (draftStatementModel != null)
                        {
                            // An AudioId of 0 means the draft has no recording, so no audio
                            // request is made.
                            if (draftStatementModel?.AudioId != 0)
                            {
                                using (DialogService.Loading(LocalizationStrings.LoadingAudioFile))
                                {
                                    result_audioById =
                                        await _draftService.GetDraftAuddioById(draftStatementModel.AudioId);
                                    if (result_audioById != null && result_audioById.Data !=null)
                                    {
                                        // The recording is kept on the shared ReportData instance
                                        // rather than in the navigation parameters; a failed fetch
                                        // only warns, and navigation still continues.
                                        ReportData.SharedInstance.AudioRecordingBase64 =
                                            result_audioById.Data.ContentAsBase64;
                                        ReportData.SharedInstance.AudioRecordingType =
                                            result_audioById.Data.Type;
                                    }
                                    else
                                    {
                                        await DialogService.AlertAsync(LocalizationStrings.NotLoadedAudioFile,
                                            LocalizationStrings.Warning);
                                    }
                                }
                            }
                        }

                        // draftStatementModel can still be null here if conversion failed, and it
                        // is passed on anyway; SavedDraftId carries the draft's ReportTypeId, not
                        // its ID.
                        NavigationParameters navigationParameters = new NavigationParameters
                        {
                            { "SavedDraftAsStatementData", draftStatementModel },
                            { "SavedDraft", draft},
                            { "SavedDraftId", draft.ReportTypeId }
                        };


                        await NavigationService.GoBackAsync(navigationParameters);
                    }
                    else
                        await DialogService.AlertAsync(LocalizationStrings.SomethingWentWrong, LocalizationStrings.Warning, LocalizationStrings.OK);
                }
                else
                    await DialogService.AlertAsync(LocalizationStrings.NoInternet, LocalizationStrings.Info, LocalizationStrings.OK);
            }
        }

        #endregion

        /// <summary>
        /// Runs as async void, so the drafts are reloaded on every navigation to this page.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            await this.GetDraftsAsync();
        }
    }
}
