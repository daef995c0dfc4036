/*
 * Code-behind for the audit form page. It gives the question list one template per question type,
 * with the photo-list cell built from the list's XAML template. On appearing, it publishes the
 * form and its view model to shared user state and starts a one-second autosave timer; on
 * disappearing, it stops that timer and, on Android only, clears the shared state. On iOS, it
 * listens for a message that forces the native table to redraw, and a header tap collapses or
 * expands the info header.
 */
using System; 
using SafetyProduct.Helpers;
using SafetyProduct.Helpers.TemplateSelectors;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.ViewModels;
using SafetyProduct.Views.UserSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Ioc;

namespace SafetyProduct.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AuditPage : ContentPage
	{ 
		/// <summary>
		/// The message name must match the string the sender uses, or the iOS table refresh never
		/// fires.
		/// </summary>
		const string ChangedPersoneCollectionMessage = "ChangedPersoneCollection";

		ICurrentUserState _currentUserState;

		bool _isExpandedHeaderView = true;
		uint _animationSpeed = 200; 

		AuditViewModel _vm;
		/// <summary>
		/// Counts OnAppearing and OnDisappearing calls, so a timer started by an earlier
		/// OnAppearing can tell it is stale and stop.
		/// </summary>
		int _timerGeneration;
		public AuditPage()
		{
			InitializeComponent();
			InitQuestionTemplates();
		}

		public AuditPage(AuditViewModel vm)
		{
			_isExpandedHeaderView = true;
			_animationSpeed = 200;
			InitializeComponent();
			InitQuestionTemplates();
			BindingContext = _vm = vm;

			// Only the constructor that takes a view model resolves the user state from the app
			// container; OnAppearing and the timer depend on it.
			if (_currentUserState == null)
			{
				_currentUserState = (Application.Current as App).Container.Resolve<ICurrentUserState>();
			}

			if (Device.RuntimePlatform == Device.Android)
			{
				AuditQuestionListView.Effects.Add(Effect.Resolve("SafetyProduct.FocusEffect")); 
			}

			if (Device.RuntimePlatform == Device.iOS)
			{
				// Unsubscribing first keeps this page from being registered twice for the same
				// message.
				Unsubscribe();
				Subscribe();
			}
		}

		void Subscribe()
		{
			MessagingCenter.Subscribe<object>(this, ChangedPersoneCollectionMessage, (obj) =>
			{
				AuditQuestionListView.ForceNativeTableUpdate();
			});
		}

		void InitQuestionTemplates()
		{
			InitSelectAllTemplate();
			AdjustSearchContactBar();
			ClosePopupsAndLoadCountries();
			BindableLayout.SetItemTemplate(assetAttributesLayout, CreateAssetAttributeTemplate());
			BindableLayout.SetItemTemplate(approverCommentsLayout, CreateApproverCommentTemplate());
			// Several cell templates share this array, which holds the page.
			var parents = new object[] { this };
			AuditQuestionListView.GroupHeaderTemplate = CreateGroupHeaderTemplate();
			// The object initializer runs before the assignment, so PhotoListtDataTemplate
			// receives the list's earlier ItemTemplate, the one declared in XAML.
			AuditQuestionListView.ItemTemplate = new AuditionQuestionTemplateSelector
			{
				ChoosingDataTemplate = new DataTemplate(CreateAuditQuestionCell),
				SelectAllDataTemplate = BindableLayout.GetItemTemplate(myItemsContainer),
				TextDataTemplate = new DataTemplate(new dc { parentValues = parents }.LoadDataTemplate),
				CheckDataTemplate = CreateCheckboxOtherTemplate(),
				DigitsDataTemplate = new DataTemplate(LoadDecimalQuestionCell),
				SubSectionHeaderDataTemplate = CreateSubSectionHeaderTemplate(),
				PercentageDigitsDataTemplate = CreatePercentQuestionTemplate(),
				IntegerDataTemplate = new DataTemplate(CreateIntegerQuestionCell),
				YesNoDataTemplate = new DataTemplate(CreateQuestionCell),
				SelectAllYesNoDataTemplate = new DataTemplate(new dr().LoadDataTemplate),
				WebViewDataTemplate = CreateReadDetailsTemplate(),
				YesNoWithAdditionalTextDataTemplate = new DataTemplate(CreateQuestionCell),
				HeaderYesNoWithAdditionalTextDataTemplate = standardButtonsTemplate,
				PersonnelAssignmentDataTemplate = CreatePersonnelAssignmentTemplate(),
				SignatureDataTemplate = new DataTemplate(CreateSignatureQuestionCell),
				MultyEmployeeListDataTemplate = new DataTemplate(new dw { parentValues = parents, root = this }.LoadDataTemplate),
				PhotoListtDataTemplate = CreatePhotoListTemplate(AuditQuestionListView.ItemTemplate),
				OneToFiveDataTemplate = new DataTemplate(CreateOneToFiveScoreCell),
				ContractorCompletionStatusDataTemplate = new DataTemplate(new ContractorsCellTemplate { parentValues = parents, root = this }.LoadDataTemplate),
				DateDataTemplate = new DataTemplate(new AuditQuestionTemplate().LoadDataTemplate),
				TimeDataTemplate = CreateTimeQuestionTemplate(),
				PhoneDataTemplate = CreatePhoneQuestionTemplate(),
				MaskedEntryDataTemplate = new DataTemplate(new dd { parentValues = parents }.LoadDataTemplate),
				MultiAssetSelectionDataTemplate = CreateMultiAssetSelectionTemplate()
			};
		}

		// the photo-list cell of the XAML, its photos shown with the photo-task template of AuditPage.AuditImageTemplate.xaml.cs
		DataTemplate CreatePhotoListTemplate(DataTemplate xamlCell) => new DataTemplate(() =>
		{
			// CreateContent builds a new cell for each row, so every row gets its own photo
			// layout.
			var cell = (ViewCell)xamlCell.CreateContent();
			BindableLayout.SetItemTemplate(cell.View, CreateAuditImageTemplate());
			return cell;
		});

		void RecalculateVisibilityFor(int row, bool animated) => ScrollToCategory(row, animated);

		void Unsubscribe()
		{
			MessagingCenter.Unsubscribe<object>(this, ChangedPersoneCollectionMessage);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			ReportData.SharedInstance.IsUserWorkingOnAuditPage = true;

			// The timer and other code read the current form from this shared state, not from the
			// page.
			_currentUserState.CurrentAuditForm = _vm.AuditForm;
			_currentUserState.CurrentAuditFormViewModel = _vm;

			// For example, the first appearance captures 1; OnDisappearing raises the counter to
			// 2, so the next tick compares 1 with 2, returns false without calling OnTimerTick,
			// and Device.StartTimer stops. A later appearance starts a fresh timer with 3.
			var generation = ++_timerGeneration;
			Device.StartTimer(new TimeSpan(0, 0, 1), () => generation == _timerGeneration && OnTimerTick());

			// The view model calls this to scroll the list to a category; it is reset to null when
			// the page disappears.
			_vm.ShowCurrentCategoryItems = (delta, atribute) =>
			  {
				  RecalculateVisibilityFor(delta, atribute);
			  };
		}

		bool OnTimerTick()
		{
			if (_currentUserState.CurrentAuditForm != null)
			{
				// The save is not awaited, so a tick does not wait for the save to finish.
				_currentUserState.CurrentAuditFormViewModel?.SaveLocalFormStateAsync();

				return true; //True is continue to repeat
			}
			else
			{
				// Once no form is current, the saved audit is cleared and the timer ends.
				_currentUserState.ClearSavedAudit();
				return false; //False is stop repeating
			}
		}

		void OnSaveFormCurrentState(object sender,
				  System.Timers.ElapsedEventArgs e)
		{
			if (_currentUserState.CurrentAuditForm != null)
			{
				_currentUserState.CurrentAuditFormViewModel?.SaveLocalFormStateAsync(); 
			}
		}  
 
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// A cleared binding context resets the facility selection in shared report data.
			if (BindingContext is null)
			{
				ReportData.SharedInstance.SelectedFacilityId = default;
				ReportData.SharedInstance.FacilitiesLocationId = default;
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			ReportData.SharedInstance.IsUserWorkingOnAuditPage = false;
			_timerGeneration++;

			// The cleanup is queued on the main thread, so it runs after OnDisappearing returns.
			Device.BeginInvokeOnMainThread(() =>
			{
				_vm.ShowCurrentCategoryItems = null;

				if (Device.RuntimePlatform == Device.Android)
				{
					_currentUserState.ClearSavedAudit();

					_currentUserState.CurrentAuditForm = null;
					_currentUserState.CurrentAuditFormViewModel = null;
				}
			});
		}

		async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Setting SelectedItem to null below raises this event again with null, and this type
			// check makes that second call do nothing.
			if (e.SelectedItem is AuditQuestionViewModel)
			{
				AuditQuestionViewModel itemSelected = (AuditQuestionViewModel)e.SelectedItem;

				await TaskExecuteHelper.RunIsBusyTaskAsync(async () =>
				{
					await itemSelected.ShowFailedIfAvailableAsync();
				}); 

				((ListView)sender).SelectedItem = null;
			}
		}
	   
		void Entry_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			Entry _entry = sender as Entry; 
			// Moves focus back to the entry after every text change.
			_entry.Focus();
		}

		void InfoHeaderGrid_Clicked(object sender, EventArgs e)
		{
			// Starts as true, so the first tap collapses the header and turns the arrow 180
			// degrees over 200 ms; the next tap turns it back to 0.
			_isExpandedHeaderView = !_isExpandedHeaderView; 
			mainHeaderStack.IsVisible = _isExpandedHeaderView;

			if (!_isExpandedHeaderView)
			{
				DownArrowImage.RotateTo(180, _animationSpeed);
			}
			else
			{
				DownArrowImage.RotateTo(0, _animationSpeed);
			}
		}
	}
}
