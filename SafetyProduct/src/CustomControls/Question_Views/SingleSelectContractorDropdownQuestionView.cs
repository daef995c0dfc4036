/*
 * Renders a single-choice question and, depending on which of the first three options is picked
 * (index 0, 1 or 2, handled as company, third party or contractor), shows or hides the base
 * class's contractor, work-type, name, person and phone controls. Every selection change,
 * work-type change or text edit reruns CheckIfNextButtonShouldBeEnabled to gate the Next button.
 * RetrieveStoredAnswers reloads a saved statement from the shared ReportData into the controls,
 * and GetUserAnswer writes them back under positional answer keys. CleanUp detaches the handlers
 * before the base cleanup runs.
 */
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class SingleSelectContractorDropdownQuestionView : BaseContractorDropdownQuestionView
    {
        /// <summary>
        /// Radio group whose SelectedIndex drives the three flags below; GetUserAnswer treats -1 as
        /// no choice.
        /// </summary>
        RadioSelection _answerSelection;

        /// <summary>
        /// The flags tie fixed positions to meanings (0 company, 1 third party, 2 contractor), the
        /// same indices RetrieveStoredAnswers sets for each stored owner value, so reordering
        /// AvailableAnswers changes behaviour.
        /// </summary>
        bool _isCompanyAnswerSelected => _answerSelection.SelectedIndex == 0;
        bool _isThirdPartyAnswerSelected => _answerSelection.SelectedIndex == 1;
        bool _isContractorAnswerSelected => _answerSelection.SelectedIndex == 2;

        public SingleSelectContractorDropdownQuestionView(
            QuestionObject question) : base(question)
        {
            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 10
            };

            // Options come straight from question.AvailableAnswers, so an option's index is its
            // array position.
            _answerSelection = new RadioSelection(question.AvailableAnswers, StackOrientation.Vertical);
            contentLayout.Children.Add(_answerSelection);
            // The base-class contractor section is initialized before its buttons and entries are
            // added to the layout below.
            InitializeContractorDropdownSection();

            // Children appear top to bottom in the order they are added.
            contentLayout.Children.Add(ContractorSelectionButton);
            contentLayout.Children.Add(WorkItemsButton);
            contentLayout.Children.Add(ContractorNameEntry);
            contentLayout.Children.Add(PersonInvolvedEntry);
            contentLayout.Children.Add(PhoneNumberEntry);

            // The local stack shadows the base field of the same name, so the base. qualifier is
            // what nests it into the view's own layout.
            base.contentLayout.Children.Add(contentLayout);

            // Detaching before attaching keeps ItemSelected and OnWorkTypeChanged from being
            // attached twice to the same event.
            UnSubscribe();
            Subscribe();
        }

        void Subscribe()
        {
            _answerSelection.ItemSelected += ItemSelected;
            WorkTypeChanged += OnWorkTypeChanged;

            ContractorNameEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PhoneNumberEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
        }

        void UnSubscribe()
        {
            _answerSelection.ItemSelected -= ItemSelected;
            WorkTypeChanged -= OnWorkTypeChanged;

            ContractorNameEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PhoneNumberEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
        }

        void OnWorkTypeChanged()
        {
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Saves the radio choice under AnswerKeys[Length - 7], using as value the key at the
        /// selected position (selecting index 2 stores AnswerKeys[2]), then runs the question's
        /// ExecuteOnAnswer hook; the field writes below run even when nothing is selected.
        /// </summary>
        public async override Task GetUserAnswer()
        {
            if (_answerSelection.SelectedIndex != -1)
            {
                int index = _answerSelection.SelectedIndex;

                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[DisplayedQuestion.AnswerKeys.Length - 7],
                                                                DisplayedQuestion.AnswerKeys[index]);

                DisplayedQuestion.ExecuteOnAnswer(NavPage);
            }

            // An exception from any write below ends the method quietly, leaving the earlier
            // writes in place.
            try
            {
                // Uses the parsed national number when PhoneObject has one, otherwise the raw
                // entry text.
                string phoneNumber = PhoneNumberEntry.Text;
                if (PhoneNumberEntry.PhoneObject != null && PhoneNumberEntry.PhoneObject.HasNationalNumber)
                {
                    phoneNumber = PhoneNumberEntry.PhoneObject.NationalNumber.ToString();
                }

                // An existing contractor stores its ID and blanks the new-name field; no
                // contractor or NewContractorItem blanks the ID and stores the typed name, so one
                // of the two is always empty.
                if (SelectedContractor != null && SelectedContractor != NewContractorItem)
                {
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], SelectedContractor.ID.ToString());
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_newContractorNameFieldIndex], string.Empty);
                }
                else
                {
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], string.Empty);
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_newContractorNameFieldIndex], ContractorNameEntry.Text);
                }

                // Person, phone, work type (AnswerKeys[8]) and region code are written for any
                // selection other than index 0, including none; a company answer leaves earlier
                // values untouched.
                if (!_isCompanyAnswerSelected)
                {
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_personInvolvedFieldIndex], PersonInvolvedEntry.Text);
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberFieldIndex], phoneNumber);
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[8], SelectedWorkItem?.Name);
                    // A null Country stores null; otherwise the two-letter region code in upper
                    // case.
                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberISOCodeFieldIndex], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper());
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Restores the owner choice from AnswerKeys[3], then the work type, contractor and person
        /// involved, and finally re-evaluates Next.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            string answer;
            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[3], out answer))
            {
                // Both sides are lower-cased, so matching ignores case; a value matching none of
                // the three leaves the selection as it was.
                if (answer.ToLower() == StatementProperties.PropertyOwnedByThirdParty.ToLower())
                {
                    _answerSelection.SelectedIndex = 1;
                }
                else if (answer.ToLower() == StatementProperties.PropertyOwnedByCompany.ToLower())
                {
                    // For a company owner the contractor button, name, person and phone controls
                    // are hidden directly.
                    _answerSelection.SelectedIndex = 0;
                    ContractorSelectionButton.IsVisible = false;
                    ContractorNameEntry.IsVisible = false;
                    PersonInvolvedEntry.IsVisible = false;
                    PhoneNumberEntry.IsVisible = false;
                }
                else if (answer.ToLower() == StatementProperties.PropertyOwnedByContractor.ToLower())
                {
                    _answerSelection.SelectedIndex = 2;
                }
            }

            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[8],
                out var contractorWorkTypeName) && !string.IsNullOrWhiteSpace(contractorWorkTypeName))
            {
                // Looked up by name; if no work type matches, SelectedWorkItem becomes null while
                // the button stays visible showing the SelectWorkType prompt.
                var lastWorkItem = ReportData.SharedInstance.WorkTypeList.FirstOrDefault(w => w.Name == contractorWorkTypeName);
                SelectedWorkItem = lastWorkItem;
                WorkItemsButton.IsVisible = true;
                WorkItemsButton.Text = lastWorkItem?.Name ?? LocalizationStrings.SelectWorkType;
            }

            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[4],
                out var answer5) && !string.IsNullOrWhiteSpace(answer5))
            {
                // An unparsable ID leaves contractorId at 0, so the lookup finds a contractor only
                // if one has ID 0; otherwise the button shows the SelectContractor prompt.
                long.TryParse(answer5, out var contractorId);

                SelectedContractor = ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == contractorId);

                ContractorSelectionButton.Text = SelectedContractor?.Name ?? LocalizationStrings.SelectContractor;
            }

            // Reloaded from AnswerKeys[5] regardless of whether the earlier lookups found
            // anything.
            PersonInvolvedEntry.Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[5]);

            CheckIfNextButtonShouldBeEnabled();
        }

        public override void CleanUp()
        {
            UnSubscribe();
            base.CleanUp();
        }

        /// <summary>
        /// Selecting company (or nothing) clears entered contractor values; the dropdown section
        /// shows only for contractor, and the work-items button only for contractor with
        /// NewContractorItem chosen, e.g. contractor plus an existing contractor hides it.
        /// </summary>
        void ItemSelected(object sender, System.EventArgs args)
        {
            if (!_isContractorAnswerSelected && !_isThirdPartyAnswerSelected)
            {
                ClearEnteredContractorsValues();
            }

            ToggleContractorDropdownSection(_isContractorAnswerSelected);
            WorkItemsButton.IsVisible = _isContractorAnswerSelected;

            if (NewContractorItem != SelectedContractor)
            {
                WorkItemsButton.IsVisible = false;
            }
            PersonInvolvedEntry.IsVisible = !_isCompanyAnswerSelected;
            PhoneNumberEntry.IsVisible = !_isCompanyAnswerSelected;

            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Next is disabled first and re-enabled only by a branch below, so with no option selected
        /// it stays disabled; company always enables it, third party needs a person and a valid
        /// phone.
        /// </summary>
        protected override void CheckIfNextButtonShouldBeEnabled()
        {
            NavPage?.SetNextButtonEnabled(false);

            if (_isContractorAnswerSelected)
            {
                // An add-new entry is recognised by its name containing
                // LocalizationStrings.AddNew, and needs name, person, work item and a valid phone.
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
                    // Reached for any contractor other than NewContractorItem, including null,
                    // which keeps Next disabled; a NewContractorItem with incomplete fields
                    // matches neither branch and also stays disabled.
                    NavPage?.SetNextButtonEnabled(SelectedContractor != null && (IsValidPhoneNumber == true) && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text));
                }
            }
            else if (_isThirdPartyAnswerSelected)
            {
                if (!string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text) && IsValidPhoneNumber)
                {
                    NavPage?.SetNextButtonEnabled(true);
                }
            }
            else if (_isCompanyAnswerSelected)
            {
                NavPage?.SetNextButtonEnabled(true);
            }
        }
    }
}
