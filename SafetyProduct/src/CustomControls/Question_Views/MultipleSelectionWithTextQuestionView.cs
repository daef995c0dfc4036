/*
 * Shows a multi-select question as checkboxes plus an "other" text editor that is usable only
 * while the other box is checked. The constructor builds the controls. RetrieveStoredAnswers
 * restores them from the report data, and GetUserAnswer writes them back under the answer keys.
 * Checkbox changes and edits to the other text both work out again whether Next is enabled. While
 * the view is shown, keyboard callbacks registered under the question id move the page up when the
 * keyboard would cover the editor, and back down when it hides.
 */
using SafetyProduct.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class MultipleSelectionWithTextQuestionView : QuestionView
    {
        private const int LEFT_RIGHT_PADDING = 20;
        private const int EASING_LENGHT = 350;
        private List<Checkbox> _answerButtonsList;
        private List<Checkbox> _checkedBoxes = new List<Checkbox>();
        private ExpandableEditor _otherDescription;
        /// <summary>
        /// How far the page was moved up for the keyboard, where 0 means it was not moved.
        /// OnKeyboardWillHide reverses exactly this amount.
        /// </summary>
        private double _viewOffsetByKeyboard;
        private List<string> _availableAnswersList;
        private List<string> _answerKeysList;
        /// <summary>
        /// The checkbox given OnOtherChanged. Its state decides whether the other text is needed
        /// before Next is enabled.
        /// </summary>
        private Checkbox _otherCheckbox;
        private QuestionObject _question;

        public MultipleSelectionWithTextQuestionView(QuestionObject question) : base(question)
        {
            _question = question;
            _availableAnswersList = DisplayedQuestion.AvailableAnswers.ToList();
            _answerKeysList = DisplayedQuestion.AnswerKeys.ToList();

            CreateUI();
        }

        /// <summary>
        /// Create the user interface
        /// </summary>
        private void CreateUI()
        {
            _answerButtonsList = new List<Checkbox>();

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 4,
                Padding = new Thickness(LEFT_RIGHT_PADDING, 0)
            };

            // Create all other buttons
            for (int i = 0; i < _availableAnswersList.Count - 1; i++)
            {
                var checkbox = new Checkbox(_availableAnswersList[i]);
                checkbox.CheckboxChanged -= CheckboxSelected;
                checkbox.CheckboxChanged += CheckboxSelected;
                _answerButtonsList.Add(checkbox);
                stackLayout.Children.Add(checkbox);
            }

            // Special handling for "Other", since its checked state must relate to that of its sub component
            _answerButtonsList[_answerButtonsList.Count - 1].OnCheckboxChanged = OnOtherChanged;
            _otherCheckbox = _answerButtonsList[_answerButtonsList.Count - 1];

            // Starts disabled. OnOtherChanged and RetrieveStoredAnswers enable it when the other
            // box is checked, and MaxLength caps the text at 255 characters.
            _otherDescription =
                new ExpandableEditor
                {
                    FontFamily = Fonts.DefaultEntryFont,
                    FontSize = Fonts.DefaultEntryFontSize,
                    TextColor = App.LookupColor("BlueTextColor"),
                    BackgroundColor = App.LookupColor("backgroundEditorColor"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsEnabled = false,
                    MaxLength = 255,
                    AutomationId = "otherDescriptionText",
                    Placeholder = LocalizationStrings.PleaseSpecify,
                    PlaceholderColor = Color.Gray
                };
            _otherDescription.TextChanged += OtherTextEntered;
            stackLayout.Children.Add(_otherDescription);

            contentLayout.Margin = new Thickness(0, 15, 0, 0);
            contentLayout.Children.Add(stackLayout);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Both callbacks are registered under the question id, so OnDisappearing can remove
            // them together.
            KeyboardNotifications.RegisterForKeyboardHasShown(_question.QId, OnKeyboardWillDisplay);
            KeyboardNotifications.RegisterForKeyboardHasHidden(_question.QId, OnKeyboardWillHide);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            KeyboardNotifications.RemoveNotificationsForQuestion(_question.QId);
        }

        /// <summary>
        /// Every key before the last gets "True" or "False" from its checkbox, while the last key
        /// gets the other text, which may be empty or null, rather than a bool. The answer action
        /// runs only if a box is tracked as checked or the box at the last key's position is
        /// selected.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            // Find out if the "other" box is checked
            bool boxChecked = _checkedBoxes.Count > 0;
            int otherPosition = _answerKeysList.Count - 1;
            for (int i = 0; i < otherPosition; i++)
            {
                var box = _answerButtonsList[i];
                ReportData.SharedInstance.SetQuestionAnswer(_answerKeysList[i], box.IsSelected.ToString());
            }
            bool otherChecked = _answerButtonsList[otherPosition].IsSelected;

            // Save the actual text, whether it exists or not
            ReportData.SharedInstance.SetQuestionAnswer(_answerKeysList[otherPosition], _otherDescription.Text);

            if (boxChecked || otherChecked)
            {
                DisplayedQuestion.ExecuteOnAnswer(NavPage);
            }
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            var nextButtonEnabled = false;

            // We know the "other" box is 'special', so we'll process that last.
            int otherPosition = _answerKeysList.Count - 1;
            for (int i = 0; i < otherPosition; i++)
            {
                // Blank or missing stored values leave the checkbox as it is. Otherwise bool.Parse
                // reads the "True" or "False" that GetUserAnswer wrote.
                if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(_answerKeysList[i], out string storedAnswer) && !string.IsNullOrWhiteSpace(storedAnswer))
                {
                    _answerButtonsList[i].IsSelected = bool.Parse(storedAnswer);
                }
            }

            // Store if there is any checked answer
            var anyChecked = _answerButtonsList?.FirstOrDefault(boxChecked => boxChecked.IsSelected);
            if (anyChecked != null)
            {
                nextButtonEnabled = true;
            }

            // Now the "other" box
            ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(_answerKeysList[otherPosition], out string otherDescription);
            int otherFieldPosition = _answerButtonsList.Count - 1;
            bool otherFilled = !string.IsNullOrWhiteSpace(otherDescription);
            // The other box counts as checked exactly when stored text exists that is not blank.
            // For example, "  " leaves it unchecked and the editor disabled.
            _answerButtonsList[otherFieldPosition].IsSelected = otherFilled;
            _otherDescription.IsEnabled = otherFilled;
            _otherDescription.Text = otherDescription;
            // When filled, the placeholder becomes the last available answer's text. When empty,
            // the editor is disabled, transparent and has no placeholder.
            _otherDescription.Placeholder = otherFilled ? _availableAnswersList[_availableAnswersList.Count - 1] : string.Empty;
            _otherDescription.BackgroundColor = otherFilled ? App.LookupColor("backgroundEditorColor") : Color.Transparent;

            // If the "other" box is checked, we enable the next button (because there is no other field to check)
            nextButtonEnabled |= otherFilled;
            NavPage.SetNextButtonEnabled(nextButtonEnabled);
        }

        public override void CleanUp()
        {
            _otherDescription.TextChanged -= OtherTextEntered;
            foreach (var answerButton in _answerButtonsList)
            {
                answerButton.CheckboxChanged -= CheckboxSelected;
            }
        }

        /// <summary>
        /// Runs when the other box toggles. It enables or disables the editor, empties its text,
        /// and turns Next off until the next checkbox or text event works it out again.
        /// </summary>
        private void OnOtherChanged(bool otherChecked)
        {
            _otherDescription.IsEnabled = otherChecked;
            _otherDescription.Placeholder = otherChecked ? _availableAnswersList[_availableAnswersList.Count - 1] : null;
            _otherDescription.BackgroundColor = otherChecked ? App.LookupColor("backgroundEditorColor") : Color.Transparent;
            _otherDescription.Text = string.Empty;
            NavPage.SetNextButtonEnabled(false);
        }

        private void OtherTextEntered(object sender, System.EventArgs args)
        {
            // Next needs either the other box checked with text that is not blank, or the other
            // box unchecked with at least one tracked box. For example, other checked with text "
            // " gives false.
            NavPage.SetNextButtonEnabled((_otherCheckbox.IsSelected && !string.IsNullOrWhiteSpace(_otherDescription.Text)) || (!_otherCheckbox.IsSelected && _checkedBoxes.Count > 0));
        }

        private void CheckboxSelected(object sender, System.EventArgs e)
        {
            var selectedCheckbox = (Checkbox)sender;
            HandleCheckboxCheckedChanged(selectedCheckbox);
        }

        private void HandleCheckboxCheckedChanged(Checkbox checkbox)
        {
            if (checkbox.IsSelected)
            {
                _checkedBoxes.Add(checkbox);
            }
            else
            {
                _checkedBoxes.Remove(checkbox);
            }
            //Enable or disable Next button if the other editor is selected
            NavPage.SetNextButtonEnabled((_otherCheckbox.IsSelected && !string.IsNullOrWhiteSpace(_otherDescription.Text)) || (!_otherCheckbox.IsSelected && _checkedBoxes.Count > 0));
        }

        private void OnKeyboardWillDisplay(Rectangle keyboardRect)
        {
            _viewOffsetByKeyboard = 0;
            // Determine if the editor will be covered by the keyboard
            if (Y + _otherDescription.Bounds.Bottom > keyboardRect.Y)
            {
                // Adds a 40-point margin. For example, an editor bottom of 500 and a keyboard top
                // of 450 gives an offset of 90.
                _viewOffsetByKeyboard = (Y + _otherDescription.Bounds.Bottom) - keyboardRect.Y + 40;
            }

            // Move the view up
            if (_viewOffsetByKeyboard > 0)
            {
                var newBounds = NavPage.Content.Bounds;
                newBounds.Y -= _viewOffsetByKeyboard;
                // Animates over 350 milliseconds with a SinOut easing, the same as the reverse
                // move in OnKeyboardWillHide.
                NavPage.Content.LayoutTo(newBounds, EASING_LENGHT, Easing.SinOut);
            }
        }

        private void OnKeyboardWillHide(Rectangle keyboardRect)
        {
            // Return the view to its original location (if previously modified)
            // In case the keyboard is hidden but the view wasn't shifted, its offset will still be 0
            if (_viewOffsetByKeyboard > 0)
            {
                var newBounds = NavPage.Content.Bounds;
                newBounds.Y += _viewOffsetByKeyboard;
                NavPage.Content.LayoutTo(newBounds, EASING_LENGHT, Easing.SinOut);

                // Resetting to 0 stops a second hide notification from moving the page down again.
                _viewOffsetByKeyboard = 0;
            }
        }
    }
}
