/*
 * Extends an amount-entry question. When the main answer is the first segment, a radio choice lets
 * the user give either one amount with a unit (the inherited amount stack) or three dimension
 * values. The constructor builds the radio control and a hidden dimension stack from
 * AdditionalQuestions entries 2 to 9. It routes both the radio control and the inherited segmented
 * control to one handler, which sets visibility and then calls Validate. Validate also runs on
 * every dimension text change: it updates the min-value alerts, clears the fields of the branch
 * not in use, and enables or disables the Next button. GetUserAnswer and RetrieveStoredAnswers
 * write and read the dimensions and the two radio flags in ReportData under AnswerKeys 4 to 8.
 */
using System;
using Xamarin.Forms;
using SafetyProduct.Behaviors;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class AmountWithDimensionsOptionQuestionView : AmountEntryQuestionView
    {
        /// <summary>
        /// Width request shared by all three dimension entries.
        /// </summary>
        private const int ENTRY_WIDTH_LENGHT = 180;
        
        /// <summary>
        /// Offers AdditionalQuestions[2] at index 0, which shows the dimension entries, and
        /// AdditionalQuestions[3] at index 1, which shows the inherited amount stack.
        /// </summary>
        private readonly RadioSelection _radioButtonControl;
        
        /// <summary>
        /// Starts hidden and is shown only when the main answer index is 0 and radio index 0 is
        /// selected.
        /// </summary>
        private StackLayout _dimensionStack;
        private SYLARIACurrencyEntry _firstDimensionEntry;
        private SYLARIACurrencyEntry _secondDimensionEntry;
        private SYLARIACurrencyEntry _thirdDimensionEntry;
        
        private Label _firstDimensionEntryAlertLabel;
        private Label _secondDimensionEntryAlertLabel;
        private Label _thirdDimensionEntryAlertLabel;
        
        /// <summary>
        /// Each behavior's IsValid is read by ValidateAlertText to decide whether the matching red
        /// alert label shows.
        /// </summary>
        private UnitsValidatorBehavior _firstDimensionEntryBehaviour;
        private UnitsValidatorBehavior _secondDimensionEntryBehaviour;
        private UnitsValidatorBehavior _thirDimensionEntryBehaviour;

        /// <summary>
        /// Reads AdditionalQuestions at indices 2 through 9, so the question must supply at least
        /// ten entries.
        /// </summary>
        public AmountWithDimensionsOptionQuestionView(QuestionObject questionObject) : base(questionObject)
        {
            // Hidden at first because the amount stack only appears once radio option 1 is chosen.
            _amountStack.IsVisible = false;
            
            _radioButtonControl = new RadioSelection(new[] {questionObject.AdditionalQuestions[2], questionObject.AdditionalQuestions[3]}, StackOrientation.Vertical)
            {
                IsVisible = false,
                Padding = new Thickness(20, 0, 20 ,0)
            };

            // Inserting at the amount stack's own index pushes that stack down one place, so the
            // radio choice renders directly above it.
            var index = contentLayout.Children.IndexOf(_amountStack);
            contentLayout.Children.Insert(index, _radioButtonControl);

            _firstDimensionEntry = new SYLARIACurrencyEntry
            {
                Placeholder = LocalizationStrings.Amount,
                Keyboard = Keyboard.Numeric,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                HeightRequest = 45,
                WidthRequest = ENTRY_WIDTH_LENGHT
            };

            // MinValue is passed as a string built with the current culture, so it reads "0.1" or
            // "0,1" depending on the decimal separator.
            _firstDimensionEntryBehaviour = new UnitsValidatorBehavior() {MinValue = 0.1.ToString()};
            _firstDimensionEntry.Behaviors.Add(_firstDimensionEntryBehaviour);
            
            // The "F2" format shows the minimum with two decimals, for example "0.10" under a
            // dot-decimal culture. The label stays hidden until ValidateAlertText finds a
            // non-empty entry the behavior marks invalid.
            _firstDimensionEntryAlertLabel = new Label()
            {
                TextColor = Color.Red,
                IsVisible = false,
                FontSize = 12,
                Text = $"{LocalizationStrings.MinValueIs} {0.1.ToString("F2")}"
            };

            _secondDimensionEntry = new SYLARIACurrencyEntry
            {
                Placeholder = LocalizationStrings.Amount,
                Keyboard = Keyboard.Numeric,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                HeightRequest = 45,
                WidthRequest = ENTRY_WIDTH_LENGHT
            };

            _secondDimensionEntryBehaviour = new UnitsValidatorBehavior() {MinValue = 0.1.ToString()};
            _secondDimensionEntry.Behaviors.Add(_secondDimensionEntryBehaviour);
            
            _secondDimensionEntryAlertLabel = new Label()
            {
                TextColor = Color.Red,
                IsVisible = false,
                FontSize = 12,
                Text = $"{LocalizationStrings.MinValueIs} {0.1.ToString("F2")}"
            };

            _thirdDimensionEntry = new SYLARIACurrencyEntry
            {
                Placeholder = LocalizationStrings.Amount,
                Keyboard = Keyboard.Numeric,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                HeightRequest = 45,
                WidthRequest = ENTRY_WIDTH_LENGHT
            };

            _thirDimensionEntryBehaviour = new UnitsValidatorBehavior() {MinValue = 0.1.ToString()};
            _thirdDimensionEntry.Behaviors.Add(_thirDimensionEntryBehaviour);
            
            _thirdDimensionEntryAlertLabel = new Label()
            {
                TextColor = Color.Red,
                IsVisible = false,
                FontSize = 12,
                Text = $"{LocalizationStrings.MinValueIs} {0.1.ToString("F2")}"
            };

            // For each dimension the stack holds a caption (AdditionalQuestions[4], [6], [8]),
            // then a horizontal row of entry plus trailing label ([5], [7], [9]), then that
            // entry's alert label.
            _dimensionStack = new StackLayout()
            {
                Children =
                {
                    new StandardLabel()
                    {
                        Text = questionObject.AdditionalQuestions[4]
                    },
                    new StackLayout()
                    {
                        Children =
                        {
                            _firstDimensionEntry,
                            new Label()
                            {
                                Text = questionObject.AdditionalQuestions[5],
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = App.LookupColor("BlueTextColor")
                            }
                        },
                        Spacing = 5,
                        Orientation = StackOrientation.Horizontal
                    },
                    _firstDimensionEntryAlertLabel,
                    new StandardLabel()
                    {
                        Text = questionObject.AdditionalQuestions[6]
                    },
                    new StackLayout()
                    {
                        Children =
                        {
                            _secondDimensionEntry,
                            new Label()
                            {
                                Text = questionObject.AdditionalQuestions[7],
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = App.LookupColor("BlueTextColor")
                            }
                        },
                        Spacing = 5,
                        Orientation = StackOrientation.Horizontal
                    },
                    _secondDimensionEntryAlertLabel,
                    new StandardLabel()
                    {
                        Text = questionObject.AdditionalQuestions[8]
                    },
                    new StackLayout()
                    {
                        Children =
                        {
                            _thirdDimensionEntry,
                            new Label()
                            {
                                Text = questionObject.AdditionalQuestions[9],
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                FontSize = 14,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = App.LookupColor("BlueTextColor")
                            }
                        },
                        Spacing = 5,
                        Orientation = StackOrientation.Horizontal
                    },
                    _thirdDimensionEntryAlertLabel
                },
                IsVisible = false,
                Padding = new Thickness(20, 0, 20 ,0)
            };
            
            // Revalidating on every edit keeps the alert labels and the Next button in step with
            // what has been typed.
            _thirdDimensionEntry.TextChanged += (sender, args) => Validate();
            _firstDimensionEntry.TextChanged += (sender, args) => Validate();
            _secondDimensionEntry.TextChanged += (sender, args) => Validate();

            contentLayout.Children.Add(_dimensionStack);
            // Both controls share one handler, so changing either the main answer or the radio
            // choice recomputes visibility and validation.
            _radioButtonControl.ItemSelected += RadioButtonControlOnItemSelected;
            answerSegmentedIndex.ItemSelected += RadioButtonControlOnItemSelected;
        }

        /// <summary>
        /// With main answer 0, radio 1 shows only the amount stack and radio 0 shows only the
        /// dimensions. Any other combination, including no radio choice yet, hides both. The radio
        /// control itself is visible only while the main answer is 0.
        /// </summary>
        private void RadioButtonControlOnItemSelected(object sender, EventArgs e)
        {
            _radioButtonControl.IsVisible = answerSegmentedIndex.SelectedIndex == 0;

            if (_radioButtonControl.SelectedIndex == 1 &&
                answerSegmentedIndex.SelectedIndex == 0)
            {
                _amountStack.IsVisible = true;
                _dimensionStack.IsVisible = false;
            }
            else if (_radioButtonControl.SelectedIndex == 0 &&
                     answerSegmentedIndex.SelectedIndex == 0)
            {
                _dimensionStack.IsVisible = true;
                _amountStack.IsVisible = false;
            }
            else
            {
                _dimensionStack.IsVisible = false;
                _amountStack.IsVisible = false;
            }
            // Runs after the visibility change so the Next button and the field clearing match the
            // newly chosen branch.
            Validate();    
        }

        /// <summary>
        /// The base answers are saved first. The three dimension texts are then stored as typed
        /// under keys 4 to 6, and the radio choice as two bool strings under keys 7 and 8.
        /// </summary>
        public override async System.Threading.Tasks.Task GetUserAnswer()
        {
            await base.GetUserAnswer();
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4],
                _firstDimensionEntry.Text);
            
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5],
                _secondDimensionEntry.Text);
            
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6],
                _thirdDimensionEntry.Text);
            
            // bool.ToString yields "True" or "False". With no radio selection (index -1) both
            // flags are stored as "False".
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[7],
                (_radioButtonControl.SelectedIndex == 0).ToString());
            
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[8],
                (_radioButtonControl.SelectedIndex == 1).ToString());
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            // The flags are compared to the exact string "True" written by GetUserAnswer, so any
            // other stored value leaves the selection unchanged.
            var firstAnswer = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[7]);
            var secondAnswer = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[8]);
            
            if (!string.IsNullOrWhiteSpace(firstAnswer) && firstAnswer == "True")
            {
                _radioButtonControl.SelectedIndex = 0;
            }
            // This check runs second, so if both flags were "True" option 1 wins.
            if (!string.IsNullOrWhiteSpace(secondAnswer) && secondAnswer == "True")
            {
                _radioButtonControl.SelectedIndex = 1;
            }

            // Dimension texts are restored only for option 0, and each assignment can fire the
            // TextChanged handlers and therefore Validate. For option 1 or no selection the
            // entries keep their current text.
            if (_radioButtonControl.SelectedIndex == 0)
            {
                _firstDimensionEntry.Text =
                    ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[4]);
                
                _secondDimensionEntry.Text =
                    ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[5]);
                
                _thirdDimensionEntry.Text =
                    ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[6]);
            }
        }

        /// <summary>
        /// An alert changes only when its entry has non-blank text, so clearing an entry leaves the
        /// alert as it was. The null checks skip any entry whose label or behavior has not been
        /// assigned.
        /// </summary>
        private void ValidateAlertText()
        {
            if (_firstDimensionEntryAlertLabel != null && _firstDimensionEntryBehaviour != null)
            {
                if (!string.IsNullOrWhiteSpace(_firstDimensionEntry?.Text))
                {
                    _firstDimensionEntryAlertLabel.IsVisible = !_firstDimensionEntryBehaviour.IsValid;
                }
            }

            if (_secondDimensionEntryAlertLabel != null && _secondDimensionEntryBehaviour != null)
            {
                if (!string.IsNullOrWhiteSpace(_secondDimensionEntry?.Text))
                {
                    _secondDimensionEntryAlertLabel.IsVisible = !_secondDimensionEntryBehaviour.IsValid;
                }
            }

            if (_thirdDimensionEntryAlertLabel != null && _thirDimensionEntryBehaviour != null)
            {
                if (!string.IsNullOrWhiteSpace(_thirdDimensionEntry?.Text))
                {
                    _thirdDimensionEntryAlertLabel.IsVisible = !_thirDimensionEntryBehaviour.IsValid;
                }
            }
        }

        /// <summary>
        /// Branches on the main answer: -1 means nothing chosen, 0 opens the radio sub-choice, and
        /// any other index clears all inputs.
        /// </summary>
        protected override void Validate()
        {
            ValidateAlertText();
            
            if (answerSegmentedIndex.SelectedIndex == -1)
            {
                NavPage.SetNextButtonEnabled(false);
            }
            else if (answerSegmentedIndex.SelectedIndex == 0)
            {
                // The description field is needed in both radio branches, so it is shown as soon
                // as the main answer is 0.
                _descriptionStack.IsVisible = true;
                if (_radioButtonControl.SelectedIndex == 1)
                {
                    // Switching to the amount option clears the dimension entries, so stale
                    // dimensions are not saved by GetUserAnswer.
                    _firstDimensionEntry.Text = string.Empty;
                    _secondDimensionEntry.Text = string.Empty;
                    _thirdDimensionEntry.Text = string.Empty;
                    // Next requires a description, an amount, a selected unit, and an amount entry
                    // whose text colour is not red. Red text colour is treated as the
                    // invalid-input marker.
                    NavPage.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(_materialDescription.Text) &&
                                                 !string.IsNullOrWhiteSpace(_amountEntry.Text) &&
                                                 _unitPicker.SelectedItem != null && 
                                                 _amountEntry.TextColor != Color.Red);
                }
                else if (_radioButtonControl.SelectedIndex == 0)
                {
                    // Switching to the dimension option clears the unit and amount. Next then
                    // needs a description plus all three dimension entries non-blank and none of
                    // them showing red text.
                    _unitPicker.SelectedItem = null;
                    _amountEntry.Text = string.Empty;
                    NavPage.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(_materialDescription.Text) &&
                                                 !string.IsNullOrWhiteSpace(_firstDimensionEntry.Text) &&
                                                 !string.IsNullOrWhiteSpace(_secondDimensionEntry.Text) &&
                                                 !string.IsNullOrWhiteSpace(_thirdDimensionEntry.Text) &&
                                                 _firstDimensionEntry.TextColor != Color.Red && 
                                                 _secondDimensionEntry.TextColor != Color.Red &&
                                                 _thirdDimensionEntry.TextColor != Color.Red);
                }
                else
                {
                    // The main answer is 0 but no radio option is chosen yet, so Next stays
                    // disabled.
                    NavPage.SetNextButtonEnabled(false);
                }

            }
            else
            {
                // Any main answer other than -1 or 0 hides the description and amount sections and
                // empties every input, so no partial answer survives.
                _amountStack.IsVisible = false;
                _descriptionStack.IsVisible = false;
                _materialDescription.Text = string.Empty;
                _unitPicker.SelectedItem = null;
                _amountEntry.Text = string.Empty;
                _firstDimensionEntry.Text = string.Empty;
                _secondDimensionEntry.Text = string.Empty;
                _thirdDimensionEntry.Text = string.Empty;
                // Next is enabled only for index 1. For example, index 2 also clears all inputs
                // but leaves Next disabled.
                NavPage.SetNextButtonEnabled(answerSegmentedIndex.SelectedIndex == 1);
            }
        }
    }
}
