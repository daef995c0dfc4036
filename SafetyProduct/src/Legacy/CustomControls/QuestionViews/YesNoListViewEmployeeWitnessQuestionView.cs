/*
 * Runs a yes/no question that, on yes, builds a list of people (each a witness or a passenger, and
 * either an employee picked from a popup list or a third party with a typed name and phone
 * number). The constructor builds every control in order into contentLayout, loads any saved
 * people into the shared _personsCollection and then restores the saved yes/no answer. The add,
 * update and delete handlers all change that collection; its CollectionChanged handler then
 * decides whether the page's Next button is enabled and resizes the list. GetUserAnswer writes the
 * yes/no choice and the whole list back to ReportData under AnswerKeys 5 and 6, where the loading
 * code reads them again the next time the view is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Cells;
using SafetyProduct.Legacy.Data;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.Views.PopupPages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    /// <summary>
    /// Needs a question with at least six AdditionalQuestions (indices 0 to 5) and AnswerKeys
    /// reaching index 6; fewer entries throw IndexOutOfRangeException during construction or when
    /// saving.
    /// </summary>
    public class YesNoListViewEmployeeWitnessQuestionView : QuestionView
    {
        #region Constants

        /// <summary>
        /// Given to the ListView as RowHeight; HasUnevenRows is also set, so cells may size
        /// themselves.
        /// </summary>
        private const int CELL_HEIGHT = 102;
        /// <summary>
        /// Added to the rows' total height in SetListViewHeight when deciding whether the list must
        /// grow past its minimum.
        /// </summary>
        private const int ADD_BUTTON_HEIGHT = 40;
        /// <summary>
        /// Fraction of screen height used as the list's minimum height; for example, an
        /// 800-unit-high screen gives 800 × 0.37 = 296.
        /// </summary>
        private const double DEFAULT_LIST_VIEW_PERSENTS = 0.37;

        #endregion

        #region Private Fields

        /// <summary>
        /// Kept because CreateUI reads its AvailableAnswers and AdditionalQuestions to label the
        /// radio selections and the entry fields.
        /// </summary>
        private readonly QuestionObject _question;

        /// <summary>
        /// Index 0 is treated as yes and 1 as no everywhere in this class; -1 means nothing is
        /// chosen.
        /// </summary>
        private RadioSelection _answerYesNOSelection;
        /// <summary>
        /// Index 0 is stored as "Passenger" and index 1 as "Witness"; -1 means not chosen.
        /// </summary>
        private RadioSelection _answerWPSelection;
        /// <summary>
        /// Index 0 is stored as "Employee" and index 1 as "ThirdParty"; hidden until the
        /// passenger/witness choice is made.
        /// </summary>
        private RadioSelection _answerETSelection;

        /// <summary>
        /// Name and contact stacks are shown only for third parties; employees use the picker
        /// button instead.
        /// </summary>
        private StackLayout _additionalNameStack;
        private StackLayout _additionalInfoStack;

        private Button _employeeSelectionButton;
        private StandardEntry _nameEntry;
        private ChooseCountryWithPhoneNumberControl _phoneControl;
        private ListView _personsListView;
        private Button _addNewButton;
        private Button _updateRowButton;

        /// <summary>
        /// Set by the picker popup or when a row with an EmployeeId is tapped; cleared by
        /// ClearInputs, ClearUIInputs, choosing third party, and the list becoming empty.
        /// </summary>
        private EmployeeResponse _selectedEmployee;

        #endregion

        #region Public Properties

        /// <summary>
        /// Bound as the ListView's ItemsSource and carries the CollectionChanged handler; both
        /// attach to the instance that exists when CreateListView runs, so a collection assigned
        /// later would be seen by neither.
        /// </summary>
        public ObservableCollection<StatementWitnessesProperties> _personsCollection { get; set; }

        #endregion

        #region Constructors

        public YesNoListViewEmployeeWitnessQuestionView(QuestionObject question) : base(question)
        {
            // Stored before CreateUI runs, because every Create method reads _question.
            _question = question;
            CreateUI();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs on every add, remove or replace in the list. With yes selected and no people, Next
        /// is disabled. Otherwise, when people exist, Next is enabled only if no entry is
        /// incomplete. When no is selected and the list is empty, Next is left as it was.
        /// </summary>
        private void PersonsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_answerYesNOSelection.SelectedIndex == 0 && _personsCollection.Count == 0)
            {
                NavPage?.SetNextButtonEnabled(false);
            }
            else if (_personsCollection.Any())
            {
                // An entry is incomplete if it is an employee without an EmployeeId, or a
                // non-employee missing a name or contact; for example, one employee with
                // EmployeeId 12 plus a third party with an empty ContactInfo matches the third
                // party, so Next is disabled.
                var allPersonsFieldsFilled = _personsCollection.LastOrDefault(person =>
                    (person.IsEmployee == "Employee" && !person.EmployeeId.HasValue)||
                    (person.IsEmployee != "Employee" && (string.IsNullOrEmpty(person.PersonName) ||
                                                       string.IsNullOrEmpty(person.ContactInfo))));

                NavPage?.SetNextButtonEnabled(allPersonsFieldsFilled == null);
            }

            // Once the last person is removed, the entry controls are hidden and the employee
            // choice is reset so the form starts blank; the two radio selections are not reset
            // here.
            if (!_personsCollection.Any())
            {
                _additionalInfoStack.IsVisible = false;
                _additionalNameStack.IsVisible = false;
                _employeeSelectionButton.IsVisible = false;
                _selectedEmployee = null;
                _updateRowButton.IsVisible = false;
                _addNewButton.IsVisible = false;
                _employeeSelectionButton.Text = LocalizationStrings.SelectEmployee;
            }

            // Recomputed after every change so the list height follows the row count.
            SetListViewHeight();
        }

        /// <summary>
        /// Uses the larger of the minimum height and the rows' height plus the button height. For
        /// example, with an 800-high screen the minimum is 296: two people give 2 × 106 + 40 = 252,
        /// so 296 is used; three give 3 × 106 + 40 = 358, so 358 is used.
        /// </summary>
        private void SetListViewHeight()
        {
            if (_personsCollection != null)
            {
                if ((_personsCollection.Count * 106) + ADD_BUTTON_HEIGHT >
                    DeviceInfoLegacy.ScreenSize.Height * DEFAULT_LIST_VIEW_PERSENTS)
                {
                    _personsListView.HeightRequest = (_personsCollection.Count * 106) + ADD_BUTTON_HEIGHT;
                    return;
                }
            }

            _personsListView.HeightRequest = DeviceInfoLegacy.ScreenSize.Height * DEFAULT_LIST_VIEW_PERSENTS;
        }

        /// <summary>
        /// The command parameter must be a boxed int PersonListId; any other type makes the cast
        /// throw. Removal raises CollectionChanged, which revalidates Next and may reset the form.
        /// </summary>
        private void DeletePersonCommandAction(object obj)
        {
            var person = _personsCollection.FirstOrDefault(person => person.PersonListId == (int)obj);
            if (person != null)
            {
                _personsCollection.Remove(person);
            }
        }

        /// <summary>
        /// The call order fixes the vertical order in contentLayout: yes/no, passenger/witness,
        /// employee/third party, name stack, contact stack, employee button, the button row, then
        /// the list. CreateListView must run before SetRadioButtonState, which sets
        /// _personsListView.IsVisible.
        /// </summary>
        private void CreateUI()
        {
            CreateYesNoRadioSelection(_question.AvailableAnswers);
            // The first two additional questions label the passenger/witness choice, in that index
            // order.
            CreateWitPassRadioSelection(new string[] { _question.AdditionalQuestions[0], _question.AdditionalQuestions[1] });
            // The next two label the employee/third party choice; index 0 is the employee option.
            CreateEmplRadioSelection(new string[] { _question.AdditionalQuestions[2], _question.AdditionalQuestions[3] });
            CreateAdditionalNameInfoStack();

            CreatePicker();

            CreateListView();
            SetRadioButtonState();
        }

        /// <summary>
        /// Adds the button that opens the employee list popup; its text later shows the chosen
        /// employee's full name.
        /// </summary>
        private void CreatePicker()
        {
            _employeeSelectionButton = new Button
            {
                BorderColor = Color.LightGray,
                BackgroundColor = (Color)App.LookupColor("summaryTileColor"),
                CornerRadius = 8,
                Padding = 5,
                HeightRequest = 45,
                TextColor = (Color)App.LookupColor("BlueTextColor"),
                FontSize = 16,
                BorderWidth = 2,
                Margin = new Thickness(20, 0),
                Text = LocalizationStrings.SelectEmployee,
                Command = new Command(async () => await ShowEmployeePickerAsync())
            };

            contentLayout.Children.Add(_employeeSelectionButton);
        }

        /// <summary>
        /// Subscribes to "ItemSelected" only after the popup has been pushed, and unsubscribes on
        /// the first message, so only one selection per tap is taken. A message that isn't an
        /// EmployeeResponse sets _selectedEmployee to null and leaves the button text unchanged.
        /// </summary>
        private async Task ShowEmployeePickerAsync()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees, null), true);
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj =>
            {
                _selectedEmployee = obj as EmployeeResponse;
                if (_selectedEmployee != null)
                {
                    _employeeSelectionButton.Text = _selectedEmployee.FullName;
                }

                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
            }));
        }

        /// <summary>
        /// Builds the third-party inputs: labels come from AdditionalQuestions 4 and 5, and the
        /// phone control starts on the US country entry with this view as its BindingContext.
        /// </summary>
        private void CreateAdditionalNameInfoStack()
        {
            _additionalNameStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(16, 10, 16, 10),
            };

            _additionalInfoStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(16, 0, 16, 10),
            };

            var nameLabel = new StandardLabel
            {
                Text = _question.AdditionalQuestions[4],
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
            };

            var contactLabel = new StandardLabel
            {
                Text = _question.AdditionalQuestions[5],
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Typed names are capped at 512 characters.
            _nameEntry = new SafetyProduct.CustomControls.StandardEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                MaxLength = 512,
                HeightRequest = 45
            };

            _phoneControl = new ChooseCountryWithPhoneNumberControl
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BindingContext = this,
                HeightRequest = 45,
                Country = CountryUtils.GetCountryByISOCode("us")
            };

            // Tapping the country part of the phone control opens the country picker.
            _phoneControl.TapOnCountryControlCommand = new Command(async () => await TapOnCountryCommandAsync());

            _additionalNameStack.Children.Add(nameLabel);
            _additionalNameStack.Children.Add(_nameEntry);

            _additionalInfoStack.Children.Add(contactLabel);
            _additionalInfoStack.Children.Add(_phoneControl);

            contentLayout.Children.Add(_additionalNameStack);
            contentLayout.Children.Add(_additionalInfoStack);
        }

        /// <summary>
        /// The popup completes the TaskCompletionSource with the chosen country. The parsed
        /// PhoneObject is cleared before waiting so a number parsed under the old country isn't
        /// reused; if the popup never sets a result, the await stays pending and Country is not
        /// changed.
        /// </summary>
        private async Task TapOnCountryCommandAsync()
        {
            var task = new TaskCompletionSource<CountryModel>();
            var popup = new ChooseCountryPopupPage(task);
            await PopupNavigation.Instance.PushAsync(popup);

            _phoneControl.PhoneObject = null;

            _phoneControl.Country = await task.Task;
        }

        /// <summary>
        /// Enables Next as soon as yes or no is chosen, then for yes disables it again when the
        /// list is empty or holds an incomplete entry, using the same rule as
        /// PersonsCollectionChanged.
        /// </summary>
        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(false);
            {
                if (_answerYesNOSelection.SelectedIndex != -1)
                {
                    NavPage?.SetNextButtonEnabled(true);
                }
            }

            if (_answerYesNOSelection.SelectedIndex == 0)
            {
                if (_personsCollection.Count == 0 ||
                    _personsCollection.Count > 0 && _personsCollection
                    .LastOrDefault(person =>
                    (person.IsEmployee == "Employee" && !person.EmployeeId.HasValue) ||
                        (person.IsEmployee != "Employee" && (string.IsNullOrEmpty(person.PersonName) ||
                       string.IsNullOrEmpty(person.ContactInfo)))) != null)
                {
                    NavPage?.SetNextButtonEnabled(false);
                }
            }
        }

        /// <summary>
        /// Reads the saved JSON array from AnswerKeys[6]; null or "[]" yields an empty collection.
        /// Display strings are rebuilt from the stored values, and each record's tap and delete
        /// commands are created here so they call this view.
        /// </summary>
        private async void SetSavedListViewData()
        {
            var savedWitnessesData = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[6],
               DisplayedQuestion.SpecialQuestionType);

            if (savedWitnessesData != null && savedWitnessesData != "[]")
            {
                _personsCollection = new ObservableCollection<StatementWitnessesProperties>(JsonConvert.DeserializeObject<IEnumerable<StatementWitnessesProperties>>(savedWitnessesData));

                foreach (var witness in _personsCollection)
                {
                    // Any stored value other than "Witness" shows as passenger, and any other than
                    // "Employee" shows as third party.
                    witness.IsWitnessForDisplay = witness.IsWitness == "Witness" ? LocalizationStrings.Witness : LocalizationStrings.Passenger;
                    witness.IsEmployeeForDisplay = witness.IsEmployee == "Employee" ? LocalizationStrings.Employee : LocalizationStrings.ThirdParty;
                }

                _personsCollection.ForEach(person =>
                {
                    person.TapOnPersonCommand = new Command<int>(
                    async (a) =>
                        await OnTapOnPersonCommandAsync(a));
                });
            }
            else
            {
                _personsCollection = new ObservableCollection<StatementWitnessesProperties>();
            }

            // PersonListId is renumbered 0, 1, 2… in list order, replacing whatever ids were
            // saved; delete and tap both find people by these ids.
            var id = 0;
            foreach (var person in _personsCollection)
            {
                // For employees the saved EmployeeName is copied into PersonName so the list shows
                // it.
                if (!string.IsNullOrEmpty(person.EmployeeName))
                {
                    person.PersonName = person.EmployeeName;
                }
                person.PersonListId = id;
                person.DeletePersonCommand = new Command(DeletePersonCommandAction);
                id++;
            }
        }

        /// <summary>
        /// Loads the tapped person into the form for editing and marks them selected, which
        /// UpdateRow_Tapped relies on. Every IsSelected is cleared first and the tapped one is then
        /// toggled, so exactly one ends up true.
        /// </summary>
        private async Task OnTapOnPersonCommandAsync(int personID)
        {
            var selectedPerson = _personsCollection.FirstOrDefault(person =>
            person.PersonListId == personID);

            _personsCollection?.OrderBy(x => x.IsWitness).ThenBy(x => x.IsEmployee).ThenBy(x => x.EmployeeName).ThenBy(x => x.PersonName).ToList();

            if (selectedPerson != null)
            {
                _updateRowButton.IsVisible = true;

                _personsCollection.ForEach(p => p.IsSelected = false);
                selectedPerson.IsSelected = !selectedPerson.IsSelected;

                // Both selections are cleared before being set, so the new value is a change even
                // when it equals the previous one.
                _answerWPSelection.SelectedIndex = -1;
                _answerETSelection.SelectedIndex = -1;

                // Stored "Witness" maps to index 1 and anything else to 0; "Employee" maps to
                // index 0 and anything else to 1, matching how records are written.
                _answerWPSelection.SelectedIndex = selectedPerson.IsWitness == "Witness" ? 1 : 0;
                await Task.Delay(100);
                _answerETSelection.SelectedIndex = selectedPerson.IsEmployee == "Employee" ? 0 : 1;

                // The phone is loaded only when the record has contact info; otherwise any phone
                // text already in the control stays.
                if (!string.IsNullOrWhiteSpace(selectedPerson.ContactInfo))
                {
                    _phoneControl.Country = CountryUtils.GetCountryByISOCode(selectedPerson.ContactInfoISOCode);
                    _phoneControl.Text = selectedPerson.ContactInfo;
                }
                _nameEntry.Text = selectedPerson.PersonName;

                // The employee is looked up again in ReportData's EmployeeList by comparing ids as
                // strings; if none matches, _selectedEmployee becomes null and the button shows
                // the default prompt.
                if (selectedPerson.EmployeeId != null)
                {
                    _selectedEmployee = ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == selectedPerson.EmployeeId.ToString());
                    _employeeSelectionButton.Text = _selectedEmployee?.FullName ?? LocalizationStrings.SelectEmployee;
                }
            }
            else
            {
                // Reached when no person has the tapped id.
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.SelectPersonToUpdate, LocalizationStrings.Info, LocalizationStrings.OK);
            }
        }

        public override void CleanUp() { }

        /// <summary>
        /// Loads saved data before subscribing, so the initial fill doesn't run
        /// PersonsCollectionChanged. Add and Update start hidden and share one horizontal row above
        /// the list.
        /// </summary>
        private void CreateListView()
        {
            SetSavedListViewData();
            _personsCollection.CollectionChanged += PersonsCollectionChanged;

            _personsListView = new ListView
            {
                ItemsSource = _personsCollection,
                RowHeight = CELL_HEIGHT,
                ItemTemplate = new DataTemplate(typeof(PersonInfoCell)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.Single,
                SeparatorVisibility = SeparatorVisibility.None
            };

            SetListViewHeight();

            _addNewButton = new Button
            {
                CornerRadius = 8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.Add,
                BackgroundColor = Colors.DarkBlue,
                IsVisible = false,
                Margin = new Thickness(20, 0),
            };
            _addNewButton.Clicked += AddNewPerson_Clicked;

            _updateRowButton = new Button
            {
                CornerRadius = 8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                Text = LocalizationStrings.Update,
                IsVisible = false,
                Margin = new Thickness(20, 0),
                BorderColor = Color.LightGray,
                BorderWidth = 1,
                BackgroundColor = (Color)App.LookupColor("summaryTileColor"),
                TextColor = (Color)App.LookupColor("BlueTextColor")
            };
            _updateRowButton.Clicked += UpdateRow_Tapped;

            var personButtonsHorizontalLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };
            personButtonsHorizontalLayout.Children.Add(_updateRowButton);
            personButtonsHorizontalLayout.Children.Add(_addNewButton);
            contentLayout.Children.Add(personButtonsHorizontalLayout);
            contentLayout.Children.Add(_personsListView);
        }

        /// <summary>
        /// Edits the person marked IsSelected; if none is marked, nothing happens. It needs a typed
        /// name or a chosen employee plus a passenger/witness choice, and third parties need a
        /// valid phone. A new record keeping the old PersonListId replaces the old one at the same
        /// index; RemoveAt and Insert each raise CollectionChanged.
        /// </summary>
        private async void UpdateRow_Tapped(object sender, EventArgs e)
        {
            var personForUpdate = _personsCollection.FirstOrDefault(p => p.IsSelected);

            if (personForUpdate != null)
            {
                if (!string.IsNullOrWhiteSpace(_nameEntry.Text) || _selectedEmployee != null)
                {
                    if (_answerWPSelection.SelectedIndex != -1)
                    {
                       
                        if (!_phoneControl.IsValid && _answerETSelection.SelectedIndex != 0)
                        {
                            await UserDialogs.Instance.AlertAsync(LocalizationStrings.FillPhoneInCorrectFormat, LocalizationStrings.Warning, LocalizationStrings.OK);
                            return;
                        }


                        int? emloyeeID = null;
                        var name = string.Empty;
                        // An employee id is stored only for the employee option with a chosen
                        // employee; a non-numeric EmployeeId stores null, which the completeness
                        // rule counts as incomplete.
                        if (_selectedEmployee != null && _answerETSelection.SelectedIndex == 0)
                        {
                            emloyeeID =
                                int.TryParse(_selectedEmployee.EmployeeId, out var empID) ? empID : (int?)null;
                            name = _selectedEmployee.FullName;
                        }

                        var phone = _phoneControl.Text;

                        // The parsed national number is preferred over the raw text when the
                        // control has parsed one.
                        if (_phoneControl.PhoneObject != null && _phoneControl.PhoneObject.HasNationalNumber)
                            phone = _phoneControl.PhoneObject.NationalNumber.ToString();

                        // Null when no country is set.
                        var isISOCode = _phoneControl.Country?.TwoLetterISORegionName.ToUpper();

                        // Employee records keep no phone or ISO code.
                        if (_answerETSelection.SelectedIndex == 0)
                        {
                            phone = string.Empty;
                            isISOCode = string.Empty;
                        }

                        var newWitness = new StatementWitnessesProperties
                        {
                            ContactInfo = phone,
                            DeletePersonCommand = new Command(DeletePersonCommandAction),
                            TapOnPersonCommand = new Command<int>(
                                async (person) =>
                                   await OnTapOnPersonCommandAsync(person)),
                            PersonListId = personForUpdate.PersonListId,
                            EmployeeId = emloyeeID,
                            IsEmployee = _answerETSelection.SelectedIndex == 0 ? "Employee" : "ThirdParty",
                            IsWitness = _answerWPSelection.SelectedIndex == 0 ? "Passenger" : "Witness",
                            IsEmployeeForDisplay = _answerETSelection.SelectedIndex == 0 ? LocalizationStrings.Employee : LocalizationStrings.ThirdParty,
                            IsWitnessForDisplay = _answerWPSelection.SelectedIndex == 0 ? LocalizationStrings.Passenger : LocalizationStrings.Witness,
                            PersonName = string.IsNullOrEmpty(name) ? _nameEntry.Text : name,
                            ContactInfoISOCode = isISOCode
                        };

                        var index = _personsCollection.IndexOf(personForUpdate);
                        _personsCollection.RemoveAt(index);
                        _personsCollection.Insert(index, newWitness);

                        // Values are cleared at once; 500 ms later ClearUIInputs hides the entry
                        // controls and resets both radio selections.
                        ClearInputs();
                        await Task.Delay(500);
                        ClearUIInputs();
                        return;
                    }
                }

                await UserDialogs.Instance.AlertAsync(LocalizationStrings.FillAllFilds, LocalizationStrings.Warning, LocalizationStrings.OK);
            }
        }

        /// <summary>
        /// Returns the form to its collapsed state: the employee/third party choice and every input
        /// are hidden and both sub-selections are reset to -1, while the passenger/witness
        /// selection stays visible.
        /// </summary>
        private void ClearUIInputs()
        {
            _additionalNameStack.IsVisible = false;
            _addNewButton.IsVisible = false;
            _employeeSelectionButton.IsVisible = false;
            _answerETSelection.IsVisible = false;
            _selectedEmployee = null;
            _answerWPSelection.SelectedIndex = -1;
            _answerETSelection.SelectedIndex = -1;
            _additionalInfoStack.IsVisible = false;
            _updateRowButton.IsVisible = false;
            _employeeSelectionButton.Text = LocalizationStrings.SelectEmployee;
            _selectedEmployee = null;
        }

        /// <summary>
        /// Applies the same checks as UpdateRow_Tapped. Here the phone and ISO code are dropped
        /// whenever an employee is selected, whatever the employee/third party choice.
        /// </summary>
        private async void AddNewPerson_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_nameEntry.Text) || _selectedEmployee != null)
            {
                if (_answerWPSelection.SelectedIndex != -1)
                {
                    if (!_phoneControl.IsValid && _answerETSelection.SelectedIndex != 0)
                    {
                        await UserDialogs.Instance.AlertAsync(LocalizationStrings.FillPhoneInCorrectFormat, LocalizationStrings.Warning, LocalizationStrings.OK);
                        return;
                    }

                    int? emloyeeID = null;
                    var name = string.Empty;
                    if (_selectedEmployee != null && _answerETSelection.SelectedIndex == 0)
                    {
                        emloyeeID =
                            int.TryParse(_selectedEmployee.EmployeeId, out var empID) ? empID : (int?)null;
                        name = _selectedEmployee.FullName;
                    }

                    // The id is one more than the largest in use, so it stays unique after
                    // deletions; for example, ids 0, 1, 4 give 5, and an empty list gives 0.
                    var id = _personsCollection.Any() ? _personsCollection.Max(p => p.PersonListId) + 1 : 0;

                    var phone = _phoneControl.Text;

                    if (_phoneControl.PhoneObject != null && _phoneControl.PhoneObject.HasNationalNumber)
                        phone = _phoneControl.PhoneObject.NationalNumber.ToString();

                    var isISOCode = _phoneControl.Country?.TwoLetterISORegionName.ToUpper();

                    if (_selectedEmployee != null)
                    {
                        phone = string.Empty;
                        isISOCode = string.Empty;
                    }


                    _personsCollection.Add(new StatementWitnessesProperties
                    {
                        ContactInfo = phone,
                        DeletePersonCommand = new Command(DeletePersonCommandAction),
                        TapOnPersonCommand = new Command<int>(
                            async (person) =>
                                await OnTapOnPersonCommandAsync(person)),
                        PersonListId = id,
                        IsEmployee = _answerETSelection.SelectedIndex == 0 ? "Employee" : "ThirdParty",
                        IsWitness = _answerWPSelection.SelectedIndex == 0 ? "Passenger" : "Witness",
                        IsEmployeeForDisplay = _answerETSelection.SelectedIndex == 0 ? LocalizationStrings.Employee : LocalizationStrings.ThirdParty,
                        IsWitnessForDisplay = _answerWPSelection.SelectedIndex == 0 ? LocalizationStrings.Passenger : LocalizationStrings.Witness,
                        EmployeeId = emloyeeID,
                        PersonName = string.IsNullOrEmpty(name) ? _nameEntry.Text : name,
                        ContactInfoISOCode = isISOCode
                    });

                    ClearInputs();
                    await Task.Delay(500);
                    ClearUIInputs();
                    return;
                }
            }

            await UserDialogs.Instance.AlertAsync(LocalizationStrings.FillAllFilds, LocalizationStrings.Warning, LocalizationStrings.OK);
        }

        /// <summary>
        /// Resets only entered values (country back to US, phone, name, employee); visibility and
        /// radio selections are left to ClearUIInputs.
        /// </summary>
        private void ClearInputs()
        {
            _phoneControl.Country = CountryUtils.GetCountryByISOCode("us");
            _phoneControl.Text = string.Empty;
            _nameEntry.Text = string.Empty;
            _selectedEmployee = null;
            _employeeSelectionButton.Text = LocalizationStrings.SelectEmployee;
        }

        /// <summary>
        /// Headers come from the question's AvailableAnswers, whose first entry is treated as yes.
        /// </summary>
        private void CreateYesNoRadioSelection(string[] headersArray)
        {
            _answerYesNOSelection = new RadioSelection(headersArray, StackOrientation.Horizontal)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            _answerYesNOSelection.ItemSelected += YesNoRadioSelectionSelected;

            _answerYesNOSelection.Padding = new Thickness(20, 20, 20, 0);
            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Children.Add(_answerYesNOSelection);
        }

        private void CreateWitPassRadioSelection(string[] headersArray)
        {
            _answerWPSelection = new RadioSelection(headersArray, StackOrientation.Horizontal);
            _answerWPSelection.ItemSelected += WPSelected_Heandler;
            _answerWPSelection.HorizontalOptions = LayoutOptions.CenterAndExpand;
            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Children.Add(_answerWPSelection);
        }

        /// <summary>
        /// The employee/third party choice appears once passenger or witness is chosen, and hides
        /// again when that choice is cleared to -1.
        /// </summary>
        private void WPSelected_Heandler(object sender, SafetyProduct.CustomControls.RadioSelectedArgs e)
        {
            _answerETSelection.IsVisible = _answerWPSelection.SelectedIndex != -1;
        }

        private void CreateEmplRadioSelection(string[] headersArray)
        {
            _answerETSelection = new RadioSelection(headersArray, StackOrientation.Horizontal);
            _answerETSelection.ItemSelected += EmplThirdPRadioSelectionSelected;
            _answerETSelection.HorizontalOptions = LayoutOptions.CenterAndExpand;
            _answerETSelection.IsVisible = false;
            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Children.Add(_answerETSelection);
        }

        /// <summary>
        /// Showing Add here lets a person be added as soon as the type is picked. Choosing third
        /// party also clears the employee and the typed fields so an earlier employee choice
        /// doesn't carry into the new record.
        /// </summary>
        private void EmplThirdPRadioSelectionSelected(object sender, SafetyProduct.CustomControls.RadioSelectedArgs e)
        {
            _addNewButton.IsVisible = true;
            if (_answerETSelection.SelectedIndex == 0)
            {
                SetOnAdditionalInfoStack(true);
            }
            else if (_answerETSelection.SelectedIndex == 1)
            {
                SetOnAdditionalInfoStack(false);
                _selectedEmployee = null;
                _nameEntry.Text = string.Empty;
                _phoneControl.Text = string.Empty;
                _employeeSelectionButton.Text = LocalizationStrings.SelectEmployee;
            }
        }

        /// <summary>
        /// True shows only the employee picker; false shows the name and contact stacks. Both show
        /// the Add button.
        /// </summary>
        private void SetOnAdditionalInfoStack(bool isEmployee)
        {
            _employeeSelectionButton.IsVisible = isEmployee;
            _additionalInfoStack.IsVisible = !isEmployee;
            _additionalNameStack.IsVisible = !isEmployee;
            _addNewButton.IsVisible = true;
        }

        /// <summary>
        /// The list and the passenger/witness choice show only for yes. The sub-form is restored
        /// from the current employee/third party choice, then everything is hidden for no. The list
        /// is kept when switching to no, and GetUserAnswer still saves it.
        /// </summary>
        private void YesNoRadioSelectionSelected(object sender, RadioSelectedArgs e)
        {
            _personsListView.IsVisible = _answerYesNOSelection.SelectedIndex == 0;
            _answerWPSelection.IsVisible = _answerYesNOSelection.SelectedIndex == 0;

            if (_answerETSelection.SelectedIndex == 0)
            {
                SetOnAdditionalInfoStack(true);
            }
            else if (_answerETSelection.SelectedIndex == 1)
            {
                SetOnAdditionalInfoStack(false);
            }
            else
            {
                _addNewButton.IsVisible = false;
            }

            if (_answerYesNOSelection.SelectedIndex == 1)
            {
                _answerETSelection.IsVisible = false;
                _additionalInfoStack.IsVisible = false;
                _additionalNameStack.IsVisible = false;
                _employeeSelectionButton.IsVisible = false;
                _addNewButton.IsVisible = false;
            }
            else if (_answerWPSelection.SelectedIndex == 0)
            {
                _answerETSelection.IsVisible = true;
            }
            else if (_answerWPSelection.SelectedIndex == 1)
            {
                _answerETSelection.IsVisible = true;
            }

            Validate();
        }

        /// <summary>
        /// Restores the yes/no choice from AnswerKeys[5], comparing against the
        /// YesNoDecisionEnumeration names that GetUserAnswer writes; any other value, including
        /// null, leaves nothing chosen and hides everything below the yes/no choice.
        /// </summary>
        private void SetRadioButtonState()
        {
            var data = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[5],
                DisplayedQuestion.SpecialQuestionType);

            if (data == YesNoDecisionEnumeration.Yes.ToString())
            {
                _answerYesNOSelection.SelectedIndex = 0;
                _additionalInfoStack.IsVisible = false;
                _additionalNameStack.IsVisible = false;
                _employeeSelectionButton.IsVisible = false;

                if (_answerWPSelection.SelectedIndex == 0)
                {
                    _answerETSelection.IsVisible = true;
                    SetOnAdditionalInfoStack(false);
                }
                else if (_answerWPSelection.SelectedIndex == 1)
                {
                    _answerETSelection.IsVisible = true;
                    SetOnAdditionalInfoStack(true);
                }
            }
            else if (data == YesNoDecisionEnumeration.No.ToString())
            {
                _answerYesNOSelection.SelectedIndex = 1;
                _personsListView.IsVisible = false;
                _additionalInfoStack.IsVisible = false;
                _additionalNameStack.IsVisible = false;
                _additionalInfoStack.IsVisible = false;
                _additionalNameStack.IsVisible = false;
                _employeeSelectionButton.IsVisible = false;
            }
            else
            {
                _answerYesNOSelection.SelectedIndex = -1;
                _personsListView.IsVisible = false;
                _additionalInfoStack.IsVisible = false;
                _additionalNameStack.IsVisible = false;
                _answerETSelection.IsVisible = false;
                _answerWPSelection.IsVisible = false;
                _employeeSelectionButton.IsVisible = false;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Revalidates each time the view appears, so the page's Next button matches this
        /// question's answers.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            Validate();
        }

        /// <summary>
        /// Saves nothing until yes or no is chosen. The whole list is serialized, including display
        /// fields; an empty list becomes "[]", which SetSavedListViewData treats as no saved data.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            if (_answerYesNOSelection.SelectedIndex != -1)
            {
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], _answerYesNOSelection.SelectedIndex == 0 ? "Yes" : "No",
                    false, DisplayedQuestion.SpecialQuestionType);

                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6],
                        JsonConvert.SerializeObject(_personsCollection),
                        false, DisplayedQuestion.SpecialQuestionType);
            }
        }

        #endregion
    }
}
