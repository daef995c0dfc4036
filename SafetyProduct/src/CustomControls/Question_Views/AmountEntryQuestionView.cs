/*
 * Builds a yes/no question. When the first answer option is chosen, it reveals a material
 * description editor and an amount entry with a unit picker below it. Every input change and
 * answer selection leads into Validate, which shows or hides the two extra sections and decides
 * whether the navigation page's Next button is enabled. RetrieveStoredAnswers fills the controls
 * from the shared ReportData answers. GetUserAnswer lets the base class store its part first, then
 * writes these controls back under answer keys 1 to 3. Choosing any other option clears the extra
 * fields so no leftover amount is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafetyProduct.Behaviors;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Model;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class AmountEntryQuestionView : YesNoQuestionView
    {
        protected readonly SYLARIACurrencyEntry _amountEntry;
        protected readonly Picker _unitPicker;
        protected readonly Editor _materialDescription;
        /// <summary>
        /// This is the same list object the picker uses as ItemsSource, so an index into it is also
        /// a picker index, which RetrieveStoredAnswers depends on.
        /// </summary>
        private readonly List<IncidentUnitModel> _unitsList;
        protected readonly StackLayout _amountStack;
        protected readonly StackLayout _descriptionStack;

        public AmountEntryQuestionView(QuestionObject questionObject) : base(questionObject)
        {
            _unitsList = ReportData.SharedInstance.IncidentUnits;

            contentLayout.Spacing = 8;


            // Expects at least two AdditionalQuestions: index 0 labels the description and index 1
            // labels the amount. Both sections start hidden until Validate shows them.
            _descriptionStack = new StackLayout
            {
                Children =
                {
                    new StandardLabel{Text=questionObject.AdditionalQuestions[0]},
                    (_materialDescription = new ExpandableEditor
                    {
                        FontSize = Fonts.DefaultEditorFontSize,
                        FontFamily = Fonts.DefaultEditorFont,
                        TextColor = App.LookupColor("BlueTextColor"),
                        BackgroundColor = App.LookupColor("backgroundEditorColor"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand
                    })
                },
                IsVisible = false,
                Padding = new Thickness(20, 0)
            };

            _unitPicker = new Picker
            {
                Title = LocalizationStrings.PickUnit,
                TextColor = App.LookupColor("BlueTextColor"),
                HeightRequest = 45,
                HorizontalTextAlignment = TextAlignment.Center,
                ItemsSource = _unitsList,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                Style = (Style)Application.Current.Resources["DoneTextStyle"],
                FontSize = 17
            };

            _amountEntry = new SYLARIACurrencyEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = LocalizationStrings.Amount,
                Keyboard = Keyboard.Numeric,
                TextColor = App.LookupColor("BlueTextColor"),
                HeightRequest = 45,
                FontSize = 17
            };

            // Only this question gets the extra numeric validation behavior.
            if (questionObject.QId == QuestionID.WasHazMatReleaseContained)
            {
                _amountEntry.Behaviors.Add(new NumericValidationBehavior());
            }

            // Adds an integer validator with negatives disallowed unless an
            // IntegerValidatorBehavior is already attached, so at most one is present.
            if (_amountEntry.Behaviors.FirstOrDefault(b => b is IntegerValidatorBehavior) == null)
            {
                _amountEntry.Behaviors.Add(new IntegerValidatorBehavior()
                {
                    IsCanBeNegative = false
                });
            }

            _amountStack = new StackLayout
            {
                Children =
                {
                    new StandardLabel{Text=questionObject.AdditionalQuestions[1]},
                    new StackLayout
                    {
                        Children =
                        {
                            _amountEntry,
                            _unitPicker
                        }
                    }
                },
                IsVisible = false,
                Padding = new Thickness(20, 0)
            };


            _amountEntry.TextChanged += AmountEntryOnTextChanged;
            _unitPicker.SelectedIndexChanged += UnitPickerOnSelectedIndexChanged;

            // Shifting the view out of the keyboard's way is wired up only on iOS; on other
            // platforms the view stays in place.
            if(Device.RuntimePlatform == Device.iOS)
            {
                _materialDescription.Focused += ResponseBox_Focused;
                _materialDescription.Unfocused += ResponseBox_Unfocused;
            }

            // Editing the description also revalidates, though Validate never requires a
            // description before enabling Next.
            _materialDescription.TextChanged += (o, e) => Validate();


            contentLayout.Children.Add(_descriptionStack);
            contentLayout.Children.Add(_amountStack);

            // Choosing an answer option revalidates, and this is what first reveals or hides the
            // extra sections.
            answerSegmentedIndex.ItemSelected += AnswerSegmentedIndexOnItemSelected;
        }

        private void AnswerSegmentedIndexOnItemSelected(object sender, EventArgs e)
        {
            Validate();
        }
        private void AmountEntryOnTextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Returns the view to its untranslated position at once.
        /// </summary>
        private void ResponseBox_Unfocused(object sender, FocusEventArgs e)
        {
            this.TranslateTo(0, 0, 0, Easing.Linear);
        }

        /// <summary>
        /// Moves the whole view down instantly (duration 0). The offset is 100 by default, 150 when
        /// the screen height is at least 500 and under 600, plus 50 in emergency mode. For example,
        /// a height of 568 in emergency mode gives 200, and a height of 700 outside emergency mode
        /// gives 100.
        /// </summary>
        private void ResponseBox_Focused(object sender, FocusEventArgs e)
        {
            int kbHeight = 100;
            var screenHeight = DeviceInfoLegacy.ScreenSize.Height;
            if (screenHeight < 600 && screenHeight >= 500)
            {
                kbHeight = 150;
            }

            if (ReportData.SharedInstance.EmergencyMode)
            {
                kbHeight += 50;
            }

            this.TranslateTo(0, kbHeight, 0, Easing.Linear);
        }
        private void UnitPickerOnSelectedIndexChanged(object sender, EventArgs e)
        {
            _unitPicker.IsVisible = !_unitPicker.IsVisible;
            _unitPicker.IsVisible = !_unitPicker.IsVisible;
            Validate();
        }

        /// <summary>
        /// Stores the description, the amount text and the selected unit's ID as text under answer
        /// keys 1, 2 and 3. With no unit selected, the stored ID answer is null.
        /// </summary>
        public override async System.Threading.Tasks.Task GetUserAnswer()
        {
            await base.GetUserAnswer();

            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], _materialDescription.Text, false, SpecialQuestionType.None);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], _amountEntry.Text, false, SpecialQuestionType.None);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], (_unitPicker.SelectedItem as IncidentUnitModel)?.ID.ToString(), false, SpecialQuestionType.None);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            _materialDescription.Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1], SpecialQuestionType.None);
            _amountEntry.Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[2], SpecialQuestionType.None);

            // Finds the unit whose ID text matches the stored answer and selects its index. With
            // no match, FirstOrDefault yields null, IndexOf returns -1 and the picker is left with
            // no selection.
            _unitPicker.SelectedIndex = _unitsList.IndexOf(_unitsList.FirstOrDefault(m => m.ID.ToString() == ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[3], SpecialQuestionType.None)));
        }

        /// <summary>
        /// Detaches the entry and picker handlers that the constructor attached.
        /// </summary>
        public override void CleanUp()
        {
            _amountEntry.TextChanged -= AmountEntryOnTextChanged;
            _unitPicker.SelectedIndexChanged -= UnitPickerOnSelectedIndexChanged;
        }

        protected virtual void Validate()
        {
            // While no answer option is chosen, Next stays disabled.
            if (answerSegmentedIndex.SelectedIndex == -1)
            {
                NavPage.SetNextButtonEnabled(false);
                return;
            }

            // The first option reveals both sections. Next then needs an amount that parses as an
            // int plus a selected unit, while the description may stay empty. For example, "12"
            // with a unit enables Next, but "1.5" or an empty entry disables it.
            if (answerSegmentedIndex.SelectedIndex == 0)
            {
                _amountStack.IsVisible = true;
                _descriptionStack.IsVisible = true;
                if (int.TryParse(_amountEntry.Text, out int amount))
                {
                    NavPage.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(_amountEntry.Text) && _unitPicker.SelectedItem != null);
                }
                else
                {
                    NavPage.SetNextButtonEnabled(false);
                }
            }
            else
            {
                // Any other option hides the sections and blanks their fields, so GetUserAnswer
                // would store empty or null values, and Next is always allowed.
                _amountStack.IsVisible = _descriptionStack.IsVisible = false;
                _materialDescription.Text = string.Empty;
                _unitPicker.SelectedItem = null;
                _amountEntry.Text = string.Empty;
                NavPage.SetNextButtonEnabled(true);
            }
        }
    }
}
