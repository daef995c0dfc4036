/*
 * Runs the modal page where the user picks a score for an audit question. The constructor builds
 * the choices from the question's score list, sorted by ascending value, preselects the stored
 * score, and keeps a ScoreItemFullModel made from the current one for Cancel. Tapping a choice
 * writes it straight into the shared score view model and the question, which is why Cancel has to
 * restore the kept model after confirmation. Next becomes enabled once a score is chosen. Choosing
 * the last, highest score clears the score model through its own method and closes the page, while
 * any other choice pushes an explanation page whose finish event pops a modal.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using SafetyProduct.Data;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Models;
using SafetyProduct.Views.Inspections;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Resources = SafetyProduct.Resources;

namespace SafetyProduct.ViewModels.Inspections.Score
{
    public class ScoreSetNumberPageViewModel : BaseViewModel
    {
        #region fields
        private OneToFiveItemScoreViewModel _scoreViewModel;
        private Legacy.Data.Audit.AuditQuestion _auditQuestion;
        AuditQuestionViewModel _auditQuestionViewModel;
        private string _scoreTitle;
        private ObservableCollection<ScoreItem> _scoreItemsCollection;
        private ScoreItem _selectedScore;
        private bool _isEnableNext;
        #endregion

        #region public properties

        public ScoreItemFullModel PreviousScoreViewModel { get; set; }

        public AuditForm AuditForm
        {
            get; set;
        }

        public string ScoreTitle
        {
            get => _scoreTitle;
            set => SetProperty(ref _scoreTitle, value);
        }

        public ObservableCollection<ScoreItem> ScoreItemsCollection
        {
            get => _scoreItemsCollection;
            set => SetProperty(ref _scoreItemsCollection, value);
        }

        public ScoreItem SelectedScore
        {
            get => _selectedScore;
            set => SetProperty(ref _selectedScore, value);
        }

        public bool IsEnableNext
        {
            get => _isEnableNext;
            // ChangeCanExecute makes the Next button read IsEnableNext again. The cast holds
            // because the getter only ever creates a Command.
            set { SetProperty(ref _isEnableNext, value); ((Command)GoToNextCommand).ChangeCanExecute(); }
        }
        #endregion

        #region commands
        private ICommand _cancelCommand;
        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new Command(
                                    async () => await CancelCommandAsync()));

        private ICommand _goToNextCommand;
        public ICommand GoToNextCommand =>
            _goToNextCommand ?? (_goToNextCommand = new Command(
                                    async () => await GoToNextAsync(),
                                            () => IsEnableNext));
        #endregion
        #region constructors
        public ScoreSetNumberPageViewModel(INavigation navigation, Legacy.Data.Audit.AuditQuestion auditQuestion,
            OneToFiveItemScoreViewModel scoreViewModel, AuditQuestionViewModel auditQuestionViewModel) : base(navigation)
        {

            _scoreViewModel = scoreViewModel;
            _auditQuestion = auditQuestion;
            _auditQuestionViewModel = auditQuestionViewModel;
            // The question view model's ParentViewModel must be set, because the AuditForm is read
            // from it.
            AuditForm = _auditQuestionViewModel.ParentViewModel.AuditForm;
            ScoreTitle = scoreViewModel.ScoreLabel;
            SetScoreCollection();
            // Built after the collection is set up. SetScoreCollection does not touch
            // ScoreItemFullModel, so this records the state from before any tap.
            PreviousScoreViewModel = new ScoreItemFullModel(_scoreViewModel.ScoreItemFullModel);
        }
        #endregion
        void SetScoreCollection()
        {
            ScoreItemsCollection = new ObservableCollection<ScoreItem>();

            // ScoreQuestionsList must not be null here, because foreach over null throws.
            foreach (var scoreObject in _auditQuestion.ScoreQuestionsList)
            {
                

                var scoreItem = new ScoreItem
                {
                    ScoreLabel = scoreObject.ScoreLabel,
                    ScoreValue = scoreObject.ScoreValue,
                    IsEquealToThresholdScore = _auditQuestion.Threshold == scoreObject.ScoreValue,
                    Id = (int)scoreObject.ID,
                };

                ScoreItemsCollection.Add(scoreItem);
            }

            // Sorting ascending places the highest value last, and GoToNextAsync relies on that
            // position. OrderBy is stable, so equal values keep the order of the question's list.
            ScoreItemsCollection = new ObservableCollection<ScoreItem>(ScoreItemsCollection?.OrderBy(score => score.ScoreValue)); ;

            ScoreItemsCollection?.ForEach(score =>
            {
                // Each choice's command passes its parameter to ScoreSelected, so a tap updates
                // the shared selection.
                score.ScoreSelectedCommand = new Command<ScoreItem>((scoreItemObject) =>
                {
                    ScoreSelected(scoreItemObject);
                });
            });
            SetSelectedScore();
        }
        void SetSelectedScore()
        {
            // Runs only when a score is already stored; otherwise Next stays disabled until the
            // user taps a choice. When the stored ID matches no choice, SelectedScore becomes
            // null, but Next is still enabled.
            if (_scoreViewModel?.ScoreItemFullModel.ScoreId != null)
            {
                var selectedScore = ScoreItemsCollection?.FirstOrDefault(score => score.Id == _scoreViewModel.ScoreItemFullModel.ScoreId);
                SelectedScore = selectedScore;
                if (selectedScore != null)
                    selectedScore.IsSelected = true;

                IsEnableNext = true;
                RaisePropertyChanged("ScoreItemsCollection");
                RaisePropertyChanged("IsEnableNext");
            }
        }

        void ScoreSelected(ScoreItem scoreItemObject)
        {
            if (scoreItemObject != null)
            {
                scoreItemObject.IsSelected = true;
                // Clearing every other item keeps the selection to exactly one.
                ScoreItemsCollection.Where(score => score != scoreItemObject).ForEach(s => s.IsSelected = false);

                IsEnableNext = ScoreItemsCollection.FirstOrDefault(score => score.IsSelected) != null;

                // These writes reach the shared score view model and the question right away,
                // before Next or Cancel is pressed.
                _scoreViewModel.ScoreItemFullModel.ScoreId = scoreItemObject.Id;
                _scoreViewModel.ScoreValue = scoreItemObject.ScoreValue;
                SelectedScore = scoreItemObject;
                _auditQuestion.ScoreValue = _scoreViewModel.ScoreValue;
            }
        }

        private async Task CancelCommandAsync()
        {
            if (await GetUserDialogService().ConfirmAsync(Resources.LocalizationStrings.CancelLostQuestion, Resources.LocalizationStrings.Warning, Resources.LocalizationStrings.Yes, Resources.LocalizationStrings.No))
            {
                // Puts back the model kept at construction and recomputes ScoreValue from its
                // ScoreId. When that model held no score, ScoreValue becomes null.
                _scoreViewModel.ScoreItemFullModel = PreviousScoreViewModel;
                var score = ScoreItemsCollection.FirstOrDefault(score => score.Id == _scoreViewModel.ScoreItemFullModel.ScoreId);
                _scoreViewModel.ScoreValue = score?.ScoreValue;
                await Navigation.PopModalAsync();
            }
        }

        private async Task GoToNextAsync()
        {
            // Compares by reference against the last, highest-valued item. For values 1 to 5,
            // choosing 5 clears the model and closes, while choosing 3 opens the explanation page.
            if (SelectedScore != ScoreItemsCollection[ScoreItemsCollection.Count - 1])
            {
                var vm = new ScoreExplanationPageViewModel(Navigation, _scoreViewModel, _auditQuestion, this, _auditQuestionViewModel);
                // This AuditForm comes from the score view model's grandparent, not from the
                // question view model used in the constructor.
                vm.AuditForm = _scoreViewModel.ParentViewModel.ParentViewModel.AuditForm;
                // Removing the handler before adding it keeps at most one subscription on this
                // view model.
                vm.FinishedScoreExplanationEvent -= ScoreexplanationVM_FinishedScoreExplanationEvent;
                vm.FinishedScoreExplanationEvent += ScoreexplanationVM_FinishedScoreExplanationEvent;
                var scoreExplanationPage = new ScoreExplanationPage(vm);
                await Navigation.PushModalAsync(scoreExplanationPage);
            }
            else
            {
                _scoreViewModel.ScoreItemFullModel.ClearScoreModelIfBestScore();
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// An async void handler, so the pop cannot be awaited by the event's raiser. It removes
        /// the topmost modal page once the explanation reports that it has finished.
        /// </summary>
        private async void ScoreexplanationVM_FinishedScoreExplanationEvent()
        {
            await Navigation.PopModalAsync();
        }
    }
}
