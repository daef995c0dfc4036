/*
 * Builds a vertical block of labels from a question, its answers and up to three title and detail
 * pairs, and inserts it first in the inherited layout. Titles use the question font and size,
 * other text the response ones, and all are colored by the BlueTextColor resource.
 */
using SafetyProduct.Cells.Summary_Cells;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls
{
    public class SummaryContractorsTextView : SummaryPortionView
    {
        public SummaryContractorsTextView(string questionText, string answerText, string firstTitle, string firstDetails, string secondTitle, string secondDetails,
            string thirdTitle, string thirdDetails, string additionalAnswerText, string descriptionText, ContractorResponse contractor)
        {
            var content = new StackLayout { Spacing = 4, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            AddLabel(content, questionText, true);
            AddLabel(content, answerText, false);
            AddLabel(content, additionalAnswerText, false);
            AddLabel(content, descriptionText, false);
            foreach (var (title, details) in new[] { (firstTitle, firstDetails), (secondTitle, secondDetails), (thirdTitle, thirdDetails) })
            {
                // A pair shows only when its details are present, so a title without details is
                // dropped; details with an empty title show alone.
                if (string.IsNullOrEmpty(details)) continue;
                AddLabel(content, title, true);
                AddLabel(content, details, false);
            }
            // Index 0 puts the block ahead of any children the base view already holds.
            ViewLayout.Children.Insert(0, content);
        }

        static void AddLabel(StackLayout layout, string text, bool isTitle)
        {
            if (string.IsNullOrEmpty(text)) return;
            var label = new Label
            {
                Text = text,
                FontFamily = isTitle ? Fonts.SummaryQuestionFont : Fonts.SummaryResponseFont,
                FontSize = isTitle ? Fonts.SummaryQuestionFontSize : Fonts.SummaryResponseFontSize
            };
            label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            layout.Children.Add(label);
        }
    }
}
