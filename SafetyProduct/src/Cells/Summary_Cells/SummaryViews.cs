/*
 * Builds the summary tiles for a report: each tile is a horizontal StackLayout ending in an edit
 * button, and subclasses insert their content at index 0 so it sits left of that button. One tile
 * shows a single answer, one a question over its answer in a column sized from the screen width,
 * and one the yes/no answers to five fixed questions read from the shared ReportData. Colours come
 * from App.LookupColor and fonts from Fonts.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Resources;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Cells.Summary_Cells
{
    public class SummaryPortionView : ContentView
    {
        private const int MIN_CONTAINER_HEIGHT = 150;

        /// <summary>
        /// Public; SummaryTextView also reads its 35-unit WidthRequest when sizing its text column.
        /// </summary>
        public Button EditButton { get; set; }
        protected Layout<View> ViewLayout { get; set; }

        public SummaryPortionView()
        {
            // EndAndExpand pushes the button to the far end of the horizontal stack.
            EditButton = new Button
            {
                WidthRequest = 35,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start,
                ImageSource = "edit.png"
            };

            ViewLayout = new StackLayout
            {
                BackgroundColor = ((Color)(App.LookupColor("summaryTileColor"))),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = {
                    EditButton
                }
            };

            // The stack, not the button, becomes Content, so subclasses add their views through
            // ViewLayout after this constructor runs.
            Content = ViewLayout;
        }

        /// <summary>
        /// Overridable hook with an empty body; none of the tiles here override it.
        /// </summary>
        public virtual void CleanUp()
        {

        }
    }

    public class SummarySimpleTextView : SummaryPortionView
    {
        public SummarySimpleTextView(string answerText) : base()
        {
            var responseLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = answerText,
                TextColor = ((Color)(App.LookupColor("BlueTextColor"))),
                VerticalOptions = LayoutOptions.Center
            };

            // Index 0 puts the label before the edit button.
            ViewLayout.Children.Insert(0, responseLabel);
        }
    }

    public class SummaryTextView : SummaryPortionView
    {
        public SummaryTextView(string questionText, string answerText) : base()
        {
            var questionLabelText = questionText;
            // For incident and close-call reports the {0} placeholder is filled with the localized
            // report type; any other type shows the text unchanged, placeholder included.
            if (ReportData.SharedInstance.CurrentReportType == Enums.ReportTypeEnumeration.Incident)
            {
                questionLabelText = questionText.Replace("{0}", LocalizationStrings.Incident);
            }
            else if (ReportData.SharedInstance.CurrentReportType == Enums.ReportTypeEnumeration.CloseCall)
            {
                questionLabelText = questionText.Replace("{0}", LocalizationStrings.CloseCall);
            }
            var questionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = questionLabelText,
                TextColor = ((Color)(App.LookupColor("BlueTextColor"))),
                VerticalOptions = LayoutOptions.Center
            };

            var responseLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = answerText,
                TextColor = ((Color)(App.LookupColor("BlueTextColor"))),
                VerticalOptions = LayoutOptions.Center
            };

            // The screen size comes from the global IDeviceInfoLegacy instance through
            // DependencyService.
            var devicePort = DependencyService.Get<IDeviceInfoLegacy>(DependencyFetchTarget.GlobalInstance);
            Size screenSize = devicePort.ScreenSize;

            var textStack = new StackLayout
            {
                WidthRequest = (screenSize.Width - (ViewLayout.Padding.Left + ViewLayout.Padding.Right + EditButton.WidthRequest)),
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Children = {
                    questionLabel,
                    responseLabel
                }
            };

            ViewLayout.Children.Insert(0, textStack);
        }
    }

    public class SummaryTypeView : SummaryPortionView
    {
        public SummaryTypeView(string questionText, string answerText) : base()
        {
            // If FindQuestion returns null for any of these, AddQuestionAndAnswer throws when it
            // reads QuestionText.
            var injuryQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.Injuries);
            var motorVehicleQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.MotorVehicle);
            var propertyDamageQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.PropertyDamage);
            var environmentDamageQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.EnvironmentDamage);
            var securityThreatQuestion = ReportData.SharedInstance.FindQuestion(QuestionID.SecurityThreat);

            var questionLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            // The call order fixes the top-to-bottom order of the question and answer pairs.
            AddQuestionAndAnswer(injuryQuestion, questionLayout);
            AddQuestionAndAnswer(motorVehicleQuestion, questionLayout);
            AddQuestionAndAnswer(propertyDamageQuestion, questionLayout);
            AddQuestionAndAnswer(environmentDamageQuestion, questionLayout);
            AddQuestionAndAnswer(securityThreatQuestion, questionLayout);

            ViewLayout.Children.Insert(0, questionLayout);
        }

        private void AddQuestionAndAnswer(QuestionObject question, Layout<View> layout)
        {
            var questionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = question.QuestionText,
                TextColor = ((Color)(App.LookupColor("BlueTextColor"))),
                VerticalOptions = LayoutOptions.Center
            };

            var responseString = "";
            // Only the first answer key is read; when it is missing, TryGetValue sets
            // responseString to null, overwriting the "" above.
            ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(question.AnswerKeys[0], out responseString);
            // Stored answers are compared with the enum names of Yes and No; any other value,
            // including null or empty, shows DontKnow.
            if (responseString == Enums.EnumHelper.ToName(Enums.YesNoDecisionEnumeration.Yes))
                responseString = LocalizationStrings.Yes;
            else if (responseString == Enums.EnumHelper.ToName(Enums.YesNoDecisionEnumeration.No))
                responseString = LocalizationStrings.No;
            else
                responseString = LocalizationStrings.DontKnow;

            var responseLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = responseString,
                TextColor = ((Color)(App.LookupColor("BlueTextColor"))),
                VerticalOptions = LayoutOptions.Center
            };

            // Each question adds two labels, question then answer, so the five questions give ten
            // rows.
            layout.Children.Add(questionLabel);
            layout.Children.Add(responseLabel);
        }
    }
}
