/*
 * Drives a single audit question on screen and keeps the question model, the parent AuditViewModel
 * and the question's popups in step. The constructor stores the question and hands it to a
 * per-type setup step, which either builds a child view model or subscribes to the question's
 * PropertyChanged so that checkbox changes recalculate the parent's category status. The answer
 * commands route through SetAnswerAsync and RemoveAnswer, which change Question.AuditAnswer, raise
 * the IsPass/IsFail/IsNa notifications and open the fail-result page modally when needed.
 * FailResult, PreviousFailResult and PreviousAuditAnswer hold the state a cancelled fail-result
 * page rolls back to. ParentViewModel and HeaderQuestions are not set by the constructor, so they
 * must be assigned before any answer or score change reaches this object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using Prism.Ioc;

using Rg.Plugins.Popup.Services;

using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Legacy.Data;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Enums;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels.Inspections.Contractors;
using SafetyProduct.Views.PopupPages;

using Xamarin.Forms;

namespace SafetyProduct.ViewModels
{
    public class AuditQuestionViewModel : BaseViewModel
    {
        private readonly INavigation _navigation;
        private readonly IPhotoHelperService _photoHelperService;
        private readonly IKeyboardService _keyboardService;

        private int _selectionScoreInPercents;
        private string _selectionScoreText;
        private ICommand _openWebViewCommand;

        /// <summary>
        /// A question belongs to an instance form whenever the parent is not showing a fresh form.
        /// The getter reads ParentViewModel each time, so it needs the parent to be set.
        /// </summary>
        private bool _isInstanceForm => !ParentViewModel.IsFreshForm;
        private bool _isCheckAllNo;
        private bool _isCheckAllYes;
        private string _statusImage;

        public SignatureViewModel SignatureViewModel { get; set; }

        public List<AdditionalQuestion> AdditionalQuestionsList { get; set; }

        public ObservableCollection<PersonnelAssignmentListViewModel> PersonnelAssignmentListVM { get; set; }

        public List<PersonnelAssignment> PersonnelAssignmentList { get; set; }

        public PersonnelAssignmentViewModel PersonnelAssignmentVM { get; set; }

        public MultyEmployeeViewModel MultyEmployeeListVM { get; set; }

        public ObservableCollection<MultyEmployeeListViewModel> MultyEmployeeList { get; set; }

        public MultyEmployeeViewModel MultyEmployeeVM { get; set; }
        public OneToFiveItemScoreViewModel OneToFiveScoreItem { get; set; }
        public MultiAssetPageViewModel MultiAssetPageViewModel { get; set; }

        public PhoneWithCountriesViewModel PhoneWithCountriesViewModel { get; set; }

        public ContractorsViewModel ContractorsViewModel { get; set; }

        public ObservableCollection<AuditFormContractorWorkItem> AuditFormContractorWorkItemCollection { get; set; }

        public ObservableCollection<OneProductPhotoViewModel> PhotoCollection { get; set; }
        public ProductsPhotoViewModel ProductPhotoListVM { get; set; }

        public string SelectionScoreText
        {
            get { return _selectionScoreText; }

            set
            {
                SetProperty(ref _selectionScoreText, value);
            }
        }

        public AuditAnswer PassAnswer => AuditAnswer.Pass;

        public AuditAnswer FailAnswer => AuditAnswer.Fail;

        public AuditAnswer NaAnswer => AuditAnswer.NA;

        public AuditFailResult FailResult { get; set; }
        public AuditFailResult PreviousFailResult { get; set; }
        public AuditAnswer PreviousAuditAnswer { get; set; }
        public AuditQuestion Question { get; set; }

        public string QuestionText => Question.Text;

        public bool IsSelectAll => Question?.IsSelectAll ?? true;

        public UtilityType? UtilityType { get; set; }

        public string SubSectionHeaderText { get; set; }

        public WebViewSource WebViewHtmlSource { get; set; }

        public AuditViewModel ParentViewModel { get; set; }

        /// <summary>
        /// The command is created on first read and reused after that. It shows the procedure HTML
        /// built in SetUILogicBySubCategoryType in a popup.
        /// </summary>
        public ICommand OpenWebViewCommand => _openWebViewCommand ??= new Command(async () =>
                                              {
                                                  await OpenWebViewCommandAsync();
                                              });

        private async Task OpenWebViewCommandAsync()
        {
            await PopupNavigation.Instance.PushAsync(new WebViewPopupPage(WebViewHtmlSource), true);
        }

        /// <summary>
        /// Acts as a one-shot action, not a stored flag. Any assignment, including false, sets
        /// BoolResponse to false on every header question. Setting the field to true and then back
        /// to false raises two change notifications and leaves the bound control unchecked.
        /// </summary>
        public bool IsCheckAllNo
        {
            get { return _isCheckAllNo; }

            set
            {
                HeaderQuestions.ForEach(q => { q.Question.BoolResponse = false; });
                SetProperty(ref _isCheckAllNo, true);
                SetProperty(ref _isCheckAllNo, false);
            }
        }

        /// <summary>
        /// Works the same way as IsCheckAllNo, but sets BoolResponse to true on every header
        /// question.
        /// </summary>
        public bool IsCheckAllYes
        {
            get { return _isCheckAllYes; }

            set
            {
                HeaderQuestions.ForEach(q => { q.Question.BoolResponse = true; });
                SetProperty(ref _isCheckAllYes, true);
                SetProperty(ref _isCheckAllYes, false);
            }
        }

        public bool IsPassAnswer => Question.AuditAnswer == AuditAnswer.Pass;

        /// <summary>
        /// FailResolved counts as a fail here, so fail-related UI stays visible after a task is
        /// resolved. Unlike its two siblings, this property returns false when Question is null.
        /// </summary>
        public bool IsFailAnswer => Question != null && (Question.AuditAnswer == AuditAnswer.Fail ||
                                     Question.AuditAnswer == AuditAnswer.FailResolved);

        public bool IsNaAnswer => Question.AuditAnswer == AuditAnswer.NA;

        public string StatusImage
        {
            get => _statusImage;
            set
            {
                SetProperty(ref _statusImage, value);
            }
        }

        /// <summary>
        /// The command parameter must be an AuditAnswer. The cast throws on any other type.
        /// </summary>
        public ICommand AuditQuestionAnswerCommand => _auditQuestionAnswerCommand ??= new Command(async t => { await SetAnswerAsync((AuditAnswer)t); });

        public ICommand RemoveAnswerCommand => _removeAnswerCommand ??= new Command(RemoveAnswer);

        public ICommand ShowConfirmPopupCommand => _showConfirmPopupCommand ??= new Command(ShowPromptText);

        public List<AuditQuestionViewModel> HeaderQuestions { get; set; }

        private ICommand _auditQuestionAnswerCommand;
        private ICommand _removeAnswerCommand;
        public ICommand _showConfirmPopupCommand;

        /// <summary>
        /// Both services are resolved here, not injected. When question is null, no model state or
        /// per-type setup is applied.
        /// </summary>
        public AuditQuestionViewModel(INavigation navigation, AuditQuestion question) : base(navigation)
        {
            _navigation = navigation;

            _keyboardService ??= DependencyService.Get<IKeyboardService>();
            _photoHelperService ??= (Application.Current as App).Container.Resolve<IPhotoHelperService>();

            if (question != null)
            {
                Question = question;
                FailResult = question.FailResult;
                PreviousAuditAnswer = Question.AuditAnswer;
                // A separate AuditFailResult is built from the question's fail result, so that
                // HandleCanceledFailResult has something to restore.
                PreviousFailResult = new AuditFailResult(question.FailResult);
                SetUILogicBySubCategoryType(question);
            }
        }

        /// <summary>
        /// The checks are independent ifs on SubCategoryType. Each question runs the setup for its
        /// own type, plus the keyboard dismissal at the end.
        /// </summary>
        private void SetUILogicBySubCategoryType(AuditQuestion question)
        {
            if (question.SubCategoryType == EAuditSubCategoryType.Procedure)
            {
                var sourceString = question.Text;

                // On iOS the raw question HTML is wrapped in a full document with inline body
                // styling. Other platforms show the text unchanged.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    sourceString = "<!DOCTYPE html5><html><body><style>" +
                    "\n                    body {" +
                    "\n                        color: black;\n                        margin: 16px;" +
                    "\n                        text-rendering: optimizeLegibility;" +
                    "\n                        font-family: 'NotoSans-Regular', sans-serif;" + "\n" +
                    "                        font-size: 35pt;" + "\n                        line-height: 44pt;}" +
                    "\n                </style>" + question.Text + "</body></html>";
                }
                WebViewHtmlSource = new HtmlWebViewSource
                {
                    Html = sourceString
                };
            }

            if (question.SubCategoryType == EAuditSubCategoryType.YesNo)
            {
                // The handler reads ParentViewModel when the event fires, not now. Each
                // BoolResponse change updates the category status and re-checks whether Save and
                // Submit can run.
                Question.PropertyChanged += (o, e) =>
                {
                    if (e.PropertyName == "BoolResponse")
                    {
                        ParentViewModel.SetCategoryStatus(Question.CategoryID);
                        ((Command)ParentViewModel.SaveAndSubmitCommand).ChangeCanExecute();
                    }
                };
            }

            if (question.SubCategoryType == EAuditSubCategoryType.YesNoWithAdditionalText)
            {
                Question.PropertyChanged += (o, e) =>
                {
                    if (e.PropertyName == "BoolResponse")
                    {
                        ParentViewModel.SetCategoryStatus(Question.CategoryID);
                        ((Command)ParentViewModel.SaveAndSubmitCommand).ChangeCanExecute();
                    }
                };
            }

            if (question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone)
            {
                // An "other" option with no text yet starts with an empty string instead of null.
                if (question.IsOther && Question.StringResponse == null)
                {
                    Question.StringResponse = string.Empty;
                }
            }

            if (question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone)
            {
                // The options act as mutually exclusive with None. Checking None clears every
                // other option in the category. Checking any other option clears None. Unchecking
                // does nothing. The return keeps a None selection from falling into the second
                // branch.
                Question.PropertyChanged += (o, e) =>
                {
                    if (e.PropertyName == "BoolResponse")
                    {
                        if (Question.IsNone && Question.BoolResponse == true && Question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone)
                        {
                            ParentViewModel.UnselectAllExceptNone(Question.CategoryID);
                            return;
                        }

                        if (!Question.IsNone && Question.BoolResponse == true && Question.SubCategoryType == EAuditSubCategoryType.CheckQuestionsWithNone)
                        {
                            ParentViewModel.UnselectNone(Question.CategoryID);
                        }
                    }
                };
            }

            if (question.SubCategoryType == EAuditSubCategoryType.PersonnelAssignment)
            {
                PersonnelAssignmentVM = new PersonnelAssignmentViewModel(_navigation, question, this);
                PersonnelAssignmentListVM = PersonnelAssignmentVM.PersonnelAssignmentCollection;
            }

            if (question.SubCategoryType == EAuditSubCategoryType.EployeeList)
            {
                MultyEmployeeListVM = new MultyEmployeeViewModel(_navigation, question, this);
                MultyEmployeeList = MultyEmployeeListVM.EmployeeCollection;
            }

            if (question.SubCategoryType == EAuditSubCategoryType.Signature)
            {
                SignatureViewModel = SignatureAdapter.FromQuestionToSignatureViewModel(question, _navigation);
            }

            if (question.SubCategoryType == EAuditSubCategoryType.PhotoList)
            {
                ProductPhotoListVM = new ProductsPhotoViewModel(_navigation, question, _photoHelperService);
                PhotoCollection = ProductPhotoListVM.PhotoCollection;
            }

            if (question.SubCategoryType == EAuditSubCategoryType.OneToFive)
            {
                OneToFiveScoreItem = ScoreAdapter.BackModelToScoreListVM(_navigation, question, this);

                // Removing the handler before adding it keeps a single subscription if this setup
                // runs more than once for the same score item.
                OneToFiveScoreItem.ScoreHandler -= OneToFiveScoreItem_ScoreHandler;
                OneToFiveScoreItem.ScoreHandler += OneToFiveScoreItem_ScoreHandler;
            }

            if (question.SubCategoryType == EAuditSubCategoryType.ContractorCompletionStatus)
            {
                ContractorsViewModel = new ContractorsViewModel(_navigation, Question, this);
                AuditFormContractorWorkItemCollection = ContractorsViewModel.AuditFormContractorWorkItemCollection;
            }

            if (question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer && question.AnswerType == FormatTypes.TIME)
            {
                // The stored DateTime keeps only its time of day, which feeds the time picker. The
                // time is marked valid only when a value exists.
                Question.TimeSpanResponse = question.TimeResponse == null ? (TimeSpan?)null : ((DateTime)(question.TimeResponse)).TimeOfDay;
                Question.IsValidTime = Question.TimeSpanResponse != null;
            }

            if (question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer && question.AnswerType == FormatTypes.DATE)
            {
                Question.DateResponse = question.DateResponse == null ?
                    (DateTime?)null : (DateTime)(question.DateResponse);
                Question.IsValidDate = Question.DateResponse != null;
            }

            if (question.SubCategoryType == EAuditSubCategoryType.FormattedAnswer && question.AnswerType == FormatTypes.PHONE)
            {
                PhoneWithCountriesViewModel = new PhoneWithCountriesViewModel(_navigation, Question);
            }

            if (question.SubCategoryType == EAuditSubCategoryType.MultiAssetSelection)
            {
                MultiAssetPageViewModel = new MultiAssetPageViewModel(_navigation, Question);
            }

            _keyboardService?.DismissKeyboard();
        }

        private void OneToFiveScoreItem_ScoreHandler()
        {
            OneToFiveScoreItem.ParentViewModel = this;

            ScoresCount();
        }

        /// <summary>
        /// Recomputes the score summary across all header questions and writes the same text to
        /// every score item. Each question can reach at most 5, and an unscored item counts as 0.
        /// For example, four questions scored 3, 4, 5 and unset give 12 of 20, and 12*100/20 = 60
        /// percent. Integer division truncates, so 7 of 15 gives 46.
        /// </summary>
        private void ScoresCount()
        {
            var sumOfMaxValues = HeaderQuestions?.Count * 5 ?? 0;
            var sumOfScoreValues = HeaderQuestions?.Select(t => t.OneToFiveScoreItem)
                                               .Sum(score => score.ScoreValue ?? 0) ??
                                   0;

            // When there are no header questions the maximum is 0. The division is skipped, and
            // the text reuses the last percentage computed.
            if (sumOfMaxValues > 0)
            {
                _selectionScoreInPercents = (sumOfScoreValues * 100) / sumOfMaxValues;
            }

            SelectionScoreText = string.Format(LocalizationStrings.ScoreInfoText,
                                                            sumOfScoreValues,
                                                            sumOfMaxValues,
                                                            _selectionScoreInPercents);

            OneToFiveScoreItem.ScoreCountLabel = SelectionScoreText;

            HeaderQuestions.ForEach(q =>
            {
                q.OneToFiveScoreItem.ScoreCountLabel = SelectionScoreText;
            });
        }

        /// <summary>
        /// Only applies to YesNoWithAdditionalText. The first additional question flagged for the
        /// current yes or no response is prompted. Since BoolResponse cannot be both true and
        /// false, at most one prompt shows, and none shows while it is null.
        /// </summary>
        private async void ShowPromptText()
        {
            if (Question.SubCategoryType == EAuditSubCategoryType.YesNoWithAdditionalText)
            {
                var yesAdditionalQuestion = Question.AdditionalQuestionsList.FirstOrDefault(
                                                        q => q.DisplayOnYes == true && Question.BoolResponse == true);

                var noAdditionalQuestion = Question.AdditionalQuestionsList.FirstOrDefault(
                                                        q => q.DisplayOnNo == true && Question.BoolResponse == false);
                if (yesAdditionalQuestion != null)
                {
                    // The prompt cannot be cancelled and is pre-filled with the earlier answer.
                    // Whatever text comes back overwrites the stored answer.
                    var promptResult = await UserDialogs.Instance.PromptAsync(
                        new PromptConfig
                        {
                            Message = yesAdditionalQuestion.OneAdditionalQuestion.Text,
                            Title = LocalizationStrings.YesAnswer,
                            Placeholder = LocalizationStrings.EnterAnswer,
                            IsCancellable = false,
                            Text = yesAdditionalQuestion.YesAnswer,
                            OkText = LocalizationStrings.OK
                        });

                    yesAdditionalQuestion.YesAnswer = promptResult.Text;
                }

                if (noAdditionalQuestion != null)
                {
                    var promptResult = await UserDialogs.Instance.PromptAsync(
                        new PromptConfig
                        {
                            Title = LocalizationStrings.NoAnswer,
                            Message = noAdditionalQuestion.OneAdditionalQuestion.Text,
                            Placeholder = LocalizationStrings.EnterAnswer,
                            IsCancellable = false,
                            Text = noAdditionalQuestion.NoAnswer,
                            OkText = LocalizationStrings.OK
                        });
                    noAdditionalQuestion.NoAnswer = promptResult.Text;
                }
            }
        }

        /// <summary>
        /// A fail answer is not cleared. The answer briefly switches to Pass and back so bound
        /// controls refresh, and then the fail-result page is reopened. Every other answer is reset
        /// to None, with status and icon cleared.
        /// </summary>
        private async void RemoveAnswer()
        {
            if (Question.AuditAnswer == AuditAnswer.Fail || Question.AuditAnswer == AuditAnswer.FailResolved)
            {
                var realAnswer = Question.AuditAnswer;
                Question.AuditAnswer = PassAnswer;
                ResetFailStatus();
                // The 50 ms pause between the two notifications gives the bindings time to see the
                // temporary value before the real one comes back.
                await Task.Delay(50);
                Question.AuditAnswer = realAnswer;
                ResetFailStatus();
                await TaskExecuteHelper.RunIsBusyTaskAsync(async () =>
                {
                    await ShowFailedIfAvailableAsync();
                });
            }
            else
            {
                Question.AuditAnswer = AuditAnswer.None;
                ResetFailStatus();
                ParentViewModel.SetCategoryStatus(Question.Category.ID);
                StatusImage = GetStatusImageName(AuditAnswer.None);
            }
        }

        /// <summary>
        /// Sets an answer, unless a linked task or a resolved fail result pins the current one, and
        /// decides whether the fail-result page opens. PreviousAuditAnswer is captured first so a
        /// cancelled fail-result page can restore it.
        /// </summary>
        async Task SetAnswerAsync(AuditAnswer answer)
        {
            PreviousAuditAnswer = Question.AuditAnswer;
            var taskId = Question.FailResult?.TaskId;
            // A fail result with a nonzero task id locks the answer. The requested answer is shown
            // for 50 ms and then the stored one returns, which makes the tapped control snap back.
            // Only non-fail choices get the alert.
            if (taskId != null && taskId != 0)
            {
                Question.AuditAnswer = answer;
                ResetFailStatus();
                await Task.Delay(50);
                Question.AuditAnswer = PreviousAuditAnswer;
                ResetFailStatus();
                if (answer != AuditAnswer.Fail && answer != AuditAnswer.FailResolved)
                {
                    await GetUserDialogService().AlertAsync(
                        LocalizationStrings.CantChageIt,
                        LocalizationStrings.TaskExistAlert,
                        LocalizationStrings.OK);
                }

                return;
            }
            else
            {
                // Do nothing if answer is the same or selected answer is all.
                if (Question.AuditAnswer == answer || IsSelectAll)
                {
                    return;
                }

                // Choosing Fail on a resolved question is ignored once the form is saved or is an
                // instance, meaning it has a non-temporary nonzero ID. On a fresh unsaved form it
                // falls through and becomes a plain Fail.
                if (Question.AuditAnswer == AuditAnswer.FailResolved && answer == AuditAnswer.Fail)
                {
                    // This is prepopulated instance and task resolved fro SF
                    if ((!ParentViewModel.AuditForm.IsTempInstanceID && ParentViewModel.AuditForm.ID != 0) || _isInstanceForm)
                    {
                        return;
                    }
                }

                // Same saved-or-instance test as above, so here any other answer on a resolved
                // question is refused. The control flickers back to FailResolved, status and icon
                // are refreshed, and the existing fail result is shown instead.
                if (Question.AuditAnswer == AuditAnswer.FailResolved && (!(ParentViewModel.AuditForm.IsTempInstanceID || ParentViewModel.AuditForm.ID == 0) || _isInstanceForm))
                {
                    Question.AuditAnswer = answer;
                    ResetFailStatus();
                    await Task.Delay(50);
                    Question.AuditAnswer = AuditAnswer.FailResolved;

                    ResetFailStatus();
                    ParentViewModel.SetCategoryStatus(Question.Category.ID);
                    StatusImage = GetStatusImageName(Question.AuditAnswer);
                    ResetFailStatus();

                    await TaskExecuteHelper.RunIsBusyTaskAsync(async () =>
                    {
                        await ShowFailedIfAvailableAsync();
                    });

                    return;
                }

                Question.AuditAnswer = answer;
                ResetFailStatus();

                // A first Fail with no fail result yet opens an empty fail-result page. A later
                // Fail reopens the existing one. Either way the status update below runs only
                // after the modal has been pushed, not after it closes.
                if (answer == AuditAnswer.Fail && FailResult == null)
                {
                    var vm = new FailResultViewModel(null)
                    {
                        Question = Question,
                        AuditForm = ParentViewModel.AuditForm,
                        Saved = HandleSaveFailResult,
                        Canceled = HandleCanceledFailResult,
                        IsFailResolved = !_isInstanceForm || !(FailResult?.IsResolved ?? false)
                    };

                    await Navigation.PushModalAsync(new NavigationPage(new FailResultPage(vm)) { BarTextColor = Color.White }, true);
                }
                else if (answer == AuditAnswer.Fail && FailResult != null)
                {
                    await TaskExecuteHelper.RunIsBusyTaskAsync(async () =>
                    {
                        await ShowFailedIfAvailableAsync();
                    });
                }
            }
            ParentViewModel.SetCategoryStatus(Question.Category.ID);
            StatusImage = GetStatusImageName(answer);
        }

        /// <summary>
        /// The three answer flags are computed from Question.AuditAnswer, so any change to it needs
        /// this call for the view to update.
        /// </summary>
        void ResetFailStatus()
        {
            RaisePropertyChanged(nameof(IsPassAnswer));
            RaisePropertyChanged(nameof(IsFailAnswer));
            RaisePropertyChanged(nameof(IsNaAnswer));
        }

        /// <summary>
        /// Maps an answer to an icon name. None, and any value not listed, gives an empty string.
        /// </summary>
        string GetStatusImageName(AuditAnswer answer)
        {
            var result = string.Empty;
            switch (answer)
            {
                case AuditAnswer.Fail:
                    result = "fail";
                    break;
                case AuditAnswer.FailResolved:
                    result = "fail_resolved";
                    break;
                case AuditAnswer.None:
                    result = "";
                    break;
                case AuditAnswer.NA:
                    result = "na_icon";
                    break;
                case AuditAnswer.Pass:
                    result = "pass_icon";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Called when the fail-result page saves. The saved result becomes the new rollback point.
        /// A completed result turns the answer into FailResolved and updates the category status.
        /// An incomplete one leaves it as Fail.
        /// </summary>
        void HandleSaveFailResult(FailResultViewModel vm)
        {
            FailResult = vm.FailResult;
            PreviousFailResult = FailResult;
            PreviousAuditAnswer = Question.AuditAnswer;
            if (!vm.IsCompleted)
            {
                Question.AuditAnswer = AuditAnswer.Fail;
            }
            else
            {
                Question.AuditAnswer = AuditAnswer.FailResolved;
                RaisePropertyChanged(nameof(IsFailAnswer));
                ParentViewModel.SetCategoryStatus(Question.Category.ID);
            }
        }

        /// <summary>
        /// Called when the fail-result page is cancelled. It restores the fail result and answer
        /// captured before the page opened, then refreshes the flags, the category status and the
        /// icon.
        /// </summary>
        void HandleCanceledFailResult(FailResultViewModel vm)
        {
            FailResult = PreviousFailResult;
            Question.AuditAnswer = PreviousAuditAnswer;
            ResetFailStatus();
            ParentViewModel?.SetCategoryStatus(Question.Category.ID);
            StatusImage = GetStatusImageName(Question.AuditAnswer);
        }

        /// <summary>
        /// Does nothing unless the answer counts as a fail and a fail result exists. It is used by
        /// the answer and remove paths to reopen an existing fail result.
        /// </summary>
        public async Task ShowFailedIfAvailableAsync()
        {
            if (!IsFailAnswer || FailResult == null)
            {
                return;
            }

            var vm = new FailResultViewModel(Navigation, FailResult)
            {
                Question = Question,
                AuditForm = ParentViewModel.AuditForm,
                Saved = HandleSaveFailResult,
                IsFailResolved = !_isInstanceForm || !(FailResult?.IsResolved ?? false),
                Canceled = HandleCanceledFailResult
            };

            // The result is snapshotted just before the page opens, so a cancel on this page rolls
            // back to the state at this moment.
            PreviousFailResult = new AuditFailResult(FailResult);
            await Navigation.PushModalAsync(new NavigationPage(new FailResultPage(vm)), true);
        }
    }
}
