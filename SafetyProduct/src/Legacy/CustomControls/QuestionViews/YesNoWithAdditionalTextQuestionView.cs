/*
 * Shows a yes/no question with a block of follow-up inputs that is visible only while "yes" (index
 * 0) is selected, and saves the answers to ReportData.SharedInstance under the question's
 * AnswerKeys. CreateUI builds the radio selection and the follow-up rows, filling them from stored
 * answers. RadioSelectionSelected and TextChangedHandler both end in Validate, which enables Next
 * only when "no" is chosen or when every follow-up input is non-blank and valid. GetUserAnswer
 * writes the choice to AnswerKeys[0] and each follow-up to its own key. The towed-vehicle and
 * police-report questions use a country-plus-phone control whose number and country go to fixed
 * keys. CleanUp detaches the handlers that CreateUI attached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Enums;
using SafetyProduct.Helpers.Extentions;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Utilities;
using SafetyProduct.Views.PopupPages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = SafetyProduct.Helpers.Devices.Device;
using ResX = SafetyProduct.Resources.LocalizationStrings;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    /// <summary>
    /// Each follow-up row is a StackLayout whose Children[0] is the label and Children[1] is the
    /// input; CleanUp, GetUserAnswer and Validate all rely on that index.
    /// </summary>
    public class YesNoWithAdditionalTextQuestionView : QuestionView
    {
        /// <summary>
        /// Index 0 means yes and index 1 means no, as SetRadioButtonState and Validate use it.
        /// </summary>
        RadioSelection _answerSelection;
        QuestionObject _question;
        /// <summary>
        /// Container for all follow-up rows; its IsVisible flag is the only thing that hides or
        /// shows them.
        /// </summary>
        StackLayout _additionquestionStackLayout;
        /// <summary>
        /// Rows in the same order as _question.AdditionalQuestions, so position i maps to
        /// AnswerKeys[i + 1].
        /// </summary>
        List<StackLayout> _additionalQuestionCollection;

        public YesNoWithAdditionalTextQuestionView(QuestionObject question) : base(question)
        {
            // Assigned before CreateUI because CreateUI reads the question's answers and
            // additional questions.
            _question = question;

            CreateUI();
        }

        #region Instance Methods
        public override void OnAppearing()
        {
            base.OnAppearing();

            // Re-evaluates the Next button each time the page appears, since the inputs may
            // already hold stored text.
            Validate();
        }

        /// <summary>
        /// Detaches the radio handler and every row's TextChanged handler, checking the input type
        /// because two kinds of control were subscribed.
        /// </summary>
        public override void CleanUp()
        {
            _answerSelection.ItemSelected -= RadioSelectionSelected;

            foreach (StackLayout stackLayout in _additionalQuestionCollection)
            {
                if (stackLayout.Children[1] is Entry)
                {
                    (stackLayout.Children[1] as Entry).TextChanged -= TextChangedHandler;
                }
                else if (stackLayout.Children[1] is ChooseCountryWithPhoneNumberControl)
                {
                    (stackLayout.Children[1] as ChooseCountryWithPhoneNumberControl).TextChanged -= TextChangedHandler;
                }
            }
        }

        /// <summary>
        /// With "no" selected, the phone keys are written as empty strings, and plain entries hold
        /// the empty text that Validate has already cleared.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            //if yes is selected anwer must be set to yes, all additional entries can be blank
            //if no is selected the answer is no, no entries may be saved
            //if the view is revisited, the stored answers are set that can be modified.
            if (_answerSelection.SelectedIndex != -1)
            {
                // Skipped when nothing is selected, so a previously stored yes/no value is kept.
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], _answerSelection.SelectedIndex.ToYesNoString(), false, DisplayedQuestion.SpecialQuestionType);
            }

            // Row i was built with questionIndex i + 1, so answers land on the same keys the rows
            // were loaded from.
            for (int i = 0; i < _additionalQuestionCollection.Count; i++)
            {
                if (_additionalQuestionCollection[i].Children[1] is Entry)
                {
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[i + 1], (_additionalQuestionCollection[i].Children[1] as Entry).Text, false, DisplayedQuestion.SpecialQuestionType);
                }
                else if (_additionalQuestionCollection[i].Children[1] is ChooseCountryWithPhoneNumberControl)
                {
                    if (_question.QId == QuestionID.WasVehicleTowed)
                    {
                        string number = (_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).Text;
                        // When the control has parsed a phone object with a national number, that
                        // number is saved in place of the raw typed text.
                        if ((_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).PhoneObject != null && (_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).PhoneObject.HasNationalNumber)
                        {
                            number = (_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).PhoneObject.NationalNumber.ToString();
                        }

                        // Only a "yes" answer keeps the phone details; otherwise both keys are
                        // blanked.
                        if (_answerSelection.SelectedIndex == 0)
                        {
                            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], number, false, DisplayedQuestion.SpecialQuestionType);
                            // The country is stored as an upper-case two-letter ISO code, or empty
                            // when no country is set; it sits at key 4 for this question, while
                            // the number uses key 2.
                            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], (_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).Country?.TwoLetterISORegionName.ToUpper() ?? string.Empty, false, DisplayedQuestion.SpecialQuestionType);
                        }
                        else
                        {
                            // Blanks the keys so that an earlier "yes" with a phone number does
                            // not persist after switching to "no".
                            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], string.Empty, false, DisplayedQuestion.SpecialQuestionType);
                            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], string.Empty, false, DisplayedQuestion.SpecialQuestionType);
                        }
                    }
                    else if (_question.QId == QuestionID.IsTherePoliceReportQuestion)
                    {
                        string number = (_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).Text;
                        if ((_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).PhoneObject != null && (_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).PhoneObject.HasNationalNumber)
                        {
                            number = (_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).PhoneObject.NationalNumber.ToString();
                        }

                        if (_answerSelection.SelectedIndex == 0)
                        {
                            // For the police-report question the number uses key 4 and the country
                            // key 5, matching where CreateAdditionQuestionsLayout reads them.
                            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], number, false, DisplayedQuestion.SpecialQuestionType);
                            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], (_additionalQuestionCollection[i].Children[1] as ChooseCountryWithPhoneNumberControl).Country?.TwoLetterISORegionName.ToUpper() ?? string.Empty, false, DisplayedQuestion.SpecialQuestionType);
                        }
                        else
                        {
                            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], string.Empty, false, DisplayedQuestion.SpecialQuestionType);
                            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], string.Empty, false, DisplayedQuestion.SpecialQuestionType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the UI only when contentLayout is empty, so a view that still has its controls
        /// keeps them and their current input.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            if (contentLayout.Children.Count == 0)
            {
                CreateUI();
            }
        }
        #endregion

        #region Helper methods
        void CreateUI()
        {
            // Clearing first lets CreateUI run again without duplicating the selection or the
            // rows.
            contentLayout.Children.Clear();

            _additionalQuestionCollection?.Clear();
            _additionquestionStackLayout?.Children.Clear();

            _additionalQuestionCollection = new List<StackLayout>();

            //Create the selection
            _answerSelection = new RadioSelection(_question.AvailableAnswers, StackOrientation.Horizontal)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // This handler is the only code that makes the follow-up block visible, so the block's
            // visibility depends on it running.
            _answerSelection.ItemSelected += RadioSelectionSelected;

            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            contentLayout.Children.Add(_answerSelection);

            contentLayout.Padding = new Thickness(20);

            CreateAdditionQuestionsLayout();
            contentLayout.Children.Add(_additionquestionStackLayout);

            Content = contentLayout;

            // Runs last, after the rows exist, because a change of selection leads into Validate,
            // which walks _additionalQuestionCollection.
            SetRadioButtonState();
        }

        /// <summary>
        /// Any stored value other than "Yes", including no stored answer at all, selects "no"
        /// (index 1).
        /// </summary>
        private void SetRadioButtonState()
        {
            string storedState = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0], DisplayedQuestion.SpecialQuestionType);
            if (storedState == YesNoDecisionEnumeration.Yes.ToString())
            {
                _answerSelection.SelectedIndex = 0;
            }
            else
            {
                _answerSelection.SelectedIndex = 1;
            }
        }


        /// <summary>
        /// Builds one label-plus-input row per additional question, hidden until "yes" is chosen.
        /// </summary>
        private async void CreateAdditionQuestionsLayout()
        {
            _additionquestionStackLayout = new StackLayout
            {
                Spacing = 10,
                IsVisible = false,
                Padding = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // One-based, so the first additional question reads AnswerKeys[1]; for example, the
            // third question uses questionIndex 3 and loads AnswerKeys[3].
            int questionIndex = 0;
            foreach (var nextQuestion in _question.AdditionalQuestions)
            {

                questionIndex++;

                var nextStackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var questionLabel = new StandardLabel
                {
                    Text = nextQuestion,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };

                // The second row of the towed-vehicle question and the fourth row of the
                // police-report question get the country and phone control; every other row gets a
                // StandardEntry.
                View addEntry = null;

                //2nd entry in Vehicle towed and 
                if ((questionIndex == 2 && _question.QId == QuestionID.WasVehicleTowed) || (questionIndex == 4 && _question.QId == QuestionID.IsTherePoliceReportQuestion))
                {
                    addEntry = new ChooseCountryWithPhoneNumberControl
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    };

                    (addEntry as ChooseCountryWithPhoneNumberControl).TextChanged += TextChangedHandler;

                    // With no stored number, the control is given the "us" country and empty text;
                    // otherwise the stored country code is restored along with the text.
                    string storedText = string.Empty;
                    string storedCountryCode = string.Empty;
                    //Determine sub entries to display
                    if (_question.QId == QuestionID.WasVehicleTowed)
                    {
                        storedText = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[2], DisplayedQuestion.SpecialQuestionType);
                        storedCountryCode = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[4], DisplayedQuestion.SpecialQuestionType);
                    }

                    if (_question.QId == QuestionID.IsTherePoliceReportQuestion)
                    {
                        storedText = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[4], DisplayedQuestion.SpecialQuestionType);
                        storedCountryCode = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[5], DisplayedQuestion.SpecialQuestionType);
                    }

                    //fill old values if needed
                    if (!string.IsNullOrWhiteSpace(storedText))
                    {
                        (addEntry as ChooseCountryWithPhoneNumberControl).Country = CountryUtils.GetCountryByISOCode(storedCountryCode);
                        (addEntry as ChooseCountryWithPhoneNumberControl).Text = storedText;
                    }
                    else
                    {
                        (addEntry as ChooseCountryWithPhoneNumberControl).Country = CountryUtils.GetCountryByISOCode("us");
                        (addEntry as ChooseCountryWithPhoneNumberControl).Text = string.Empty;
                    }

                    (addEntry as ChooseCountryWithPhoneNumberControl).TapOnCountryControlCommand = new Command(async () =>
                    {
                        // The popup receives this TaskCompletionSource, and the awaited result
                        // becomes the control's country once the popup completes it.
                        TaskCompletionSource<CountryModel> task = new TaskCompletionSource<CountryModel>();

                        ChooseCountryPopupPage popupPageInstance = new ChooseCountryPopupPage(task);
                        // PhoneObject is cleared before the new country is applied, so
                        // GetUserAnswer falls back to Text until the control provides a phone
                        // object again.
                        await PopupNavigation.Instance.PushAsync(popupPageInstance);

                        (addEntry as ChooseCountryWithPhoneNumberControl).PhoneObject = null;
                        (addEntry as ChooseCountryWithPhoneNumberControl).Country = await task.Task;
                    });
                }
                else
                {
                    // A plain entry is loaded directly from AnswerKeys[questionIndex], the same
                    // key GetUserAnswer later writes for this row.
                    addEntry = new StandardEntry
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = 45
                    };

                    (addEntry as StandardEntry).TextChanged += TextChangedHandler;

                    //fill old value if needed
                    (addEntry as StandardEntry).Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[questionIndex], DisplayedQuestion.SpecialQuestionType);

                }


                // The label must be added first so that the input ends up at Children[1].
                nextStackLayout.Children.Add(questionLabel);
                nextStackLayout.Children.Add(addEntry);

                _additionalQuestionCollection.Add(nextStackLayout);

                _additionquestionStackLayout.Children.Add(nextStackLayout);
            }
        }

        /// <summary>
        /// An invalid phone control disables Next immediately, and Validate then recomputes the
        /// button state from every row.
        /// </summary>
        private void TextChangedHandler(object sender, System.EventArgs e)
        {
            if (sender is ChooseCountryWithPhoneNumberControl && !(sender as ChooseCountryWithPhoneNumberControl).IsValid)
            {
                NavPage.SetNextButtonEnabled(false);
            }

            Validate();
        }

        private void RadioSelectionSelected(object sender, RadioSelectedArgs args)
        {
            // The follow-up block is shown only for "yes" (index 0); "no" or no selection hides
            // it.
            _additionquestionStackLayout.IsVisible = _answerSelection.SelectedIndex == 0;
            Validate();
        }

        /// <summary>
        /// Matches children by exact type, resets phone controls to the "us" country and empties
        /// all text; the values stored in ReportData are not changed here.
        /// </summary>
        private void ClearUserYesAnswers()
        {
            foreach (StackLayout stackLayout in _additionalQuestionCollection)
            {
                //Clear Standard entry
                StandardEntry entry = stackLayout.Children.FirstOrDefault(child => child.GetType() == typeof(StandardEntry)) as StandardEntry;
                if (entry != null)
                {
                    entry.Text = string.Empty;
                }

                //Clear Country Control
                ChooseCountryWithPhoneNumberControl countryControl = stackLayout.Children.FirstOrDefault(child => child.GetType() == typeof(ChooseCountryWithPhoneNumberControl)) as ChooseCountryWithPhoneNumberControl;
                if (countryControl != null)
                {
                    // Uses the same default country as an unanswered phone row in
                    // CreateAdditionQuestionsLayout.
                    countryControl.Country = CountryUtils.GetCountryByISOCode("us");
                    countryControl.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Next starts disabled and is enabled only when "no" is chosen, or when no row is blank or
        /// holds an invalid phone entry. With no selection (index -1), the rows are checked the
        /// same way as for "yes".
        /// </summary>
        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(false);

            // Clearing the entries can raise TextChanged and re-enter Validate through
            // TextChangedHandler; the nested call sees the same "no" selection and ends by
            // enabling Next as well.
            if (_answerSelection.SelectedIndex == 1)
            {
                //Clear any user entries
                ClearUserYesAnswers();

                NavPage?.SetNextButtonEnabled(true);
            }
            else
            {
                // Enabled first and switched off at the first failing row, so an empty row
                // collection leaves Next enabled.
                NavPage?.SetNextButtonEnabled(true);

                foreach (StackLayout stackLayout in _additionalQuestionCollection)
                {
                    // Read through dynamic so that Text can be taken from either input type
                    // without a separate branch.
                    dynamic entry = stackLayout.Children[1];
                    if (entry is StandardEntry)
                    {
                        entry = entry as StandardEntry;
                    }
                    else if (entry is ChooseCountryWithPhoneNumberControl)
                    {
                        entry = entry as ChooseCountryWithPhoneNumberControl;
                    }

                    var entryText = entry.Text;

                    // A phone control fails if its text is blank or its IsValid is false; for
                    // example, digits typed in an invalid format keep Next disabled even though
                    // the text is not empty.
                    if (string.IsNullOrWhiteSpace(entryText) || (entry is ChooseCountryWithPhoneNumberControl && !(entry as ChooseCountryWithPhoneNumberControl).IsValid))
                    {
                        NavPage?.SetNextButtonEnabled(false);
                        return;
                    }
                }
            }
        }
        #endregion
    }
}
