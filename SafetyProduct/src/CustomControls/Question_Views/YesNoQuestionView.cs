    /*
     * Shows the question's available answers as a segmented control and stores the chosen
     * segment's enumeration name in the shared report data. Choosing a segment enables the next
     * button. On the contact-material hazard question, choosing the first segment when no injury
     * is recorded asks the user to confirm an injury. Restoring a stored answer parses that name
     * back to a segment index.
     */
    using SafetyProduct.Enums;
using SafetyProduct.Resources;
using System;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class YesNoQuestionView : QuestionView
    {
        protected SegmentedIndex answerSegmentedIndex;

        public YesNoQuestionView(QuestionObject question) : base(question)
        {
            contentLayout.Children.Add(new BoxView() { HeightRequest = 30 });

            // The control is 40 less than the screen width in portrait, or the screen height
            // otherwise; its height is fixed at 35.
            if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
            {
                answerSegmentedIndex = new SegmentedIndex((float)(DeviceInfoLegacy.ScreenSize.Width - 40), 35);
            }
            else
            {
                answerSegmentedIndex = new SegmentedIndex((float)(DeviceInfoLegacy.ScreenSize.Height - 40), 35);
            }

            answerSegmentedIndex.SetSegmentsCount(question.AvailableAnswers.Length);
            answerSegmentedIndex.SetSegmentTexts(question.AvailableAnswers);
            answerSegmentedIndex.ItemSelected += ItemSelected;
            contentLayout.Children.Add(answerSegmentedIndex);
            Content = contentLayout;
        }

        public override async Task GetUserAnswer()
        {
            // -1 means no segment is chosen, so nothing is saved and no answer action runs.
            if (answerSegmentedIndex.SelectedIndex != -1)
            {
                // The index is cast to the enumeration and its name is stored, so segment order
                // must match the enumeration values for the Enum.Parse below to restore the same
                // segment.
                var userResponseText = ((YesNoDecisionEnumeration)answerSegmentedIndex.SelectedIndex).ToString();

                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], userResponseText);
                DisplayedQuestion.ExecuteOnAnswer(NavPage);
            }
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion?.AnswerKeys[0], out string response))
            {
                answerSegmentedIndex.SelectedIndex = (int)Enum.Parse(typeof(YesNoDecisionEnumeration), response);
            }
            else
            {
                // With no stored answer, the next button stays disabled until ItemSelected enables
                // it.
                NavPage.SetNextButtonEnabled(false);
            }
        }

        public override void CleanUp()
        {
            // Detaches the handler attached in the constructor.
            answerSegmentedIndex.ItemSelected -= ItemSelected;
        }

        private async Task RuleForTouchSkinQuestionAsync()
        {
            var result = await GetUserDialogInstance.ConfirmAsync(LocalizationStrings.ExceptionWereInjuredConfirmation, LocalizationStrings.EnvironmentalInjury,
                                                                      LocalizationStrings.Yes, LocalizationStrings.No);

            if (result)
            {
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.IsInjury, StatementProperties.Yes);
                DisplayedQuestion.ExecuteOnAnswer(NavPage);
                // Also saves the selected segment, which runs ExecuteOnAnswer a second time before
                // the jump.
                await GetUserAnswer();
                NavPage.JumpToQuestion(QuestionID.Injury_InjuredPerson, false);
            }
        }

        async void ItemSelected(object sender, EventArgs args)
        {
            // If no injury answer is stored, alreadyHasInjury is null, which differs from the Yes
            // name, so the confirmation is shown.
            ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(StatementProperties.IsInjury, out string alreadyHasInjury);
            if (sender is SegmentedIndex && (sender as SegmentedIndex).SelectedIndex == 0 && DisplayedQuestion.QId == QuestionID.Hazard_ContactMaterial && alreadyHasInjury != EnumHelper.ToName(YesNoDecisionEnumeration.Yes))
            {
                await RuleForTouchSkinQuestionAsync();
            }

            NavPage.SetNextButtonEnabled(true);
        }
    }
}
