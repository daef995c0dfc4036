/*
 * Question view that records whether the injured person is another employee or a contractor, built
 * on a contractor-dropdown base view. The constructor builds the controls once and hooks the
 * contractor entries and work-type changes so that each edit re-checks whether Next may be
 * enabled. RetrieveStoredAnswers reads earlier answers from ReportData's shared statement data to
 * restore the radio choice. GetUserAnswer writes answers back by position in the question's answer
 * keys: it clears every name, ID and contractor field first, then fills either the employee branch
 * or the contractor branch. The employee is picked in a popup list that reports back through a
 * MessagingCenter "ItemSelected" message, and base cleanup is held off while that popup is open.
 */
using System;
using System.Linq;
using Prism.Ioc;
using System.Threading.Tasks;
using SafetyProduct.Contracts.Data;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
	public class InjuredPersonWithoutSELFQuestionView : BaseContractorDropdownQuestionView
	{
		private readonly ISettingsManager _settings;

		private StackLayout _layout;

		private Button _employeeSelectionButton;

		private RadioSelection _radioSelection;

		private EmployeeResponse _selectedEmployee;

		private bool _isShowingSearch;

		public InjuredPersonWithoutSELFQuestionView(QuestionObject question)
			: base(question)
		{
			// The settings manager is not passed in, so it is taken from the running App's Prism
			// container.
			if (_settings == null)
			{
				_settings = (Xamarin.Forms.Application.Current as App).Container.Resolve<ISettingsManager>();
			}
			// CreateLayout must run first because CheckIfNextButtonShouldBeEnabled reads
			// _radioSelection, which only CreateLayout assigns.
			CreateLayout();
			UnSubscribe();
			Subscribe();
			CheckIfNextButtonShouldBeEnabled();
		}

		private void Subscribe()
		{
			ContractorNameEntry.TextChanged += delegate
			{
				CheckIfNextButtonShouldBeEnabled();
			};
			PersonInvolvedEntry.TextChanged += delegate
			{
				CheckIfNextButtonShouldBeEnabled();
			};
			PhoneNumberEntry.TextChanged += delegate
			{
				CheckIfNextButtonShouldBeEnabled();
			};
			WorkTypeChanged += OnWorkTypeChanged;
		}

		private void UnSubscribe()
		{
			ContractorNameEntry.TextChanged -= delegate
			{
				CheckIfNextButtonShouldBeEnabled();
			};
			PersonInvolvedEntry.TextChanged -= delegate
			{
				CheckIfNextButtonShouldBeEnabled();
			};
			PhoneNumberEntry.TextChanged -= delegate
			{
				CheckIfNextButtonShouldBeEnabled();
			};
			WorkTypeChanged -= OnWorkTypeChanged;
		}

		private void OnWorkTypeChanged()
		{
			CheckIfNextButtonShouldBeEnabled();
		}

		private void CreateLayout()
		{
			// FillWithSelectedEmployee calls CreateLayout again, and this guard keeps that second
			// call from adding a duplicate set of controls.
			if (contentLayout.Children.Count > 0)
			{
				return;
			}
			_layout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 10.0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(20.0, 20.0, 20.0, 0.0)
			};
			_radioSelection = new RadioSelection(DisplayedQuestion.AvailableAnswers);
			// Radio index 0 means another employee and index 1 means a contractor; GetUserAnswer
			// and CheckIfNextButtonShouldBeEnabled test the same indexes.
			_radioSelection.AssignActionToButton(0, OnOtherEmployeeSelected);
			_radioSelection.AssignActionToButton(1, OnContractorSelected);
			_employeeSelectionButton = new Button
			{
				BorderColor = Color.FromHex("#d8d8d8"),
				BackgroundColor = App.LookupColor("backgroundEditorColor"),
				IsVisible = (ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1]) == "True"),
				CornerRadius = 8,
				HeightRequest = 45.0,
				VerticalOptions = LayoutOptions.Center,
				Text = LocalizationStrings.SelectEmployee,
				TextColor = App.LookupColor("BlueTextColor"),
				FontSize = 16.0
			};
			_employeeSelectionButton.Command = new Command(async delegate ()
			{
				await ShowEmployeePickerAsync();
			});
			StackLayout stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(20.0, 0.0),
				Children = { _employeeSelectionButton }
			};
			StackLayout stackLayout2 = stackLayout;
			_radioSelection.AddToLayout(stackLayout2, 2);
			// The base view's contractor button, work-type button and entries must exist before
			// the lines below add them to the layout.
			InitializeContractorDropdownSection();
			_layout.Children.Add(_radioSelection);
			_layout.Children.Add(ContractorSelectionButton);
			_layout.Children.Add(WorkItemsButton);
			_layout.Children.Add(ContractorNameEntry);
			_layout.Children.Add(PersonInvolvedEntry);
			_layout.Children.Add(PhoneNumberEntry);
			contentLayout.Children.Add(_layout);
			base.Content = contentLayout;
		}

		public override async Task GetUserAnswer()
		{
			int selectedIndex = _radioSelection.SelectedIndex;
			// Key 1 is "True" only for index 0 and key 3 only for index 1, so index 1 gives
			// False/True and no selection (-1) gives False/False.
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], (selectedIndex != 0) ? "False" : "True");
			// Every branch-specific field is blanked first, so switching from contractor to
			// employee (or back) leaves no stale values from the other branch.
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], "");
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[3], (selectedIndex == 1) ? "True" : "False");
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_contractorIDFieldIndex], string.Empty);
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_personInvolvedFieldIndex], string.Empty);
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberFieldIndex], string.Empty);
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_newContractorNameFieldIndex], string.Empty);
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberISOCodeFieldIndex], string.Empty);
			// An employee answer needs a chosen employee: the name goes to key 2 and the employee
			// ID to key 4.
			if (selectedIndex == 0 && _selectedEmployee != null)
			{
				ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], "True");
				ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[2], _selectedEmployee?.FullName);
				ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[4], _selectedEmployee?.EmployeeId ?? "");
			}
			if (selectedIndex == 1)
			{
				try
				{
					// The parsed national number is used when the phone entry has one; otherwise
					// the raw typed text is stored.
					string text = PhoneNumberEntry.Text;
					if (PhoneNumberEntry.PhoneObject != null && PhoneNumberEntry.PhoneObject.HasNationalNumber)
					{
						text = PhoneNumberEntry.PhoneObject.NationalNumber.ToString();
					}
					// A known contractor stores only its ID; the "new contractor" item or no
					// selection stores the typed name and the work type name at key 9 instead.
					if (SelectedContractor != null && SelectedContractor != NewContractorItem)
					{
						ContractorResponse selectedContractor = SelectedContractor;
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
					// The phone number and its upper-cased two-letter country code are stored only
					// when some contractor item is selected.
					if (SelectedContractor != null)
					{
						ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberFieldIndex], text);
						ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[_phoneNumberISOCodeFieldIndex], PhoneNumberEntry.Country?.TwoLetterISORegionName.ToUpper());
					}
				}
				catch (Exception)
				{
				}
			}
			CheckIfNextButtonShouldBeEnabled();
			DisplayedQuestion.ExecuteOnAnswer(NavPage);
		}

		public override void RetrieveStoredAnswers()
		{
			base.RetrieveStoredAnswers();
			try
			{
				string employeeAnswer;
				// When key 1 is missing, the employee flag defaults to "False".
				if (!ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[1], out employeeAnswer))
				{
					employeeAnswer = "False";
				}
				string contractorAnswer;
				if (!ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[3], out contractorAnswer))
				{
					// When key 3 is missing, the employee flag is forced to "True", so a statement
					// with no contractor answer opens on the employee choice.
					contractorAnswer = "False";
					employeeAnswer = "True";
				}
				// (False, True) restores the contractor choice, (True, False) and (False, False)
				// restore the employee choice, and (True, True) only disables Next.
				if (employeeAnswer == "False" && contractorAnswer == "True")
				{
					_radioSelection.SelectedIndex = 1;
					ToggleContractorDropdownSection(true);
					CheckIfNextButtonShouldBeEnabled();
				}
				else if (employeeAnswer == "True" && contractorAnswer == "False")
				{
					FillWithSelectedEmployee();
				}
				else if (employeeAnswer == "False" && contractorAnswer == "False")
				{
					FillWithSelectedEmployee();
				}
				else
				{
					NavPage.SetNextButtonEnabled(setEnabled: false);
				}
				WorkTypeRm workTypeRm = null;
				if (contractorAnswer == "True")
				{
					string injuryWorkTypeName;
					// The work type is found by matching the stored name at key 9 against
					// WorkTypeList; with no match the button falls back to the "select work type"
					// text.
					if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[9], out injuryWorkTypeName) && !string.IsNullOrWhiteSpace(injuryWorkTypeName))
					{
						workTypeRm = ReportData.SharedInstance.WorkTypeList.FirstOrDefault((WorkTypeRm w) => w.Name == injuryWorkTypeName);
						SelectedWorkItem = workTypeRm;
						WorkItemsButton.Text = workTypeRm?.Name ?? LocalizationStrings.SelectWorkType;
					}
				}
				// The work-type button stays visible only for a contractor answer whose selected
				// contractor name contains the "add new" text.
				WorkItemsButton.IsVisible = (contractorAnswer == "True" && SelectedContractor != null && SelectedContractor.Name.Contains(LocalizationStrings.AddNew));
				CheckIfNextButtonShouldBeEnabled();
			}
			catch
			{
			}
		}

		private void FillWithSelectedEmployee()
		{
			_radioSelection.SelectedIndex = 0;
			CreateLayout();
			// The current user's ID is the default employee; a stored ID at key 4 replaces it, and
			// a non-numeric value throws into RetrieveStoredAnswers' catch.
			long usersId = _settings.UsersId;
			if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[4], out var value))
			{
				usersId = long.Parse(value);
			}
			_selectedEmployee = ReportData.SharedInstance.EmployeeList?.FirstOrDefault((EmployeeResponse t) => t.ID == usersId);
			if (_selectedEmployee != null)
			{
				_employeeSelectionButton.Text = _selectedEmployee.FullCombinedName;
				ToggleContractorDropdownSection(false);
			}
			// Runs the employee handler so the picker button shows, the contractor controls hide
			// and the typed contractor values are cleared.
			OnOtherEmployeeSelected();
		}

		public override void CleanUp()
		{
			// Base cleanup is skipped while the employee popup is open; the flag is cleared only
			// once a non-null employee comes back.
			if (!_isShowingSearch)
			{
				base.CleanUp();
			}
		}

		private async Task ShowEmployeePickerAsync()
		{
			_isShowingSearch = true;
			await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees));
			// The handler removes its own subscription after the first "ItemSelected" message, so
			// each opening of the picker takes one selection; a non-employee object leaves
			// _selectedEmployee null.
			MessagingCenter.Subscribe(this, "ItemSelected", delegate(ResponseObject obj)
			{
				_selectedEmployee = (obj as EmployeeResponse);
				if (_selectedEmployee != null)
				{
					_employeeSelectionButton.Text = _selectedEmployee.FullName;
					_isShowingSearch = false;
				}
				MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
				CheckIfNextButtonShouldBeEnabled();
			});
		}

		private void OnOtherEmployeeSelected()
		{
			// Both radio handlers set key 0 to "False" before showing their own branch.
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], "False");
			ToggleContractorDropdownSection(false);
			_employeeSelectionButton.IsVisible = true;
			WorkItemsButton.IsVisible = false;
			ClearEnteredContractorsValues();
			CheckIfNextButtonShouldBeEnabled();
		}

		private void OnContractorSelected()
		{
			ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], "False");
			ToggleContractorDropdownSection(true);
			_employeeSelectionButton.IsVisible = false;
			CheckIfNextButtonShouldBeEnabled();
		}

		private void OnViewFocus(object sender, EventArgs e)
		{
			CurrentFocusView = (sender as View);
		}

		private void OtherPersonNamePicker_SelectedIndexChanged(object sender, EventArgs e)
		{
			CheckIfNextButtonShouldBeEnabled();
		}

		protected override async void CheckIfNextButtonShouldBeEnabled()
		{
			// Being async void, callers do not wait for this; after a 100 ms pause Next is
			// disabled, and the branches below turn it back on.
			await Task.Delay(100);
			NavPage?.SetNextButtonEnabled(setEnabled: false);
			if (_radioSelection.SelectedIndex == 0)
			{
				NavPage?.SetNextButtonEnabled(setEnabled: _selectedEmployee != null);
			}
			else if (_radioSelection.SelectedIndex == 1)
			{
				// A new contractor needs a name, a person involved, a work type and a valid phone
				// number; a known contractor needs only a person and a valid phone number.
				if (SelectedContractor != null && SelectedContractor.Name.Contains(LocalizationStrings.AddNew) && !string.IsNullOrWhiteSpace(ContractorNameEntry.Text) && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text) && SelectedWorkItem != null && IsValidPhoneNumber)
				{
					NavPage?.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(ContractorNameEntry.Text));
				}
				else if (SelectedContractor != NewContractorItem)
				{
					bool isEnabled = SelectedContractor != null && IsValidPhoneNumber && !string.IsNullOrWhiteSpace(PersonInvolvedEntry.Text);
					NavPage?.SetNextButtonEnabled(isEnabled);
				}
			}
			else if (_radioSelection.SelectedIndex != -1)
			{
				NavPage?.SetNextButtonEnabled(setEnabled: true);
			}
			else
			{
				NavPage?.SetNextButtonEnabled(setEnabled: false);
			}
		}
	}
}
