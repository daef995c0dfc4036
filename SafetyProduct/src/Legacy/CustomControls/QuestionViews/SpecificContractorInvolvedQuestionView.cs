/*
 * Asks whether a contractor was involved through a two-option radio selection whose labels come
 * from the question's available answers. Option 0 hides and clears the contractor controls and
 * always allows Next; option 1 shows them and asks CheckIfNextButtonShouldBeEnabled to decide Next
 * after a short delay on the main thread. The answer spans seven answer keys: key 0 holds "False"
 * or "True", and keys 1 to 6 are blanked first and then filled for option 1, depending on whether
 * an existing contractor or a new one was picked. RetrieveStoredAnswers reads the same keys back
 * to restore the radio choice, texts, phone country, contractor and work type.
 */
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.ViewModels.PopupViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class SpecificContractorInvolvedQuestionView : BaseContractorDropdownQuestionView
    {
        StackLayout _layout;

        RadioSelection _radioSelection;

        #region Constructor
        public SpecificContractorInvolvedQuestionView(QuestionObject question) : base(question)
        {
            // These numbers match the AnswerKeys positions that GetUserAnswer and
            // RetrieveStoredAnswers use for the same fields: 1 contractor ID, 2 new contractor
            // name, 3 person involved, 4 phone number and 6 the phone's country code.
            _contractorIDFieldIndex = 1;
            _newContractorNameFieldIndex = 2;
            _personInvolvedFieldIndex = 3;
            _phoneNumberFieldIndex = 4;
            _phoneNumberISOCodeFieldIndex = 6;

            CreateLayout();

            // Removing OnWorkTypeChanged before adding it keeps that handler attached only once.
            Unsubscribe();
            Subscribe();

            PersonInvolvedEntry.Placeholder = LocalizationStrings.PersonInvolved;
        }

        private void Subscribe()
        {
            // Every edit to any of the three entries re-runs the Next check.
            ContractorNameEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PhoneNumberEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
            WorkTypeChanged += OnWorkTypeChanged;
        }

        private void Unsubscribe()
        {
            ContractorNameEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PhoneNumberEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
            WorkTypeChanged -= OnWorkTypeChanged;
        }
        #endregion

        #region UI
        private void CreateLayout()
        {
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

            // The radio labels come from the question's AvailableAnswers; button 0 is wired to the
            // no-contractor path and button 1 to the contractor path.
            _radioSelection = new RadioSelection(DisplayedQuestion.AvailableAnswers);
            _radioSelection.AssignActionToButton(0, OnNoneContractorSelected);
            _radioSelection.AssignActionToButton(1, OnContractorSelected);

            // Called before the base-class buttons and entries are placed in the layout below.
            InitializeContractorDropdownSection();

            _layout.Children.Add(_radioSelection);
            _layout.Children.Add(ContractorSelectionButton);
            _layout.Children.Add(WorkItemsButton);
            _layout.Children.Add(ContractorNameEntry);
            _layout.Children.Add(PersonInvolvedEntry);
            _layout.Children.Add(PhoneNumberEntry);

            contentLayout.Children.Add(_layout);
            Content = contentLayout;

            // Starts on option 0, the no-contractor choice.
            _radioSelection.SelectedIndex = 0;
        }

        private void OnContractorSelected()
        {
            // Leaves WorkItemsButton and ContractorNameEntry visibility unchanged;
            // RetrieveStoredAnswers sets those two separately.
            PhoneNumberEntry.IsVisible = true;
            PersonInvolvedEntry.IsVisible = true;
            ContractorSelectionButton.IsVisible = true;
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Clears every contractor-related value as well as hiding it, so nothing typed earlier
        /// remains for GetUserAnswer to pick up. Next is enabled without checks because this choice
        /// needs no further details.
        /// </summary>
        private void OnNoneContractorSelected()
        {
            PhoneNumberEntry.IsVisible = false;
            PersonInvolvedEntry.IsVisible = false;
            ContractorSelectionButton.IsVisible = false;
            WorkItemsButton.IsVisible = false;
            ContractorNameEntry.IsVisible = false;
            // Reset work types
            PersonInvolvedEntry.Text = string.Empty;
            SelectedWorkItem = null;
            // Reset contractor type
            ContractorNameEntry.Text = string.Empty;          
            SelectedContractor = null;
            // Rest phone
            PhoneNumberEntry.Text = string.Empty;
            NavPage?.SetNextButtonEnabled(true);
        }

        #endregion
        #region Events
        private void OnWorkTypeChanged()
        {
            CheckIfNextButtonShouldBeEnabled();
        }
        #endregion

        #region Previous
        protected override void CheckIfNextButtonShouldBeEnabled()
        {
            // The check is posted to the main thread and waits 100 ms before reading the fields,
            // so it uses their values after that delay rather than at call time.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);

                // When the index is neither 0 nor 1 (for example -1), the Next button is left
                // untouched.
                if (_radioSelection.SelectedIndex == 0)
                {
                    NavPage?.SetNextButtonEnabled(true);
                }
                else if (_radioSelection.SelectedIndex == 1)
                {
                    // A contractor whose name contains the AddNew text counts as a new one: it
                    // needs a typed contractor name, a person involved, a chosen work item and a
                    // valid phone number.
                    if(SelectedContractor != null && SelectedContractor.Name.Contains(LocalizationStrings.AddNew) && !string.IsNullOrWhiteSpace(ContractorNameEntry.Text) && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text) && SelectedWorkItem != null && IsValidPhoneNumber)
                    {
                        NavPage?.SetNextButtonEnabled(true);
                    }
                    else if (SelectedContractor != NewContractorItem)
                    {
                        // Any other picked contractor needs only a person involved and a valid
                        // phone number; with no contractor picked this evaluates to false, so Next
                        // is disabled.
                        NavPage?.SetNextButtonEnabled(SelectedContractor != null && IsValidPhoneNumber && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text));
                    }
                    else
                    {
                        // Reached when NewContractorItem is selected but the new-contractor
                        // conditions above were not all met.
                        NavPage?.SetNextButtonEnabled(false);
                    }
                }
            });
        }


        public override async Task GetUserAnswer()
        {
            int selectedIndex = _radioSelection.SelectedIndex;

            // Any index other than 0, including -1, is stored as "True".
            Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], selectedIndex == 0 ? "False" : "True", specialQuestionType: SpecialQuestionType.None);
            //No answer posted for Contractor
            Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], string.Empty, specialQuestionType: SpecialQuestionType.None);
            //No answer posted for New Contractor
            Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], string.Empty, specialQuestionType: SpecialQuestionType.None);
            //No answer posted for Person Involved
            Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], string.Empty, specialQuestionType: SpecialQuestionType.None);
            //No answer posted for Phone Number 
            Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], string.Empty, specialQuestionType: SpecialQuestionType.None);

            Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], string.Empty, specialQuestionType: SpecialQuestionType.None);

            Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], string.Empty, specialQuestionType: SpecialQuestionType.None);

            // Contractor details are written only for option 1.
            if (selectedIndex == 1)
            {
                // An exception in this block is caught and ignored, so keys written before it keep
                // their new values and the rest stay blank.
                try
                {
                    // Uses the raw entry text unless the parsed phone object has a national
                    // number, in which case only that number is stored and the country goes to key
                    // 6.
                    string sanitizedPhoneNumber = PhoneNumberEntry.Text;

                    if(PhoneNumberEntry.PhoneObject != null && PhoneNumberEntry.PhoneObject.HasNationalNumber)
                    {
                        sanitizedPhoneNumber = PhoneNumberEntry.PhoneObject.NationalNumber.ToString();
                    }

                    // Existing contractor: its ID goes to key 1, key 2 is cleared and key 5 stays
                    // blank, so the work type is only stored for a new contractor.
                    if (SelectedContractor != null && SelectedContractor.Name != LocalizationStrings.AddNew)
                    {
                        var contractor = SelectedContractor;
                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], contractor.ID.ToString(), specialQuestionType: SpecialQuestionType.None);

                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], string.Empty, specialQuestionType: SpecialQuestionType.None);

                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], PersonInvolvedEntry.Text, specialQuestionType: SpecialQuestionType.None);
                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], sanitizedPhoneNumber, specialQuestionType: SpecialQuestionType.None);

                        // The region code is upper-cased; a null Country stores null.
                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper(), specialQuestionType: SpecialQuestionType.None);
                    }
                    else
                    {
                        // New contractor: key 1 is left blank and the typed name and work item
                        // name are stored instead.
                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], string.Empty, specialQuestionType: SpecialQuestionType.None);
                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], ContractorNameEntry.Text, specialQuestionType: SpecialQuestionType.None);

                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], PersonInvolvedEntry.Text, specialQuestionType: SpecialQuestionType.None);
                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], sanitizedPhoneNumber, specialQuestionType: SpecialQuestionType.None);

                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], SelectedWorkItem?.Name.ToString(), specialQuestionType: SpecialQuestionType.None);

                        Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper(), specialQuestionType: SpecialQuestionType.None);
                    }
                }
                catch (Exception)
                {

                }
            }

            // Runs for every selection, including option 0.
            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }
        #endregion
        #region CleanUp
        public override void CleanUp()
        {
           base.CleanUp();
        }


        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            // With no stored answer under key 0, nothing beyond the base restore happens.
            if(Data.Audit.ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[0], out string answer))
            {
                if(answer == "False")
                {
                    _radioSelection.SelectedIndex = 0;
                    // Restores option 0 and hides and clears all contractor controls.
                    OnNoneContractorSelected();
                }
                else if(answer == "True")
                {
                    string contractorId = string.Empty;
                    string contractorWorkTypeName = string.Empty;

                    _radioSelection.SelectedIndex = 1;

                    if(Data.Audit.ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[1], out contractorId) && !string.IsNullOrWhiteSpace(contractorId))
                    {
                        // The stored ID is parsed as a long and matched against the shared
                        // contractor list; no match leaves SelectedContractor null.
                        long cId = long.Parse(contractorId);
                        var currentContractor = SafetyProduct.Legacy.Data.Audit.ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == cId);
                        SelectedContractor = currentContractor;
                    }
                    else
                    {
                        ContractorSelectionButton.IsVisible = false;
                    }

                    ContractorNameEntry.Text = Data.Audit.ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[2]);
                    // The new-contractor name entry is shown only when a name was stored under key
                    // 2.
                    ContractorNameEntry.IsVisible = !string.IsNullOrWhiteSpace(ContractorNameEntry.Text);

                    PersonInvolvedEntry.Text = Data.Audit.ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[3]);

                    string pnum = Data.Audit.ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[4]);
                    string isoCode = Data.Audit.ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[6]);

                    // Phone fields are restored only when a number was stored; the ISO code from
                    // key 6 chooses the country.
                    if(!string.IsNullOrEmpty(pnum))
                    {
                        PhoneNumberEntry.Country = CountryUtils.GetCountryByISOCode(isoCode);
                        PhoneNumberEntry.Text = pnum;
                    }

                    if (Data.Audit.ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[5], out contractorWorkTypeName) && !string.IsNullOrWhiteSpace(contractorWorkTypeName))
                    {
                        // The work type is matched by name; with no match SelectedWorkItem is null
                        // and the button shows the select-work-type prompt.
                        var selectedWorkItem = Data.Audit.ReportData.SharedInstance.WorkTypeList.FirstOrDefault(w => w.Name == contractorWorkTypeName);
                        SelectedWorkItem = selectedWorkItem;
                        WorkItemsButton.IsVisible = true;                        
                        WorkItemsButton.Text = selectedWorkItem?.Name ?? LocalizationStrings.SelectWorkType;
                    }

                    // Shows the phone, person and contractor-selection controls, then recomputes
                    // Next from the restored values.
                    OnContractorSelected();
                }
                else
                {
                    // A stored value other than "False" or "True" only re-runs the Next check.
                    CheckIfNextButtonShouldBeEnabled();
                }
            }
        }
        #endregion
    }
}
