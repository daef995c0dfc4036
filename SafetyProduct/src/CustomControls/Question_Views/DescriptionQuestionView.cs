/*
 * Lets the user answer a two-part description question by typing into two editors and, optionally,
 * recording one audio clip of up to two minutes that can be played back, uploaded or deleted. Both
 * the typed answers and the recording live in the shared ReportData.SharedInstance, so state
 * survives moving between questions and is written back in GetUserAnswer and read again in
 * RetrieveStoredAnswers. Recording goes through the sound helper, while playback goes through the
 * CrossMediaManager singleton, whose events drive the position label and slider. Visibility
 * alternates between the record/stop buttons and the recorded-audio frame, and every edit or
 * recording change re-evaluates whether the Next button is enabled. CleanUp must be called to
 * detach the media, editor and recorder handlers attached in the constructor and RecordAudioAsync.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using Acr.UserDialogs;
using MediaManager;
using MediaManager.Playback;
using Prism.Ioc;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

using static SafetyProduct.Contracts.Utils.Constants;
namespace SafetyProduct.CustomControls.Question_Views
{
    public class DescriptionQuestionView : QuestionView
    {
        /// <summary>
        /// Resolved from the app's Prism container in the constructor; it turns a stored base64
        /// recording back into a playable file.
        /// </summary>
        private IFileHandler _fileHandler;

        /// <summary>
        /// Counts one-second timer ticks for the current recording; reaching 120 ends the recording
        /// automatically.
        /// </summary>
        private int _timerCount;
        private Timer _timer;
        /// <summary>
        /// Set when recording starts; each tick derives the displayed elapsed time from it.
        /// </summary>
        private DateTime _startTime;

        private StackLayout _audioStack;

        /// <summary>
        /// Holds the record and stop buttons; it is kept visible exactly when _audioFrame is
        /// hidden, so the user sees either recording controls or the recorded clip.
        /// </summary>
        private StackLayout _recordingButtonsLayout;
        private Frame _audioFrame;
        private Slider _sliderPlayDisplay;
        private Label _labelPositionStatus;
        private Label _audioTitleLabel;
        private Label _timerLabel;
        /// <summary>
        /// Stays null until the first record attempt in RecordAudioAsync assigns it, so code that
        /// runs before then must check for null.
        /// </summary>
        private ISoundHelper _soundRecorder;
        private MultyLineButton _stopButton;
        private MultyLineButton _recordButton;
        private ImageButton _playButton;
        private ExpandableEditor _specificActivityEditor;
        private ExpandableEditor _whatHappenedEditor;

        /// <summary>
        /// Tracks which editor the keyboard logic should keep in view; it starts as the description
        /// editor and is replaced when the activity editor gains focus.
        /// </summary>
        private View _currentFocusView;
        /// <summary>
        /// How far the page content is currently shifted up to clear the keyboard; zero means the
        /// content is at its normal position, and the keyboard handlers use this to shift and
        /// restore exactly once.
        /// </summary>
        private double _viewOffsetByKeyboard = 0;

        private QuestionObject _question;

        public DescriptionQuestionView(QuestionObject question) : base(question)
        {
            _question = question;
            contentLayout.Spacing = 15;

            if (_fileHandler == null)
            {
                // The check always passes here because the field starts null; the cast assumes the
                // running Application is this app's App type.
                _fileHandler = (Xamarin.Forms.Application.Current as App).Container.Resolve<IFileHandler>();
            }

            // Android plays the clip once and Current_MediaItemFinished seeks back to the start,
            // while other platforms use RepeatMode.All.
            if (Device.RuntimePlatform == Device.Android)
            {
                CrossMediaManager.Current.RepeatMode = RepeatMode.Off;
            }
            else
            {
                CrossMediaManager.Current.RepeatMode = RepeatMode.All;
            }

            // CrossMediaManager.Current is shared across the app, so these handlers stay attached
            // after the view goes away until CleanUp removes them.
            CrossMediaManager.Current.MediaItemFinished += Current_MediaItemFinished;
            CrossMediaManager.Current.StateChanged += Current_OnStateChanged;
            CrossMediaManager.Current.PositionChanged += Current_PositionChanged;

            _specificActivityEditor = new ExpandableEditor
            {
                FontFamily = Fonts.DefaultEntryFont,
                FontSize = Fonts.DefaultEntryFontSize,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = LocalizationStrings.Response,
                MaxLength = 512,
                Margin = new Thickness(20, ZERO_VALUE_DOUBLE)
            };
            // Only the activity editor reports focus; the description editor is the default focus
            // target set in CreateAdditionalInformationArea.
            _specificActivityEditor.TextChanged += ActivityTextChanged;
            _specificActivityEditor.Focused += OnViewFocus;

            contentLayout.Margin = new Thickness(ZERO_VALUE_DOUBLE, 30, ZERO_VALUE_DOUBLE, ZERO_VALUE_DOUBLE);
            // Order on screen: activity editor, then instruction plus description editor, then the
            // framed recording area.
            contentLayout.Children.Add(_specificActivityEditor);
            contentLayout.Children.Add(CreateAdditionalInformationArea());
            contentLayout.Children.Add(CreateRecordingButtons());

            Content = contentLayout;
        }

        /// <summary>
        /// Prepares any stored recording for playback when the view appears, running on the main
        /// thread because it updates UI and shows a loading dialog.
        /// </summary>
        private void InitAudio()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A base64 recording takes priority; when one exists the file-path branch below is
                // never reached, because both the success path and the catch return.
                if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingBase64))
                {
                    try
                    {
                        using (UserDialogs.Instance.Loading(LocalizationStrings.ConveringAudioFile))
                        {
                            // The file gets a timestamped name of the form
                            // MyAudio_yyyyMMddHHmmss.type; DeleteRecord relies on the "MyAudio"
                            // part to tell local files from server media ids.
                            var audioRecorded = await _fileHandler.SaveAudioFileAsync(ReportData.SharedInstance.AudioRecordingBase64, $"{"MyAudio_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + ReportData.SharedInstance.AudioRecordingType}");

                            if (!string.IsNullOrEmpty(audioRecorded))
                            {
                                // Starting and then pausing after 0.1 s loads the clip into the
                                // player so its duration is known, and the display is then reset
                                // to 00:00 against that duration.
                                await CrossMediaManager.Current.Play(audioRecorded);
                                await Task.Delay(((Int32)TimeSpan.FromSeconds(0.1).TotalMilliseconds));
                                await CrossMediaManager.Current.Pause();
                                await Task.Delay(((Int32)TimeSpan.FromSeconds(0.1).TotalMilliseconds));
                                SetupCurrentMediaPositionData(TimeSpan.Zero);
                            }

                            return;
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while saving or loading is swallowed, so the view simply
                        // shows no playable audio.
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
                {
                    InitRecord();
                }
            });
        }

        /// <summary>
        /// Media manager events can arrive off the UI thread, so both handlers marshal onto the
        /// main thread before touching controls.
        /// </summary>
        private void Current_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupCurrentMediaPositionData(e.Position);
            });
        }

        private void Current_OnStateChanged(object sender, StateChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupCurrentMediaPlayerState(e.State);
            });
        }

        /// <summary>
        /// The slider works in ticks: Loading resets it to zero, and Playing sets its maximum to
        /// the clip duration, e.g. a 30 s clip gives 300,000,000 ticks, matching the tick values
        /// written by SetupCurrentMediaPositionData.
        /// </summary>
        private void SetupCurrentMediaPlayerState(MediaManager.Player.MediaPlayerState currentPlayerState)
        {
            if (currentPlayerState == MediaManager.Player.MediaPlayerState.Loading)
            {
                _sliderPlayDisplay.Value = 0;
            }
            else if (currentPlayerState == MediaManager.Player.MediaPlayerState.Playing)
            {
                // A zero duration is skipped so the slider never gets a maximum equal to its
                // minimum.
                if (CrossMediaManager.Current.Duration.Ticks > 0)
                {
                    _sliderPlayDisplay.Maximum = CrossMediaManager.Current.Duration.Ticks;
                }
            }
        }

        /// <summary>
        /// When the clip ends, reloads the recorded file and pauses so the play button shows play
        /// again; on Android, where repeat is off, the player is also moved back to the start.
        /// </summary>
        private async void Current_MediaItemFinished(object sender, MediaManager.Media.MediaItemEventArgs e)
        {
            InitRecord();
            await SetPauseAsync();

            if (Device.RuntimePlatform == Device.Android)
            {
                await CrossMediaManager.Current.SeekToStart();
            }
        }

        /// <summary>
        /// Reacts to "Uploading" messages: a loading dialog is shown while the upload runs, and
        /// when a message arrives with IsUploading false the dialog is hidden and a saved-audio
        /// alert is shown.
        /// </summary>
        private void HandleUploading(UploadModel model)
        {
            if (model.IsUploading)
            {
                UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingRecording);
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavPage.DisplayAlert(LocalizationStrings.Audio_Recorded, LocalizationStrings.SavedAudio, LocalizationStrings.OK);
                });
            }
        }

        /// <summary>
        /// Keyboard callbacks are registered under this question's id and removed in OnDisappearing
        /// under the same id; the upload subscription is paired the same way.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            KeyboardNotifications.RegisterForKeyboardHasShown(_question.QId, OnKeyboardWillDisplay);
            KeyboardNotifications.RegisterForKeyboardHasHidden(_question.QId, OnKeyboardWillHide);
            MessagingCenter.Subscribe<UploadModel>(this, "Uploading", HandleUploading);
            InitAudio();
        }

        /// <summary>
        /// Pauses and rewinds the shared player so audio does not keep playing after leaving the
        /// question.
        /// </summary>
        public override async void OnDisappearing()
        {
            base.OnDisappearing();
            KeyboardNotifications.RemoveNotificationsForQuestion(_question.QId);
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
            await SetPauseAsync();
            await CrossMediaManager.Current.SeekToStart();
        }

        /// <summary>
        /// Removes the local file and, when the file name lacks "MyAudio", treats the name as a
        /// server media id and deletes that media as well; any failure is ignored so the shared
        /// state is still cleared.
        /// </summary>
        private void DeleteRecord()
        {
            try
            {
                FileHandler.DeleteFile(ReportData.SharedInstance.AudioRecordingFilepath);
                var audioId = Path.GetFileNameWithoutExtension(ReportData.SharedInstance.AudioRecordingFilepath);
                if (!audioId.Contains("MyAudio"))
                {
                    WebServices.DeleteMedia(MediaTypeEnumeration.Audio, audioId);
                }
            }
            catch (Exception)
            {
            }

            ClearAudioState();
            _audioFrame.IsVisible = false;
            _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
        }

        /// <summary>
        /// Resets every audio field in the shared report; AudioId zero marks the statement as
        /// having no uploaded audio, which GetUserAnswer checks.
        /// </summary>
        private void ClearAudioState()
        {
            ReportData.SharedInstance.AudioRecordingFilepath = null;
            ReportData.SharedInstance.AudioRecordingBase64 = string.Empty;
            ReportData.SharedInstance.CurrentStatementData.AudioId = ZERO_VALUE_INT;
            ReportData.SharedInstance.CurrentStatementData.AudioDuration = null;
            ReportData.SharedInstance.AudioRecordingType = null;
        }

        /// <summary>
        /// Builds the instruction label and description editor; the label text is the first entry
        /// of AvailableAnswers, so the question must supply at least one.
        /// </summary>
        private View CreateAdditionalInformationArea()
        {
            Label instructionLabel = new Label { FontSize = 14 };
            instructionLabel.TextColor = App.LookupColor("BlueTextColor");
            instructionLabel.Text = DisplayedQuestion.AvailableAnswers[ZERO_VALUE_INT];
            instructionLabel.HorizontalOptions = LayoutOptions.Center;

            _whatHappenedEditor = new ExpandableEditor
            {
                FontFamily = Fonts.DefaultEditorFont,
                FontSize = Fonts.DefaultEditorFontSize,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                Margin = new Thickness(20, ZERO_VALUE_DOUBLE),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = LocalizationStrings.Response,
                MaxLength =  int.MaxValue,
            };

            _whatHappenedEditor.TextChanged += DescriptionTextChanged;
            // Default keyboard target, because this editor has no Focused handler of its own.
            _currentFocusView = _whatHappenedEditor;

            StackLayout stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
            };

            stackLayout.Children.Add(instructionLabel);
            stackLayout.Children.Add(_whatHappenedEditor);

            return stackLayout;
        }

        /// <summary>
        /// Builds the framed recording area: instructions, the record/stop row with a timer label,
        /// and the hidden recorded-audio frame with position text, slider, play and delete
        /// controls. It reads AvailableAnswers[1], so the question needs at least two entries.
        /// </summary>
        private View CreateRecordingButtons()
        {
            StackLayout stackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 10 };

            Label instructionLabel = new Label { FontSize = 14 };
            instructionLabel.TextColor = App.LookupColor("BlueTextColor");
            instructionLabel.Text = DisplayedQuestion.AvailableAnswers[ONE_VALUE_INT];
            instructionLabel.HorizontalOptions = LayoutOptions.Center;

            instructionLabel.HorizontalTextAlignment = TextAlignment.Center;

            stackLayout.Children.Add(instructionLabel);

            Image audioImage = new Image { HorizontalOptions = LayoutOptions.Center, Source = "audio.png", AutomationId = "audioImage" };

            stackLayout.Children.Add(audioImage);

            Label orLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = LocalizationStrings.Optional,
            };

            orLabel.TextColor = App.LookupColor("BlueTextColor");
            orLabel.FontSize = 14;

            stackLayout.Children.Add(orLabel);

            Label maxTimeInstructionLabel = new Label { FontSize = 14 };
            maxTimeInstructionLabel.TextColor = App.LookupColor("BlueTextColor");
            maxTimeInstructionLabel.Text = LocalizationStrings.MaximumTimeLimit;
            maxTimeInstructionLabel.HorizontalOptions = LayoutOptions.Center;
            maxTimeInstructionLabel.HorizontalTextAlignment = TextAlignment.Center;

            stackLayout.Children.Add(maxTimeInstructionLabel);

            _recordingButtonsLayout = new StackLayout { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 8 };

            double buttonWith = 120;
            double buttonHeight = 35;

            _recordButton = new MultyLineButton
            {
                CornerRadius = 8,
                BackgroundColor = Colors.DefaultButtonBGColor,
                TextColor = Colors.DefaultButtonTextColor,
                WidthRequest = buttonWith,
                HorizontalOptions = LayoutOptions.Start,
                Text = " 🔴 " + LocalizationStrings.StartUpperCase,
                Margin = new Thickness(3),
            };

            _recordButton.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            _recordButton.SetValue(AutomationProperties.NameProperty, "startRecordButton");
            _recordButton.SetValue(AutomationProperties.HelpTextProperty, "startRecordButtonHelpText");
            _recordButton.SetValue(AutomationProperties.LabeledByProperty, "startRecordButtonLabeledBy");

            // The command awaits the permission check and recording start, then starts the timer.
            _recordButton.Command = new Command(async () =>
            {
                await OnRecordButtonAsync();
            });
            _recordingButtonsLayout.Children.Add(_recordButton);

            _stopButton = new MultyLineButton
            {
                WidthRequest = buttonWith,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = buttonHeight,
                CornerRadius = 8,
                BackgroundColor = Colors.DefaultButtonBGColor,
                TextColor = Colors.DefaultButtonTextColor,
                Text = Device.RuntimePlatform == Device.iOS ? " ⬜️ " + LocalizationStrings.StopUpperCase : " ⬜ " + LocalizationStrings.StopUpperCase,
                Margin = new Thickness(3),
            };

            _stopButton.Command = new Command(OnStopButtonClicked);

            // Disabled until RecordAudioAsync actually starts a recording, and disabled again once
            // it stops.
            _stopButton.IsEnabled = false;
            _stopButton.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            _stopButton.SetValue(AutomationProperties.NameProperty, "stopRecordButton");
            _stopButton.SetValue(AutomationProperties.HelpTextProperty, "stopRecordButtonHelpText");
            _stopButton.SetValue(AutomationProperties.LabeledByProperty, "stopRecordButtonLabeledBy");

            _recordingButtonsLayout.Children.Add(_stopButton);

            _timerLabel = new Label
            {
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = string.Empty
            };

            _timerLabel.TextColor = App.LookupColor("BlueTextColor");

            stackLayout.Children.Add(_timerLabel);

            stackLayout.Children.Add(_recordingButtonsLayout);

            _playButton = new ImageButton
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = "play.png",
                WidthRequest = 40,
                HeightRequest = 40,
                BackgroundColor = Color.Transparent,
            };

            _playButton.Command = new Command(async () =>
            {
                await PlayAudioClickedAsync();
            });

            _audioTitleLabel = new Label { FontSize = 16, FontFamily = Fonts.DefaultEditorFont, HorizontalOptions = LayoutOptions.Center, Text = LocalizationStrings.YourRecordedAudio, LineBreakMode = LineBreakMode.TailTruncation, VerticalOptions = LayoutOptions.Center };
            _audioTitleLabel.TextColor = App.LookupColor("BlueTextColor");
            Image audioSmallImage = new Image { Source = "audio_small", HeightRequest = 20, WidthRequest = 20, HorizontalOptions = LayoutOptions.Center };

            StackLayout stackLayoutAudioFrame = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };

            _audioStack = new StackLayout { Margin = new Thickness(0, 0, 20, 0), HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 10 };

            StackLayout positionAndPlayStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Spacing = 10 };

            // InputTransparent makes the slider display-only, so the user cannot seek with it.
            _sliderPlayDisplay = new Slider { Minimum = 0, MinimumTrackColor = Color.FromHex("#C8C8C8"), ThumbColor = Color.FromHex("#C8C8C8"), MaximumTrackColor = Color.LightGray, Value = 0, InputTransparent = true };

            _labelPositionStatus = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, Text = "00:00/00:00", TextColor = App.LookupColor("BlueTextColor"), FontSize = 13.0, HorizontalTextAlignment = TextAlignment.Center };

            positionAndPlayStackLayout.Children.Add(audioSmallImage);
            positionAndPlayStackLayout.Children.Add(_playButton);

            _audioStack.Children.Add(_audioTitleLabel);
            _audioStack.Children.Add(_labelPositionStatus);
            _audioStack.Children.Add(_sliderPlayDisplay);
            _audioStack.Children.Add(positionAndPlayStackLayout);

            stackLayoutAudioFrame.Children.Add(_audioStack);

            ImageButton deleteAudioButton = new ImageButton
            {
                Source = "red_del.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 45,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(15),
            };

            BoxView emptyBoxView = new BoxView();
            emptyBoxView.WidthRequest = 1;
            emptyBoxView.BackgroundColor = Color.DarkSlateGray;
            emptyBoxView.HorizontalOptions = LayoutOptions.End;
            emptyBoxView.VerticalOptions = LayoutOptions.FillAndExpand;

            stackLayoutAudioFrame.Children.Add(emptyBoxView);
            stackLayoutAudioFrame.Children.Add(deleteAudioButton);

            deleteAudioButton.Command = new Command(async () =>
            {
                await OnTapDeleteRecordAsync();
            });

            // Starts hidden; RetrieveStoredAnswers, OnStopButton and PlaybackDidEnd show it once a
            // recording exists.
            _audioFrame = new Frame { HasShadow = false, CornerRadius = 8, Margin = new Thickness(0, 10, 0, 0), BorderColor = Color.DarkSlateGray, Content = stackLayoutAudioFrame, IsVisible = false, Padding = new Thickness(20, 20, 0, 20), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };

            stackLayout.Children.Add(_audioFrame);

            var frame = new Frame { HasShadow = false, CornerRadius = 8, Margin = new Thickness(20, ZERO_VALUE_DOUBLE, 20, 20), Content = stackLayout, BorderColor = Color.LightGray };

            return frame;
        }

        /// <summary>
        /// Writes the position as "position/duration" in mm:ss, e.g. 75 s into a 2-minute clip
        /// gives "01:15/02:00"; the mm field wraps at an hour, so 65 minutes displays as 05. Any
        /// exception here is ignored.
        /// </summary>
        private void SetupCurrentMediaPositionData(TimeSpan currentPlaybackPosition)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    string total = CrossMediaManager.Current.Duration.ToString("mm\\:ss");

                    _labelPositionStatus.Text = currentPlaybackPosition.ToString("mm\\:ss") + "/" + total;
                    _sliderPlayDisplay.Value = currentPlaybackPosition.Ticks;
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Runs only after the user confirms, then re-evaluates Next (which may disable it if the
        /// text fields are incomplete) and stops the shared player.
        /// </summary>
        private async Task OnTapDeleteRecordAsync()
        {
            if (await UserDialogs.Instance.ConfirmAsync(LocalizationStrings.DeleteRecordQuestion, LocalizationStrings.Delete, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                DeleteRecord();
                CheckDataEntered();
                _audioFrame.IsVisible = false;
                _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;

                await CrossMediaManager.Current.Stop();
            }
        }

        /// <summary>
        /// The play/pause toggle is queued onto the main thread, so this method returns before the
        /// toggle has run.
        /// </summary>
        private async Task PlayAudioClickedAsync()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await OnPlayButtonAsync();
            });
        }

        /// <summary>
        /// The returned task finishes once the work is queued on the main thread, so the pause and
        /// the button bounce run after any caller's await has resumed. The icon is swapped first so
        /// the button updates immediately.
        /// </summary>
        private async Task SetPauseAsync()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _playButton.Source = "play.png";
                await Task.Delay(((Int32)TimeSpan.FromSeconds(0.01).TotalMilliseconds));
                await CrossMediaManager.Current.Pause();
                await _playButton.ScaleTo(1.08, 150, Easing.BounceOut);
                await _playButton.ScaleTo(ONE_VALUE_INT, 150, Easing.BounceIn);
            });
        }

        /// <summary>
        /// Same queued pattern as SetPauseAsync, with the pause icon shown while the clip plays.
        /// </summary>
        private async Task SetPlayAsync()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _playButton.Source = "pause.png";
                await Task.Delay(((Int32)TimeSpan.FromSeconds(0.01).TotalMilliseconds));
                await CrossMediaManager.Current.Play();

                await _playButton.ScaleTo(1.08, 150, Easing.BounceOut);
                await _playButton.ScaleTo(ONE_VALUE_INT, 150, Easing.BounceIn);
            });
        }

        /// <summary>
        /// Chooses pause or play from the shared player's current state, so the one button acts as
        /// a toggle.
        /// </summary>
        private async Task OnPlayButtonAsync()
        {
            if (CrossMediaManager.Current.IsPlaying())
            {
                await SetPauseAsync();
            }
            else
            {
                await SetPlayAsync();
            }
        }

        /// <summary>
        /// Raised by the sound helper when its own playback ends; it brings back the recorded-audio
        /// frame in place of the recording buttons.
        /// </summary>
        private void PlaybackDidEnd(object sender, EventArgs args)
        {
            _audioFrame.IsVisible = true;
            _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
        }

        private void ActivityTextChanged(object sender, EventArgs args)
        {
            CheckDataEntered();
        }

        private void DescriptionTextChanged(object sender, EventArgs args)
        {
            CheckDataEntered();
        }

        private async Task OnRecordButtonAsync()
        {
            if (await RecordAudioAsync())
            {
                StartRecordTimer();
            }
        }

        /// <summary>
        /// Each call creates a new one-second timer and resets the tick count and start time.
        /// </summary>
        public void StartRecordTimer()
        {
            _timer = new Timer();
            _timer.Interval = 1000; //1 second
            _startTime = DateTime.Now;
            _timerCount = ZERO_VALUE_INT;

            _timer.Elapsed += OnTimerTickHandler;
            _timer.Start();
        }

        /// <summary>
        /// Moves the final elapsed time into the position label as "00:00/mm:ss" before the timer
        /// label is cleared, so the clip length stays visible.
        /// </summary>
        public void StopRecordTimer()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _labelPositionStatus.Text = $"{"00:00" + "/" + _timerLabel.Text}";
                _timerLabel.Text = string.Empty;
            });
            _timer.Stop();
        }

        /// <summary>
        /// System.Timers ticks arrive on a thread-pool thread, so the counter and label are updated
        /// on the main thread.
        /// </summary>
        void OnTimerTickHandler(object sender, ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                TimeSpan elapsedTime = _startTime - DateTime.Now;
                _timerLabel.Text = elapsedTime.ToString("mm\\:ss");
                _timerCount += ONE_VALUE_INT;

                // 120 ticks at one second each caps a recording at two minutes.
                if (_timerCount == 120)
                {
                    // The timer ticks to 120 and stops the audio record
                    _timer.Stop();
                    OnStopButtonClicked();
                }
            });
        }

        /// <summary>
        /// Ends whichever activity the sound helper is in. After a recording with a file path, the
        /// frame is shown, Next is enabled, and the file is uploaded when online; when offline, its
        /// path is stored in UnuploadedAudioUri. The record button is re-enabled and the visibility
        /// of the button row and frame is synced in every case.
        /// </summary>
        private void OnStopButton()
        {
            // Dereferences _soundRecorder, so this must run only after RecordAudioAsync has
            // assigned it.
            if (_soundRecorder.IsRecording)
            {
                _soundRecorder.EndRecord();
                _stopButton.IsEnabled = false;
                if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
                {
                    _audioFrame.IsVisible = true;
                    NavPage.SetNextButtonEnabled(true);
                    if (WebServices.HasNetworkConnection())
                    {
                        WebServices.UploadMedia(MediaTypeEnumeration.Audio, ReportData.SharedInstance.AudioRecordingFilepath);
                    }
                    else
                    {
                        ReportData.SharedInstance.CurrentStatementData.UnuploadedAudioUri = ReportData.SharedInstance.AudioRecordingFilepath;
                    }
                    CheckDataEntered();
                    // Loads the new file into the shared player so the play button works
                    // immediately.
                    InitRecord();
                }
            }
            else if (_soundRecorder.IsPlaying)
            {
                _soundRecorder.StopPlaying();
                _stopButton.IsEnabled = false;
                if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
                {
                    _audioFrame.IsVisible = true;
                }
            }

            _recordButton.IsEnabled = true;
            _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
        }

        /// <summary>
        /// Loads the stored file path into the shared player and pauses it; this is skipped when a
        /// base64 recording exists, because InitAudio prepares that one instead. Errors are
        /// swallowed.
        /// </summary>
        private void InitRecord()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingBase64))
                    {
                        await CrossMediaManager.Current.Play(ReportData.SharedInstance.AudioRecordingFilepath);
                        await SetPauseAsync();
                    }
                }
                catch (Exception)
                {
                    return;
                }
            });
        }

        /// <summary>
        /// Stopping the recorder comes before stopping the timer so the stop and upload logic runs
        /// before the labels are reset.
        /// </summary>
        private void OnStopButtonClicked()
        {
            OnStopButton();
            StopRecordTimer();
        }

        /// <summary>
        /// Next is enabled when both editors contain non-whitespace text, or when a recording path
        /// exists; for example, a filled activity, an empty description and a recording still
        /// enable it.
        /// </summary>
        private void CheckDataEntered()
        {
            NavPage.SetNextButtonEnabled(!(string.IsNullOrWhiteSpace(_specificActivityEditor.Text) || string.IsNullOrWhiteSpace(_whatHappenedEditor.Text)) || !string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath));
        }

        private void OnViewFocus(object sender, EventArgs e)
        {
            _currentFocusView = sender as View;
        }

        /// <summary>
        /// Undoes the upward shift made in OnKeyboardWillDisplay and resets the offset to zero, so
        /// the next keyboard show can shift again.
        /// </summary>
        private void OnKeyboardWillHide(Rectangle keyboardRect)
        {
            if (_viewOffsetByKeyboard > ZERO_VALUE_DOUBLE)
            {
                Rectangle frame = NavPage.Content.Bounds;
                frame.Y += _viewOffsetByKeyboard;
                NavPage.Content.LayoutTo(frame, 350, Easing.SinOut);
                _viewOffsetByKeyboard = ZERO_VALUE_DOUBLE;
            }
        }

        /// <summary>
        /// Runs only when the content is not already shifted. If the focused view's bottom,
        /// measured from this view's Y, falls below the keyboard top, the content moves up by the
        /// overlap; for example, Y 100 plus a bottom of 500 against a keyboard top of 450 gives a
        /// shift of 150.
        /// </summary>
        private void OnKeyboardWillDisplay(Rectangle keyboardRect)
        {
            if (_viewOffsetByKeyboard == ZERO_VALUE_DOUBLE)
            {
                if (Y + _currentFocusView.Y + _currentFocusView.Height > keyboardRect.Y)
                {
                    _viewOffsetByKeyboard = (Y + _currentFocusView.Bounds.Bottom) - keyboardRect.Y;
                }

                if (_viewOffsetByKeyboard > ZERO_VALUE_DOUBLE)
                {
                    Rectangle frame = NavPage.Content.Bounds;
                    frame.Y -= _viewOffsetByKeyboard;
                    NavPage.Content.LayoutTo(frame, 350, Easing.SinOut);
                }

                // After the activity editor has been handled, the next keyboard show targets the
                // description editor unless focus changes again.
                if (_currentFocusView == _specificActivityEditor)
                {
                    _currentFocusView = _whatHappenedEditor;
                }
            }
        }

        /// <summary>
        /// The result only reflects the microphone permission; every path past that check returns
        /// true, and the caller then starts the timer.
        /// </summary>
        private async Task<bool> RecordAudioAsync()
        {
            if (!await PermissionsHelper.RequestPermissionIfNeeded<Permissions.Microphone>())
            {
                await NavPage.DisplayAlert(LocalizationStrings.Error, LocalizationStrings.MicrophonePermissionRequired, LocalizationStrings.OK);
                return false;
            }

            // A visible audio frame means a recording already exists, and nothing is recorded
            // until it is deleted.
            if (!_audioFrame.IsVisible)
            {
                _recordButton.IsEnabled = false;
                _timerLabel.Text = "00:00";

                if (_soundRecorder == null)
                {
                    // Subscribes once; removing the handler before adding it keeps it from being
                    // attached twice.
                    _soundRecorder = SoundHelper;
                    _soundRecorder.PlaybackDidEnd -= PlaybackDidEnd;
                    _soundRecorder.PlaybackDidEnd += PlaybackDidEnd;
                }

                if (!_soundRecorder.IsRecording)
                {
                    // A new recording starts only when no file path is stored; Init supplies the
                    // path, which is saved even when an error message comes back.
                    if (string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
                    {
                        _soundRecorder.Init(out string fullPath, out string errorMessage);
                        ReportData.SharedInstance.AudioRecordingFilepath = fullPath;

                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            await NavPage.DisplayAlert(LocalizationStrings.Error, errorMessage, LocalizationStrings.OK);
                        }
                        else
                        {
                            _soundRecorder.StartRecord();
                            _stopButton.IsEnabled = true;
                            // Next stays disabled while recording, until OnStopButton enables it.
                            NavPage.SetNextButtonEnabled(false);
                        }
                    }
                }
                else
                {
                    // Pressing record while already recording acts as stop.
                    OnStopButton();
                }
            }
            return true;
        }

        /// <summary>
        /// Saves both editors under the first two answer keys, records the clip duration in seconds
        /// only when an uploaded audio id exists, and then runs the question's answer callback with
        /// the navigation page.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[ZERO_VALUE_INT], _specificActivityEditor.Text);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[ONE_VALUE_INT], _whatHappenedEditor.Text);

            if (ReportData.SharedInstance.CurrentStatementData.AudioId != ZERO_VALUE_INT)
            {
                // The duration is read from the shared player, so it reflects whichever clip was
                // last loaded there.
                ReportData.SharedInstance.CurrentStatementData.AudioDuration = ((Decimal?)CrossMediaManager.Current?.Duration.TotalSeconds);
            }

            DisplayedQuestion.ExecuteOnAnswer.Invoke(NavPage);
        }

        /// <summary>
        /// Restores both editors from the stored answers, using empty text for missing keys so text
        /// from another statement does not remain, then re-derives the Next state and which audio
        /// controls are shown.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[ZERO_VALUE_INT], out string specificActivityResponse))
            {
                _specificActivityEditor.Text = specificActivityResponse;
            }
            else
            {
                _specificActivityEditor.Text = string.Empty;
            }

            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[ONE_VALUE_INT], out string whatHappenedResponse))
            {
                _whatHappenedEditor.Text = whatHappenedResponse;
            }
            else
            {
                _whatHappenedEditor.Text = string.Empty;
            }

            CheckDataEntered();

            // A stored recording path alone is enough to show the frame and enable Next.
            if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
            {
                NavPage.SetNextButtonEnabled(true);
                CheckDataEntered();
                _audioFrame.IsVisible = true;
            }
            else
            {
                _audioFrame.IsVisible = false;
            }

            _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
        }

        /// <summary>
        /// Detaches every handler this view attached to the editors, recorder and shared player,
        /// and stops any recording or playback in progress, so the shared singletons no longer
        /// reference this view.
        /// </summary>
        public override void CleanUp()
        {
            _specificActivityEditor.TextChanged -= ActivityTextChanged;
            _specificActivityEditor.Focused -= OnViewFocus;
            _whatHappenedEditor.TextChanged -= DescriptionTextChanged;

            if (_soundRecorder != null)
            {
                if (_soundRecorder.IsPlaying)
                {
                    _soundRecorder.StopPlaying();
                }

                if (_soundRecorder.IsRecording)
                {
                    _soundRecorder.EndRecord();
                }

                _soundRecorder.PlaybackDidEnd -= PlaybackDidEnd;
            }

            CrossMediaManager.Current.MediaItemFinished -= Current_MediaItemFinished;
            CrossMediaManager.Current.StateChanged -= Current_OnStateChanged;
            CrossMediaManager.Current.PositionChanged -= Current_PositionChanged;

            _soundRecorder?.CleanUp();
        }
    }
}
