/*
 * Shows one question and its free-text answer as a vertical pair placed first in the inherited
 * ViewLayout, after filling a "{0}" placeholder in the question with the localized name of the
 * current report type.
 */
using Xamarin.Forms;
using SafetyProduct.Resources;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Cells.Summary_Cells
{
    public class SummaryMultilineTextView : SummaryPortionView
    {
        public SummaryMultilineTextView(string questionText, string answerText)
        {
            var questionStr = questionText;

            // Only CloseCall and Incident fill the placeholder; any other type shows the question
            // text unchanged, "{0}" included. Example: "Describe the {0}" for an Incident becomes
            // "Describe the " followed by the localized Incident text. questionText must not be
            // null for those two types, because Replace is called on it.
            switch (ReportData.SharedInstance.CurrentReportType)
            {
                case ReportTypeEnumeration.CloseCall:
                    questionStr = questionText.Replace("{0}", LocalizationStrings.CloseCall);
                    break;
                case ReportTypeEnumeration.Incident:
                    questionStr = questionText.Replace("{0}", LocalizationStrings.Incident);
                    break;
                default:
                    break;
            }

            var questionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = questionStr,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            questionLabel.TextColor = App.LookupColor("BlueTextColor");

            // Word wrap lets a long answer run over several lines instead of being cut off.
            var responseLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = answerText,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            responseLabel.TextColor = App.LookupColor("BlueTextColor");

            var answerLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                Children =
                {
                    questionLabel,
                    responseLabel
                }
            };

            ViewLayout.Children.Insert(0, answerLayout);
        }
    }
}
