/*
 * Shows a free-text question as one expandable editor and keeps the navigation page's Next button
 * in step with whether the editor holds non-blank text. RetrieveStoredAnswers fills the editor
 * from the shared ReportData. It reads statement answers or current-vehicle answers, depending on
 * the question's special type. GetUserAnswer writes non-blank text back under the question's first
 * answer key. CleanUp detaches the text handler that the constructor attaches.
 */
using System;
using Prism;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using SafetyProduct.Utilities;
using SafetyProduct.Resources;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.CustomControls.Question_Views
{
	public class OpenAnswerQuestionView : QuestionView
	{
		ExpandableEditor _responseBox;

		QuestionObject _currentQuestion;

		public OpenAnswerQuestionView (QuestionObject question) : base(question)
		{
			_currentQuestion = question;

			_responseBox = new ExpandableEditor {
				FontSize = Fonts.DefaultEditorFontSize,
				FontFamily = Fonts.DefaultEditorFont,
				TextColor = App.LookupColor ("BlueTextColor"),
				BackgroundColor = App.LookupColor ("backgroundEditorColor"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness (10, 0),
				Placeholder = LocalizationStrings.Response,
			};

			// The same automation string goes into the Name property on iOS and into LabeledBy on
			// every other platform.
			if(Device.RuntimePlatform == Device.iOS)
			{
				_responseBox.SetValue(AutomationProperties.NameProperty, "openAnswerExpandabeEditor");
			}
			else
			{
				_responseBox.SetValue(AutomationProperties.LabeledByProperty, "openAnswerExpandabeEditor");
			}
				


			// Only the FuturePrevention question raises the length limit, to int.MaxValue; other
			// questions keep the editor's own limit.
			if(question.QId == QuestionID.FuturePrevention)
			{
				_responseBox.MaxLength = int.MaxValue;
			}

			_responseBox.TextChanged += ResponseEntered;

			contentLayout.Margin = new Thickness (0, 30, 0, 0);

			contentLayout.Children.Add (_responseBox);

			Content = contentLayout;
		}

		public override void OnAppearing ()
		{
			base.OnAppearing ();

			// The null-conditional call means nothing happens here when NavPage is unset.
			if(_currentQuestion.QId == QuestionID.FuturePrevention)
			{
				NavPage?.SetDynamicNextOrSummaryPage(false);
			}
		}

		public override async Task GetUserAnswer ()
		{
			// Blank or whitespace-only text skips the write entirely, so this call leaves any
			// earlier stored answer alone.
			if (!String.IsNullOrWhiteSpace (_responseBox.Text)) {
				ReportData.SharedInstance.SetQuestionAnswer (DisplayedQuestion.AnswerKeys [0], _responseBox.Text, false, DisplayedQuestion.SpecialQuestionType);
			}
		}

		public override void RetrieveStoredAnswers ()
		{
			base.RetrieveStoredAnswers ();

			// Only the None and MotorVehicleCycledQuestion types are looked up; for any other type
			// the editor keeps its current text.
			if(DisplayedQuestion.SpecialQuestionType == SpecialQuestionType.None)
			{
				// Look for Statement Data
				string storedAnswer;
				if(ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[0], out storedAnswer))
				{
					_responseBox.Text = storedAnswer;
				}
			}
			else if(DisplayedQuestion.SpecialQuestionType == SpecialQuestionType.MotorVehicleCycledQuestion)
			{
				// Look for Vehicle Data
				string storedAnswer;
				if(ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[0], out storedAnswer))
				{
					_responseBox.Text = storedAnswer;
				}
			}

			// Applies the same rule as ResponseEntered, so returning to a question with a stored
			// answer starts with Next enabled.
			NavPage.SetNextButtonEnabled (!String.IsNullOrWhiteSpace (_responseBox.Text));
		}

		public override void CleanUp()
		{
			// After CleanUp, typing no longer changes the Next button's state.
			_responseBox.TextChanged -= ResponseEntered;
		}

		void ResponseEntered (object sender, EventArgs args)
		{
			NavPage.SetNextButtonEnabled (!String.IsNullOrWhiteSpace (_responseBox.Text));
		}
	}
}
