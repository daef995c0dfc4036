/*
 * Shows an incident-type step as five labelled segmented controls: the displayed question first,
 * then the motor vehicle, property damage, environment damage and security threat questions looked
 * up in the shared report data. The constructor builds the controls and wires each one to a single
 * selection handler. RetrieveStoredAnswers loads saved answers into the controls, and
 * GetUserAnswer writes the chosen segments back into the shared report as YesNoDecisionEnumeration
 * names. Once all five are answered and none is at index 0, a selection offers to switch to a
 * close-call report, which resets the type answers, saves, and restarts the question flow. CleanUp
 * detaches the handlers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Ioc;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.Draft;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.Views.UserSettings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class TypeSelectionQuestionView : QuestionView
    {
        private readonly ICurrentUserState _currentUserState;
        // We use this to store all segmented indexes, to check if user has selected some answer and possibly determine what options to pop up
        private List<SegmentedIndex> _allUsersSelection;
        /// <summary>
        /// Each control's SelectedIndex is -1 while unanswered, as the checks below assume;
        /// otherwise it is the index of the chosen answer.
        /// </summary>
        private SegmentedIndex _injurySegmentedIndex;
        private SegmentedIndex _propertySegmentedIndex;
        private SegmentedIndex _environmentSegmentedIndex;
        private SegmentedIndex _securitySegmentedIndex;
        private SegmentedIndex _motorVehicleSegmentIndex;
        
        // Secondary questions
        private QuestionObject _propertyQuestion;
        private QuestionObject _environmentQuestion;
        private QuestionObject _securityQuestion;
        private QuestionObject _motorVehicleQuestion;
        
        public TypeSelectionQuestionView(QuestionObject question) {
            // The 20-unit side margin here matches the 40 subtracted from the screen size when
            // each segmented control is sized.
            contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20,0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10
            };

            DisplayedQuestion = question;
            // Adding all questions with their answers
            AddQuestionWithAnswers(0, out _injurySegmentedIndex, DisplayedQuestion.QuestionText,
                DisplayedQuestion.AvailableAnswers);
            _motorVehicleQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.MotorVehicle);
            AddQuestionWithAnswers(1, out _motorVehicleSegmentIndex, _motorVehicleQuestion.QuestionText,
                _motorVehicleQuestion.AvailableAnswers);
            _propertyQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.PropertyDamage);
            AddQuestionWithAnswers(2, out _propertySegmentedIndex, _propertyQuestion.QuestionText,
                _propertyQuestion.AvailableAnswers);
            _environmentQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.EnvironmentDamage);
            AddQuestionWithAnswers(3, out _environmentSegmentedIndex, _environmentQuestion.QuestionText,
                _environmentQuestion.AvailableAnswers);
            _securityQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.SecurityThreat);
            AddQuestionWithAnswers(4, out _securitySegmentedIndex, _securityQuestion.QuestionText,
                _securityQuestion.AvailableAnswers);

            // A bottom spacer; it is not a SegmentedIndex, so CleanUp's OfType filter skips it, as
            // it skips the label stacks.
            contentLayout.Children.Add(new BoxView() {HeightRequest = 15});
            Content = contentLayout;

            //Now we save all user selections for the questions we have, so that we can check, if he selected some,
            // (because latest options might change, depending on earlier options user selected)
            _allUsersSelection = new List<SegmentedIndex>();
            _allUsersSelection.Add(_injurySegmentedIndex);
            _allUsersSelection.Add(_environmentSegmentedIndex);
            _allUsersSelection.Add(_motorVehicleSegmentIndex);
            _allUsersSelection.Add(_propertySegmentedIndex);
            _allUsersSelection.Add(_securitySegmentedIndex);
            // The readonly field has no initializer, so at this point it is resolved from the
            // application's Prism container; this needs Application.Current to be an App.
            if (_currentUserState == null)
            {
                _currentUserState = (Application.Current as App).Container.Resolve<ICurrentUserState>();
            }
        }

        public override async Task GetUserAnswer()
        {
            // Unanswered controls are skipped inside the helper, so a partial selection only
            // updates the answered types.
            GetUserAnswerForSegmentedIndex(_injurySegmentedIndex, DisplayedQuestion);
            GetUserAnswerForSegmentedIndex(_environmentSegmentedIndex, _environmentQuestion);
            GetUserAnswerForSegmentedIndex(_propertySegmentedIndex, _propertyQuestion);
            GetUserAnswerForSegmentedIndex(_securitySegmentedIndex, _securityQuestion);
            GetUserAnswerForSegmentedIndex(_motorVehicleSegmentIndex, _motorVehicleQuestion);
        }

        public override void RetrieveStoredAnswers() {
            base.RetrieveStoredAnswers();
            // Next stays disabled while the stored answers load and is re-enabled below only if
            // something was restored.
            NavPage.SetNextButtonEnabled(false);
            // The loading dialog is disposed, and so dismissed, when the block ends, after Next
            // has been set.
            using ( var loginDialog = GetUserDialogInstance.Loading(LocalizationStrings.Loading))
            {
                RetrieveStoredAnswerForQuestion(_injurySegmentedIndex, DisplayedQuestion);
                RetrieveStoredAnswerForQuestion(_environmentSegmentedIndex, _environmentQuestion);
                RetrieveStoredAnswerForQuestion(_propertySegmentedIndex, _propertyQuestion);
                RetrieveStoredAnswerForQuestion(_securitySegmentedIndex, _securityQuestion);
                RetrieveStoredAnswerForQuestion(_motorVehicleSegmentIndex, _motorVehicleQuestion);

                // Unselected controls contribute -1 each, so all five empty sum to exactly -5. Any
                // restored answer raises the sum. For example, four empty controls and one at
                // index 1 give -4 + 1 = -3 > -5, so Next is enabled.
                var isNextEnabled = _injurySegmentedIndex.SelectedIndex + _environmentSegmentedIndex.SelectedIndex +
                                    _propertySegmentedIndex.SelectedIndex + _securitySegmentedIndex.SelectedIndex +
                                    _motorVehicleSegmentIndex.SelectedIndex > -5;
                NavPage.SetNextButtonEnabled(isNextEnabled);
            }
        }

        public override void CleanUp()
        {
            // Only the five segmented controls are direct SegmentedIndex children, so this removes
            // every subscription made in AddQuestionWithAnswers and the controls no longer hold
            // this view through the handler.
            foreach (var selection in contentLayout.Children.OfType<SegmentedIndex>())
            {
                selection.ItemSelected -= ItemSelected;
            }
        }

        private async Task ShowSelectionAlertASync()
        {
            // No prompt while any type is still unanswered, so the prompt can only appear on the
            // selection that completes all five.
            if (_allUsersSelection.FirstOrDefault(q => q.SelectedIndex == -1) != null)
            {
                return;
            }

            // Any control at index 0 also suppresses the prompt. The prompt therefore needs all
            // five answered with none at index 0.
            if (_allUsersSelection.FirstOrDefault(q=> q.SelectedIndex==0) != null)
            {
                return;
            }

            // In emergency mode the message also states that a close call can't be an emergency;
            // otherwise an empty string is appended after the space.
            var details = $"{LocalizationStrings.SelectAtLeastOneIncidentType} { (ReportData.SharedInstance.EmergencyMode ? LocalizationStrings.CloseCallCantBeEmergency : string.Empty) }";
            // ConfirmAsync returns false when the ChangeToCloseCall button is chosen, and that
            // case switches the report. ReturnToIncident leaves the selections as they are.
            if (!await GetUserDialogInstance.ConfirmAsync(details, LocalizationStrings.Warning, LocalizationStrings.ReturnToIncident, LocalizationStrings.ChangeToCloseCall))
            {
                using (var loading = GetUserDialogInstance.Loading(LocalizationStrings.Loading))
                {
                    ReportData.SharedInstance.EmergencyMode = false;
                    // Clearing comes before SaveCurrentReport, so the saved report already has
                    // every type set to No and its injury, vehicle and material data emptied.
                    ClearDataForCloseCall();
                    _currentUserState.SaveCurrentReport(ReportData.SharedInstance.CurrentStatementData, (int) ReportData.SharedInstance.CurrentReportType);
                    ReportData.SharedInstance.PrepareForNewCloseCallReport(null);

                }
                // After the close-call report is prepared, the user state's current report, if
                // any, becomes the statement data the restarted flow works on.
                if (_currentUserState.CurrentReportState != null)
                {
                    ReportData.SharedInstance.CurrentStatementData = _currentUserState.CurrentReportState;
                }
                // The modal is popped without animation before the question navigation is
                // presented again from question 0.
                await Navigation.PopModalAsync(false);
                await SelectReportPageViewModel.PresentQuestionNavigationPageAsync(0);
            }
        }

        private void ClearDataForCloseCall()
        {
            // All five type answers are set to No through the same SetQuestionAnswer call that
            // GetUserAnswer uses.
            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.IsInjury, StatementProperties.No, false,
                SpecialQuestionType.None);
            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.IsMotorVehicleAccident, StatementProperties.No, false,
                SpecialQuestionType.None);
            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.IsEnvironmentalDamage, StatementProperties.No, false,
                SpecialQuestionType.None);
            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.IsSecurityThreat, StatementProperties.No, false,
                SpecialQuestionType.None);
            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.IsPropertyDamage, StatementProperties.No, false,
                SpecialQuestionType.None);

            ReportData.SharedInstance.SelectedInjuryAreas = new List<InjuryArea>();
            ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData = new MotorVehicleStatementDataModel();
            ReportData.SharedInstance.CurrentStatementData.MaterialsDataList = new List<StatementMaterialViewModel>();
        }

        private async void ItemSelected(object sender, System.EventArgs args)
        {
            await ShowSelectionAlertASync();
            // Next is enabled only while some control sits at index 0. It runs after the prompt,
            // so after a switch to close call it reflects whatever the controls show then.
            NavPage.SetNextButtonEnabled(_allUsersSelection.FirstOrDefault(q => q.SelectedIndex == 0) != null);
        }

        /// <summary>
        /// Maps orders 0 to 4 to the five type descriptions; any other order returns an empty
        /// string.
        /// </summary>
        private string GetQustionDescription(int questionOrder) {
            var description = string.Empty;
            switch (questionOrder)
            {
                case 0:
                    description = LocalizationStrings.TypeDescription1;
                    break;
                case 1:
                    description = LocalizationStrings.TypeDescription2;
                    break;
                case 2:
                    description = LocalizationStrings.TypeDescription3;
                    break;
                case 3:
                    description = LocalizationStrings.TypeDescription4;
                    break;
                case 4:
                    description = LocalizationStrings.TypeDescription5;
                    break;
            }

            return description;
        }


        private void AddQuestionWithAnswers(int questionOrder, out SegmentedIndex createdIndex, string questionText,
            string[] answers)
        {
            var questionLabel = new Label {HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand};
            questionLabel.TextColor = App.LookupColor("BlueTextColor");
            questionLabel.Text = questionText;
            questionLabel.MaxLines = 2;
            questionLabel.FontSize = 17;
            questionLabel.HorizontalTextAlignment = TextAlignment.Center;
            questionLabel.VerticalTextAlignment = TextAlignment.Center;
            
            // adding and configuring questions
            var stack = new StackLayout() {HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent};
            stack.Children.Add(questionLabel);

            contentLayout.Children.Add(stack);

            // This zero-sized control is replaced on both branches below. Portrait uses the screen
            // width and landscape the screen height, each minus 40 for the margins, with 30 as the
            // second argument.
            SegmentedIndex segmentedIndex = new SegmentedIndex(0, 0);
            if(DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
            {
                segmentedIndex = new SegmentedIndex((float)(DeviceInfoLegacy.ScreenSize.Width - 40), 30);
            }
            else
            {
                segmentedIndex = new SegmentedIndex((float)(DeviceInfoLegacy.ScreenSize.Height - 40), 30);
            }
            // The segment count comes from the question's answer array, so each answer becomes one
            // segment in array order.
            segmentedIndex.SetSegmentsCount(answers.Length);
            segmentedIndex.SetSegmentTexts(answers);

            //when user selects something we can perfom action
            // we subscribe BEFORE retrieving answer, so that first segmentedIndex is actually sending some Event
            segmentedIndex.ItemSelected -= ItemSelected;
            segmentedIndex.ItemSelected += ItemSelected;

            contentLayout.Children.Add(segmentedIndex);

            createdIndex = segmentedIndex;
        }

        private void GetUserAnswerForSegmentedIndex(SegmentedIndex segmentedIndex, QuestionObject question)
        {
            // -1 means no selection; the question's stored answer is then left unchanged and its
            // ExecuteOnAnswer is not run.
            if (segmentedIndex.SelectedIndex != -1)
            {
                // The segment index is cast to YesNoDecisionEnumeration and stored by member name.
                // For example, index 1 stores the name of the member with value 1, and
                // RetrieveStoredAnswerForQuestion parses that name back.
                var index = ((YesNoDecisionEnumeration) segmentedIndex.SelectedIndex).ToString();
                ReportData.SharedInstance.SetQuestionAnswer(question.AnswerKeys[0], index, false,
                    SpecialQuestionType.None);
                if (question.AnswerKeys[0] == StatementProperties.IsMotorVehicleAccident)
                {
                    // Any answer other than Yes discards the vehicle data and clears the witness
                    // answer, so details entered under an earlier Yes are not kept.
                    if (index != YesNoDecisionEnumeration.Yes.ToString())
                    {
                        ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData = new MotorVehicleStatementDataModel();
                        ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.WitnessPass.StatementWitnesses, null, false, SpecialQuestionType.None);
                    }                
                }
                if (question.AnswerKeys[0] == StatementProperties.IsEnvironmentalDamage)
                {
                    // Likewise, the materials list is reset whenever environmental damage is not
                    // Yes.
                    if (index != YesNoDecisionEnumeration.Yes.ToString())
                    {
                        ReportData.SharedInstance.CurrentStatementData.MaterialsDataList = new List<StatementMaterialViewModel>();
                    }                
                }

                question.ExecuteOnAnswer(NavPage);
            }
        }

        private void RetrieveStoredAnswerForQuestion(SegmentedIndex segmentedIndex, QuestionObject question)
        {
            // Keyed by the question's first answer key, the same key GetUserAnswer writes to. A
            // missing key leaves the control unselected.
            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(question.AnswerKeys[0],
                out var answer))
            {
                // Enum.Parse throws if the stored string is not a YesNoDecisionEnumeration member
                // name.
                segmentedIndex.SelectedIndex = (int) (YesNoDecisionEnumeration) (System.Enum.Parse(typeof(YesNoDecisionEnumeration), answer));
            }
        }
    }
}
