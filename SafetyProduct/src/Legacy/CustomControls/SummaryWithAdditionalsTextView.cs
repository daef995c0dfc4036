/*
 * Builds one summary row: a question label, the yes/no answer label, and a stack of additional
 * question and answer label pairs. All three sit in one vertical stack that is placed ahead of the
 * children already in ViewLayout, which comes from SummaryPortionView. The additionals stack is
 * hidden when there are no additional answers, so a plain yes/no question shows no empty gap.
 * Every label uses the "BlueTextColor" colour from App.LookupColor.
 */
using SafetyProduct.Cells.Summary_Cells;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Resources;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls
{
    /// <summary>
    /// Display the summary fram with a question that has additinals answered with a textbox
    /// 
    /// Example: "Bodily harm appeared to be caused by..." Yes No
    ///          "Describe harm caused by..."        [________]
    /// </summary>
    public class SummaryWithAdditionalsTextView : SummaryPortionView
    {
        /// <summary>
        /// The number of additional answers drives the loop, so additionalsQuestions needs at least
        /// that many entries; any extra questions are never shown.
        /// </summary>
        public SummaryWithAdditionalsTextView(string questionText,
                                                     string yesNoUserAnswer,
                                                     List<string> additionalsAnswers,
                                                     string[] additionalsQuestions)
        {

            //Create the title Question Label
            Label QuestionLabel = new Label
            {
                TextColor = (Color)App.LookupColor("BlueTextColor"),
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = questionText,
                VerticalOptions = LayoutOptions.Center
            };

            //Yes or No Answer Label
            Label yesNoLabel = new Label
            {
                TextColor = (Color)App.LookupColor("BlueTextColor"),
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = yesNoUserAnswer,
                VerticalOptions = LayoutOptions.Center
            };



            //Label to display the other questions and answers
            StackLayout AdditioinalsStackLayout = new StackLayout
            {
                IsVisible = additionalsAnswers.Count > 0,
                Margin = new Thickness(0, 5, 0, 0)
            };

            //Create an 'Additionals' label for each of the additional questions and answers
            for (int i = 0; i < additionalsAnswers.Count; i++)
            {
                // Question i is paired with answer i. With 2 answers and 3 questions, only the
                // first two questions appear.
                Label additionalQuestionLabel = new Label
                {
                    Text = additionalsQuestions[i], //Which additional question is this?
                    TextColor = (Color)App.LookupColor("BlueTextColor"),
                    FontFamily = Fonts.SummaryQuestionFont,
                    FontSize = Fonts.SummaryQuestionFontSize,
                };

                // The 5-unit bottom margin separates one question and answer pair from the next.
                Label additionalAnswerLabel = new Label
                {
                    Text = additionalsAnswers[i],
                    TextColor = (Color)App.LookupColor("BlueTextColor"),
                    FontFamily = Fonts.SummaryResponseFont,
                    FontSize = Fonts.SummaryResponseFontSize,
                    Margin = new Thickness(0, 0, 0, 5),
                };

                // The question is added before its answer so each pair reads top to bottom.
                AdditioinalsStackLayout.Children.Add(additionalQuestionLabel);
                AdditioinalsStackLayout.Children.Add(additionalAnswerLabel);
            }


            // Width is the screen width minus the inherited layout's left and right padding and
            // the edit button's width. For example, with a width of 375, padding of 10 and 10 and
            // a 44-wide button, the width is 311.
            var content = new StackLayout
            {
                WidthRequest = (DependencyService.Get<IDeviceInfoLegacy>().ScreenSize.Width - (ViewLayout.Padding.Left + ViewLayout.Padding.Right + EditButton.WidthRequest)),
                Spacing = 4,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Children =
                {
                    QuestionLabel,
                    yesNoLabel,
                    AdditioinalsStackLayout
                }
            };



            // Inserting at index 0 puts this text before any children the base class already
            // added.
            ViewLayout.Children.Insert(0, content);
        }
    }
}
