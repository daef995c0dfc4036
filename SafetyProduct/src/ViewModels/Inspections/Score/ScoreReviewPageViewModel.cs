/*
 * Fills a read-only review of a question's one-to-five score, built around SetUIValues. The
 * constructor does not call SetUIValues, so the display properties keep their defaults until it
 * runs. When it runs, it derives the status text and the name and title of the employee or
 * contractor the item is assigned to or resolved by, looked up in the shared ReportData lists. It
 * also decides whether the assignment details show, which happens when the score is at or below
 * the threshold, and whether the explanation section shows, which happens when the chosen score is
 * not the highest. Edit opens the score picker as a modal, and it is allowed only when the
 * question has no task ID. Close pops the modal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using SafetyProduct.Data;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.Inspections.Score
{
    public class ScoreReviewPageViewModel : BaseViewModel
    {
        #region fields
        private bool _isVisibleScoreExplanationModule;
        private Legacy.ViewModels.OneToFiveItemScoreViewModel _scoreViewModel;

        private INavigation _navigation;
        private Legacy.Data.Audit.AuditQuestion _auditQuestion;
        AuditQuestionViewModel _viewModel;
        #endregion

        #region public properties

        public bool IsVisibleScoreExplanationModule
        {
            get => _isVisibleScoreExplanationModule;
            set => SetProperty(ref _isVisibleScoreExplanationModule, value);
        }
        public Legacy.ViewModels.OneToFiveItemScoreViewModel ScoreViewModel
        {
            get => _scoreViewModel;
            set => SetProperty(ref _scoreViewModel, value);
        }

        string _assignedPersonsName;
        public string AssignedPersonsName
        {
            get => _assignedPersonsName;
            set => SetProperty(ref _assignedPersonsName, value);
        }
        string _personsActionsTitleName = string.Empty;
        public string PersonsActionsTitleName
        {
            get => _personsActionsTitleName;
            set
            {
                SetProperty(ref _personsActionsTitleName, value);
            }
        }

        string _completitionStatus;
        public string CompletitionStatus
        {
            get => _completitionStatus;
            set => SetProperty(ref _completitionStatus, value);
        }

        private bool _isNeedToShowAssignValues;
        public bool IsNeedToShowAssignValues
        {
            get => _isNeedToShowAssignValues;
            set => SetProperty(ref _isNeedToShowAssignValues, value);
        }

        bool _isCanBeEdited;
        public bool IsCanBeEdited
        {
            get => _isCanBeEdited;
            set
            {
                SetProperty(ref _isCanBeEdited, value);
            }
        }
        #endregion
        #region commands
        private System.Windows.Input.ICommand _closeCommand;
        public System.Windows.Input.ICommand CloseCommand =>
            _closeCommand ?? (_closeCommand = new Command(
                                    async () => await CloseCommandAsync()));

        private System.Windows.Input.ICommand _editCommand;
        public System.Windows.Input.ICommand EditCommand =>
            _editCommand ?? (_editCommand = new Command(
                                    async () => await EditCommandAsync(),
                                            () => IsCanBeEdited));
        #endregion
        #region constructors
        public ScoreReviewPageViewModel(INavigation navigation, Legacy.Data.Audit.AuditQuestion auditQuestion, Legacy.ViewModels.OneToFiveItemScoreViewModel
                                        scoreViewModel, AuditQuestionViewModel viewModel) : base(navigation)
        {
            ScoreViewModel = scoreViewModel;
            _navigation = navigation;
            _auditQuestion = auditQuestion;
            _viewModel = viewModel;
            // Worked once, at construction: a TaskId of null or 0 makes the question editable,
            // while any other value disables EditCommand through its CanExecute.
            IsCanBeEdited = _viewModel.Question.TaskId == null || _viewModel.Question.TaskId == 0;
        }

        #endregion
        /// <summary>
        /// The picker receives the same score view model, so a score chosen there changes the
        /// object this review displays.
        /// </summary>
        async Task EditCommandAsync()
        {
            var vm = new ScoreSetNumberPageViewModel(_navigation, _auditQuestion, ScoreViewModel, _viewModel);
            var scoreSetNumberPage = new NavigationPage(new Views.Inspections.ScoreSetNumberPage(vm));
            await Navigation.PushModalAsync(scoreSetNumberPage);
        }

        public void SetUIValues()
        {
            // Only a value equal to true counts as Resolved; anything else shows Open.
            CompletitionStatus = ScoreViewModel.ScoreItemFullModel.IsResolved == true ? Resources.LocalizationStrings.Resolved : Resources.LocalizationStrings.Open;

            if (ScoreViewModel.ScoreItemFullModel.IsResolved == false)
            {
                // Employee assignment is checked before contractor assignment. EmployeeList keys
                // are strings, so the ID is compared through ToString, and when no employee
                // matches, the name becomes null.
                if (ScoreViewModel.ScoreItemFullModel.AssignedToId != null)
                {
                    // When neither AssignedToId nor AssignedToContractorId is set, the name and
                    // title keep whatever values they had before.
                    var employeeItem = Legacy.Data.Audit.ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == ScoreViewModel.ScoreItemFullModel.AssignedToId.ToString());
                    AssignedPersonsName = employeeItem?.FullName;
                    PersonsActionsTitleName = Resources.LocalizationStrings.AssignedToEmployee + " : ";
                }
                else if (ScoreViewModel.ScoreItemFullModel.AssignedToContractorId != null)
                {
                    var contractorItem = Legacy.Data.Audit.ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == _scoreViewModel.ScoreItemFullModel.AssignedToContractorId);
                    // Builds a four-line block of name, contact, phone and email. A contractor
                    // that is not found gives the labels with empty values, because concatenating
                    // a null yields an empty string.
                    AssignedPersonsName = contractorItem?.Name +
                        "\n" + Resources.LocalizationStrings.ContactName + " : " + contractorItem?.ContactName +
                        "\n" + Resources.LocalizationStrings.Phone + " : " + contractorItem?.ContactPhone +
                        "\n" + Resources.LocalizationStrings.E_mail + " : " + contractorItem?.ContactEmail;
                    PersonsActionsTitleName = Resources.LocalizationStrings.AssignedToContractor + " : ";
                }
            }
            else
            {
                // Mirrors the open case, but uses the resolver IDs and the resolved-by titles. As
                // before, nothing changes when neither ID is set.
                if (ScoreViewModel.ScoreItemFullModel.ResolvedById != null)
                {
                    var employeeItem = Legacy.Data.Audit.ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == ScoreViewModel.ScoreItemFullModel.ResolvedById.ToString());
                    AssignedPersonsName = employeeItem?.FullName;
                    PersonsActionsTitleName = Resources.LocalizationStrings.ResolvedByEmployee + " : ";
                }
                else if (ScoreViewModel.ScoreItemFullModel.ResolvedByContractorId != null)
                {
                    var contractorItem = Legacy.Data.Audit.ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == _scoreViewModel.ScoreItemFullModel.ResolvedByContractorId);
                    AssignedPersonsName = contractorItem?.Name +
                        "\n" + Resources.LocalizationStrings.ContactName + " : " + contractorItem?.ContactName +
                        "\n" + Resources.LocalizationStrings.Phone + " : " + contractorItem?.ContactPhone +
                        "\n" + Resources.LocalizationStrings.E_mail + " : " + contractorItem?.ContactEmail;
                    PersonsActionsTitleName = Resources.LocalizationStrings.ResolvedByContractor + " : ";
                }

            }

            // With a threshold of 2, a score of 2 shows the assignment values and a score of 3
            // hides them.
            IsNeedToShowAssignValues = ScoreViewModel.ScoreValue <= ScoreViewModel.Threshold;

            // With an empty or null list, IsVisibleScoreExplanationModule keeps its earlier value.
            if (_auditQuestion.ScoreQuestionsList != null && _auditQuestion.ScoreQuestionsList.Count > 0)
            {
                // Sorting ascending and taking the last entry gives the highest-valued score. For
                // values 1 to 5, that is the entry with 5, and the explanation is hidden only when
                // the chosen ScoreId is that entry's ID.
                var bestScoreObj = _auditQuestion.ScoreQuestionsList?.OrderBy(score => score.ScoreValue).ToList()[_auditQuestion.ScoreQuestionsList.Count - 1];
                IsVisibleScoreExplanationModule = ScoreViewModel.ScoreItemFullModel.ScoreId != bestScoreObj?.ID;
            }

            // The ScoreViewModel reference itself is unchanged, so SetProperty would not notify,
            // and these explicit raises make bindings read its inner values again.
            OnPropertyChanged("ScoreViewModel");
            OnPropertyChanged("IsVisibleScoreExplanationModule");
        }

        private async Task CloseCommandAsync()
        {
            await Navigation.PopModalAsync();
        }
    }
}
