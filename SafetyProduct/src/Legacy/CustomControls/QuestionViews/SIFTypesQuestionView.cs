/*
 * Shows a single-choice SIF question whose options depend on the current report type: incident
 * reports list three options, all other reports list two. Picking an option re-runs Validate,
 * which enables Next only once something is selected. GetUserAnswer adds a report-type offset to
 * the radio index to get a SIFTypes value, and stores that member's name under the first answer
 * key. RetrieveStoredAnswers parses the name back and subtracts the same offset, so both methods
 * must keep matching offsets.
 */
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Models;
using SafetyProduct.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class SIFTypesQuestionView : QuestionView
    {
        StackLayout _layout;
        RadioSelection _radioSelection;

        #region Constructor
        public SIFTypesQuestionView(Data.Audit.QuestionObject question) : base(question)
        {
            CreateUI();
        }
        #endregion

        private void CreateUI()
        {
            // Returns early when the shared content layout already has children, so the controls
            // are not added a second time.
            if (contentLayout.Children.Count > 0)
            {
                return;
            }

            _layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20, 20, 20, 0)
            };

            // Incident lists start with ActualSIF, and the other lists start at PotentialSIF; this
            // one-item shift is why the offsets below are 1 and 2.
            if (Data.Audit.ReportData.SharedInstance.CurrentReportType == Enums.ReportTypeEnumeration.Incident)
            {
                _radioSelection = new RadioSelection(new string[] { LocalizationStrings.ActualSIF, LocalizationStrings.PotentialSIF, LocalizationStrings.No }, StackOrientation.Vertical);
            }
            else
            {
                _radioSelection = new RadioSelection(new string[] { LocalizationStrings.PotentialSIF, LocalizationStrings.No }, StackOrientation.Vertical);
            }

            _radioSelection.ItemSelected += ItemSelected;
            _layout.Children.Add(_radioSelection);

            contentLayout.Children.Add(_layout);
            Content = contentLayout;

            // Starts with no option chosen, so Validate keeps Next disabled until the user picks
            // one.
            _radioSelection.SelectedIndex = -1;
        }


        private void ItemSelected(object sender, RadioSelectedArgs e)
        {
            Validate();
        }


        public override async Task GetUserAnswer()
        {
            int sifType = -1;

            if(Data.Audit.ReportData.SharedInstance.CurrentReportType == Enums.ReportTypeEnumeration.Incident)
            {
                // Example: choosing PotentialSIF gives index 1 + 1 = 2 on an incident report, and
                // index 0 + 2 = 2 on any other report, so the same label always maps to the same
                // SIFTypes number.
                sifType = _radioSelection.SelectedIndex + 1;
            }
            else
            {
                sifType = _radioSelection.SelectedIndex + 2;
            }

            // Stores the member name, not the number; Enum.GetName returns null for a number that
            // no SIFTypes member has.
            Data.Audit.ReportData.SharedInstance
                .SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], Enum.GetName(typeof(Models.SIFTypes), sifType), specialQuestionType: Data.Audit.SpecialQuestionType.None);

            Validate();
        }


        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(_radioSelection.SelectedIndex > -1);
        }


        public override void CleanUp()
        {
            // Detaches the handler added in CreateUI.
            _radioSelection.ItemSelected -= ItemSelected;
        }


        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            if(Data.Audit.ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[0], out string answer))
            {
                // An answer that does not parse as a SIFTypes name leaves the selection as it was.
                if (Enum.TryParse(typeof(Models.SIFTypes), answer, out object result))
                {
                    if (Data.Audit.ReportData.SharedInstance.CurrentReportType == Enums.ReportTypeEnumeration.Incident)
                    {
                        // Reverses the offset: a stored value of 2 selects index 1 here, and index
                        // 0 in the branch below.
                        _radioSelection.SelectedIndex = (int)result - 1;
                    }
                    else
                    {
                        _radioSelection.SelectedIndex = (int)result - 2;
                    }
                }
            }

            Validate();
        }
    }
}
