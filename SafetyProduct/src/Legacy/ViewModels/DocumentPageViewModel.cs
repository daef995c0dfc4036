/*
 * Lists documents page by page, filtered by the selected tags and the search text. On navigation
 * it loads the tags, puts a synthetic "All" tag with id -1 first and selects it, then loads the
 * first page. Picking a tag, removing one or searching resets paging and reloads from page 1,
 * while load-more appends the next page until the count reaches the server's total. Tag picks come
 * back from a popup list through a MessagingCenter "ItemSelected" message. A busy flag keeps two
 * page loads from running at once.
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
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Remote.Document;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Pages;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class DocumentPageViewModel : BaseViewModel, INavigatedAware
    {
        private readonly IDocumentService _documentService;
        private readonly IKeyboardService _keyboardService;
        private ICommand _tagCommand;
        /// <summary>
        /// Full tag list given to the picker; once tags load, its first entry is the "All" tag,
        /// which the fallback code takes with First().
        /// </summary>
        private List<TagModelResponseObject> _initialTags;
        private ObservableCollection<DocumentModel> _documents;
        private ObservableCollection<TagModelResponseObject> _selectedTags;
        private ICommand _removeTagCommand;
        private ICommand _documentTapCommand;
        private ICommand _loadMoreDocumentCommand;
        /// <summary>
        /// Page number of the next page to request; it starts at 1 after a reset.
        /// </summary>
        private int _nextPageToLoad;
        /// <summary>
        /// Total reported by the server; -1 after a reset means unknown, so the "everything loaded"
        /// check cannot match the empty list (count 0) before the first response.
        /// </summary>
        private int _totalDocuments;
        /// <summary>
        /// Set while a page request is in flight so overlapping load-more triggers are dropped.
        /// </summary>
        private bool _isLoadingDocuments;
        private string _searchText;
        private ICommand _searchCommand;

        public DocumentPageViewModel(IDocumentService documentService, IKeyboardService keyboardService)
        {
            _documentService = documentService;
            _keyboardService = keyboardService;
            TagCommand = new AsyncCommand(ExecuteTagCommandAsync);
            Documents = new ObservableCollection<DocumentModel>();
            _initialTags = new List<TagModelResponseObject>();
            SelectedTags = new ObservableCollection<TagModelResponseObject>();
            RemoveTagCommand = new AsyncCommand<TagModelResponseObject>(ExecuteRemoveTagCommandAsync);
            DocumentTapCommand = new AsyncCommand<DocumentModel>(ExecuteDocumentTapCommandAsync);
            LoadMoreDocumentCommand = new AsyncCommand(ExecuteLoadMoreDocumentCommandAsync);
            SearchCommand = new AsyncCommand(ExecuteSearchCommandAsync);
            ResetLoadedCountDocuments();
        }

        public ICommand TagCommand
        {
            get => _tagCommand;
            set => SetProperty(ref _tagCommand, value);
        }

        public ObservableCollection<TagModelResponseObject> SelectedTags
        {
            get => _selectedTags;
            set => SetProperty(ref _selectedTags, value);
        }

        public ObservableCollection<DocumentModel> Documents
        {
            get => _documents;
            set => SetProperty(ref _documents, value);
        }

        public ICommand RemoveTagCommand
        {
            get => _removeTagCommand;
            set => SetProperty(ref _removeTagCommand, value);
        }

        public ICommand DocumentTapCommand
        {
            get => _documentTapCommand;
            set => SetProperty(ref _documentTapCommand, value);
        }

        public ICommand LoadMoreDocumentCommand
        {
            get => _loadMoreDocumentCommand;
            set => SetProperty(ref _loadMoreDocumentCommand, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public ICommand SearchCommand
        {
            get => _searchCommand;
            set => SetProperty(ref _searchCommand, value);
        }

        /// <summary>
        /// Prism's interface returns void, so this handler is async void and the navigation caller
        /// does not wait for it.
        /// </summary>
        public async void OnNavigatedTo(NavigationParameters parameters)
        {
            await LoadTagsAsync();

            // If the tag request fails on the first visit, the list is still the empty one from
            // the constructor, so neither the "All" tag nor any documents are loaded.
            if (_initialTags.Count == 0)
                return;

            //Insert All tag
            AddTag(_initialTags.First());

            await LoadDocumentsAsync();
        }

        public void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        private async Task LoadTagsAsync()
        {
            UserDialogs.Instance.ShowLoading(LocalizationStrings.Loading);

            var response = await _documentService.GetTagsAsync();

            if (response == null)
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.ErrorGetTags, LocalizationStrings.Error,
                    LocalizationStrings.OK);
                return;
            }

            // Rebuilt on each load with the id -1 "All" entry first; elsewhere, id -1 means "no
            // tag filter".
            _initialTags = new List<TagModelResponseObject>
            {
                new TagModelResponseObject
                {
                    Id = -1,
                    Label = LocalizationStrings.All
                }
            };

            foreach (var tag in response)
                _initialTags.Add(new TagModelResponseObject
                {
                    Id = tag.Id,
                    Label = tag.Name
                });

            UserDialogs.Instance.HideLoading();
        }

        private async Task LoadDocumentsAsync()
        {
            if (WebServices.HasNetworkConnection() == false)
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.DocumentsNoInternet,
                    LocalizationStrings.Info);
                _isLoadingDocuments = false;
                return;
            }

            // Only one load runs at a time; a second call made while a page is still loading
            // simply returns.
            if (_isLoadingDocuments == false)
                _isLoadingDocuments = true;
            else
                return;

            // Stops once every record is loaded: after a response with TotalRecords 3 adds 3
            // documents, the next load-more returns here.
            if (_totalDocuments == Documents.Count)
            {
                _isLoadingDocuments = false;
                return;
            }

            UserDialogs.Instance.ShowLoading(LocalizationStrings.Loading);

            // The "All" tag is dropped from the filter, so a selection of only "All" sends an
            // empty tag list.
            var tags = SelectedTags.Where(x => x.Id != -1).Select(x => x.Id).ToList();
            var response = await _documentService.GetDocumentsAsync(_nextPageToLoad, tags, false, SearchText);

            if (response?.Documents == null)
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.ErrorGetDocuments, LocalizationStrings.Error,
                    LocalizationStrings.OK);
                _isLoadingDocuments = false;
                UserDialogs.Instance.HideLoading();
                return;
            }

            // Refreshed on every page, so the end check uses the server's latest count.
            _totalDocuments = response.TotalRecords;

            foreach (var document in response.Documents) Documents.Add(document);

            // Advanced only after a successful page, so a failed request is retried with the same
            // page number next time.
            _nextPageToLoad++;

            UserDialogs.Instance.HideLoading();
            _isLoadingDocuments = false;
        }

        private async Task ExecuteTagCommandAsync()
        {
            // The picker receives the current selection and the full tag list; the result comes
            // back through the message subscribed below.
            await PopupNavigation.Instance.PushAsync(
                new DataListViewPage(EListDataType.Tag, null, false, SelectedTags, _initialTags));

            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", obj =>
            {
                // Unsubscribes on the first message, so each opening of the picker yields at most
                // one selection.
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");

                if (!(obj is TagModelResponseObject tag))
                    return;

                AddTag(tag);
                ResetLoadedCountDocuments();
                // Started without awaiting, because the MessagingCenter callback is a synchronous
                // Action.
                LoadDocumentsAsync();
            });
        }

        /// <summary>
        /// A real tag replaces "All": a selection of [All] plus tag 5 becomes [5]. Adding "All"
        /// clears the rest: [5, 7] becomes [All].
        /// </summary>
        private void AddTag(TagModelResponseObject tag)
        {
            //Start selection loading
            UserDialogs.Instance.ShowLoading(LocalizationStrings.Loading);

            if (tag.Id != -1)
            {
                var initialTag = SelectedTags.FirstOrDefault(t => t.Id == -1);
                if (initialTag != null) SelectedTags.Remove(initialTag);
            }
            else
            {
                SelectedTags.Clear();
            }

            SelectedTags.Add(tag);

            //End selection loading
            UserDialogs.Instance.HideLoading();
        }

        private async Task ExecuteRemoveTagCommandAsync(TagModelResponseObject tag)
        {
            // When only "All" is selected, removing any other tag is ignored. Removing "All"
            // itself empties the list, puts "All" back below and reloads.
            if (SelectedTags.Count == 1 && SelectedTags.First().Id == -1 && tag.Id != -1)
                return;

            SelectedTags.Remove(tag);

            // The selection is never left empty; it falls back to the "All" tag, so the list shows
            // unfiltered results.
            if (SelectedTags.Count == 0)
                AddTag(_initialTags.First());

            ResetLoadedCountDocuments();
            await LoadDocumentsAsync();
        }

        private async Task ExecuteDocumentTapCommandAsync(DocumentModel document)
        {
            await PopupNavigation.Instance.PushAsync(new DocumentDetailsPopupPage(document));
        }

        private async Task ExecuteLoadMoreDocumentCommandAsync()
        {
            await LoadDocumentsAsync();
        }

        private async Task ExecuteSearchCommandAsync()
        {
            ResetLoadedCountDocuments();
            await LoadDocumentsAsync();
        }

        /// <summary>
        /// Clears the list and sets page 1 and total -1 so the next load starts over. Callers must
        /// reset like this before changing filters, or new results would be appended to old ones.
        /// </summary>
        private void ResetLoadedCountDocuments()
        {
            Documents.Clear();
            _nextPageToLoad = 1;
            _totalDocuments = -1;
        }
    }
}
