/*
 * Builds the summary block for a question with several answers. For each entry in
 * AvailableAnswers, it adds a label with the answer text, then a label with the stored response
 * fetched by the matching AnswerKeys entry. The label pairs stack vertically, and the stack goes
 * at index 0 of ViewLayout, above anything already in it.
 */
using SafetyProduct.Cells.Summary_Cells;
using SafetyProduct.Legacy.Data.Audit;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    class MultipleLabelSummaryView : SummaryPortionView
    {
        public MultipleLabelSummaryView(QuestionObject question)
        {
            var newStackView = new StackLayout();
            
            // AnswerKeys needs at least as many entries as AvailableAnswers, or indexing it
            // throws.
            for(int i = 0; i < question.AvailableAnswers.Length; i++)
            {
                var questionLabel = new Label
                {
                    FontFamily = SafetyProduct.Resources.Fonts.SummaryQuestionFont,
                    FontSize = SafetyProduct.Resources.Fonts.SummaryQuestionFontSize,
                    Text = question.AvailableAnswers[i],
                    TextColor = App.LookupColor("BlueTextColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                var responseLabel = new Label
                {
                    FontFamily = SafetyProduct.Resources.Fonts.SummaryResponseFont,
                    FontSize = SafetyProduct.Resources.Fonts.SummaryResponseFontSize,
                    Text = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[i], SpecialQuestionType.None),
                    TextColor = App.LookupColor("BlueTextColor"),
                    VerticalOptions = LayoutOptions.Center
                };

                newStackView.Children.Add(questionLabel);
                newStackView.Children.Add(responseLabel);

            }
            ViewLayout.Children.Insert(0, newStackView);
        }
    }
}
