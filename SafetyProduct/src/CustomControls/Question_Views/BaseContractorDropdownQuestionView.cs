/*
 * Abstract base for question views that let the user pick a contractor, or add a new one, and
 * enter the person involved and a phone number with a country. Stored answers are read from and
 * cleared in ReportData.SharedInstance, using key positions counted back from the end of the
 * question's AnswerKeys. Derived classes must call InitializeContractorDropdownSection before
 * anything touches SelectedContractor, because its setter writes to ContractorSelectionButton.
 * Derived classes also show or hide the section through ToggleContractorDropdownSection, and the
 * abstract CheckIfNextButtonShouldBeEnabled is re-run after each selection, text change and
 * keyboard hide. Keyboard notifications, registered per question id while the view is visible,
 * slide the page content up so the focused field is not covered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.ViewModels.PopupViewModels;
using SafetyProduct.Views.PopupPages;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public abstract class BaseContractorDropdownQuestionView : QuestionView
    {
        /// <summary>
        /// Callback for derived classes, raised when the contractor choice changes through the
        /// picker and when a work type is chosen.
        /// </summary>
        protected System.Action WorkTypeChanged;

        #region Fields

        private readonly ITplPopupNavigation _popupService;
        protected List<ContractorResponse> Contractors;
        protected SYLARIAEntry ContractorNameEntry;
        protected SYLARIAEntry PersonInvolvedEntry;
        protected ChooseCountryWithPhoneNumberControl PhoneNumberEntry;
        /// <summary>
        /// Field the keyboard handler keeps visible; while it is null no offset is applied.
        /// </summary>
        protected View CurrentFocusView;
        /// <summary>
        /// How far the page content is currently shifted up for the keyboard; zero means not
        /// shifted, and it is reset to zero when the keyboard hides.
        /// </summary>
        protected double ViewOffsetByKeyboard;
        protected List<string> AvailableAnswers;
        protected List<string> AnswerKeys;
        protected Button ContractorSelectionButton;
        protected Button WorkItemsButton;
        protected WorkTypeRm SelectedWorkItem;
        private ContractorResponse _selectedContractor;

        #endregion

        public abstract override Task GetUserAnswer();

        /// <summary>
        /// The five index properties are set in the constructor from the end of AnswerKeys, so
        /// their positions hold whatever the key count is.
        /// </summary>
        protected int _contractorIDFieldIndex { get; set; }

        protected int _personInvolvedFieldIndex { get; set; }

        protected int _phoneNumberFieldIndex { get; set; }

        protected int _newContractorNameFieldIndex { get; set; }

        protected int _phoneNumberISOCodeFieldIndex { get; set; }

        protected bool IsValidPhoneNumber => PhoneNumberEntry.IsValid;

        /// <summary>
        /// A reference comparison against the NewContractorItem sentinel, so only that exact
        /// instance counts as "add new", even if another contractor has the same name.
        /// </summary>
        protected bool IsAddNewContractorSelected => SelectedContractor == NewContractorItem;

        /// <summary>
        /// Sentinel entry standing for "add a new contractor"; choosing it reveals the name entry
        /// and the work type button.
        /// </summary>
        public ContractorResponse NewContractorItem { get; set; }= new ContractorResponse()
        {
            Name = LocalizationStrings.AddNew,
        };

        #region Constructors

        public BaseContractorDropdownQuestionView(QuestionObject question) : base(question)
        {
            AvailableAnswers = DisplayedQuestion.AvailableAnswers.ToList();
            AnswerKeys = DisplayedQuestion.AnswerKeys.ToList();

            // The readonly field can only be set in a constructor, so the popup service is
            // resolved here from the application's container.
            if (_popupService == null)
            {
                _popupService = ((App)Application.Current).Container.Resolve<ITplPopupNavigation>();
            }

            // Worked example with 8 answer keys: contractor ID is at 2, person involved at 3,
            // phone at 4, new contractor name at 5 and ISO code at 7. Position Length - 2 gets no
            // index here.
            _contractorIDFieldIndex = DisplayedQuestion.AnswerKeys.Length - 6;
            _personInvolvedFieldIndex = DisplayedQuestion.AnswerKeys.Length - 5;
            _phoneNumberFieldIndex = DisplayedQuestion.AnswerKeys.Length - 4;
            _newContractorNameFieldIndex = DisplayedQuestion.AnswerKeys.Length - 3;
            _phoneNumberISOCodeFieldIndex = DisplayedQuestion.AnswerKeys.Length - 1;
        }

        #endregion

        private async Task ShowEmployeePickerAsync()
        {
            // The popup is pushed before the subscription is made, and the handler runs once per
            // "ItemSelected" message.
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Contractors),true);
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", obj =>
            {
                SelectedContractor = obj as ContractorResponse;
                // A message whose object is not a ContractorResponse leaves SelectedContractor
                // null, so no follow-up runs, but the subscription is still removed below.
                if (SelectedContractor != null)
                {
                    ContractorSelectionButton.Text = SelectedContractor.Name;
                    // Re-runs the visibility logic so the name entry and work type button appear
                    // only for the "add new" item.
                    ContractorNamePicker_SelectedIndexChanged(null,null);
                    CheckIfNextButtonShouldBeEnabled();
                }

                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
            });
        }
        
        #region Data

        public ContractorResponse SelectedContractor
        {
            get => _selectedContractor;
            set
            {
                // Assumes ContractorSelectionButton already exists. A null value falls back to the
                // "select contractor" text.
                ContractorSelectionButton.Text = value?.Name ?? LocalizationStrings.SelectContractor;
                _selectedContractor = value;
            }
        }

        #endregion

        #region Life Cycle

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Handlers are keyed by the question id, so OnDisappearing can remove exactly this
            // question's registrations.
            KeyboardNotifications.RegisterForKeyboardHasShown(DisplayedQuestion.QId, OnKeyboardWillDisplay);
            KeyboardNotifications.RegisterForKeyboardHasHidden(DisplayedQuestion.QId, OnKeyboardWillHide);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            KeyboardNotifications.RemoveNotificationsForQuestion(DisplayedQuestion.QId);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
        }

        public override void CleanUp()
        {
            // CleanUp can run before InitializeContractorDropdownSection, so the entry may not
            // exist yet.
            if (ContractorNameEntry != null)
            {
                ContractorNameEntry.TextChanged -= ContractorNameEntry_TextChanged;
            }
        }

        #endregion

        #region Picker Changed Handlers

        private void ContractorNamePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            ContractorNameEntry.IsVisible = IsAddNewContractorSelected;
            WorkItemsButton.IsVisible = IsAddNewContractorSelected;

            WorkTypeChanged?.Invoke();

            CheckIfNextButtonShouldBeEnabled();
        }

        #endregion

        #region Misc

        /// <summary>
        /// This is initialize custom view required for User to show contractor dropdown with other fields
        /// </summary>
        protected void InitializeContractorDropdownSection()
        {
            WorkItemsButton = new Button
            {
                CornerRadius = 8,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                IsVisible = false,
                Text = LocalizationStrings.SelectWorkType,
                HeightRequest = 45
            };

            WorkItemsButton.Command = new Command(async () =>
            {
                await TappedonSelectWorkTypeAsync();
            });

            ContractorSelectionButton = new Button
            {
                BorderColor = Color.FromHex("#d8d8d8"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                IsVisible = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1],
                                SpecialQuestionType.None) == "True",
                CornerRadius = 8,
                HeightRequest = 45,
                Text = LocalizationStrings.SelectContractor,
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center,
                TextColor = App.LookupColor("BlueTextColor")
            };

            ContractorSelectionButton.Command = new Command(async () =>
            {
                await ShowEmployeePickerAsync();
            });

            var innerContractorLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 0)
            };
            innerContractorLayout.Children.Add(ContractorSelectionButton);

            ContractorNameEntry = new SYLARIAEntry
            {
                FontFamily = Fonts.DefaultEntryFont,
                FontSize = Fonts.DefaultEntryFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Placeholder = LocalizationStrings.ContractorName,
                HeightRequest = 45,
                AutomationId = "contractorNameEntry"
            };

            var contractorID = 0;
            ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(AnswerKeys[_contractorIDFieldIndex],
                out var contractorIDString);

            // If the stored ID is missing or not a number, TryParse leaves contractorID at 0 and
            // no contractor is restored.
            int.TryParse(contractorIDString, out contractorID);

            if (contractorID > 0)
            {
                var contractor = ReportData.SharedInstance.ContractorList?.FirstOrDefault(t => t.ID == contractorID);

                if (contractor != null)
                {
                    // This runs after ContractorSelectionButton is created, which the
                    // SelectedContractor setter needs.
                    SelectedContractor = contractor;
                }
            }

            ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(
                AnswerKeys[_newContractorNameFieldIndex], out var contractorNameString);

            // A stored new-contractor name wins over a contractor restored by ID, because the
            // sentinel replaces that selection.
            if (!string.IsNullOrWhiteSpace(contractorNameString))
            {
                ContractorNameEntry.IsVisible = true;
                ContractorNameEntry.Text = contractorNameString;
                SelectedContractor = NewContractorItem;
            }

            // Removing before adding keeps one handler attached if this method runs more than
            // once.
            ContractorNameEntry.TextChanged -= ContractorNameEntry_TextChanged;
            ContractorNameEntry.TextChanged += ContractorNameEntry_TextChanged;

            PersonInvolvedEntry = new SYLARIAEntry
            {
                FontFamily = Fonts.DefaultEntryFont,
                FontSize = Fonts.DefaultEntryFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = LocalizationStrings.PersonInvolved,
                IsVisible = false,
                HeightRequest = 45,
                MaxLength = 255,
                AutomationId = "personInvolvedEntry",
            };

            var personInvolved = ReportData.SharedInstance.GetStatementDataAnswer(
                AnswerKeys[_personInvolvedFieldIndex], SpecialQuestionType.None);
            PersonInvolvedEntry.Text = personInvolved;

            PhoneNumberEntry = new ChooseCountryWithPhoneNumberControl
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
            };

            PhoneNumberEntry.TapOnCountryControlCommand = new Command(async () =>
            {
                await TapOnCountryCommandAsync();
            });

            var phoneText = ReportData.SharedInstance.GetStatementDataAnswer(AnswerKeys[_phoneNumberFieldIndex],
                SpecialQuestionType.None);
            var isoCode = ReportData.SharedInstance.GetStatementDataAnswer(AnswerKeys[_phoneNumberISOCodeFieldIndex],
                SpecialQuestionType.None);

            // With no stored phone number the country defaults to "us"; otherwise the stored ISO
            // code and number are restored together.
            if (string.IsNullOrEmpty(phoneText))
            {
                PhoneNumberEntry.Country = CountryUtils.GetCountryByISOCode("us");
            }
            else
            {
                PhoneNumberEntry.Country = CountryUtils.GetCountryByISOCode(isoCode);
                PhoneNumberEntry.Text = phoneText;
            }
        }

        /// <summary>
        /// Blanks the stored answers at fixed positions 4, 5, 6 and 7, then resets the entries, the
        /// contractor and the work type. A country is kept if one is set, otherwise it falls back
        /// to "us".
        /// </summary>
        protected void ClearEnteredContractorsValues()
        {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[5], string.Empty);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[6], string.Empty);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], string.Empty);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[7], string.Empty);
            PersonInvolvedEntry.Text = string.Empty;
            SelectedContractor = null;
            ContractorNameEntry.Text = string.Empty;
            SelectedWorkItem = null;

            if (PhoneNumberEntry.Country == null)
            {
                PhoneNumberEntry.Country = CountryUtils.GetCountryByISOCode("us");
            }
        }

        /// <summary>
        /// The popup gets the TaskCompletionSource and completes it with the chosen country; the
        /// Country assignment waits until then.
        /// </summary>
        private async Task TapOnCountryCommandAsync()
        {
            var taskCompletion = new TaskCompletionSource<CountryModel>();
            var popupViewModel = new ChooseCountryPopupPage(taskCompletion);
            await PopupNavigation.Instance.PushAsync(popupViewModel);

            // The existing phone object is cleared before the new country is applied.
            PhoneNumberEntry.PhoneObject = null;
            PhoneNumberEntry.Country = await taskCompletion.Task;
        }

        private async Task TappedonSelectWorkTypeAsync()
        {
            // The searchable picker lists ReportData's WorkTypeList, and each item's ToString is
            // its display text.
            var testvm = new PickerConfigurationModel<WorkTypeRm>
            {
                EnableSearch = true,
                Items = ReportData.SharedInstance.WorkTypeList,
                DisplayNameSelector = (WorkTypeRm m) => m.ToString()
            };

            var navParams = new NavigationParameters();
            navParams.Add(nameof(WorkTypeRm),testvm);
            WorkTypeRm workTypeItem = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<WorkTypeRm>, WorkTypeRm>(navParams);
            // A null result, such as a dismissed picker, keeps the previous work type instead of
            // clearing it.
            SelectedWorkItem = workTypeItem ?? SelectedWorkItem;
            // WorkTypeChanged fires only when a work type is set; otherwise the button shows its
            // default text again.
            if (SelectedWorkItem != null)
            {
                WorkItemsButton.Text = SelectedWorkItem.Name;
                WorkTypeChanged?.Invoke();
            }
            else
            {
                WorkItemsButton.Text = LocalizationStrings.SelectWorkType;
            }
        }

        /// <summary>
        /// Toggles (Hides or Shows) the contractor dropdown section
        /// based on the response for FirstQuestion
        /// </summary>
        protected void ToggleContractorDropdownSection(bool isSelected, bool includeOtherPerson = true)
        {
            ContractorSelectionButton.IsVisible = isSelected;
            if (includeOtherPerson || !isSelected)
            {
                PersonInvolvedEntry.IsVisible = isSelected;
                PhoneNumberEntry.IsVisible = isSelected;
            }

            if (!isSelected)
            {
                ContractorNameEntry.IsVisible = isSelected;
                SelectedContractor = null;
            }
        }

        #endregion

        #region Event Handlers

        private void ContractorNameEntry_TextChanged(object sender, EventArgs args)
        {
            CheckIfNextButtonShouldBeEnabled();
        }

        protected abstract void CheckIfNextButtonShouldBeEnabled();

        /// <summary>
        /// Runs when the keyboard has shown, and ends early when no field has focus.
        /// </summary>
        private void OnKeyboardWillDisplay(Rectangle keyboardRect)
        {
            if (CurrentFocusView == null)
            {
                return;
            }

            // The offset is computed only while the content is not already shifted, so repeated
            // keyboard events don't stack.
            if (ViewOffsetByKeyboard == 0d)
            {
                // Worked example: a field bottom at 700 and a keyboard top at 600 gives 700 > 540,
                // so the offset is 700 - 600 + 60 = 160. A field bottom at 500 is not above 540,
                // so nothing moves. The parent of the focused view must be a VisualElement for
                // this cast.
                if (this.Y + ((VisualElement)CurrentFocusView.Parent).Bounds.Y + CurrentFocusView.Bounds.Bottom > keyboardRect.Y - 60d)
                {
                    ViewOffsetByKeyboard = (this.Y + ((VisualElement)CurrentFocusView.Parent).Bounds.Y +
                                            CurrentFocusView.Bounds.Bottom) - keyboardRect.Y + 60d;
                }

                if (ViewOffsetByKeyboard > 0d)
                {
                    var bounds = NavPage.Content.Bounds;
                    bounds.Y -= ViewOffsetByKeyboard;
                    // Slides the navigation page content up by the offset over 350 ms.
                    NavPage.Content.LayoutTo(bounds, 350U, Easing.SinOut);
                }
            }
        }

        private void OnKeyboardWillHide(Rectangle keyboardRect)
        {
            // Losing the keyboard usually ends an edit, so the Next button state is rechecked
            // first.
            CheckIfNextButtonShouldBeEnabled();

            // Reverses the same shift and resets the offset, so the next keyboard show computes a
            // fresh value.
            if (ViewOffsetByKeyboard > 0d)
            {
                var bounds = NavPage.Content.Bounds;
                bounds.Y += ViewOffsetByKeyboard;
                NavPage.Content.LayoutTo(bounds, 350U, Easing.SinOut);
                ViewOffsetByKeyboard = 0d;
            }
        }

        #endregion


    }
}
