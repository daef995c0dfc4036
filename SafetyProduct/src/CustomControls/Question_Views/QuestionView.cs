/*
 * Provides the abstract base for the question screens of a report and a factory that picks the
 * concrete screen for each question type. The constructor takes the current user state from the
 * app's Prism container and fills the report type's name into the question text. It then builds an
 * empty vertical layout that subclasses fill. OnAppearing loads the stored report state into the
 * shared ReportData instance, and OnDisappearing saves that shared data back, so statement data
 * moves between screens through that singleton. RetrieveStoredAnswers needs NavPage to be set
 * before it runs.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Ioc;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.CustomControls.QuestionViews;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Views.UserSettings;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public abstract class QuestionView : ContentView
    {
        /// <summary>
        /// Resolved lazily from the app container, and stays null when Application.Current is not
        /// an App instance.
        /// </summary>
        ICurrentUserState _currentUserState;

        public QuestionNavigationPage NavPage { set; get; }

        /// <summary>
        /// Each access asks DependencyService again, so nothing is cached. The same holds for the
        /// other DependencyService-backed properties below.
        /// </summary>
        protected IDeviceInfoLegacy DeviceInfoLegacy => DependencyService.Get<IDeviceInfoLegacy>();

        protected IUserDialogs GetUserDialogInstance { get { return UserDialogs.Instance; } }

        /// <summary>
        /// Set only by the question constructor, so it stays null when a view is built with the
        /// parameterless constructor.
        /// </summary>
        protected QuestionObject DisplayedQuestion;

        protected StackLayout contentLayout;

        protected Label questionLabel;

        protected IKeyboardNotifications KeyboardNotifications => DependencyService.Get<IKeyboardNotifications>();

        protected IFileHandler FileHandler => DependencyService.Get<IFileHandler>();

        protected ISoundHelper SoundHelper => DependencyService.Get<ISoundHelper>();

        /// <summary>
        /// Question text after the report-type placeholder has been filled in.
        /// RetrieveStoredAnswers shows this value, not the raw QuestionText.
        /// </summary>
        protected string _questionText;

        /// <summary>
        /// Subclasses implement answer collection and teardown. Their behaviour is defined only in
        /// the derived views.
        /// </summary>
        public abstract Task GetUserAnswer();

        public abstract void CleanUp();

        /// <summary>
        /// With the default empty title, the loading overlay appears without a caption.
        /// </summary>
        protected void ShowWaitDialog(string title = "")
        {
            UserDialogs.Instance.ShowLoading(title);
        }

        protected void DismissWaitDialog()
        {
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Only resolves the user state. It creates no layout and sets no Content, so a subclass
        /// using this constructor must build its own UI.
        /// </summary>
        public QuestionView()
        {
            if(_currentUserState == null)
            {
                _currentUserState = (Application.Current as App)?.Container.Resolve<ICurrentUserState>();
            }
        }

        /// <summary>
        /// question must not be null, because its QuestionText is read without a check.
        /// </summary>
        public QuestionView(QuestionObject question)
        {
            if(_currentUserState == null)
            {
                _currentUserState = (Application.Current as App)?.Container.Resolve<ICurrentUserState>();
            }

            DisplayedQuestion = question;
            _questionText = question.QuestionText;

            // Fills the placeholder from the shared report type. For example, a text with "{0}"
            // becomes the text with LocalizationStrings.Incident in its place when the report is
            // an Incident. Every occurrence is replaced, and any other report type leaves "{0}" in
            // the text.
            switch (ReportData.SharedInstance.CurrentReportType)
            {
                case ReportTypeEnumeration.CloseCall:

                _questionText = _questionText.Replace("{0}", LocalizationStrings.CloseCall);

                break;

                case ReportTypeEnumeration.Incident:
                _questionText = _questionText.Replace("{0}", LocalizationStrings.Incident);

                break;
            }

            // Subclasses add their controls to this layout. StartAndExpand keeps the controls at
            // the top, with 10 units between them.
            contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10
            };
            // The background comes from a colour looked up by key through App.LookupColor.
            BackgroundColor = App.LookupColor("backgroundQuestionBodyColor");
            Content = contentLayout;
        }

        /// <summary>
        /// Resolves the user state again in case it was still null, then copies any stored report
        /// state into the shared statement data. When no state is stored, the shared data keeps its
        /// current value.
        /// </summary>
        public virtual void OnAppearing()
        {
            if (_currentUserState == null)
            {
                _currentUserState = (Application.Current as App)?.Container.Resolve<ICurrentUserState>();
            }

            if (_currentUserState.CurrentReportState != null)
            {
                ReportData.SharedInstance.CurrentStatementData = _currentUserState.CurrentReportState;
            }
        }

        /// <summary>
        /// Saves the shared statement data together with the report type, stored as its integer
        /// enum value. This is the counterpart of OnAppearing, so changes a screen made to the
        /// shared data are saved when it leaves.
        /// </summary>
        public virtual void OnDisappearing()
        {
            _currentUserState.SaveCurrentReport(
                ReportData.SharedInstance.CurrentStatementData,
                (int)ReportData.SharedInstance.CurrentReportType);
        }

        /// <summary>
        /// NavPage must be assigned first, or this throws. It puts the placeholder-filled text into
        /// the navigation page's question header.
        /// </summary>
        public virtual void RetrieveStoredAnswers()
        {
            NavPage.SetQuestionText(_questionText);
        }

        /// <summary>
        /// Maps each QuestionType to its view by the case label; the view class names don't always
        /// match the type names. For example, InjuredPerson gives
        /// InjuredPersonWithoutSELFQuestionView, while InjuredDamagePerson gives
        /// InjuredPersonQuestionView. When editing the mapping, follow the case labels, not the
        /// names.
        /// </summary>
        public static QuestionView CreateQuestionView(QuestionObject question)
        {
            switch (question.QType)
            {
                case QuestionType.SingleAnswer:
                    return new SingleSelectionQuestionView(question);
                case QuestionType.AllThatApply:
                    return new MultipleSelectionQuestionView(question);
                case QuestionType.Description:
                    return new DescriptionQuestionView(question);
                case QuestionType.YesNo:
                    return new YesNoQuestionView(question);
                case QuestionType.Date:
                    return new DateTimeQuestionView(question);
                case QuestionType.Location:
                    return new LocationQuestionView(question);
                case QuestionType.Photos:
                    return new PhotosQuestionView(question);
                case QuestionType.InjuredPerson:
                    return new InjuredPersonWithoutSELFQuestionView(question);
                case QuestionType.InjuredDamagePerson:
                    return new InjuredPersonQuestionView(question);
                case QuestionType.AllThatApplyWithText:
                    return new MultipleSelectionWithTextQuestionView(question);
                case QuestionType.OpenAnswer:
                    return new OpenAnswerQuestionView(question);
                case QuestionType.InjurySelection:
                    return new InjuryLocationQuestionView(question);
                case QuestionType.InjuryTorsoLocationQuestion:
                    return new InjuryLocationTorsoQuestionView(question);
                case QuestionType.InjuryLowerBodyLocationQuestion:
                    return new InjuryLocationLowerBodyQuestionView(question);
                case QuestionType.ImprovementIdeas:
                    return new ImproveWorkQuestionView(question);
                case QuestionType.AllThatApplyWithNone:
                    return new MultipleSelectionWithNoneQuestionView(question);
                case QuestionType.TypeSelection:
                    return new TypeSelectionQuestionView(question);
                case QuestionType.MultiSelectContractorDropdown:
                    return new MultiSelectContractorDropdownQuestionView(question);
                case QuestionType.DamagedPersonSingleSelectContractorDropdown:
                    return new SingleSelectContractorDropdownQuestionView(question);
                case QuestionType.AmountEntryQuestion:
                    return new AmountEntryQuestionView(question);
                case QuestionType.AmountWithDimensionsOptionQuestion:
                    return new MaterialAmountWithDimensionsOptionQuestionView(question);
                case QuestionType.MultipleEntryQuestion:
                    return new MultipleEntryQuestionView(question);
                case QuestionType.VehiclePickerQuestion:
                    return new VehiclePickerQuestionView(question);
                case QuestionType.SelfAnotherEmployeeThirdPartyContractorPersonPickerQuestion:
                    return new SelfAnotherEmployeeThirdPartyContractorPersonPickerQuestionView(question);
                case QuestionType.SinglePhotoPickerWithOptionalDescription:
                    return new SinglePhotoPickerWithOptionalDescriptionQuestionView(question);
                case QuestionType.MotorVehicleCycleQuestion:
                    return new MotorVehicleCycleQuestionView(question);
                case QuestionType.YesNoWithAdditionalTextQuestions:
                    return new YesNoWithAdditionalTextQuestionView(question);
                case QuestionType.TrailerPickerQuestion:
                    return new TrailerPickerQuestionView(question);
                case QuestionType.YesNoWithPhotoQuestion:
                    return new YeNoPhotosQuestionView(question);
                case QuestionType.YesNoListViewEmployeeWitnessQuestion:
                    return new YesNoListViewEmployeeWitnessQuestionView(question);
                case QuestionType.NoDamageSinglePhotoPickerWithOptionalDescription:
                    return new NoDamageSinglePhotoPickerWithOptionalDescriptioQuestionView(question);
                case QuestionType.TrailerPhotos:
                    return new TrailerFotosQuestionView(question);
                case QuestionType.ObservationTagsQuestion:
                    return new ObservationTagsQuestionView(question);
                case QuestionType.SpecificContractorInvolvedQuestion:
                    return new SpecificContractorInvolvedQuestionView(question);
                case QuestionType.YesNoCorrectiveActionsQuestion:
                    return new YesNoSegmentWithTextQuestionView(question);
                case QuestionType.PreventativePhotoQuestion:
                    return new PreventativePhotoQuestionView(question);
                case QuestionType.StructuralAssetsQuestion:
                    return new StructuralAssetsQuestionView(question);
                case QuestionType.PropertyDamageCompanyPhirdParty:
                    return new PropertyDamageCompanyPhirdPartyView(question);
                case QuestionType.PropertyDamagedAssets:
                    return new PropertyDamagedAssetsView(question);
                case QuestionType.SIFTypesQuestion:
                    return new SIFTypesQuestionView(question);
                case QuestionType.InfinityAmountCheckBox:
                    return new InfinityCheckboxQuestionView(question);
                // Any QuestionType without a case falls back to a plain yes/no view instead of
                // failing.
                default:
                    return new YesNoQuestionView(question);
            }
        }

        /// <summary>
        /// Looks the key up in the shared statement answers. If the key is missing, TryGetValue
        /// leaves value null, so the control's text is cleared. Only Entry and
        /// ChooseCountryWithPhoneNumberControl are filled; any other view passes through unchanged.
        /// </summary>
        protected void SetEntryValue(string key, View entry)
        {
            string value;
            ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(key, out value);
            if (entry is Entry)
            {
                (entry as Entry).Text = value;
            }
            else if (entry is ChooseCountryWithPhoneNumberControl)
            {
                (entry as ChooseCountryWithPhoneNumberControl).Text = value;
            }
        }
    }
}
