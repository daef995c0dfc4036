/*
 * A question view asks who was involved in a vehicle report: an employee, a contractor or a third
 * party. A RadioSelection holds that choice, with index 0 for employee, 1 for contractor, 2 for
 * third party and -1 for no choice. Each radio button has a handler that shows or hides the
 * matching fields and then rechecks whether Next may be enabled. GetUserAnswer writes the choice
 * and the field values into answer keys 1 to 10 of ReportData.SharedInstance, and
 * RetrieveStoredAnswers reads the same keys back into the controls. The employee popup sends its
 * pick back through the MessagingCenter "ItemSelected" message, and _isShowingSearch keeps CleanUp
 * from tearing the view down while that popup is open.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Ioc;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using static SafetyProduct.App;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace SafetyProduct.CustomControls.Question_Views {
    public class SelfAnotherEmployeeThirdPartyContractorPersonPickerQuestionView : BaseContractorDropdownQuestionView {
        /// <summary>
        /// Both services are resolved once, in the constructor, and are never reassigned after
        /// that.
        /// </summary>
        readonly IKeyboardService _keyboardService;
        readonly ISettingsManager _settings;
        StackLayout _layout;
        Button _employeeSelectionButton;
        /// <summary>
        /// Created in CreateLayout, so it must not be read before that call.
        /// </summary>
        RadioSelection _radioSelection;
        /// <summary>
        /// Set by FillWithSelectedEmployee from the employee list, or by the popup's "ItemSelected"
        /// message.
        /// </summary>
        EmployeeResponse _selectedEmployee;
        /// <summary>
        /// True from the moment the employee popup is pushed until a message arrives carrying an
        /// EmployeeResponse.
        /// </summary>
        bool _isShowingSearch;

        public SelfAnotherEmployeeThirdPartyContractorPersonPickerQuestionView(QuestionObject question) :
            base(question) {

            if (_keyboardService == null) {
                _keyboardService = DependencyService.Get<IKeyboardService>();

            }

            if (_settings == null) {
                _settings = (Application.Current as App).Container.Resolve<ISettingsManager>();
            }

            // CreateLayout builds _radioSelection and adds the base-class entries, so it has to
            // run before the subscriptions below and before SelectedIndex is read.
            CreateLayout();
            // Removing before adding keeps OnWorkTypeChanged attached to WorkTypeChanged only
            // once.
            UnSubscribe();
            Subscribe();

            PersonInvolvedEntry.Placeholder = LocalizationStrings.Driver_sName;
            // With no radio choice made, the view starts on the employee option, filled with the
            // stored employee or else the current user.
            if (_radioSelection.SelectedIndex == -1) { //nothing has been answered
                FillWithSelectedEmployee();
            }
        }

        /// <summary>
        /// Keys 1 to 3 store one "True" flag for the chosen option: key 1 for employee (index 0),
        /// key 3 for contractor (index 1) and key 2 for third party (index 2). Keys 4 to 10 hold
        /// the person's name, phone, contractor ID, employee ID, typed contractor name, work type
        /// name and country code. All of keys 4 to 10 are blanked first and then only the keys that
        /// belong to the chosen option are filled. Fields left over from an earlier choice
        /// therefore do not stay in the report.
        /// </summary>
        public override async Task GetUserAnswer() {

            int selectedType =  _radioSelection.SelectedIndex;

            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], selectedType == 0 ? "True" : "False",
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], selectedType == 2 ? "True" : "False",
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], selectedType == 1 ? "True" : "False",
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], string.Empty,
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], string.Empty,
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], string.Empty,
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[7], string.Empty,
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[8], string.Empty,
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[9], string.Empty,
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[10], string.Empty,
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);

            // The employee ID goes into key 7 only on the employee option, and only when an
            // employee was actually picked.
            if (selectedType == 0 && _selectedEmployee != null) {
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[7], _selectedEmployee?.EmployeeId ?? "",
                specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            }

            // When the phone entry holds a parsed number with a national part, that part is stored
            // as digits in place of the raw text.
            string phoneNumberString = PhoneNumberEntry.Text;
            if (PhoneNumberEntry.PhoneObject != null && PhoneNumberEntry.PhoneObject.HasNationalNumber) {
                phoneNumberString = PhoneNumberEntry.PhoneObject.NationalNumber.ToString();
            }

            // Every write in this branch sits inside the try, so an exception skips the rest of
            // the contractor writes. Execution then goes on to ExecuteOnAnswer.
            if (selectedType == 1) {//Contractors
                try {
                    // A contractor chosen from the list is stored by ID, with key 8 left empty.
                    // Example: contractor ID 42 gives key 6 = "42", key 8 = "" and key 3 = "True".
                    if (SelectedContractor != null && SelectedContractor.Name != LocalizationStrings.AddNew) {
                        var contractor = SelectedContractor;
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], contractor.ID.ToString(),
                            specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[8], string.Empty,
                          specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], PersonInvolvedEntry.Text,
                        specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], phoneNumberString,
                        specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        // With no country selected the ?. yields null, and null is stored in key
                        // 10.
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[10], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper(),
                        specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                    }
                    else {
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], PersonInvolvedEntry.Text,
                       specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], phoneNumberString,
                        specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], string.Empty,
                          specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[8], ContractorNameEntry.Text,
                      specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[9], SelectedWorkItem?.Name.ToString(),
                      specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[10], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper(),
                        specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                    }

                }
                catch (Exception) {

                }
            }

            // A third party needs only the name, the phone and the country code.
            if (selectedType == 2) //3rd Party
            {
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], PersonInvolvedEntry.Text,
                    specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], phoneNumberString,
                    specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[10], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper(),
                    specialType: SpecialQuestionType.MotorVehicleCycledQuestion);
            }

            // Runs only after every key has been written, so the callback sees the final answers.
            DisplayedQuestion.ExecuteOnAnswer.Invoke(NavPage);
        }

        /// <summary>
        /// Reads the flags in this order: third party, employee, contractor. If stored data had
        /// more than one flag set to "True", the check that runs last would decide the radio index.
        /// </summary>
        public override void RetrieveStoredAnswers() {
            base.RetrieveStoredAnswers();

            if (ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData
                .Answers.TryGetValue(DisplayedQuestion.AnswerKeys[2], out var otherAnswer) && otherAnswer == "True") {
                // The index is set before calling the handler. The name text is restored after the
                // handler, so the handler's field resets do not wipe it.
                _radioSelection.SelectedIndex = 2;
                OnThirdPartySelected();
                PersonInvolvedEntry.Text =
                    ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[4],
                        SpecialQuestionType.MotorVehicleCycledQuestion);


                RetrievePhoneNumberAndISO();
            }

            // FillWithSelectedEmployee selects index 0 and looks the employee up again from key 7.
            if (ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData
                .Answers.TryGetValue(DisplayedQuestion.AnswerKeys[1], out var employeeAnswer) && employeeAnswer == "True") {
                FillWithSelectedEmployee();
            }

            // The work type and the fallback below run whenever key 3 exists at all, even when it
            // is "False".
            if (ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData
                .Answers.TryGetValue(DisplayedQuestion.AnswerKeys[3], out var contractorAnswer)) {
                if (contractorAnswer == "True") {
                    _radioSelection.SelectedIndex = 1;
                    if (ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData
                           .Answers.TryGetValue(DisplayedQuestion.AnswerKeys[6], out var contractorId) &&
                        !string.IsNullOrWhiteSpace(contractorId)) {
                        // A failed parse leaves id at 0, so the lookup then matches only a
                        // contractor whose ID is 0, or gives null.
                        long.TryParse(contractorId, out var id);
                        SelectedContractor = ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == (id));
                    }
                    else {
                        // No stored ID means the contractor was typed in as a new one, so the name
                        // entry has to be visible for the restored text.
                        ContractorSelectionButton.IsVisible = true;
                        ContractorNameEntry.IsVisible = true;
                    }

                    OnContractorSelected();
                    PersonInvolvedEntry.Text =
                        ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[4],
                            SpecialQuestionType.MotorVehicleCycledQuestion);
                    // Restores the typed contractor name from key 8. That key is empty when a
                    // listed contractor was stored.
                    ContractorNameEntry.Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[8], SpecialQuestionType.MotorVehicleCycledQuestion);

                    RetrievePhoneNumberAndISO();


                }

                if (ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData
                          .Answers.TryGetValue(DisplayedQuestion.AnswerKeys[9], out var contractorWorkTypeName) &&
                      !string.IsNullOrWhiteSpace(contractorWorkTypeName)) {
                    // Matches on the stored name. An unknown name leaves SelectedWorkItem null,
                    // and the button then shows the "select work type" text.
                    var contractorWorkType = ReportData.SharedInstance.WorkTypeList.FirstOrDefault(w => w.Name == contractorWorkTypeName);
                    SelectedWorkItem = contractorWorkType;
                    WorkItemsButton.IsVisible = true;
                    WorkItemsButton.Text = contractorWorkType?.Name ?? LocalizationStrings.SelectWorkType;
                }


                // Reached when key 3 exists but no option was restored, so the view falls back to
                // the employee option.
                if (_radioSelection.SelectedIndex == -1) { //nothing has been answered
                    FillWithSelectedEmployee();
                }

            }
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// async void, so callers do not wait for it. It waits 100 ms and then reads the controls
        /// as they stand at that point. Next is disabled first, and each branch then re-enables it
        /// only when its own rule holds.
        /// </summary>
        protected override async void CheckIfNextButtonShouldBeEnabled() {
            await Task.Delay(100);


            NavPage?.SetNextButtonEnabled(false);
            if (_radioSelection.SelectedIndex == -1) {
                NavPage?.SetNextButtonEnabled(false);
                return;
            }


            //Employee
            if (_radioSelection.SelectedIndex == 0) {
                NavPage?.SetNextButtonEnabled(_selectedEmployee != null);
                return;
            }

            //Contractor
            if (_radioSelection.SelectedIndex == 1) {
                // First path: a new contractor was typed in, and it needs a name, a person, a work
                // type and a valid phone. Example: name "Acme", person filled, work type set and a
                // valid phone enables Next.
                if (!string.IsNullOrWhiteSpace(ContractorNameEntry.Text) && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text) && SelectedWorkItem != null && IsValidPhoneNumber) {
                    NavPage?.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(ContractorNameEntry.Text));
                }
                else if (SelectedContractor != NewContractorItem) {
                    NavPage?.SetNextButtonEnabled(SelectedContractor != null && IsValidPhoneNumber
                                                             && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text));
                }
                return;
            }

            //3rd Party
            if (_radioSelection.SelectedIndex == 2) {
                NavPage?.SetNextButtonEnabled(IsValidPhoneNumber
                     && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text));
                return;
            }

            // Reached only for an index outside -1 to 2.
            NavPage?.SetNextButtonEnabled(true);
        }

        /// <summary>
        /// Override to let the search popup persist
        /// </summary>
        public override void CleanUp() {
            // While the employee popup is open, the base cleanup is skipped so this view is still
            // there to receive the popup's "ItemSelected" message.
            if (_isShowingSearch) {
                return;
            }

            base.CleanUp();
        }

        /// <summary>
        /// Restores the phone from key 5 and the country from key 10. Both are left untouched when
        /// no phone is stored.
        /// </summary>
        void RetrievePhoneNumberAndISO() {
            string phoneNumber = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[5],
                                    SpecialQuestionType.MotorVehicleCycledQuestion);

            string isoCode = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[10],
                      SpecialQuestionType.MotorVehicleCycledQuestion);

            if (!string.IsNullOrWhiteSpace(phoneNumber)) {
                // The country is set before the text, so the entry already has the stored country
                // when the number arrives.
                PhoneNumberEntry.Country = CountryUtils.GetCountryByISOCode(isoCode);
                PhoneNumberEntry.Text = phoneNumber;
            }
        }

        /// <summary>
        /// Selects the employee option and looks up the employee by ID. The ID comes from key 7 if
        /// it holds a value, otherwise from the current user's ID in settings. Example: UsersId 15
        /// and a stored "27" look up ID 27. A non-numeric stored value makes long.Parse throw.
        /// </summary>
        void FillWithSelectedEmployee() {
            _radioSelection.SelectedIndex = 0;
            long employeeId = _settings.UsersId;
            var answer = ReportData.SharedInstance.GetStatementDataAnswer(
                DisplayedQuestion.AnswerKeys[7],
                SpecialQuestionType.MotorVehicleCycledQuestion);
            if (!string.IsNullOrEmpty(answer)) {
                employeeId = long.Parse(answer);
            }
            // A missing employee list or an unmatched ID leaves _selectedEmployee null and the
            // button text unchanged.
            _selectedEmployee = ReportData.SharedInstance.EmployeeList?
                .FirstOrDefault(t => t.ID == employeeId);

            if (_selectedEmployee != null) {
                _employeeSelectionButton.Text = _selectedEmployee.FullCombinedName;
                ToggleContractorDropdownSection(false, true);
            }

            // Runs even when no employee matched. It hides the name and phone fields and clears
            // them.
            OnOtherEmployeeSelected();
        }

        /// <summary>
        /// Pushes the employee list popup, then listens for one "ItemSelected" message. A sender
        /// that is not an EmployeeResponse sets _selectedEmployee to null and leaves
        /// _isShowingSearch true.
        /// </summary>
        async Task ShowEmployeePickerAsync() {
            _isShowingSearch = true;
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees,
                null, false), true);
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) => {
                _selectedEmployee = (obj as EmployeeResponse);
                if (_selectedEmployee != null) {
                    _employeeSelectionButton.Text = _selectedEmployee.FullCombinedName;
                    _isShowingSearch = false;

                }
                // Unsubscribing inside the handler means each open of the popup handles exactly
                // one message.
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                CheckIfNextButtonShouldBeEnabled();
            }, null);
        }

        async void OpenEmployeePicker() {
            await ShowEmployeePickerAsync();
        }

        /// <summary>
        /// Handler for radio button 0. It writes "False" to key 0 without a special type and shows
        /// only the employee button. It also clears the contractor and third-party fields, so a
        /// later GetUserAnswer writes no stale values.
        /// </summary>
        void OnOtherEmployeeSelected() {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], "False");
            ToggleContractorDropdownSection(false, true);

            _employeeSelectionButton.IsVisible = true;
            PhoneNumberEntry.IsVisible = false;
            PersonInvolvedEntry.IsVisible = false;
            ContractorSelectionButton.IsVisible = false;
            WorkItemsButton.IsVisible = false;

            // A country is only set here when none is chosen yet, and then it defaults to the "us"
            // code.
            if (PhoneNumberEntry.Country == null) {
                PhoneNumberEntry.Country = CountryUtils.GetCountryByISOCode("us");
            }

            PersonInvolvedEntry.Text = string.Empty;
            SelectedWorkItem = null;
            ContractorNameEntry.Text = string.Empty;
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Handler for radio button 1. Unlike the other two handlers, it leaves the name, phone and
        /// contractor name text as they are.
        /// </summary>
        void OnContractorSelected() {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], "False");
            ToggleContractorDropdownSection(true, false);

            _employeeSelectionButton.IsVisible = false;
            ContractorSelectionButton.IsVisible = true;
            PhoneNumberEntry.IsVisible = true;
            PersonInvolvedEntry.IsVisible = true;
            CheckIfNextButtonShouldBeEnabled();
        }

        void OnViewFocus(object sender, EventArgs e) {
            // A sender that is not a View sets CurrentFocusView to null.
            CurrentFocusView = sender as View;
        }

        void OtherPersonNamePicker_SelectedIndexChanged(object sender, EventArgs e) {

            // Hides the contractor list and work type buttons and rechecks Next.
            ContractorSelectionButton.IsVisible = false;
            WorkItemsButton.IsVisible = false;
            CheckIfNextButtonShouldBeEnabled();

        }



        /// <summary>
        /// Each text change in the contractor name, person or phone entry, and each work type
        /// change, rechecks whether Next may be enabled.
        /// </summary>
        void Subscribe() {

            WorkTypeChanged += OnWorkTypeChanged;
            ContractorNameEntry.TextChanged += (sender, args) => { CheckIfNextButtonShouldBeEnabled(); };
            PersonInvolvedEntry.TextChanged += (sender, args) => { CheckIfNextButtonShouldBeEnabled(); };
            PhoneNumberEntry.TextChanged += (sender, args) => { CheckIfNextButtonShouldBeEnabled(); };
        }

        void UnSubscribe() {
            WorkTypeChanged -= OnWorkTypeChanged;
            ContractorNameEntry.TextChanged -= (sender, args) => { CheckIfNextButtonShouldBeEnabled(); };
            PersonInvolvedEntry.TextChanged -= (sender, args) => { CheckIfNextButtonShouldBeEnabled(); };
            PhoneNumberEntry.TextChanged -= (sender, args) => { CheckIfNextButtonShouldBeEnabled(); };
        }

        void OnWorkTypeChanged() {
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Handler for radio button 2. It shows only the name and phone fields, and clears the work
        /// type and contractor name so they are not kept from a contractor choice.
        /// </summary>
        void OnThirdPartySelected() {
            _employeeSelectionButton.IsVisible = false;
            ContractorSelectionButton.IsVisible = false;
            PhoneNumberEntry.IsVisible = true;
            PersonInvolvedEntry.IsVisible = true;
            ContractorNameEntry.IsVisible = false;
            WorkItemsButton.IsVisible = false;
            if (PhoneNumberEntry.Country == null) {
                PhoneNumberEntry.Country = CountryUtils.GetCountryByISOCode("us");
            }
            SelectedWorkItem = null;
            ContractorNameEntry.Text = string.Empty; ;
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Builds the controls only once. If contentLayout already has children, the method returns
        /// and nothing is rebuilt.
        /// </summary>
        void CreateLayout() {
            if (contentLayout.Children.Count > 0)
                return;

            _layout = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20, 20, 20, 0)
            };

            // The radio options come from the question's AvailableAnswers, and buttons 0, 1 and 2
            // are tied to the three selection handlers.
            _radioSelection = new RadioSelection(DisplayedQuestion.AvailableAnswers, StackOrientation.Vertical);
            _radioSelection.AssignActionToButton(0, OnOtherEmployeeSelected);
            _radioSelection.AssignActionToButton(1,
                OnContractorSelected);
            _radioSelection.AssignActionToButton(2,
               OnThirdPartySelected);

            _employeeSelectionButton = new Button() {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.FromHex("#d8d8d8"),
                BackgroundColor = LookupColor("backgroundEditorColor"),
                IsVisible = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1],
                    SpecialQuestionType.None) == "True",
                CornerRadius = 8,
                FontSize = 16,
                HeightRequest = 45,
                TextColor = LookupColor("BlueTextColor"),
                Text = LocalizationStrings.SelectEmployee
            };

            // Both the command and OpenEmployeePicker lead to ShowEmployeePickerAsync.
            _employeeSelectionButton.Command = new Command(async () => {
                await ShowEmployeePickerAsync();
            });

            StackLayout stackButton = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(20, 0, 20, 0),
                Children = {_employeeSelectionButton,}
            };


            // The employee button is handed to the radio group together with index 1.
            _radioSelection.AddToLayout(stackButton, 1);

            // Called before the contractor-related controls are added to _layout below.
            InitializeContractorDropdownSection();

            _layout.Children.Add(_radioSelection);
            _layout.Children.Add(ContractorSelectionButton);
            _layout.Children.Add(WorkItemsButton);
            _layout.Children.Add(ContractorNameEntry);
            _layout.Children.Add(PersonInvolvedEntry);
            _layout.Children.Add(PhoneNumberEntry);
            // The field order in _layout sets the order on screen: radio group, contractor button,
            // work type, contractor name, person, phone.
            contentLayout.Children.Add(_layout);
            base.Content = contentLayout;
        }
    }
}
