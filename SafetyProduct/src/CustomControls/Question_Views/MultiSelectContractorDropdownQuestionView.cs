/*
 * Shows a multi-select question as checkboxes, together with the contractor picker, work type
 * button and the name, person and phone entries from the base view, and saves the choices to the
 * shared report data. RetrieveStoredAnswers calls CreateLayout, which builds the controls once and
 * restores the first two checkbox answers and the stored work type. Each checkbox change goes
 * through HandleCheckboxCheckedChanged. That method keeps _checkedBoxes current, shows or hides
 * the contractor section for the last answer, and works out again whether Next is enabled.
 * GetUserAnswer writes the checkbox states by position, writes the contractor fields under fixed
 * AnswerKeys indices 2 to 7, and then runs the question's answer action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class MultiSelectContractorDropdownQuestionView : BaseContractorDropdownQuestionView
    {
        /// <summary>
        /// One checkbox per available answer, in the same order as AvailableAnswers, so checkbox i
        /// is saved under AnswerKeys[i] in GetUserAnswer.
        /// </summary>
        private List<Checkbox> _answerButtons;
        /// <summary>
        /// The boxes that are currently checked, kept current only by HandleCheckboxCheckedChanged.
        /// A count of zero always keeps Next disabled.
        /// </summary>
        private List<Checkbox> _checkedBoxes = new List<Checkbox>();

        public MultiSelectContractorDropdownQuestionView(QuestionObject question) : base(question)
        {
        }

        private void CreateLayout()
        {
            if (contentLayout.Children.Count > 0)
            {
                // We must have already accessed this method to create the question's user interface
                return;
            }
            _answerButtons = new List<Checkbox>();

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10,
                Padding = new Thickness(20, 20, 20, 0)
            };

            InitializeContractorDropdownSection();
            for (int i = 0; i < AvailableAnswers.Count; i++)
            {
                var checkbox = new Checkbox(AvailableAnswers[i]);
                checkbox.CheckboxChanged += CheckboxSelected;
                _answerButtons.Add(checkbox);
                stackLayout.Children.Add(checkbox);
            }

            for (int i = 0; i < 2; i++)
            {
                // we know the first two fields are checkmarks, so let's retrieve those first
                var key = AnswerKeys[i];
                var answer = AvailableAnswers[i];

                if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(key, out string storedAnswer) &&
                    !string.IsNullOrWhiteSpace(storedAnswer))
                {
                    // Stored values are written by GetUserAnswer as bool.ToString(), for example
                    // "True", which bool.Parse reads back. First throws if no checkbox carries the
                    // answer text.
                    _answerButtons.First(t => t.Text == answer).IsSelected = bool.Parse(storedAnswer);
                }
            }

            stackLayout.Children.Add(ContractorSelectionButton);
            stackLayout.Children.Add(WorkItemsButton);
            stackLayout.Children.Add(ContractorNameEntry);
            stackLayout.Children.Add(PersonInvolvedEntry);
            stackLayout.Children.Add(PhoneNumberEntry);
            contentLayout.Children.Add(stackLayout);
            Content = contentLayout;

            // Retrieve work type
            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[6], out string currentWorkTypeName) && !string.IsNullOrWhiteSpace(currentWorkTypeName))
            {
                // If the stored name matches no work type, workItem is null, so the button shows
                // the localized prompt instead but is still made visible.
                var workItem = ReportData.SharedInstance.WorkTypeList.FirstOrDefault(w => w.Name == currentWorkTypeName);
                SelectedWorkItem = workItem;
                WorkItemsButton.Text = workItem?.Name ?? LocalizationStrings.SelectWorkType;
                WorkItemsButton.IsVisible = true;
            }
            else
            {
                WorkItemsButton.IsVisible = false;
            }

            UnSubscribe();
            Subscribe();

            // Sets the first Next button state from the restored checkboxes and contractor fields.
            CheckIfNextButtonShouldBeEnabled();
        }

        private void Subscribe()
        {
            WorkTypeChanged += OnWorkTypeChanged;
            ContractorNameEntry.TextChanged += (object sender, TextChangedEventArgs args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged += (object sender, TextChangedEventArgs args) => CheckIfNextButtonShouldBeEnabled();
            PhoneNumberEntry.TextChanged += (object sender, EventArgs args) => CheckIfNextButtonShouldBeEnabled();
        }

        private void UnSubscribe()
        {
            WorkTypeChanged -= OnWorkTypeChanged;
            ContractorNameEntry.TextChanged -= (object sender, TextChangedEventArgs args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged -= (object sender, TextChangedEventArgs args) => CheckIfNextButtonShouldBeEnabled();
            PhoneNumberEntry.TextChanged -= (object sender, EventArgs args) => CheckIfNextButtonShouldBeEnabled();
        }

        private void OnWorkTypeChanged()
        {
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Answers go under a fixed key layout: checkbox i under AnswerKeys[i], contractor ID under
        /// key 2, person under 3, phone under 4, typed contractor name under 5, work type under 6
        /// and country under 7. Any exception while saving the contractor fields is swallowed, and
        /// the answer action still runs afterwards.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            // 1. Store audit selections
            for (int i = 0; i < _answerButtons.Count; i++)
            {
                var answer = _answerButtons[i];
                ReportData.SharedInstance.SetQuestionAnswer(AnswerKeys[i], answer.IsSelected.ToString());
            }

            // 2. Store free-entry text
            try
            {
                var phoneNumber = PhoneNumberEntry.Text;
                // When the entry has parsed a national number, that number is stored instead of
                // the raw text the user typed.
                if (PhoneNumberEntry.PhoneObject != null && PhoneNumberEntry.PhoneObject.HasNationalNumber)
                {
                    phoneNumber = PhoneNumberEntry.PhoneObject.NationalNumber.ToString();
                }
                // An existing contractor is stored by its ID, and the typed-name key is blanked.
                // No selection, or the new-contractor item, stores an empty ID, the typed name and
                // the selected work type name instead.
                if (SelectedContractor != null && SelectedContractor != NewContractorItem)
                {
                    var selectedContractor = SelectedContractor;
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2],
                        selectedContractor.ID.ToString());
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5],
                        string.Empty);
                }
                else
                {
                    // Blank out the selected contractor
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], string.Empty);
                    // Otherwise save the new ContractorName
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5],
                        ContractorNameEntry.Text);

                    //Save the new WorkType
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6],
                        SelectedWorkItem?.Name);
                }

                if (SelectedContractor != null)
                {
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], PersonInvolvedEntry.Text);
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], phoneNumber);
                    // The country code is null when no country is set on the phone entry.
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[7], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper());
                }
                else
                {
                    // Clear
                    ClearEnteredContractorsValues();
                }
            }
            catch (Exception)
            {
            }

            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            // CreateLayout runs after the base restore and only builds the controls the first
            // time, because it returns early once contentLayout has children.
            CreateLayout();
        }

        public override void CleanUp()
        {
            if (_answerButtons != null)
            {
                foreach (var answerButton in _answerButtons)
                {
                    answerButton.CheckboxChanged -= CheckboxSelected;
                }
            }

            base.CleanUp();
        }

        private void CheckboxSelected(object sender, EventArgs e)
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

            // If the box is the external contractor box, show the extra entries
            if (checkbox.Text == AvailableAnswers.Last())
            {
                ToggleContractorDropdownSection(checkbox.IsSelected, true);
                // The work type button is shown only when the add-new contractor is selected,
                // which is detected by its name containing the localized AddNew text.
                WorkItemsButton.IsVisible = SelectedContractor != null && SelectedContractor.Name.Contains(LocalizationStrings.AddNew);
                if (!checkbox.IsSelected)
                {
                    //Clear any entered values
                    ClearEnteredContractorsValues();
                    // Writes the person field, as it stands after clearing, straight to the report
                    // data so that the stored value follows the entry.
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], PersonInvolvedEntry.Text);
                }
            }
            else
            {
                // For any other box, the button stays visible only while the last answer's box is
                // among the checked boxes and the add-new contractor is selected.
                WorkItemsButton.IsVisible = _checkedBoxes.Any(c => c.Text == AvailableAnswers.Last()) && SelectedContractor != null && SelectedContractor.Name.Contains(LocalizationStrings.AddNew);
            }

            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Next needs at least one checked box. If the contractor section is visible, it also needs
        /// complete contractor data. An add-new contractor needs a name, a person, a work type and
        /// a valid phone. Any other selection needs a contractor, a person and a valid phone. If
        /// the contractor section is hidden, any checked box is enough.
        /// </summary>
        protected override void CheckIfNextButtonShouldBeEnabled()
        {

            // Starting disabled means a path that sets nothing leaves Next off, for example when
            // NewContractorItem is selected and its fields are incomplete.
            NavPage?.SetNextButtonEnabled(false);
            if (_checkedBoxes.Count == 0)
            {
                NavPage?.SetNextButtonEnabled(false);
                return;
            }

            if (_checkedBoxes.Count > 0 && ContractorSelectionButton.IsVisible)
            {
                if (SelectedContractor != null && (SelectedContractor.Name.Contains(LocalizationStrings.AddNew) && !string.IsNullOrWhiteSpace(ContractorNameEntry.Text) && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text) && SelectedWorkItem != null && IsValidPhoneNumber))
                {
                    NavPage?.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(ContractorNameEntry.Text));
                }
                else if (SelectedContractor != NewContractorItem)
                {
                    NavPage?.SetNextButtonEnabled(SelectedContractor != null && IsValidPhoneNumber && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text));
                }
            }
            else if (_checkedBoxes.Count > 0 && !ContractorSelectionButton.IsVisible)
            {
                NavPage?.SetNextButtonEnabled(true);
            }
            else
            {
                NavPage?.SetNextButtonEnabled(true);
            }
        }
    }
}
