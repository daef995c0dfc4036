/*
 * Builds a question that asks who was injured: the reporter, another employee or a contractor. The
 * choice is made on a three-button radio selection, and its indices 0, 1 and 2 drive every other
 * step. The selection handlers show or hide the employee picker frame and the contractor dropdown
 * section inherited from the base class, and CheckIfNextButtonShouldBeEnabled re-evaluates the
 * Next button after each change. GetUserAnswer writes the choice and its details into the shared
 * ReportData statement answers, and RetrieveStoredAnswers reads those flags back to restore the
 * selection. Answer keys are read by position up to index 9, so DisplayedQuestion.AnswerKeys must
 * hold at least ten entries.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PhoneNumbers;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class InjuredPersonQuestionView : BaseContractorDropdownQuestionView
    {
        StackLayout _layout;

        /// <summary>
        /// Tappable frame holding the employee name label, shown only while "other employee" is
        /// chosen.
        /// </summary>
        Frame _employeeSelectionFrame;
        StandardLabel _employeeLabel;

        RadioSelection radioSelection;
        /// <summary>
        /// Employee picked from the popup list or restored from the stored id; null keeps Next
        /// disabled when index 1 is selected.
        /// </summary>
        EmployeeResponse _selectedEmployee;

        /// <summary>
        /// True from the moment the employee picker opens until an employee arrives, and CleanUp
        /// returns early while it is set.
        /// </summary>
        bool _isShowingSearch;
    
        /// <summary>
        /// The layout is built before the handlers are attached, and a first Next-button check runs
        /// once everything exists.
        /// </summary>
        public InjuredPersonQuestionView(QuestionObject question) : base(question)
        {
            CreateLayout();
            UnSubscribe();
            Subscribe();
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Edits to each contractor entry and each work-type change re-run the Next-button check.
        /// </summary>
        void Subscribe()
        {
            ContractorNameEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged += (sender, args) => CheckIfNextButtonShouldBeEnabled();

            PhoneNumberEntry.TextChanged += (sender, args) =>
            {
                CheckIfNextButtonShouldBeEnabled();
            };

            WorkTypeChanged += OnWorkTypeChanged;
        }

        void UnSubscribe()
        {
            ContractorNameEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();
            PersonInvolvedEntry.TextChanged -= (sender, args) => CheckIfNextButtonShouldBeEnabled();

            PhoneNumberEntry.TextChanged -= (sender, args) =>
            {
                CheckIfNextButtonShouldBeEnabled();
            };

            WorkTypeChanged -= OnWorkTypeChanged;
        }

        void OnWorkTypeChanged()
        {
            CheckIfNextButtonShouldBeEnabled();
        }
        
        void CreateLayout()
        {
            // Guard so a second call does nothing: RetrieveStoredAnswers calls CreateLayout again
            // for the other-employee case, and rebuilding would replace radioSelection and add a
            // duplicate layout.
            if (contentLayout.Children.Count > 0)
                return;

            _layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20, 20, 20, 0)
            };
            
            // The order of AvailableAnswers is fixed by these indices: 0 is self, 1 is another
            // employee, 2 is a contractor.
            radioSelection = new RadioSelection(DisplayedQuestion.AvailableAnswers, StackOrientation.Vertical);
            radioSelection.AssignActionToButton(0, OnSelfSelected);
            radioSelection.AssignActionToButton(1, OnOtherEmployeeSelected);
            radioSelection.AssignActionToButton(2, OnContractorSelected);

            // The frame starts visible only when the stored answer under AnswerKeys[1] (other
            // employee) is exactly "True".
            _employeeSelectionFrame = new Frame
            {
                HasShadow = false,
                BorderColor = Color.FromHex("#d8d8d8"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                IsVisible = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1]) == "True",
                CornerRadius = 8,
                Padding = 5,
                HeightRequest = 35
            };

            _employeeLabel = new StandardLabel
            {
                Text = LocalizationStrings.SelectEmployee,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = App.LookupColor("BlueTextColor"),
                FontSize = 16
            };

            var tapGesture = new TapGestureRecognizer(tap => { ShowEmployeePicker(); });
            _employeeSelectionFrame.GestureRecognizers.Add(tapGesture);
            _employeeSelectionFrame.Content = _employeeLabel;

            var employeeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 0),
                Children =
                {
                    _employeeSelectionFrame
                }
            };

            radioSelection.AddToLayout(employeeLayout, 2);

            // Builds the base class contractor controls that are added to the layout just below.
            InitializeContractorDropdownSection();

            _layout.Children.Add(radioSelection);
            _layout.Children.Add(ContractorSelectionButton);
            _layout.Children.Add(WorkItemsButton);
            _layout.Children.Add(ContractorNameEntry);
            _layout.Children.Add(PersonInvolvedEntry);
            _layout.Children.Add(PhoneNumberEntry);

            contentLayout.Children.Add(_layout);
            Content = contentLayout;
        }
        
        /// <summary>
        /// Every key this question owns is reset first, then only the keys for the selected index
        /// are filled, so switching choices leaves no stale data. Example: with buttonId 1 and an
        /// employee chosen, keys 0, 1 and 3 become "False", "True" and "False", key 2 gets the full
        /// name and key 4 the employee id.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            var buttonId = radioSelection.SelectedIndex;

            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], buttonId == 0 ? "True" : "False");
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], buttonId == 1 ? "True" : "False"); 
            // AnswerKeys[2] holds the other employee's full name; it is emptied here and set only
            // in the branch below.
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], "");

            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], buttonId == 2 ? "True" : "False");

            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_contractorIDFieldIndex], string.Empty);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_personInvolvedFieldIndex], string.Empty);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberFieldIndex], string.Empty);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_newContractorNameFieldIndex], string.Empty);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberISOCodeFieldIndex], string.Empty);

            if (buttonId == 1 && _selectedEmployee != null)
            {
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], _selectedEmployee?.FullName);
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], _selectedEmployee?.EmployeeId ?? "");
            }
            // Any exception in the contractor branch is swallowed, leaving the contractor keys at
            // the empty values written above.
            if (buttonId == 2)
            {
                try
                {
                    var phoneNumberStr = PhoneNumberEntry.Text;
                    // Uses the parsed national number when there is one, so the country prefix is
                    // dropped; the country is stored separately as an ISO code.
                    if (PhoneNumberEntry.PhoneObject != null && PhoneNumberEntry.PhoneObject.HasNationalNumber)
                        phoneNumberStr = PhoneNumberEntry.PhoneObject.NationalNumber.ToString();

                    // For an existing contractor only its ID is stored. For the new-contractor
                    // item, or no item at all, the typed name and the work type name under
                    // AnswerKeys[9] are stored instead.
                    if (SelectedContractor != null && SelectedContractor != NewContractorItem)
                    {
                        var selectedContractor = SelectedContractor;
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_contractorIDFieldIndex], selectedContractor.ID.ToString());
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_newContractorNameFieldIndex], string.Empty);
                    }
                    else
                    {
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_contractorIDFieldIndex], string.Empty);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_newContractorNameFieldIndex], ContractorNameEntry.Text);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[9], SelectedWorkItem?.Name);
                    }

                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_personInvolvedFieldIndex], PersonInvolvedEntry.Text);
                    // Phone number and ISO code are stored only when some contractor item is
                    // selected, including the new-contractor item.
                    if (SelectedContractor != null)
                    {
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberFieldIndex], phoneNumberStr);
                        ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberISOCodeFieldIndex], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper());
                    }
                }
                catch (Exception) { }
            }

            CheckIfNextButtonShouldBeEnabled();
            // Runs the question's answer callback with the navigation page once all answers are
            // stored.
            DisplayedQuestion.ExecuteOnAnswer.Invoke(NavPage);
        }

        /// <summary>
        /// Restores the selection from the pair of self/other flags. False/False gives contractor
        /// (2), True/False gives self (0) and False/True gives other employee (1). Any other pair,
        /// including missing keys that default to "-1", disables Next.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            try
            {
                var storedIsSelfAnswer = ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[0], out var isSelfAnswer) ? isSelfAnswer : "-1";
                var storedIsOtherAnswer = ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[1], out var isOtherAnswer) ? isOtherAnswer : "-1";
                var storedIsWitnessAnswer = ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[2], out var isWitnessAnswer) ? isWitnessAnswer : "";

                if (storedIsSelfAnswer == "False" && storedIsOtherAnswer == "False")
                {
                    radioSelection.SelectedIndex = 2;
                    // The contractor case shows the dropdown section directly, leaving the
                    // restored contractor values in place.
                    ToggleContractorDropdownSection(true);

                    CheckIfNextButtonShouldBeEnabled();
                }
                else if (storedIsSelfAnswer == "True" && storedIsOtherAnswer == "False")
                {
                    radioSelection.SelectedIndex = 0;
                    // Setting the index alone does not run the self logic, so OnSelfSelected is
                    // called explicitly.
                    OnSelfSelected();
                }
                else if (storedIsSelfAnswer == "False" && storedIsOtherAnswer == "True")
                {
                    radioSelection.SelectedIndex = 1;
                    CreateLayout();
                    
                    // The employee is found by parsing AnswerKeys[4] as a long and matching it
                    // against EmployeeList IDs. A non-numeric value throws into the catch below,
                    // and the rest of the restore is skipped.
                    if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[4], out var storedEmployeeId))
                    {
                        var employeeId = long.Parse(storedEmployeeId);
                        _selectedEmployee = ReportData.SharedInstance.EmployeeList?.FirstOrDefault(t => t.ID == employeeId);

                        if (_selectedEmployee != null)
                        {
                            _employeeLabel.Text = _selectedEmployee.FullName;
                            ToggleContractorDropdownSection(false);
                        }
                    }
                }
                else
                {
                    NavPage.SetNextButtonEnabled(false);
                }

                // The work type is restored from AnswerKeys[9] only when no employee is set and
                // the answer is not self.
                if (_selectedEmployee == null && storedIsSelfAnswer == "False")
                {
                    if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[9], out var injuryWorkTypeName))
                    {
                        if (!string.IsNullOrWhiteSpace(injuryWorkTypeName))
                        {
                            var workType = ReportData.SharedInstance.WorkTypeList.FirstOrDefault(w => w.Name == injuryWorkTypeName);

                            SelectedWorkItem = workType;
                            // Falls back to the "select work type" text when the stored name
                            // matches no entry in WorkTypeList.
                            WorkItemsButton.Text = workType?.Name ?? LocalizationStrings.SelectWorkType;
                        }
                    }
                }

                // The work-type button appears only for a contractor item whose name contains the
                // AddNew text, that is the add-new entry.
                WorkItemsButton.IsVisible = _selectedEmployee == null && storedIsSelfAnswer == "False" && SelectedContractor != null && SelectedContractor.Name.Contains(LocalizationStrings.AddNew);

                CheckIfNextButtonShouldBeEnabled();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Skips base cleanup while the employee picker popup is open over this view.
        /// </summary>
        public override void CleanUp()
        {
            if (_isShowingSearch)
            {
                return;
            }
                            
            base.CleanUp();
        }

        /// <summary>
        /// Opens the employee list popup, then listens for one "ItemSelected" message. The handler
        /// unsubscribes after the first message whatever its type, but it clears _isShowingSearch
        /// only when that message carries an EmployeeResponse.
        /// </summary>
        async Task ShowEmployeePicker()
        {
            _isShowingSearch = true;
            
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees), true);
            
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", obj =>
            {
                _selectedEmployee = obj as EmployeeResponse;
                if (_selectedEmployee != null)
                {
                    _employeeLabel.Text = _selectedEmployee.FullName;
                    
                    _isShowingSearch = false;
                }
                
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                CheckIfNextButtonShouldBeEnabled();
            });
        }

        /// <summary>
        /// In incognito mode the user is asked to turn it off. Yes clears incognito and calls this
        /// method again, which then takes the else path; No resets the radio to no selection (-1).
        /// </summary>
        async void OnSelfSelected()
        {
            if (ReportData.SharedInstance.IncognitoMode)
            {
                var anon = await NavPage.DisplayAlert(LocalizationStrings.DisableIncognito, LocalizationStrings.CannotBeIncognitoWithInjuryToSelf, LocalizationStrings.Yes, LocalizationStrings.No);

                if (anon)
                {
                    ReportData.SharedInstance.IncognitoMode = false;
                    OnSelfSelected();
                }
                else
                {
                    radioSelection.SelectedIndex = -1;
                }
            }
            else
            {
                // Choosing self hides the employee and contractor controls, clears both selections
                // and marks the statement as not a witness report.
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], "True");
                ToggleContractorDropdownSection(false);

                WorkItemsButton.IsVisible = false;

                _employeeSelectionFrame.IsVisible = false;

                SelectedContractor = null;
                _selectedEmployee = null;
                _employeeLabel.Text = LocalizationStrings.SelectEmployee;

                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.IsWitnessReport, "False");
            }

            CheckIfNextButtonShouldBeEnabled();

            // Contractor entries are cleared in every path, including after the incognito prompt
            // is declined.
            ClearEnteredContractorsValues();
        }

        /// <summary>
        /// Shows the employee frame and hides the contractor controls, clearing their entered
        /// values; any employee already chosen is kept.
        /// </summary>
        void OnOtherEmployeeSelected()
        {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], "False");
            ToggleContractorDropdownSection(false);

            _employeeSelectionFrame.IsVisible = true;

            WorkItemsButton.IsVisible = false;

            ClearEnteredContractorsValues();

            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Shows the contractor section but, unlike the other handlers, keeps entered contractor
        /// values; any chosen employee is dropped.
        /// </summary>
        void OnContractorSelected()
        {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], "False");
            ToggleContractorDropdownSection(true);

            _employeeSelectionFrame.IsVisible = false;
            CheckIfNextButtonShouldBeEnabled();

            _selectedEmployee = null;
            _employeeLabel.Text = LocalizationStrings.SelectEmployee;
        }

        void OnViewFocus(object sender, EventArgs e)
        {
            CurrentFocusView = sender as View;
        }

        void OtherPersonNamePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckIfNextButtonShouldBeEnabled();
        }

        /// <summary>
        /// Waits 100 ms before reading state, then disables Next and re-enables it for the current
        /// index. Index 1 needs a chosen employee. Index 2 needs either a full add-new entry or an
        /// existing contractor with a person and a valid phone. Index -1 stays disabled, and any
        /// other index (self) enables it.
        /// </summary>
        protected override async void CheckIfNextButtonShouldBeEnabled()
        {
            await Task.Delay(100);

            NavPage?.SetNextButtonEnabled(false);

            //Selected other employee
            if (radioSelection.SelectedIndex == 1)
                NavPage?.SetNextButtonEnabled(_selectedEmployee != null);
            else if (radioSelection.SelectedIndex == 2) //Selected contractor
            {
                // Add-new case: contractor name, person involved, work type and a valid phone are
                // all required. Example: a missing work type falls through to the next branch.
                if (SelectedContractor != null && SelectedContractor.Name.Contains(LocalizationStrings.AddNew) && !string.IsNullOrWhiteSpace(ContractorNameEntry.Text) && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text) && SelectedWorkItem != null && IsValidPhoneNumber)
                {
                    NavPage?.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(ContractorNameEntry.Text));
                }
                else if (SelectedContractor != NewContractorItem)
                {
                    var isSelectedContractorNotNull = SelectedContractor != null && IsValidPhoneNumber && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text);
                    NavPage?.SetNextButtonEnabled(isSelectedContractorNotNull);
                }
            }
            else if (radioSelection.SelectedIndex == -1)
            {
                NavPage?.SetNextButtonEnabled(false);
            }
            else
            {
                NavPage?.SetNextButtonEnabled(true);
            }
        }
    }
}
