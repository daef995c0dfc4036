/*
 * Shows a checkbox per available answer where the last box is exclusive: checking it clears every
 * other box, and checking another box clears it. _checkedBoxes tracks the checked boxes and drives
 * Next, and answers are saved only when it is non-empty. Boxes are cleared in code with their
 * change handler detached, so the clearing does not re-enter AnswerSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
	public class MultipleSelectionWithNoneQuestionView : QuestionView
	{
	    private List<Checkbox> _answerButtons;

	    private List<Checkbox> _checkedBoxes = new List<Checkbox>();

		public MultipleSelectionWithNoneQuestionView(QuestionObject question) : base(question)
		{
		    this._answerButtons = new List<Checkbox>();

		    StackLayout stackLayout1 = new StackLayout()
		    {
		        Orientation = StackOrientation.Vertical,
		        Spacing = 4.0,
		        HorizontalOptions = LayoutOptions.FillAndExpand,
		        VerticalOptions = LayoutOptions.StartAndExpand,
		        Padding = new Thickness(20.0, 0.0, 20.0, 0.0)
		    };

		    foreach (string availableAnswer in question.AvailableAnswers)
		    {
		        Checkbox checkbox = new Checkbox(availableAnswer);
		        checkbox.CheckboxChanged += new EventHandler(this.AnswerSelected);
		        this._answerButtons.Add(checkbox);
		        stackLayout1.Children.Add((View)checkbox);
		    }

		    this.contentLayout.Margin = new Thickness(0.0, 15.0, 0.0, 0.0);
		    this.contentLayout.Children.Add((View)stackLayout1);
		}

	    public override async Task GetUserAnswer()
	    {
	        // With no checked box, nothing is stored and the on-answer action is not run.
	        if (this._checkedBoxes.Count <= 0) return;
	        
	        for (int index = 0; index < this._answerButtons.Count; ++index)
	        {
	            Checkbox answerButton = this._answerButtons[index];

	            ReportData.SharedInstance
	                .SetQuestionAnswer(this.DisplayedQuestion.AnswerKeys[index], answerButton.IsSelected.ToString(), false, SpecialQuestionType.None);
	        }
	        this.DisplayedQuestion.ExecuteOnAnswer(this.NavPage);
	    }

	    public override void RetrieveStoredAnswers()
	    {
	        base.RetrieveStoredAnswers();

	        for (int index = 0; index < this._answerButtons.Count; ++index)
	        {
	            Checkbox answerButton = this._answerButtons[index];

	            // A box with no stored answer keeps its state; stored values are "True" or "False"
	            // as written by GetUserAnswer.
	            if (ReportData.SharedInstance.CurrentStatementData.Answers
		                .TryGetValue(this.DisplayedQuestion.AnswerKeys[index], out string result))
	            { 
		            answerButton.IsSelected = bool.Parse(result);   
	            }
            
	        }
	        // Next follows the tracked list, not the box states.
	        NavPage.SetNextButtonEnabled(this._checkedBoxes?.Count > 0);
        }

	    /// <summary>
	    /// Detaches the handler from every box, matching the subscriptions made in the constructor.
	    /// </summary>
	    public override void CleanUp()
	    {
	        foreach (Checkbox answerButton in this._answerButtons)
	            answerButton.CheckboxChanged -= new EventHandler(this.AnswerSelected);
	    }

	    private void AnswerSelected(object sender, EventArgs e)
	    {
	        Checkbox checkbox = (Checkbox)sender;
	        this.HandleCheckboxCheckedChanged(checkbox);
	    }

	    private void HandleCheckboxCheckedChanged(Checkbox checkbox)
	    {
	        // Case: the last box changed. When it becomes checked, every tracked box is cleared
	        // with its handler detached, so the clearing raises no nested handling. The list is
	        // then emptied, and the last box is added again below.
	        if (_answerButtons.Last() == checkbox)
	        {
		        if (checkbox.IsSelected)
		        {
			        foreach (Checkbox cb in _checkedBoxes)
			        {           
				        cb.CheckboxChanged -= this.AnswerSelected;
				        cb.IsSelected = false;
				        cb.CheckboxChanged += this.AnswerSelected;		              
			        }
			        _checkedBoxes.Clear();		              
		        }
	        }
	        else if (_answerButtons.Last().IsSelected == true)
	        {
		        Checkbox cb = _answerButtons.Last();
		        cb.CheckboxChanged -= this.AnswerSelected;
		        cb.IsSelected = false;
		        cb.CheckboxChanged += this.AnswerSelected;
		        _checkedBoxes.Clear();
	        }
	        
	        // The changed box is added or removed after the exclusivity handling above, so it is
	        // never cleared by that handling.
	        if (checkbox.IsSelected)
	        {
	            this._checkedBoxes.Add(checkbox);
	        }
	        else
	        {
	            this._checkedBoxes.Remove(checkbox);
	        }

	        // Next is enabled while at least one box is tracked.
	        this.NavPage.SetNextButtonEnabled(this._checkedBoxes.Count > 0);
	    }
	}
}
