/*
 * Walks the user through a report's questions one screen at a time and ends on a summary screen,
 * from which the report is submitted or saved as a draft. ReportData.SharedInstance decides which
 * question comes next or before, and whether review mode is on. The page keeps the rest of the
 * navigation state in shownQuestion, ShownQuestionView, _pageType and _canGoBack. Next taps and
 * left swipes go through OnNextClickedAsync, and right swipes go through OnPreviousPressedAsync;
 * both read the current view's answers before moving. Each move slides a new view in with
 * AnimatePageTransition, and a small cache keeps the views near the current question ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Custom_Rendered;
using SafetyProduct.Data.Offline_Queue;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Views.UserSettings;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Contracts;
using Prism.Ioc;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.Services.Draft;
using SafetyProduct.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Button = Xamarin.Forms.Button;
using Color = Xamarin.Forms.Color;
using Slider = Xamarin.Forms.Slider;

namespace SafetyProduct.Pages
{
    public class QuestionNavigationPage : SwipeGesturePage
    {
        /// <summary>
        /// Resolved once in the constructor, from the app's Prism container or from Xamarin's
        /// DependencyService.
        /// </summary>
        readonly IKeyboardService _keyboardService;
        readonly ICurrentUserState _currentUserState;
        readonly IDraftService _draftService;
        readonly ITplPopupNavigation _popupService;

        Button _hamburgerButton;
        /// <summary>
        /// Selects what Next does: QuestionPage advances, LastPage shows the summary, and
        /// SummaryPage submits the report.
        /// </summary>
        ECurrentPageType _pageType = ECurrentPageType.QuestionPage;
        Layout<View> _navigationBar;
        Layout<View> _emergencyHeaderView;
        Layout<View> _fullContentView;
        Layout<View> _displayAreaContent;
        ScrollView _displayArea;
        HamburgerMenuView _hamburgerMenuView;
        /// <summary>
        /// True while the side menu is slid in. Swipes are unsubscribed during that time, and Next
        /// or Previous closes the menu before doing anything else.
        /// </summary>
        bool _showingHamburgerMenu = false;

        /// <summary>
        /// The question model that matches ShownQuestionView. On the summary screen it still holds
        /// the last question, and Previous returns to that question.
        /// </summary>
        public QuestionObject shownQuestion;
        public ContentView ShownQuestionView { get; set; }

        /// <summary>
        /// While set, OnDisappearing keeps the back-button action and the current view intact.
        /// Leaving the page for a camera or picker therefore does not tear the view down.
        /// </summary>
        public bool IsTakingOrSelectingImage { get; set; }

        /// <summary>
        /// Gates OnPreviousPressedAsync. It is refreshed from DoesPreviousQuestionExist or
        /// PreviousQuestionExists on each move, and forced true on the summary screen.
        /// </summary>
        bool _canGoBack = false;

        Button _nextButton;
        Label _questionLabel;
        StackLayout _questionTextLayout;
        Xamarin.Forms.Frame _saveAsDraftButton;

        /// <summary>
        /// Read once in Init as the header's HeightRequest, and RedrawLayout stacks the display
        /// area below that height. Changing it after Init does not resize anything.
        /// </summary>
        public double QuestionLabelHeight { get; set; } = 100;

        /// <summary>
        /// Resolved from the container on every access rather than stored.
        /// </summary>
        IBackButton BackButton => (Application.Current as App).Container.Resolve<IBackButton>();
        IDeviceInfoLegacy DeviceInfoLegacy => DependencyService.Get<IDeviceInfoLegacy>();

        /// <summary>
        /// Question views keyed by question id and reused by CreateQuestionView. After each
        /// CacheQuestions call it holds at most five entries: the current question plus up to two
        /// on each side.
        /// </summary>
        Dictionary<QuestionID, QuestionView> _cachedQuestionViews = new Dictionary< QuestionID, QuestionView >();

        public QuestionNavigationPage(QuestionObject firstQuestion) : base()
        {
            if (_currentUserState == null)
            {
                _currentUserState = (Application.Current as App).Container.Resolve<ICurrentUserState>(); 
            }

            if (_keyboardService == null)
            {
                _keyboardService = DependencyService.Get<IKeyboardService>();
            }

            if (_draftService == null)
            {
               _draftService = (Application.Current as App).Container.Resolve<IDraftService>();
            }

            if (_popupService == null)
            {
                _popupService = (Application.Current as App).Container.Resolve<ITplPopupNavigation>();
            }

            // Going through the cached factory puts the first view in _cachedQuestionViews, so the
            // CacheQuestions call below keeps it rather than cleaning it up.
            QuestionView firstQuestionView = CreateQuestionView(firstQuestion);

            ShownQuestionView = firstQuestionView;
            shownQuestion = firstQuestion;
            CacheQuestions(firstQuestion);

            ((QuestionView)ShownQuestionView).NavPage = this;
            // Init must run after ShownQuestionView is set, because RedrawLayout places that view
            // in the display area. The view's stored answers are loaded only after the layout
            // exists.
            Init();

            ((QuestionView)ShownQuestionView).RetrieveStoredAnswers();
        }

        /// <summary>
        /// Changes only the button label; _pageType is untouched, so what Next actually does still
        /// depends on the mode and page type. Passing true also switches the shared report into
        /// review mode.
        /// </summary>
        public void SetDynamicNextOrSummaryPage (bool isNextPage)
        {
            if (isNextPage)
            {
                ReportData.SharedInstance.ReviewMode = true;
                _nextButton.Text = LocalizationStrings.Next;
            }
            else
            {
                _nextButton.Text = LocalizationStrings.Summary;
            }
        }

        /// <summary>
        /// Starts the Next handler without awaiting it, so this returns before the answer is read
        /// or the transition finishes.
        /// </summary>
        public void TapNextButtonProgrammatically ()
        {
            OnNextClickedAsync();
        }

        public void SetNextButtonEnabled(bool setEnabled)
        {
            _nextButton.IsEnabled = setEnabled;
        }

        /// <summary>
        /// A null or empty text hides the label and leaves its previous text in place. Any other
        /// text shows the label with that text.
        /// </summary>
        public void SetQuestionText (string questionText)
        {
            _questionLabel.IsVisible = true;

            if (!string.IsNullOrEmpty(questionText))
            {
                _questionLabel.Text = questionText;         
            }
            else
            {
                _questionLabel.IsVisible = false;
            }
        }

        /// <summary>
        /// qIndex is a position in AllQuestions. The view is built fresh rather than taken from the
        /// cache, and it slides in from the left. Review mode is switched on, so later Next presses
        /// walk the review queue.
        /// </summary>
        public void JumpToQuestionFromSummary(int qIndex)
        {
            ReportData.SharedInstance.ReviewMode = true;
            QuestionObject target = ReportData.SharedInstance.AllQuestions[qIndex];
            QuestionView custom = QuestionView.CreateQuestionView(target);
            custom.NavPage = this;
            custom.RetrieveStoredAnswers();

            _nextButton.Text = LocalizationStrings.Next;
            _pageType = ECurrentPageType.QuestionPage;
            shownQuestion = target;
            bool doesPrevQuestionExist = ReportData.SharedInstance.PreviousQuestionExists(qIndex);
            bool doesNextQuestionExist = ReportData.SharedInstance.NextQuestionExists(qIndex);
            _canGoBack = doesPrevQuestionExist;

            _nextButton.IsVisible = true;
            // Label and page type follow whether a later question exists. For example, jumping to
            // the final question gives a Summary label and LastPage, so the next plain advance
            // shows the summary.
            _nextButton.Text = doesNextQuestionExist ? LocalizationStrings.Next : LocalizationStrings.Summary;
            _pageType = doesNextQuestionExist ? ECurrentPageType.QuestionPage : ECurrentPageType.LastPage;

            AnimatePageTransition(EPageTransitionDirection.PagePrevious, custom);
        }

        /// <summary>
        /// Looks the question up by id and builds a fresh view that slides in from the right.
        /// Because reviewMode defaults to false, calls without the flag take the report out of
        /// review mode.
        /// </summary>
        public void JumpToQuestion(QuestionID questionId, bool reviewMode = false)
        {
            ReportData.SharedInstance.ReviewMode = reviewMode;
            QuestionObject target = ReportData.SharedInstance.AllQuestions.FirstOrDefault(q => q.QId == questionId);
            int targetIndex = ReportData.SharedInstance.AllQuestions.IndexOf(target);

            QuestionView custom = QuestionView.CreateQuestionView(target);
            custom.NavPage = this;
            custom.RetrieveStoredAnswers();

            _nextButton.Text = LocalizationStrings.Next;
            _pageType = ECurrentPageType.QuestionPage;
            shownQuestion = target;
            bool doesPrevQuestionExist = ReportData.SharedInstance.PreviousQuestionExists(targetIndex);
            bool doesNextQuestionExist = ReportData.SharedInstance.NextQuestionExists(targetIndex);
            _canGoBack = doesPrevQuestionExist;

            _nextButton.IsVisible = true;
            _nextButton.Text = doesNextQuestionExist ? LocalizationStrings.Next : LocalizationStrings.Summary;
            _pageType = doesNextQuestionExist ? ECurrentPageType.QuestionPage : ECurrentPageType.LastPage;

            AnimatePageTransition(EPageTransitionDirection.PageNext, custom);
        }

        /// <summary>
        /// Forwards to the side menu so the incognito toggle there is turned off.
        /// </summary>
        public void DisableIncognitoMode()
        {
            _hamburgerMenuView.DisableIncognitoMode();
        }

        #region Overrides
        /// <summary>
        /// Installs the hardware back-button action while the page is visible. The action dismisses
        /// any popup and asks the user to confirm; on yes it clears the saved report state and
        /// closes this modal page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            BackButton.SetBackButtonAction(async () =>
            {
                _popupService?.DismissPopupAnywayAsync();
                var closeConfirmed = await DisplayAlert(LocalizationStrings.CloseReport, LocalizationStrings.CloseReportDescription, LocalizationStrings.Yes, LocalizationStrings.No);

                if (closeConfirmed)
                {
                    _currentUserState.ClearCurrentReportState();
                    await Navigation.PopModalAsync();
                }
            });
                
            
        }
        /// <summary>
        /// The early return keeps the back-button action and current view alive while an image is
        /// being taken or picked. Otherwise the action is removed and the shown question view is
        /// cleaned up.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (IsTakingOrSelectingImage)
            {
                return;
            }

            BackButton.SetBackButtonAction(null);

            CleanUpView(ShownQuestionView);
        }
        #endregion

        #region Private
        /// <summary>
        /// Removing the handlers before adding them in Init means a second call does not leave
        /// duplicate subscriptions. The menu toggle pairs this with SubscribeOnSwipe.
        /// </summary>
        void UnsubscribeOnSwipe()
        {
            SwipeLeft -= OnNextClickedAsync;
            SwipeRight -= OnPreviousPressedAsync;
        }

        void SubscribeOnSwipe()
        {
            SwipeLeft += OnNextClickedAsync;
            SwipeRight += OnPreviousPressedAsync;
        }

        /// <summary>
        /// Returns the Y position of the hamburger button inside the navigation bar: 50 on iPhone
        /// X, 25 on other iOS devices, and 12 elsewhere.
        /// </summary>
        int GetYForTheHeader()
        {
            int negativeY = 0;

            if (Helper.IsiPhoneX)
            {
                negativeY = 50;
            }
            else if (Helper.IsIOS)
            {
                negativeY = 25;
            }
            else
            {
                negativeY = 12; // Since we are no longer using Icons in our Navigation, it is safe to pull this icon up by a bit
            }

            return negativeY;
        }

        /// <summary>
        /// Builds every piece of the page chrome and then places it with RedrawLayout. The
        /// navigation bar must exist first, because the hamburger button copies its background
        /// colour and the menu height subtracts its HeightRequest.
        /// </summary>
        void Init()
        {
            UnsubscribeOnSwipe();
            SubscribeOnSwipe();

            CreateNavigationBar();

            // Hamburger button
            _hamburgerButton = new Button { ImageSource = "hamburger_inactive.png", WidthRequest = 40, HeightRequest = 40, BackgroundColor = _navigationBar.BackgroundColor };
            _hamburgerButton.Clicked += OnHamburgerButtonClicked;

            int negativeY = GetYForTheHeader();

            AbsoluteLayout.SetLayoutBounds(_hamburgerButton, new Rectangle(0, negativeY, 40, 40));
            _navigationBar.Children.Add(_hamburgerButton);

            // Next button
            _nextButton = new Button { Text = LocalizationStrings.Next };
            _nextButton.TextColor = Colors.DefaultButtonTextColor;
            _nextButton.FontSize = 18;
            _nextButton.BackgroundColor = Colors.DefaultButtonBGColor;
            _nextButton.Margin = new Thickness(20, 0, 20, 20);
            _nextButton.HeightRequest = 45;
            _nextButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            _nextButton.VerticalOptions = LayoutOptions.EndAndExpand;
            _nextButton.CornerRadius = 8;
            // The command awaits the same handler that swipes use, so taps and swipes share the
            // enabled and visible checks.
            _nextButton.Command = new Command(async () => await OnNextClickedAsync());

            _questionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0),
                TextColor = App.LookupColor("BlueTextColor"),
                FontSize = 16.5,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            _questionTextLayout = new StackLayout
            {
                BackgroundColor = App.LookupColor("backgroundQuestionHeaderColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = QuestionLabelHeight,
                Children = { _questionLabel }
            };

            // Back button
            _canGoBack = false;

            // A 20-unit translucent red banner. CreateAndAddEmergencyView places it just below the
            // navigation bar, and its visibility follows EmergencyMode.
            _emergencyHeaderView = new StackLayout
            {
                ClassId = "emergency",
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 20,
                Spacing = 0,
                BackgroundColor = new Color(255, 0, 0, 0.7),
                VerticalOptions = LayoutOptions.Start,
                Children = { new Label { HorizontalTextAlignment = TextAlignment.Center, Text = LocalizationStrings.Emergency_Header, 
                                         TextColor=Color.White, FontFamily = Fonts.BoldFontName ,
                                     
                                         HorizontalOptions = LayoutOptions.Center, VerticalOptions=LayoutOptions.Center} } 
            };

            _fullContentView = new AbsoluteLayout
            {
                BackgroundColor = App.LookupColor("backgroundQuestionBodyColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Gets a bottom padding of 20 only on iOS phones, and no bottom padding elsewhere.
            _displayAreaContent = new StackLayout
            {
                BackgroundColor = App.LookupColor("backgroundQuestionBodyColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Padding = new Thickness(0, 0, 0, (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone) ? 20 : 0)
            };

            _displayArea = new ScrollView
            {
                BackgroundColor = App.LookupColor("backgroundQuestionBodyColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = _displayAreaContent
            };

            // The width is capped at 300. For example, a 375-wide screen gives 300 and a 320-wide
            // screen gives 270. The height fills the screen below the 60- or 90-unit bar.
            _hamburgerMenuView = new HamburgerMenuView { WidthRequest = Math.Min(DeviceInfoLegacy.ScreenSize.Width - 50, 300), HeightRequest = DeviceInfoLegacy.ScreenSize.Height - _navigationBar.HeightRequest, NavPage = this };

            _pageType = ECurrentPageType.QuestionPage;

            // Update Layout
            base.Content = _fullContentView;

            // Assigning Content before RedrawLayout puts the AbsoluteLayout on the page;
            // RedrawLayout then fills it.
            RedrawLayout();
        }

        /// <summary>
        /// Builds a dark bar that is 90 units tall on iPhone X and 60 elsewhere. The Save as draft
        /// pill sits at its right edge.
        /// </summary>
        void CreateNavigationBar()
        {
            int barHeight = Helper.IsiPhoneX ? 90 : 60;

            _navigationBar = new AbsoluteLayout
            {
                Padding = new Thickness(10, 0, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = barHeight,
                BackgroundColor = Colors.DarkBlue
            };

            float spacingLength = 8f;
            StackLayout buttonLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = spacingLength,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = _navigationBar.HeightRequest,
                BackgroundColor = Color.Transparent,
            };

            // A tap anywhere on the frame saves a draft. The vertical margin is 10 on Android and
            // 5 on other platforms.
            _saveAsDraftButton = new Xamarin.Forms.Frame()
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                HasShadow = false,
                HeightRequest = 32,
                BackgroundColor = Colors.DefaultButtonBGColor,
                CornerRadius = 13,
                BorderColor = Color.White,
                Padding = new Thickness(5, 0),
                Margin = Device.RuntimePlatform == "Android" ? new Thickness(5, 10) : new Thickness(5),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        Command = new Command(async () => await SaveAsDraftTappedAsync())
                    }
                },
                Content = new Xamarin.Forms.Label()
                {
                    Text = LocalizationStrings.SaveAsDraft,
                    TextColor = Color.White,
                    FontFamily = Fonts.BoldFontName,
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                }
            };

            buttonLayout.Children.Add(_saveAsDraftButton);

            // The frame has no WidthRequest, so its -1 default acts as AbsoluteLayout.AutoSize and
            // the stack sizes to its content. An X of 1 with XProportional pins the stack to the
            // right edge, and its height is the bar height minus 5.
            Rectangle rectButton1 = new Rectangle(1, 0, _saveAsDraftButton.WidthRequest, _navigationBar.HeightRequest - 5);
            AbsoluteLayout.SetLayoutBounds(buttonLayout, rectButton1);
            AbsoluteLayout.SetLayoutFlags(buttonLayout, AbsoluteLayoutFlags.XProportional);

            _navigationBar.Children.Add(buttonLayout);
        }

        /// <summary>
        /// Maps the three known report types to their localized names; any other type yields an
        /// empty string. The result fills the missing-location message.
        /// </summary>
        string GetReportTypeName()
        {
            string reportType = string.Empty;

            switch (ReportData.SharedInstance.CurrentReportType)
            {
                case ReportTypeEnumeration.Incident:
                    reportType = LocalizationStrings.Incident;
                    break;
                case ReportTypeEnumeration.Observation:
                    reportType = LocalizationStrings.Observation;
                    break;
                case ReportTypeEnumeration.CloseCall:
                    reportType = LocalizationStrings.CloseCall;
                    break;
            }

            return reportType;
        }

        /// <summary>
        /// Reads the shown view's answers first so that validation sees them. The draft is saved
        /// only when validation passes and a network connection exists. On success the returned id
        /// is stored, the report state is cleared and the page closes.
        /// </summary>
        async Task SaveAsDraftTappedAsync()
        {
            if (ShownQuestionView is QuestionView questionView)
            {
                await questionView?.GetUserAnswer();
            }

            if (DraftValidation.Validate().IsValid)
            {
                if (Data.WebServices.WebServices.HasNetworkConnection())
                {
                    IResponseData<object> draftSaveResult;

                    using (UserDialogs.Instance.Loading(LocalizationStrings.SavingLoading))
                    {
                        // The current statement is persisted through the user state before the
                        // draft call.
                        SaveCurrentQuestionsState();
                        // A null CurrentStatementData passes null answers to the draft service.
                        draftSaveResult = await _draftService.SaveAsDraftAsync(ReportData.SharedInstance.CurrentStatementData?.Answers);
                    }

                    // A null result counts as failure, and the alert then shows a null message.
                    if (draftSaveResult?.IsSuccess ?? false)
                    {
                        await UserDialogs.Instance.AlertAsync(LocalizationStrings.SavedSuccesfylly, LocalizationStrings.Success, LocalizationStrings.OK);
                        // If Data is null or not numeric, TryParse leaves reportDraftId at 0, and
                        // 0 is what gets stored.
                        int.TryParse(draftSaveResult.Data?.ToString(), out int reportDraftId);
                        ReportData.SharedInstance.ReportDraftId = reportDraftId;
                        _currentUserState.ClearCurrentReportState();
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        await DisplayAlert(LocalizationStrings.SomethingWentWrong, draftSaveResult?.ErrorMessage, LocalizationStrings.OK);
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(LocalizationStrings.NoInternet, LocalizationStrings.Info, LocalizationStrings.OK);
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(string.Format(LocalizationStrings.PleaseSpecifyALocation, GetReportTypeName()), LocalizationStrings.MissingFields, LocalizationStrings.OK);
            }
        }

        /// <summary>
        /// Persists the current statement with its report type as an int. It then points ReportData
        /// at CurrentReportState, so later edits go to the object the user state holds.
        /// </summary>
        void SaveCurrentQuestionsState()
        {
            _currentUserState.SaveCurrentReport(ReportData.SharedInstance.CurrentStatementData, (int)ReportData.SharedInstance.CurrentReportType);
            ReportData.SharedInstance.CurrentStatementData = _currentUserState.CurrentReportState;
        }

        #region Button Events
        /// <summary>
        /// Closes the menu and keyboard before acting. The button is disabled during a page
        /// animation, so swipes or taps during the transition are ignored.
        /// </summary>
        async Task OnNextClickedAsync()
        {
            if (_showingHamburgerMenu)
            {
                OnHamburgerButtonClicked(_hamburgerButton, null);
            }

            _keyboardService?.DismissKeyboard();

            if (_nextButton.IsEnabled && _nextButton.IsVisible)
            {
                // Review mode follows an edit made from the summary. Each press pops the
                // lowest-Qorder question off ReviewQuestions and shows it, and once the queue is
                // empty it returns to the summary. For example, a queue with Qorder 7 and 3 shows
                // 3 first and leaves 7.
                if (ReportData.SharedInstance.ReviewMode)
                {
                    await ((QuestionView)ShownQuestionView)?.GetUserAnswer();
                    
                    if (ReportData.SharedInstance.ReviewQuestions.Count > 0)
                    {
                        ReportData.SharedInstance.ReviewQuestions = ReportData.SharedInstance.ReviewQuestions.OrderBy(q => q?.Qorder)?.ToList();

                        QuestionObject q = ReportData.SharedInstance.ReviewQuestions[0];
                        ReportData.SharedInstance.ReviewQuestions.RemoveAt(0);

                        shownQuestion = ReportData.SharedInstance.FindQuestion(q.QId);
                        QuestionView custom = QuestionView.CreateQuestionView(shownQuestion);
                        custom.NavPage = this;
                        custom.RetrieveStoredAnswers();

                        // After the citation question, when another vehicle should be added, the
                        // flow goes back to the vehicle question instead. The view built above is
                        // then not shown, and JumpToQuestion ends review mode.
                        if (q.QId == QuestionID.DidThirdPartyReciveACitation)
                        {
                            if (ReportData.SharedInstance.ShouldAddNewMotorVehicle)
                            {
                                ((QuestionView)ShownQuestionView)?.OnDisappearing();
                                JumpToQuestion(QuestionID.WhatVehicleInvolved);
                                return;
                            }
                        }

                        AnimatePageTransition(EPageTransitionDirection.PageNext, custom);
                    }
                    else
                    {
                        if (shownQuestion.QType == QuestionType.MotorVehicleCycleQuestion && ReportData.SharedInstance.ShouldAddNewMotorVehicle)
                        {
                            ((QuestionView)ShownQuestionView)?.OnDisappearing();
                            JumpToQuestion(QuestionID.WhatVehicleInvolved);
                            return;
                        }
                        
                        // Review mode is switched off before the final answer read and the
                        // summary, so later Next presses follow the normal page-type switch.
                        ReportData.SharedInstance.ReviewMode = false;
                        await ((QuestionView)ShownQuestionView)?.GetUserAnswer();
                        ShowSummaryScreen();
                    }
                    return;
                }

                // Outside review mode, a motor-vehicle cycle question loops back to
                // WhatVehicleInvolved for as long as ShouldAddNewMotorVehicle is set. This repeats
                // the vehicle questions for each added vehicle.
                if (shownQuestion.QType == QuestionType.MotorVehicleCycleQuestion && ReportData.SharedInstance.ShouldAddNewMotorVehicle)
                {
                    ((QuestionView)ShownQuestionView)?.OnDisappearing();
                    JumpToQuestion(QuestionID.WhatVehicleInvolved);
                    return;
                }
                
                switch (_pageType)
                {
                    case ECurrentPageType.QuestionPage:
                        // Answers are read from the view before the shared data is asked for the
                        // next question.
                        await ((QuestionView)ShownQuestionView).GetUserAnswer();

                        QuestionResult result = ReportData.SharedInstance.NextQuestion(shownQuestion);
                        shownQuestion = result.Question;

                        if (result.DoesNextQuestionExist)
                        {
                            _nextButton.Text = LocalizationStrings.Next;
                            _pageType = ECurrentPageType.QuestionPage;
                        }
                        else
                        {
                            _nextButton.Text = LocalizationStrings.Summary;
                            _pageType = ECurrentPageType.LastPage;
                        }
                        _canGoBack = result.DoesPreviousQuestionExist;

                        // Usually comes from the cache filled by the previous CacheQuestions call.
                        // CacheQuestions then recentres the window on the new question and cleans
                        // up views more than two steps away.
                        QuestionView custom = CreateQuestionView(shownQuestion);
                        custom.NavPage = this;
                        custom.RetrieveStoredAnswers();

                        // Show new question!
                        AnimatePageTransition(EPageTransitionDirection.PageNext, custom);

                        CacheQuestions(shownQuestion);

                        break;
                    case ECurrentPageType.LastPage:
                        await ((QuestionView)ShownQuestionView)?.GetUserAnswer();
                        ShowSummaryScreen();
                        break;
                    case ECurrentPageType.SummaryPage:
                        // The button is disabled and relabelled while sending. UploadDataAsync
                        // catches its own exceptions, so the label and enabled state are restored
                        // after it returns.
                        _nextButton.Text = LocalizationStrings.Sending;
                        _nextButton.IsEnabled = false;
                        await UploadDataAsync("UpdateIncident?");
                        _nextButton.Text = LocalizationStrings.Submit;
                        _nextButton.IsEnabled = true;
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Keeps views for the current question, up to two following and up to two preceding,
        /// walking NextQuestion and PreviousQuestion. It creates any missing neighbours and cleans
        /// up every other cached view. For example, at Q5 with Q3, Q4, Q6 and Q7 around it, an
        /// earlier cached Q8 is cleaned and removed.
        /// </summary>
        void CacheQuestions (QuestionObject currentQuestion)
        {
            List<QuestionID> neededQuestionIDs = new List<QuestionID>();
            neededQuestionIDs.Add(currentQuestion.QId);

            QuestionResult qr = ReportData.SharedInstance.NextQuestion(currentQuestion);
            if (qr.Question != null)
            {
                neededQuestionIDs.Add(qr.Question.QId);

                if (!_cachedQuestionViews.ContainsKey(qr.Question.QId))
                {
                    _cachedQuestionViews.Add(qr.Question.QId, QuestionView.CreateQuestionView(qr.Question));
                }

                qr = ReportData.SharedInstance.NextQuestion(qr.Question);
                if (qr.Question != null)
                {
                    neededQuestionIDs.Add(qr.Question.QId);

                    if (!_cachedQuestionViews.ContainsKey(qr.Question.QId))
                    {
                        _cachedQuestionViews.Add(qr.Question.QId, QuestionView.CreateQuestionView(qr.Question));
                    }
                }
            }

            qr = ReportData.SharedInstance.PreviousQuestion(currentQuestion);
            if (qr.Question != null)
            {
                neededQuestionIDs.Add(qr.Question.QId);

                if (!_cachedQuestionViews.ContainsKey(qr.Question.QId))
                {
                    _cachedQuestionViews.Add(qr.Question.QId, QuestionView.CreateQuestionView(qr.Question));
                }

                qr = ReportData.SharedInstance.PreviousQuestion(qr.Question);
                if (qr.Question != null)
                {
                    neededQuestionIDs.Add(qr.Question.QId);

                    if (!_cachedQuestionViews.ContainsKey(qr.Question.QId))
                    {
                        _cachedQuestionViews.Add(qr.Question.QId, QuestionView.CreateQuestionView(qr.Question));
                    }
                }
            }

            // clean up the rest
            foreach (KeyValuePair<QuestionID, QuestionView> iter in _cachedQuestionViews.Where(t => (!neededQuestionIDs.Contains(t.Key))).ToList())
            {
                iter.Value.CleanUp();
                _cachedQuestionViews.Remove(iter.Key);
            }
        }

        /// <summary>
        /// Returns the cached view for the question or creates and caches a new one. The static
        /// QuestionView.CreateQuestionView used by the jump methods bypasses this cache.
        /// </summary>
        QuestionView CreateQuestionView(QuestionObject currentQuestion)
        {
            if (_cachedQuestionViews.ContainsKey(currentQuestion.QId))
            {
                return _cachedQuestionViews[currentQuestion.QId];
            }

            else
            {
                QuestionView newQView = QuestionView.CreateQuestionView(currentQuestion);
                _cachedQuestionViews.Add(currentQuestion.QId, newQView);
                return newQView;
            }
        }

        /// <summary>
        /// Returns null unless the report is an incident with at least one selected area. Otherwise
        /// it maps every InjuryArea value from 1 to 66, by enum name, to "True" or "False". Each of
        /// those values must be defined, because Enum.GetName returns null for an undefined value
        /// and Add rejects null keys.
        /// </summary>
        Dictionary<string, string> GetPreparedInjuryForSubmittingCollection()
        {
            Dictionary<string, string> submitCollection = null;

            if (ReportData.SharedInstance.CurrentReportType == ReportTypeEnumeration.Incident && ReportData.SharedInstance.SelectedInjuryAreas.Count > 0)
            {
                submitCollection = new Dictionary<string, string>();

                const int maxInjuryEnum = 66;

                for (int i = 1; i <= maxInjuryEnum; ++i)
                {
                    string injuryAreaName = Enum.GetName(typeof(InjuryArea), i);

                    if (ReportData.SharedInstance.SelectedInjuryAreas.Contains((InjuryArea)i))
                    {
                        submitCollection.Add(injuryAreaName, "True");
                    }
                    else
                    {
                        submitCollection.Add(injuryAreaName, "False");
                    }
                }
            }

            return submitCollection;
        }

        /// <summary>
        /// Marks the statement complete, then blocks submission with a warning if an injury exists
        /// but no area was chosen. Online it uploads and closes the page on success. Offline it
        /// queues the report for later and closes the page.
        /// </summary>
        async Task UploadDataAsync(string url)
        {
            try
            {
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.IsComplete, "True");

                Dictionary<string, string> preparedInjuryCollection = GetPreparedInjuryForSubmittingCollection();

                if (ReportData.SharedInstance.IsInjuryExists && ReportData.SharedInstance.SelectedInjuryAreas.Count == 0)
                {
                    await UserDialogs.Instance.AlertAsync(LocalizationStrings.InjuryShouldSelectAlert, LocalizationStrings.Warning, LocalizationStrings.OK);
                    return;
                }

                if (Data.WebServices.WebServices.HasNetworkConnection())
                {
                    ResponseObject response;

                    using (UserDialogs.Instance.Loading(LocalizationStrings.Sending + "..."))
                    {
                        response = await Data.WebServices.WebServices.EndSessionUploadAsync(ReportData.SharedInstance.CurrentStatementData.Answers, preparedInjuryCollection, url);
                    }

                    // A null response falls into the else branch, where the alert gets null text
                    // and a null title.
                    if (response != null && response.IsSuccessful)
                    {
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(response?.ErrorMessage, response?.ErrorTitle, LocalizationStrings.OK);
                    }
                }
                else
                {
                    // The offline record carries the statement plus the injury map and the
                    // emergency, incognito, facility and report-type values, so the queued upload
                    // can send them later.
                    var offlineReport = ReportData.SharedInstance.CurrentStatementData.ToDatabaseModel();

                    // JsonConvert turns a null dictionary into the text "null". That case is
                    // stored as a real null instead.
                    offlineReport.InjuriesData = JsonConvert.SerializeObject(preparedInjuryCollection) == "null" ? null : JsonConvert.SerializeObject(preparedInjuryCollection);
                    offlineReport.IsEmergencyMode = ReportData.SharedInstance.EmergencyMode;
                    offlineReport.IsIncognito = ReportData.SharedInstance.IncognitoMode;
                    offlineReport.FacilitiesLocationId = ReportData.SharedInstance.FacilitiesLocationId;
                    offlineReport.CurrentReportType = (int)ReportData.SharedInstance.CurrentReportType;

                    OfflineQueue.SharedInstance.EnqueueEndSession(offlineReport);
                    await UserDialogs.Instance.AlertAsync(LocalizationStrings.ReportOfflineUploadWarning, LocalizationStrings.Warning, LocalizationStrings.OK);
                    _currentUserState?.ClearCurrentReportState();
                    await Navigation.PopModalAsync();
                }
            }
            catch (JsonException ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, LocalizationStrings.Warning, LocalizationStrings.OK);
            }
            catch (Exception ex)
            {
                if (await UserDialogs.Instance.ConfirmAsync(ex.Message, LocalizationStrings.Warning, LocalizationStrings.TryAgain, LocalizationStrings.Cancel))
                {
                    await UploadDataAsync(url);
                }
            }
        }

        /// <summary>
        /// Does nothing in review mode or when no earlier question exists. From a question it steps
        /// back through PreviousQuestion. From the summary it returns to shownQuestion, which still
        /// holds the last question.
        /// </summary>
        async Task OnPreviousPressedAsync()
        {
            _keyboardService?.DismissKeyboard();
            if (_showingHamburgerMenu)
            {
                OnHamburgerButtonClicked(_hamburgerButton, null);
            }
            if (_canGoBack && !ReportData.SharedInstance.ReviewMode)
            {
                switch (_pageType)
                {
                    case ECurrentPageType.QuestionPage:
                    case ECurrentPageType.LastPage:
                        await ((QuestionView)ShownQuestionView).GetUserAnswer();
                        QuestionResult result = ReportData.SharedInstance.PreviousQuestion(shownQuestion);
                        shownQuestion = result.Question;
                        
                        // When moving back a next question normally exists, so this mostly
                        // restores the Next label. A question with none ahead keeps Summary and
                        // LastPage.
                        if (result.DoesNextQuestionExist)
                        {
                            _nextButton.Text = LocalizationStrings.Next;
                            _pageType = ECurrentPageType.QuestionPage;
                        }
                        else
                        {
                            _nextButton.Text = LocalizationStrings.Summary;
                            _pageType = ECurrentPageType.LastPage;
                        }
                        _canGoBack = result.DoesPreviousQuestionExist;

                        QuestionView custom = CreateQuestionView(shownQuestion);
                        custom.NavPage = this;
                        custom.RetrieveStoredAnswers();
                        AnimatePageTransition(EPageTransitionDirection.PagePrevious, custom);
                        CacheQuestions(shownQuestion);
                        break;
                    // From the summary, the last question is rebuilt fresh, outside the cache, and
                    // Next is relabelled Summary so pressing it shows the summary again.
                    case ECurrentPageType.SummaryPage:
                        _canGoBack = true;
                        _nextButton.IsVisible = true;
                        _nextButton.Text = LocalizationStrings.Summary;
                        _pageType = ECurrentPageType.LastPage;

                        QuestionView qStack = QuestionView.CreateQuestionView(shownQuestion);
                        qStack.NavPage = this;
                        qStack.RetrieveStoredAnswers();
                        AnimatePageTransition(EPageTransitionDirection.PagePrevious, qStack);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new summary view each time and slides it in from the right. shownQuestion is
        /// left unchanged, so Previous can return to the last question.
        /// </summary>
        void ShowSummaryScreen()
        {
            // Generates the summary screen
            SummaryView summary = new SummaryView(false);

            summary.NavPage = this;

            _canGoBack = true;

            _nextButton.Text = LocalizationStrings.Submit;

            SetQuestionText(LocalizationStrings.Summary);

            _pageType = ECurrentPageType.SummaryPage;

            AnimatePageTransition(EPageTransitionDirection.PageNext, summary);
        }

        /// <summary>
        /// The GetType check matches only views whose runtime type is exactly QuestionView, not
        /// derived types. The answer read is started without being awaited.
        /// </summary>
        void JumpToQuestion(QuestionObject question)
        {
            if (ShownQuestionView.GetType() == typeof(QuestionView))
            {
                ((QuestionView)ShownQuestionView).GetUserAnswer();
            }

            EPageTransitionDirection direction = EPageTransitionDirection.PageNext;
            // QuestionID values are compared as enums: a larger id slides in from the right and a
            // smaller one from the left. The same id returns without moving.
            if (shownQuestion.QId == question.QId)
            {
                return;
            }
            else if (shownQuestion.QId < question.QId)
            {
                direction = EPageTransitionDirection.PageNext;
            }
            else if (shownQuestion.QId > question.QId)
            {
                direction = EPageTransitionDirection.PagePrevious;
            }

            QuestionView qStack = QuestionView.CreateQuestionView(question);
            qStack.NavPage = this;
            qStack.RetrieveStoredAnswers();
            AnimatePageTransition(direction, qStack);
            shownQuestion = question;
        }
        #endregion

        /// <summary>
        /// Toggles the side menu. The menu's layout X is minus its width, so translating it by plus
        /// its width brings it to 0 and translating by minus its width hides it again. sender must
        /// be a Button, because its icon is changed.
        /// </summary>
        async void OnHamburgerButtonClicked(object sender, EventArgs args)
        {
            // The emergency section of the menu is shown only for incident reports.
            _hamburgerMenuView.EmergancyStack.IsVisible = ReportData.SharedInstance.CurrentReportType == ReportTypeEnumeration.Incident;
            // Show Hamburger menu and animate bottom questions
            Button button = sender as Button;

            if (_showingHamburgerMenu)
            {
                await _hamburgerMenuView.TranslateTo(-_hamburgerMenuView.Width, 0, 200, Easing.Linear);
                button.ImageSource = "hamburger_inactive.png";
                _showingHamburgerMenu = false;

                // On close, the banner is refreshed because the emergency toggle may have changed
                // while the menu was open.
                _emergencyHeaderView.IsVisible = ReportData.SharedInstance.EmergencyMode;

                SubscribeOnSwipe();
            }
            else
            {
                button.ImageSource = "hamburger_active.png";
                await _hamburgerMenuView.TranslateTo(_hamburgerMenuView.Width, 0, 200, Easing.Linear);
                _showingHamburgerMenu = true;

                UnsubscribeOnSwipe();
            }

            // The incognito and emergency toggles are refreshed from the shared report on both
            // open and close.
            _hamburgerMenuView.SetIncognitoStatus(ReportData.SharedInstance.IncognitoMode);
            _hamburgerMenuView.SetEmergencyStatus(ReportData.SharedInstance.EmergencyMode);
        }

        /// <summary>
        /// Slides the current display area out and nextView in over 200 ms. Direction 1 moves the
        /// old content left by one width while the new view enters from the right; -1 mirrors this.
        /// For example, with a width of 400 and PageNext, the new view starts at X 400 and the
        /// display area ends at X -400.
        /// </summary>
        async void AnimatePageTransition(EPageTransitionDirection direction, ContentView nextView)
        {
            // reset question scroll back to the top before animation
            if (((ShownQuestionView?.Parent)?.Parent) is ScrollView scrollView)
            {
                _ = scrollView.ScrollToAsync(0, 0, false);
            }

            // Q-view fire 'OnDisappearing'
            (ShownQuestionView as QuestionView)?.OnDisappearing();

            // Because the method is async void, callers continue at the first await.
            // ShownQuestionView changes only after the animation, so code that runs straight after
            // a call, such as CacheQuestions, still sees the old view.
            bool nextButton_origEnabled = _nextButton.IsEnabled;
            Rectangle origRect = _displayArea.Bounds;
            Rectangle targetRect = _displayArea.Bounds;
            targetRect.X -= ((int)direction) * _displayArea.Width;

            _fullContentView.Children.Add(nextView);
            // With SizeProportional, the width 1 and height 0.77 are fractions of the full content
            // view, while X and Y stay absolute.
            AbsoluteLayout.SetLayoutBounds(nextView, new Rectangle(((int)direction) * _displayArea.Width, _displayArea.Y, 1, 0.77));
            AbsoluteLayout.SetLayoutFlags(nextView, AbsoluteLayoutFlags.SizeProportional);

            _nextButton.IsEnabled = false;
            nextView.LayoutTo(origRect, 200).WithoutAwait();
            await _displayArea.LayoutTo(targetRect, 200);
            // The enabled state saved before the animation is restored, so a button disabled
            // beforehand stays disabled.
            _nextButton.IsEnabled = nextButton_origEnabled;

            ShownQuestionView = nextView;
            _fullContentView.Children.Remove(nextView);
            // Relies on RedrawLayout having put the question view at index 0 and the Next button
            // after it. Replacing index 0 swaps the view and keeps the button below it.
            _displayAreaContent.Children.RemoveAt(0);
            _displayAreaContent.Children.Insert(0, ShownQuestionView);

            // Q-view fire 'OnAppearing'
            (ShownQuestionView as QuestionView)?.OnAppearing();
        }

        /// <summary>
        /// Rebuilds the whole page tree: navigation bar at the top, question header below it,
        /// scrollable display area below that, then the menu off-screen to the left. The emergency
        /// banner is added last so it draws above the others. For example, a 60-unit bar and a
        /// 100-unit header put the display area at Y 160.
        /// </summary>
        public void RedrawLayout()
        {
            IList<View> contentViewAsList = _fullContentView.Children;
            contentViewAsList.Clear();
            _displayAreaContent.Children.Clear();
            _displayAreaContent.Children.Add(ShownQuestionView);
            _displayAreaContent.Children.Add(_nextButton);
            _displayArea.Content = _displayAreaContent;

            // adds the navigation bar and title
            contentViewAsList.Add(_navigationBar);
            AbsoluteLayout.SetLayoutBounds(_navigationBar, new Rectangle(0, 0, 1, _navigationBar.HeightRequest));
            AbsoluteLayout.SetLayoutFlags(_navigationBar, AbsoluteLayoutFlags.WidthProportional);

            contentViewAsList.Add(_questionTextLayout);
            double questionY = _navigationBar.HeightRequest;
            AbsoluteLayout.SetLayoutBounds(_questionTextLayout, new Rectangle(0, questionY, 1, _questionTextLayout.HeightRequest));
            AbsoluteLayout.SetLayoutFlags(_questionTextLayout, AbsoluteLayoutFlags.WidthProportional);

            questionY += _questionTextLayout.HeightRequest;
            contentViewAsList.Add(_displayArea);
            AbsoluteLayout.SetLayoutBounds(_displayArea, new Rectangle(0, questionY, 1, 0.77));
            AbsoluteLayout.SetLayoutFlags(_displayArea, AbsoluteLayoutFlags.SizeProportional);

            // Added after the display area so that, once slid in, it draws over the questions. Its
            // X of minus its width keeps it hidden until OnHamburgerButtonClicked translates it.
            contentViewAsList.Add(_hamburgerMenuView);
            AbsoluteLayout.SetLayoutBounds(_hamburgerMenuView, new Rectangle(-_hamburgerMenuView.WidthRequest, _navigationBar.HeightRequest, _hamburgerMenuView.WidthRequest, 1));
            AbsoluteLayout.SetLayoutFlags(_hamburgerMenuView, AbsoluteLayoutFlags.HeightProportional);
            CreateAndAddEmergencyView();
        }

        /// <summary>
        /// Places the banner directly under the navigation bar, over the top of the question
        /// header. It is added without a removal, so it relies on RedrawLayout having just cleared
        /// the children.
        /// </summary>
        void CreateAndAddEmergencyView()
        {
            AbsoluteLayout.SetLayoutBounds(_emergencyHeaderView, new Rectangle(0, _navigationBar.HeightRequest, 1, _emergencyHeaderView.HeightRequest));
            AbsoluteLayout.SetLayoutFlags(_emergencyHeaderView, AbsoluteLayoutFlags.WidthProportional);
            _fullContentView.Children.Add(_emergencyHeaderView);
            _emergencyHeaderView.IsVisible = ReportData.SharedInstance.EmergencyMode;
        }

        /// <summary>
        /// Cleans up any QuestionView, including derived types. Summary views are left as they are.
        /// </summary>
        void CleanUpView(ContentView view)
        {
            if (view is QuestionView)
            {
                ((QuestionView)view).CleanUp();
            }
        }

        /// <summary>
        /// Values of _pageType: an ordinary question, the last question (Next shows the summary),
        /// and the summary (Next submits).
        /// </summary>
        public enum ECurrentPageType
        {
            QuestionPage = 0,
            LastPage = 1,
            SummaryPage = 2
        }

        /// <summary>
        /// Used as a multiplier of the display width in AnimatePageTransition: -1 enters from the
        /// left and 1 from the right.
        /// </summary>
        enum EPageTransitionDirection
        {
            PagePrevious = -1,
            PageNext = 1
        }
    }
}
