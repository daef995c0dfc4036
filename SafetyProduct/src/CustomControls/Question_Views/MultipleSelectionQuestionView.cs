/*
 * Shows one checkbox per available answer and stores each box's state as "True" or "False" under
 * the answer key at the same index. Change events keep _checkedBoxes up to date, so Next is
 * enabled while at least one box is checked. RetrieveStoredAnswers restores the boxes from saved
 * values and sets Next from the boxes themselves. After saving, the question's on-answer action
 * runs with the navigation page, and CleanUp detaches the change handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class MultipleSelectionQuestionView : QuestionView
    {
        private Legacy.Data.Audit.QuestionObject _question;

        private List<Checkbox> _answerButtons;

        /// <summary>
        /// Filled and emptied only by checkbox change events; its count decides Next in
        /// HandleCheckboxCheckedChanged.
        /// </summary>
        private List<Checkbox> _checkedBoxes = new List<Checkbox>();

        public MultipleSelectionQuestionView(Legacy.Data.Audit.QuestionObject question)
            : base(question)
        {
            _question = question;

            CreateUI();
        }

        

        public override async Task GetUserAnswer()
        {
            for (int index = 0; index < _answerButtons.Count; ++index)
            {
                Checkbox answerButton = _answerButtons[index];
                
                // bool.ToString yields "True" or "False", which RetrieveStoredAnswers reads back
                // with bool.Parse.
                Legacy.Data.Audit.ReportData.SharedInstance
                    .SetQuestionAnswer(DisplayedQuestion.AnswerKeys[index], answerButton.IsSelected.ToString(), false, Legacy.Data.Audit.SpecialQuestionType.None);
            }
            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            
            

            for (int index = 0; index < _answerButtons.Count; ++index)
            {
                Checkbox answerButton = _answerButtons[index];

                // A box with no stored answer keeps its current state.
                if (Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(this.DisplayedQuestion.AnswerKeys[index], out var result))
                {
                    answerButton.IsSelected = bool.Parse(result);
                }
            }

            // For the injury-or-illness question, the first option is checked when nothing is
            // selected, so Next becomes available at once.
            if (_question.QId == Legacy.Data.Audit.QuestionID.Injury_InjuryOrIllness)
            {
                if (_answerButtons.Any(q => q.IsSelected) == false)
                {
                    if (_answerButtons.FirstOrDefault() != null)
                    {
                        _answerButtons.FirstOrDefault().IsSelected = true;
                    }
                }
            }
            
            // Next is decided from the real box states here, not from _checkedBoxes.
            NavPage.SetNextButtonEnabled(_answerButtons.Any(q => q.IsSelected));
        }

        public override void CleanUp()
        {
            foreach (Checkbox answerButton in _answerButtons)
                answerButton.CheckboxChanged -= new EventHandler(CheckboxSelected);
        }

        /// <summary>
        /// The sender must be a Checkbox, because only Checkbox instances are subscribed in
        /// CreateUI.
        /// </summary>
        private void CheckboxSelected(object sender, EventArgs e)
        {
            Checkbox checkbox = (Checkbox)sender;
            HandleCheckboxCheckedChanged(checkbox);
        }

        private void HandleCheckboxCheckedChanged(Checkbox checkbox)
        {
            // Adds the box when it is checked and removes it when it is cleared, then enables Next
            // while any box remains checked.
            if (checkbox.IsSelected)
                _checkedBoxes.Add(checkbox);
            else
                _checkedBoxes.Remove(checkbox);
            NavPage.SetNextButtonEnabled(_checkedBoxes.Count > 0);
        }

        private void CreateUI()
        {
            // Boxes are added in AvailableAnswers order, which is the index order GetUserAnswer
            // and RetrieveStoredAnswers use with AnswerKeys.
            this._answerButtons = new List<Checkbox>();
            StackLayout stackLayout = new StackLayout()
            {
                Spacing = 4.0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20.0, 0.0, 20.0, 0.0)
            };

            foreach (string availableAnswer in _question.AvailableAnswers)
            {
                Checkbox checkbox = new Checkbox(availableAnswer);
                checkbox.CheckboxChanged += new EventHandler(this.CheckboxSelected);
                _answerButtons.Add(checkbox);
                stackLayout.Children.Add((View)checkbox);
            }


            contentLayout.Margin = new Thickness(0, 15, 0, 0);
            contentLayout.Children.Add((View)stackLayout);
        }
    }
}
