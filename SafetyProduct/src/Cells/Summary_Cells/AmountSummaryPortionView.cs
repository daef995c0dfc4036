/*
 * Builds a summary block for a yes/no question. When the answer is Yes, it also shows two
 * follow-up questions, and the second follow-up's answer is followed by a unit name. Answers come
 * from the shared ReportData instance through the question's answer keys. The finished stack is
 * placed at the top of the base class's ViewLayout.
 */
using System.Linq;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Cells.Summary_Cells
{
	public class AmountSummaryPortionView : SummaryPortionView
	{
		public AmountSummaryPortionView(QuestionObject question)
		{
			// Any stored answer other than the Yes or IDontKnow enumeration names, including no
			// answer at all, is shown as No.
			var yesNo = LocalizationStrings.No;
			var response = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[0], SpecialQuestionType.None);
			if (response == Enums.YesNoDecisionEnumeration.Yes.ToName())
				yesNo = LocalizationStrings.Yes;
			else if (response == Enums.YesNoDecisionEnumeration.IDontKnow.ToName())
				yesNo = LocalizationStrings.DontKnow;

			var mainStack = new StackLayout
			{
				Children =
					{
						new Label
						{
							FontFamily = Fonts.SummaryQuestionFont,
							FontSize = Fonts.SummaryQuestionFontSize,
							Text = question.QuestionText,
							TextColor = App.LookupColor("BlueTextColor")
						},
						new Label
						{
							FontFamily = Fonts.SummaryResponseFont,
							FontSize = Fonts.SummaryResponseFontSize,
							Text = yesNo,
							TextColor = App.LookupColor("BlueTextColor")
						}
					},
				Spacing = 2
			};

			// The follow-up labels need AdditionalQuestions to have two entries and AnswerKeys to
			// have four, and the fourth answer must hold an integer unit ID that int.Parse can
			// read.
			if ("Yes" == ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[0], SpecialQuestionType.None))
			{
				mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryQuestionFont,
						FontSize = Fonts.SummaryQuestionFontSize,
						Text = question.AdditionalQuestions[0],
						TextColor = App.LookupColor("BlueTextColor")
					});
				mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = Fonts.SummaryResponseFontSize,
						Text = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[1], SpecialQuestionType.None),
						TextColor = App.LookupColor("BlueTextColor")
					});

				mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryQuestionFont,
						FontSize = Fonts.SummaryQuestionFontSize,
						Text = question.AdditionalQuestions[1],
						TextColor = App.LookupColor("BlueTextColor")
					});
				// Example: an amount answer of 5 and a unit answer of 3, where unit 3 is named
				// Litres, shows "5 Litres". An ID with no matching unit shows "5 " with a trailing
				// space.
				mainStack.Children.Add(
					new Label
					{
						FontFamily = Fonts.SummaryResponseFont,
						FontSize = Fonts.SummaryResponseFontSize,
						Text = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[2], SpecialQuestionType.None) + " " + GetUnitWithId(int.Parse(ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[3], SpecialQuestionType.None))),
						TextColor = App.LookupColor("BlueTextColor")
					});
			}

			ViewLayout.Children.Insert(0, mainStack);
		}

		/// <summary>
		/// Returns an empty string when the unit list is null or no unit has the given ID.
		/// </summary>
		private string GetUnitWithId(int id)
		{
			return ReportData.SharedInstance.IncidentUnits
				?.FirstOrDefault(m => m.ID == id)?.Name ?? string.Empty;
		}
	}
}
