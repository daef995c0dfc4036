/*
 * Shows a yes/no checkbox question about property damage, with a contractor section that appears
 * when the last answer is checked, and saves the results into the shared report's statement
 * answers. On the first call to RetrieveStoredAnswers, CreateLayout builds the checkboxes and
 * restores earlier answers. Checkbox events keep a list of checked boxes, which
 * CheckIfNextButtonShouldBeEnabled uses to decide whether navigation may continue. GetUserAnswer
 * writes the checkbox states and contractor fields back under fixed answer-key indexes and then
 * runs the question's ExecuteOnAnswer callback. CleanUp detaches the checkbox handlers.
 */
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class PropertyDamageCompanyPhirdPartyView : BaseContractorDropdownQuestionView
    {
        /// <summary>
        /// Built in CreateLayout in the same order as AvailableAnswers, so index i matches
        /// AnswerKeys[i] when answers are saved.
        /// </summary>
        private List<Checkbox> _answerButtons;
        /// <summary>
        /// Holds the currently checked boxes; an empty list keeps the Next button disabled.
        /// </summary>
        private readonly List<Checkbox> _checkedBoxes = new List<Checkbox>();

        public PropertyDamageCompanyPhirdPartyView(QuestionObject question)
            : base(question)
        {
        }

        private void CreateLayout()
        {
            // Makes layout construction happen once; later calls return early so checkboxes and
            // handlers are not added again.
            if (contentLayout.Children.Count > 0)
            {
                return;
            }

            _answerButtons = new List<Checkbox>();
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20, 20, 20, 0),
            };

            InitializeContractorDropdownSection();

            for (int i = 0; i < AvailableAnswers.Count; i++)
            {
                var answerButton = new Checkbox(AvailableAnswers[i]);
                answerButton.CheckboxChanged += CheckboxSelected;
                _answerButtons.Add(answerButton);
                stackLayout.Children.Add(answerButton);
            }

            // Only the first two answers are restored from storage; bool.Parse expects the
            // "True"/"False" text that GetUserAnswer writes.
            for (int i = 0; i < 2; i++)
            {
                string key = AnswerKeys[i];
                string answer = AvailableAnswers[i];
                if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(key, out var displayResult) &&
                    !string.IsNullOrWhiteSpace(displayResult))
                {
                    // First throws if no checkbox has this text, so the first two AvailableAnswers
                    // entries must be among the created checkboxes.
                    _answerButtons.First(t => t.Text == answer).IsSelected = bool.Parse(displayResult);
                }
            }

            stackLayout.Children.Add(ContractorSelectionButton);
            stackLayout.Children.Add(WorkItemsButton);
            stackLayout.Children.Add(ContractorNameEntry);
            stackLayout.Children.Add(PersonInvolvedEntry);
            stackLayout.Children.Add(PhoneNumberEntry);

            contentLayout.Children.Add(stackLayout);
            Content = contentLayout;

            // A stored work type under key 6 means a new contractor was entered before, so the
            // work-type button is shown again with that name, or the prompt text if the name is no
            // longer in WorkTypeList.
            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[6], out string workType)
                    && !string.IsNullOrWhiteSpace(workType))
            {
                // User's previously selected workType
                var startingWorkItem = ReportData.SharedInstance.WorkTypeList.FirstOrDefault(w => w.Name == workType);
                SelectedWorkItem = startingWorkItem;

                WorkItemsButton.Text = startingWorkItem?.Name ?? LocalizationStrings.SelectWorkType;
                WorkItemsButton.IsVisible = true;
            }
            else
            {
                WorkItemsButton.IsVisible = false;
            }

            // Removing the work-type handler before adding it keeps a single OnWorkTypeChanged
            // registration on that event.
            UnSubscribe();
            Subscribe();
            CheckIfNextButtonShouldBeEnabled();
        }

        private void Subscribe()
        {
            WorkTypeChanged += OnWorkTypeChanged;

            ContractorNameEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PhoneNumberEntry.TextChanged +=  (sender, args) => CheckIfNextButtonShouldBeEnabled();
        }

        private void UnSubscribe()
        {
            WorkTypeChanged -= OnWorkTypeChanged;

            ContractorNameEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PhoneNumberEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
        }

        private void OnWorkTypeChanged()
        {
            // For checking if the WorkItemButton should display when the WorkType changes on another ActionQuestionView.
            CheckIfNextButtonShouldBeEnabled();
        }

        public override async Task GetUserAnswer()
        {
            // Stores each checkbox as "True" or "False" under the key with the same index, the
            // format CreateLayout parses back.
            for (int i = 0; i < _answerButtons.Count; i++)
            {
                var answerButton = _answerButtons[i];
                ReportData.SharedInstance.SetQuestionAnswer(AnswerKeys[i],
                    answerButton.IsSelected.ToString());
            }

            // For some reason the the country picker doesn't update until you leave the 
            // input box. So we add extra logic here to update that.
            try
            {
                string phoneNumber = PhoneNumberEntry.Text;
                // When the phone entry has parsed a number with a national part, that national
                // number is saved instead of the raw typed text.
                if (PhoneNumberEntry.PhoneObject != null)
                {
                    if (PhoneNumberEntry.PhoneObject.HasNationalNumber)
                        phoneNumber = PhoneNumberEntry.PhoneObject.NationalNumber.ToString();
                }

                // Store contractorId
                if (SelectedContractor != null
                    && SelectedContractor != NewContractorItem)
                {
                    var selectedContractor = SelectedContractor;
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2],
                        selectedContractor.ID.ToString());
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], string.Empty);
                }
                else
                {
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], string.Empty);
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5],
                        ContractorNameEntry.Text);
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], SelectedWorkItem?.Name);
                }

                // Person (key 3), phone (key 4) and the upper-cased two-letter region code (key 7)
                // are saved only when a contractor is chosen; otherwise the entered contractor
                // values are cleared.
                if (SelectedContractor != null)
                {
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3],
                        PersonInvolvedEntry.Text);
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], phoneNumber);
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[7],
                        PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper());
                }
                else
                {
                    ClearEnteredContractorsValues();
                }
            }
            catch (Exception)
            {
            }

            DisplayedQuestion.ExecuteOnAnswer.Invoke(NavPage);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            CreateLayout();
        }

        /// <summary>
        /// Detaches the checkbox handlers added in CreateLayout. The null check covers a view whose
        /// layout was never built.
        /// </summary>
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
            var checkbox = (Checkbox)sender;
            HandleCheckboxCheckedChanged(checkbox);
        }

        /// <summary>
        /// Checks if any items are checked, and signals the parent navigationPage
        /// to decide if the user can go to the next screen of the audit.
        /// </summary>
        /// <param name="checkbox"></param>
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

            // Only the last answer opens the contractor section. The work-type button is shown
            // only when the chosen contractor's name contains the add-new text.
            if (checkbox.Text == AvailableAnswers.Last())
            {
                ToggleContractorDropdownSection(checkbox.IsSelected, true);

                WorkItemsButton.IsVisible = SelectedContractor != null &&
                    SelectedContractor.Name.Contains(LocalizationStrings.AddNew);

                // After unchecking, the entered values are cleared and the person entry's text is
                // written to key 3, so the stored value follows the cleared field.
                if (!checkbox.IsSelected)
                {
                    ClearEnteredContractorsValues();
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3],
                        PersonInvolvedEntry.Text);
                }
            }
            else
            {
                // Any other checkbox hides the work-type button without changing the contractor
                // section.
                WorkItemsButton.IsVisible = false;
            }

            CheckIfNextButtonShouldBeEnabled();
        }

        protected override void CheckIfNextButtonShouldBeEnabled()
        {
            // The button is disabled first, and each branch below may enable it again. A path that
            // sets nothing, such as NewContractorItem selected with a name lacking the add-new
            // text, leaves it disabled.
            NavPage?.SetNextButtonEnabled(false);
            if (_checkedBoxes.Count == 0)
            {
                NavPage?.SetNextButtonEnabled(false);

                return;
            }

            if (_checkedBoxes.Count > 0 && ContractorSelectionButton.IsVisible)
            {
                // Example: one box checked, the section visible, an add-new contractor, with name,
                // person, work type and a valid phone all filled, enables Next. A missing work
                // type leaves it disabled.
                if (SelectedContractor != null
                    && SelectedContractor.Name.Contains(LocalizationStrings.AddNew)
                    && !string.IsNullOrWhiteSpace(ContractorNameEntry.Text)
                    && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text)
                    && SelectedWorkItem != null
                    && IsValidPhoneNumber)
                {
                    NavPage?.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(ContractorNameEntry.Text));
                }
                else if (SelectedContractor != NewContractorItem)
                {
                    NavPage?.SetNextButtonEnabled(SelectedContractor != null
                        && IsValidPhoneNumber
                        && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text));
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
