/*
 * Shows a yes/no question where choosing the first segment (yes) reveals a label and editor for
 * describing preventative actions. Each selection change updates the shared ReportData flag,
 * toggles those controls, sets the next-or-summary navigation, may raise an incognito prompt and
 * then revalidates the Next button. RetrieveStoredAnswers restores the selection from the first
 * answer key and the text from the second. GetUserAnswer writes both keys back and then runs the
 * question's on-answer action.
 */
using Xamarin.Forms;
using System;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using System.Threading.Tasks;
using SafetyProduct.Enums;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews {
    public class YesNoSegmentWithTextQuestionView : YesNoQuestionView {

        ExpandableEditor _improvementsEditor;
        StandardLabel _describeTitlelabel;
        private QuestionObject _currentQuestion;

        /// <summary>
        /// CreateUI has to run before the handler is attached, because the handler reads the editor
        /// and label it creates; detaching first keeps only one subscription.
        /// </summary>
        public YesNoSegmentWithTextQuestionView (QuestionObject questionObject) : base (questionObject) {
            CreateUI ();
            answerSegmentedIndex.ItemSelected -= AnswerSegmentedIndexOnItemSelected;
            answerSegmentedIndex.ItemSelected += AnswerSegmentedIndexOnItemSelected;
            _currentQuestion = questionObject;
        }

        /// <summary>
        /// Fire-and-forget async: the dialog appears only when incognito mode is on and yes was
        /// chosen. Confirming turns incognito mode off, and declining moves the selection back to
        /// index 1 (no).
        /// </summary>
        async void IncognitoModeAlertsLogic(bool isWasPreventative)
        {
            if(ReportData.SharedInstance.IncognitoMode & isWasPreventative)
            {
                
                if(await GetUserDialogInstance.ConfirmAsync(LocalizationStrings.PreventativeActionsCantBeAnonimAlert,
                                                            null,
                                                            LocalizationStrings.Yes,
                                                            LocalizationStrings.No))
                {
                    ReportData.SharedInstance.IncognitoMode = false;
                }
                else
                {
                    answerSegmentedIndex.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// Index 0 is yes, so the flag and the visibility of the editor and label all follow that
        /// single comparison.
        /// </summary>
        void AnswerSegmentedIndexOnItemSelected (object sender, EventArgs e) {
            ReportData.SharedInstance.IsWasPreventativeactions = answerSegmentedIndex.SelectedIndex == 0;

            bool isYes = answerSegmentedIndex.SelectedIndex == 0;

            _improvementsEditor.IsVisible = isYes;
            _describeTitlelabel.IsVisible = isYes;

            // For every question except ObservationCorrectiveActions, the navigation flag is
            // always true; for that one question it follows the answer.
            if(_currentQuestion.QId != QuestionID.ObservationCorrectiveActions)
            {
                NavPage.SetDynamicNextOrSummaryPage(true);
            }
            else
            {
                NavPage.SetDynamicNextOrSummaryPage(isYes);
            }

            IncognitoModeAlertsLogic(isYes);

            Validate ();
        }

        /// <summary>
        /// A missing selection (-1) disables Next. Yes needs non-whitespace text, so an editor
        /// holding only "   " keeps Next disabled. Any other index enables it.
        /// </summary>
        void Validate () {
            if (answerSegmentedIndex.SelectedIndex == -1) {
                NavPage.SetNextButtonEnabled (false);
                return;
            }

            if (answerSegmentedIndex.SelectedIndex == 0) {
                NavPage.SetNextButtonEnabled (!String.IsNullOrWhiteSpace (_improvementsEditor.Text));
                return;
            }

            NavPage.SetNextButtonEnabled(true);
        }

        /// <summary>
        /// The label and editor start hidden and are appended to the inherited contentLayout after
        /// any children it already holds.
        /// </summary>
        void CreateUI () {
            _describeTitlelabel = new StandardLabel {
                Text = LocalizationStrings.DescribePreventativeActionsText,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness (20),
                IsVisible = false
            };

            _improvementsEditor = new ExpandableEditor {
                TextColor = App.LookupColor ("BlueTextColor"),
                FontSize = SafetyProduct.Resources.Fonts.DefaultEditorFontSize,
                FontFamily = SafetyProduct.Resources.Fonts.DefaultEditorFont,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = string.Empty,
                IsVisible = false,
                Placeholder = LocalizationStrings.Response,
                Margin = new Thickness (20, 0)
            };
            _improvementsEditor.SetDynamicResource (BackgroundColorProperty, "backgroundEditorColor");

            // Detaching before attaching leaves one handler, so each edit triggers a single
            // revalidation.
            _improvementsEditor.TextChanged -= ImprovementsChanged;
            _improvementsEditor.TextChanged += ImprovementsChanged;

            contentLayout.Margin = new Thickness (0, 20, 0, 0);
            contentLayout.Spacing = 20;
            contentLayout.Children.Add (_describeTitlelabel);
            contentLayout.Children.Add (_improvementsEditor);

            BackgroundColor = App.LookupColor ("backgroundQuestionBodyColor");
            Content = contentLayout;
        }

        void ImprovementsChanged (object sender, TextChangedEventArgs e) {
            Validate ();
        }

        /// <summary>
        /// The stored string is parsed as a YesNoDecisionEnumeration name and cast to int to become
        /// the segment index, so the enum's numeric values must match the segment order. Enum.Parse
        /// throws if the stored text is not a member name.
        /// </summary>
        public override void RetrieveStoredAnswers () {
            base.RetrieveStoredAnswers ();

            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue (DisplayedQuestion.AnswerKeys [0], out var answer)) {
                answerSegmentedIndex.SelectedIndex = (int)Enum.Parse (typeof (YesNoDecisionEnumeration), answer);

                // Improvement text is restored only when the restored answer is yes.
                if (answerSegmentedIndex.SelectedIndex == 0 && ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue (DisplayedQuestion.AnswerKeys [1], out var improvementsData)) {
                    _improvementsEditor.Text = improvementsData;
                }
            }
            else {
                // With no stored answer there is nothing selected, so Next stays disabled.
                NavPage.SetNextButtonEnabled (false);
            }
        }

        public override async Task GetUserAnswer () {
            var selected = answerSegmentedIndex.SelectedIndex;
            if (selected != -1) {
                // The reverse of the parse in RetrieveStoredAnswers: for example, index 0 is
                // stored as the enum member name whose value is 0.
                var valueToStore = ((YesNoDecisionEnumeration)answerSegmentedIndex.SelectedIndex).ToString ();
                ReportData.SharedInstance.SetQuestionAnswer (DisplayedQuestion.AnswerKeys [0], valueToStore);

                if (selected == 0) {
                    // The text is saved trimmed, so surrounding whitespace is not stored.
                    var firstresponse = _improvementsEditor.Text.Trim();

                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], firstresponse);
                }
                else {
                    // For no, the stored preventative-action image ids are passed for removal from
                    // the image collection, and the description is cleared so no stale text
                    // remains.
                    ReportData.SharedInstance.RemovePhotoCollectionFromAllImages(ReportData.SharedInstance.GetStatementDataAnswer(StatementProperties.PreventativeActionImagesIds, DisplayedQuestion.SpecialQuestionType));
                    ReportData.SharedInstance.SetQuestionAnswer (DisplayedQuestion.AnswerKeys [1], string.Empty);
                }

                DisplayedQuestion.ExecuteOnAnswer (NavPage);
            }
        }
    }
}
