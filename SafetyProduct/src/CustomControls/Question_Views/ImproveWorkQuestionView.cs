/*
 * Shows a question that takes a free-text improvement answer and an optional spoken recording, and
 * lets the user record, replay and delete that recording. The shared ReportData instance holds the
 * audio state: file path, base64 copy, audio id and duration. Every audio handler reads or writes
 * that state. The cross-platform media manager plays files back, and its events drive the position
 * label and the slider. A sound helper does the recording: the record button starts it with a
 * one-second timer, and the stop button or a 120-tick limit ends it, then uploads or queues the
 * file and loads it for playback. OnAppearing registers keyboard and upload callbacks that
 * OnDisappearing removes, and CleanUp detaches the remaining handlers.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MediaManager;
using MediaManager.Media;
using MediaManager.Player;
using MediaManager.Playback;
using Prism.Ioc;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace SafetyProduct.CustomControls.Question_Views
{
    /// <summary>
    /// Next is enabled when the editor has non-blank text or a recording path exists, and several
    /// handlers re-evaluate that rule after changing either one. The audio frame and the
    /// record/stop button row are kept opposite: wherever the frame's visibility changes, the row
    /// is set to the reverse.
    /// </summary>
    public class ImproveWorkQuestionView : QuestionView
    {
        /// <summary>
        /// Counts one-second timer ticks since recording started; the tick handler stops the
        /// recording when the count reaches 120.
        /// </summary>
        private int _timerCount = 0;
        private IFileHandler _fileHandler;
        /// <summary>
        /// Each StartRecordTimer call creates a new timer, and StopRecordTimer stops it.
        /// </summary>
        private Timer _timer;
        private DateTime _startTime;
        private ISoundHelper _soundRecorder;
        private Label _labelPositionStatus, _audioTitleLabel, _timerLabel;
        private Slider _sliderPlayDisplay;
        private StackLayout _audioStack, _recordingButtonsLayout;
        private Frame _audioFrame;
        private MultyLineButton _stopButton, _recordButton;
        private ImageButton _playButton;
        /// <summary>
        /// Its text is the answer that GetUserAnswer stores under the question's first answer key.
        /// </summary>
        private readonly ExpandableEditor _improvementsEditor;
        private QuestionObject _question;

        public ImproveWorkQuestionView(QuestionObject question) : base(question)
        {
            _question = question;
            //init FileHandler
            if (_fileHandler == null)
            {
                // Resolved from the application's dependency container; InitAudio uses it to write
                // the stored base64 audio back to a file.
                _fileHandler = ((App) Application.Current).Container.Resolve<IFileHandler>();
            }

            //init the media manager
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android, playback plays once and stops at the end, while other platforms
                // repeat. On Android, Current_MediaItemFinished also seeks back to the start.
                CrossMediaManager.Current.RepeatMode = RepeatMode.Off;
            }
            else
            {
                CrossMediaManager.Current.RepeatMode = RepeatMode.All;
            }

            // CrossMediaManager.Current is a shared static instance, so these handlers stay
            // attached until CleanUp removes them. The state and position handlers post their work
            // to the main thread before touching controls.
            CrossMediaManager.Current.MediaItemFinished += Current_MediaItemFinished;
            CrossMediaManager.Current.StateChanged += Current_OnStateChanged;
            CrossMediaManager.Current.PositionChanged += Current_PositionChanged;

            //input
            _improvementsEditor = new ExpandableEditor
            {
                FontSize = Fonts.DefaultEditorFontSize,
                FontFamily = Fonts.DefaultEditorFont,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = LocalizationStrings.Response,
                Margin = new Thickness(20, 0),
                MaxLength = int.MaxValue
            };

            // Only on iOS does focusing the editor translate the content layout by a fixed offset;
            // see ResponseBox_Focused.
            if (Helper.IsIOS)
            {
                _improvementsEditor.Focused += ResponseBox_Focused;
                _improvementsEditor.Unfocused += ResponseBox_Unfocused;
            }

            // Every text change re-evaluates the Next button and the visibility of the audio
            // frame.
            _improvementsEditor.TextChanged += ImprovementsChanged;

            contentLayout.Margin = new Thickness(0, 30, 0, 0);
            contentLayout.Children.Add(_improvementsEditor);
            // CreateRecordingButtons assigns every audio control field, so it has to run here
            // before any handler or OnAppearing uses them.
            contentLayout.Children.Add(CreateRecordingButtons());

            BackgroundColor = App.LookupColor("backgroundQuestionBodyColor");
            Content = contentLayout;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // The callbacks are keyed by the question id, which is how
            // RemoveNotificationsForQuestion in OnDisappearing and GetUserAnswer finds them again.
            KeyboardNotifications.RegisterForKeyboardHasShown(_question.QId, OnKeyboardWillDisplay);
            KeyboardNotifications.RegisterForKeyboardHasHidden(_question.QId, OnKeyboardWillHide);

            // Upload progress arrives as "Uploading" messages that carry an UploadModel;
            // HandleUploading turns them into a loading dialog and a final alert.
            MessagingCenter.Subscribe<UploadModel>(this, "Uploading", HandleUploading);

            // Next is set from the text and the stored path before any audio is loaded.
            CheckDataEntered();

            InitAudio();
        }

        /// <summary>
        /// Loads an existing recording into the player, and a stored base64 copy takes priority.
        /// That copy is written to a new file named MyAudio_ plus a yyyyMMddHHmmss timestamp and
        /// the stored extension. With only a file path, InitRecord loads that file instead. With
        /// neither, nothing is loaded.
        /// </summary>
        private void InitAudio()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingBase64))
                {
                    try
                    {
                        // The loading dialog stays up until the using block disposes it, whether
                        // the save succeeds or throws.
                        using (UserDialogs.Instance.Loading(LocalizationStrings.ConveringAudioFile))
                        {
                            string path = await _fileHandler.SaveAudioFileAsync(ReportData.SharedInstance.AudioRecordingBase64,
                                "MyAudio_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + ReportData.SharedInstance.AudioRecordingType);


                            if (!string.IsNullOrEmpty(path))
                            {
                                // Playing for 100 ms and then pausing puts the file into the
                                // player without leaving it playing. The position label and slider
                                // are then reset to zero against the loaded duration.
                                await CrossMediaManager.Current.Play(path);

                                await Task.Delay(100);
                                await CrossMediaManager.Current.Pause();
                                await Task.Delay(100);

                                SetupCurrentMediaPositionData(new TimeSpan(0, 0, 0));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
                    {
                        InitRecord();
                    }
                }
            }); 	
        }

        /// <summary>
        /// Chooses between pause and play from the player's current state, not from the button
        /// icon.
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
        /// The handler attached to the play button in CreateRecordingButtons; it posts the toggle
        /// to the main thread.
        /// </summary>
        private void PlayAudioClicked(object sender, EventArgs e)
        {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await OnPlayButtonAsync();
                });
        }

        /// <summary>
        /// The returned task completes as soon as the work is posted, so callers that await it do
        /// not wait for the pause itself. The icon swap, the pause and the bounce animation run
        /// later on the main thread. The play icon is set first, so the button shows the next
        /// action.
        /// </summary>
        private async Task SetPauseAsync()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _playButton.Source = "play.png";
                await Task.Delay(10);
                await CrossMediaManager.Current.Pause();
                await _playButton.ScaleTo(1.08, 150, Easing.BounceOut);
                await _playButton.ScaleTo(1, 150, Easing.BounceIn);
            });
        }

        /// <summary>
        /// Mirrors SetPauseAsync but resumes the current item without a path. Something must
        /// already be loaded by InitAudio or InitRecord.
        /// </summary>
        private async Task SetPlayAsync()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _playButton.Source = "pause.png";
                await Task.Delay(10);
                await CrossMediaManager.Current.Play();
                await _playButton.ScaleTo(1.08, 150, Easing.BounceOut);
                await _playButton.ScaleTo(1, 150, Easing.BounceIn);
            });
        }

        /// <summary>
        /// Resets the counter and the start time for a new recording and ticks every 1000 ms on a
        /// timer thread.
        /// </summary>
        public void StartRecordTimer()
        {
            _timer = new Timer();
            _timer.Interval = 1000;
            _startTime = DateTime.Now;
            _timerCount = 0;
            _timer.Elapsed += OnTimerTickHandler;
            _timer.Start();
        }

        /// <summary>
        /// Elapsed runs on a timer thread, so the label update and the limit check are posted to
        /// the main thread.
        /// </summary>
        private void OnTimerTickHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Start minus now is negative, but the custom mm\:ss TimeSpan format prints no
                // sign. For example, 75 seconds after start the label reads 01:15.
                var duration = _startTime - DateTime.Now;
                _timerLabel.Text = duration.ToString("mm\\:ss");
                _timerCount++;

                // 120 ticks at one second each cap a recording at about two minutes. Stopping goes
                // through the same path as pressing the stop button.
                if (_timerCount == 120)
                {
                    _timer.Stop();
                    StopButtonClicked(null, null);
                }
            });
        }

        /// <summary>
        /// Moves the final elapsed time into the position label as 00:00/elapsed, for example
        /// 00:00/01:15, and clears the timer label. The label work is posted, while the timer is
        /// stopped at once on the calling thread.
        /// </summary>
        public void StopRecordTimer()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _labelPositionStatus.Text = "00:00/" + _timerLabel.Text;
                _timerLabel.Text = string.Empty;
            });
            _timer.Stop();
        }
        /// <summary>
        /// Loads the file at the stored path by playing and then pausing it, but only when there is
        /// no base64 copy, because InitAudio handles that case. SetPauseAsync also resets the
        /// button to the play icon.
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
        /// Loading resets the slider to 0. Playing sets the slider maximum to the duration in
        /// ticks, the same unit SetupCurrentMediaPositionData uses for the value, and skips a zero
        /// duration.
        /// </summary>
        private void SetupCurrentMediaPlayerState(MediaPlayerState currentPlayerState)
        {
            if (currentPlayerState == MediaPlayerState.Loading)
            {
                _sliderPlayDisplay.Value = 0;
            }
            else if(currentPlayerState == MediaPlayerState.Playing)
            {
                if(CrossMediaManager.Current.Duration.Ticks > 0)
                {
                    _sliderPlayDisplay.Maximum = CrossMediaManager.Current.Duration.Ticks; // has to be here not in load
                }
            }
        }
        /// <summary>
        /// When an item ends, reloads the file, shows the play icon and, on Android where repeat is
        /// off, rewinds so the next play starts from the beginning.
        /// </summary>
        private async void Current_MediaItemFinished(object sender, MediaItemEventArgs e)
        {
            InitRecord();
            await SetPauseAsync();
            if (Device.RuntimePlatform == Device.Android) { 
                await CrossMediaManager.Current.SeekToStart();
            }
        }
        private void Current_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupCurrentMediaPositionData(e.Position);
            });
        }
        /// <summary>
        /// Shows position and duration as mm:ss; for example, 35 seconds into an 80-second file
        /// gives 00:35/01:20. It also sets the slider value in ticks, so it lines up with the tick
        /// maximum. The work is posted again even when the caller is already on the main thread.
        /// </summary>
        private void SetupCurrentMediaPositionData(TimeSpan currentPlaybackPosition)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    string formattedDuration = CrossMediaManager.Current.Duration.ToString("mm\\:ss");

                    _labelPositionStatus.Text = currentPlaybackPosition.ToString("mm\\:ss") + "/" + formattedDuration;
                    _sliderPlayDisplay.Value = currentPlaybackPosition.Ticks;
                }
                catch
                {

                }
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
        /// Next is enabled when the editor has non-blank text or a recording path is set; text made
        /// only of whitespace counts as empty.
        /// </summary>
        private void CheckDataEntered()
        {
            NavPage.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(_improvementsEditor.Text) || !string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath));
        }

        /// <summary>
        /// Undoes the keyboard and upload registrations made in OnAppearing, then pauses and
        /// rewinds playback. The pause is only posted (see SetPauseAsync), while the rewind is
        /// awaited directly.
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
        /// Stores the editor text under the first answer key. The duration in seconds is written
        /// only while an audio id is set, and ClearAudioState resets that id to 0.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], _improvementsEditor.Text);

            if (ReportData.SharedInstance.CurrentStatementData.AudioId != 0)
            {
                ReportData.SharedInstance.CurrentStatementData.AudioDuration = (decimal?)CrossMediaManager.Current?.Duration.TotalSeconds;
            }

            KeyboardNotifications.RemoveNotificationsForQuestion(_question.QId);
        }

        /// <summary>
        /// Restores the saved text. Next follows whether a stored answer exists, even an empty one,
        /// and SetPlayButtonStateAndNext then enables Next anyway when a recording path exists.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            bool recieved = ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[0], out string answer1);

            _improvementsEditor.Text = answer1;

            NavPage.SetNextButtonEnabled(recieved);
            
            SetPlayButtonStateAndNext();
        }

        /// <summary>
        /// A non-empty path enables Next and shows the frame, unless the path is only whitespace;
        /// then the frame stays hidden while Next is still enabled. With no path the frame is
        /// hidden and Next is left as it was.
        /// </summary>
        private void SetPlayButtonStateAndNext()
        {
            if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
            {
                _audioFrame.IsVisible = !string.IsNullOrWhiteSpace(ReportData.SharedInstance.AudioRecordingFilepath);
                NavPage.SetNextButtonEnabled(true);
            }
            else
            {
                _audioFrame.IsVisible = false;

            }
            _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
            
        }

        /// <summary>
        /// Removes the handlers attached in the constructor and CreateRecordingButtons, then shuts
        /// down the sound helper. Playback or recording is stopped before the helper's own CleanUp.
        /// The helper is only set once recording has been attempted.
        /// </summary>
        public override void CleanUp()
        {
            _playButton.Clicked -= PlayButtonClicked;
            _recordButton.Clicked -= RecordButtonClicked;
            _stopButton.Clicked -= StopButtonClicked;
            _improvementsEditor.TextChanged -= ImprovementsChanged;

            CrossMediaManager.Current.MediaItemFinished -= Current_MediaItemFinished;
            CrossMediaManager.Current.StateChanged -= Current_OnStateChanged;
            CrossMediaManager.Current.PositionChanged -= Current_PositionChanged;

            if (_soundRecorder != null)
            {
                _soundRecorder.PlaybackDidEnd -= PlaybackDidEnd;

                if (_soundRecorder.IsPlaying)
                {
                    _soundRecorder.StopPlaying();
                } 

                if (_soundRecorder.IsRecording)
                {
                    _soundRecorder.EndRecord();
                }

                _soundRecorder.CleanUp();
            }
        }

        /// <summary>
        /// While an upload runs, shows a loading dialog. Each message reporting that the upload is
        /// no longer running hides the dialog and posts a saved-audio alert to the main thread.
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

        private void ResponseBox_Unfocused(object sender, FocusEventArgs e)
        {
            // A duration of 0 makes the move instant; losing focus leaves the layout at a 10-unit
            // offset.
            contentLayout.TranslateTo(0, 10, 0);
        }
        private void ResponseBox_Focused(object sender, FocusEventArgs e)
        {
            // The offset is 100, or 150 for screen heights from 500 up to but not including 600.
            // For example, 568 gives 150 and 667 gives 100.
            int yTranslation = 100;
            double screenHeight = DeviceInfoLegacy.ScreenSize.Height;
            if (screenHeight < 600 && screenHeight >= 500)
            {
                yTranslation = 150; // for iPhone se
            }
            contentLayout.TranslateTo(0, yTranslation, 0);
        }
        /// <summary>
        /// Builds the recording panel: the header labels, the elapsed-time label, the record/stop
        /// row, and the hidden audio frame with playback controls and a delete button. It assigns
        /// the fields that the recording and playback handlers use.
        /// </summary>
        private View CreateRecordingButtons()
        {
            StackLayout recordLayout = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 10 };

            //Label for Audio test
            Label recordLabel = new Label
            {
                FontSize = 14,
                TextColor = App.LookupColor("BlueTextColor"),
                Text = LocalizationStrings.Audio,
                HorizontalOptions = LayoutOptions.Center
            };

            var recordImage = new Image()
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = "audio.png",
                AutomationId = "audioImage",
            };

            var timeLimitLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = LocalizationStrings.Optional,
                TextColor = App.LookupColor("BlueTextColor"),
                FontSize = 14,
            };

            Label audioDuration = new Label
            {
                FontSize = 14,
                TextColor = App.LookupColor("BlueTextColor"),
                Text = LocalizationStrings.MaximumTimeLimit,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            recordLayout.Children.Add(recordLabel);
            recordLayout.Children.Add(recordImage);
            recordLayout.Children.Add(timeLimitLabel);
            recordLayout.Children.Add(audioDuration);


            double width = 120;
            _recordingButtonsLayout = new StackLayout() { HorizontalOptions = LayoutOptions.Center, Spacing = 8, Orientation = StackOrientation.Horizontal };
           
            _recordButton = new MultyLineButton
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = width,
                BackgroundColor = Colors.DefaultButtonBGColor,
                TextColor = Colors.DefaultButtonTextColor,
                Text = " 🔴 " + LocalizationStrings.StartUpperCase,
                Margin = new Thickness(3),
            };

            _recordButton.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            _recordButton.SetValue(AutomationProperties.NameProperty, "startRecordButton");
            _recordButton.SetValue(AutomationProperties.HelpTextProperty, "startRecordButtonHelpText");
            _recordButton.SetValue(AutomationProperties.LabeledByProperty, "startRecordButtonLabeledBy");

            _recordButton.Clicked += RecordButtonClicked;
            _recordingButtonsLayout.Children.Add(_recordButton);

            // Starts disabled. OnRecordButtonAsync enables it once recording begins, and
            // OnStopButton disables it again. On iOS the label uses a differently encoded square
            // glyph.
            _stopButton = new MultyLineButton
            {
                IsEnabled = false,
                WidthRequest = width,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Colors.DefaultButtonBGColor,
                TextColor = Colors.DefaultButtonTextColor,
                Text = Device.RuntimePlatform == Device.iOS ? " ⬜️ " + LocalizationStrings.StopUpperCase : " ⬜ " + LocalizationStrings.StopUpperCase,
                Margin = new Thickness(3),
            };
            
            _stopButton.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            _stopButton.SetValue(AutomationProperties.NameProperty, "stopRecordButton");
            _stopButton.SetValue(AutomationProperties.HelpTextProperty, "stopRecordButtonHelpText");
            _stopButton.SetValue(AutomationProperties.LabeledByProperty, "stopRecordButtonLabeledBy");

            _stopButton.Clicked += StopButtonClicked;
            _recordingButtonsLayout.Children.Add(_stopButton);

            _timerLabel = new Label { FontSize = 15, Text = string.Empty, TextColor = App.LookupColor("BlueTextColor"), HorizontalTextAlignment = TextAlignment.Center };

            recordLayout.Children.Add(_timerLabel);

            recordLayout.Children.Add(_recordingButtonsLayout);

            //Play your recording
            _playButton = new ImageButton
            {
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                HeightRequest = 40,
                BackgroundColor = Color.Transparent,
                Source = "play.png"
            };
            _playButton.Clicked += PlayAudioClicked;

            _audioTitleLabel = new Label
            {
                FontSize = 16,
                FontFamily = Fonts.DefaultEditorFont,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = App.LookupColor("BlueTextColor"),
                Text = LocalizationStrings.YourRecordedAudio,
                LineBreakMode = LineBreakMode.MiddleTruncation,
                VerticalOptions = LayoutOptions.Center
            };

            var image = new Image
            {
                Source = "audio_small",
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Center
            };

            StackLayout playVoiceRecordLayout = new StackLayout { HorizontalOptions = LayoutOptions.Center, Spacing = 10, Orientation = StackOrientation.Horizontal };
            playVoiceRecordLayout.Children.Add(image);
            playVoiceRecordLayout.Children.Add(_playButton);

            // InputTransparent stops touches from moving the slider, so it only shows progress.
            // SetupCurrentMediaPlayerState sets its maximum in ticks.
            _sliderPlayDisplay = new Slider
            {
                Minimum = 0,
                MinimumTrackColor = Color.FromHex("#C8C8C8"),
                ThumbColor = Color.FromHex("#C8C8C8"),
                MaximumTrackColor = Color.LightGray,
                Value = 0,
                InputTransparent = true
            };

            _labelPositionStatus = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "00:00/00:00",
                FontSize = 13,
                TextColor = App.LookupColor("BlueTextColor"),
                HorizontalTextAlignment = TextAlignment.Center
            };

            StackLayout stack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

            _audioStack = new StackLayout
            {
                Margin = new Thickness(0, 0, 20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Children = { _audioTitleLabel, _labelPositionStatus, _sliderPlayDisplay, playVoiceRecordLayout }
            };

            stack.Children.Add(_audioStack);

            // Nothing is deleted until the user confirms; see OnTapDeleteRecordAsync.
            var deleteButton = new ImageButton
            {
                Source = "red_del.png",
                WidthRequest = 45,
                HeightRequest = 45,
                Command = new Command(async () =>
                {
                    await OnTapDeleteRecordAsync();
                }),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Padding = 15,
            };

            BoxView vertialSeparator = new BoxView() { WidthRequest = 1, BackgroundColor = Color.DarkSlateGray, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };

            stack.Children.Add(vertialSeparator);

            stack.Children.Add(deleteButton);

            // Hidden until a recording exists, and always toggled opposite to the record/stop row.
            _audioFrame = new Frame { Margin = new Thickness(0, 10, 0, 0), Padding = new Thickness(20, 20, 10, 20), IsVisible = false, HasShadow = false, CornerRadius = 8, Content = stack, BorderColor = Color.DarkSlateGray, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };


            recordLayout.Children.Add(_audioFrame);

            return new Frame { HasShadow = false, Margin = new Thickness(20, 0, 20, 20), BorderColor = Color.LightGray, Content = recordLayout, CornerRadius = 8 };
        }

        /// <summary>
        /// Only after a Yes: deletes the local and remote copies and recomputes Next, which now
        /// depends on the text alone because the path is cleared. It then shows the record row
        /// again and stops the player.
        /// </summary>
        async Task OnTapDeleteRecordAsync()
        {
            if (await UserDialogs.Instance.ConfirmAsync(LocalizationStrings.DeleteRecordQuestion,
                LocalizationStrings.Delete, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                DeleteRecord();
                CheckDataEntered();
                _audioFrame.IsVisible = false;
                _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
                await CrossMediaManager.Current.Stop();
            }
        }

        /// <summary>
        /// Next is first set from the text alone. SetPlayButtonStateAndNext then enables it again
        /// when a recording path exists, so the result matches CheckDataEntered.
        /// </summary>
        private void ImprovementsChanged(object sender, EventArgs args)
        {
            NavPage.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(_improvementsEditor.Text));
            SetPlayButtonStateAndNext();
        }

        private async void PlayButtonClicked(object sender, EventArgs e)
        {
            await OnPlayButtonAsync();
        }

        /// <summary>
        /// The timer starts whenever OnRecordButtonAsync returns true, and that method returns
        /// false only when microphone permission is refused.
        /// </summary>
        private async void RecordButtonClicked(object sender, EventArgs e)
        {
            if (await OnRecordButtonAsync())
            {
                StartRecordTimer();
            }
        }

        private async Task<bool> OnRecordButtonAsync()
        {
            bool isMicrophonePermissionOk = await PermissionsHelper.RequestPermissionIfNeeded<Permissions.Microphone>();

            if (!isMicrophonePermissionOk)
            {
                await NavPage.DisplayAlert(LocalizationStrings.Error, LocalizationStrings.MicrophonePermissionRequired,
                    LocalizationStrings.OK);
                return false;
            }

            // When the audio frame is visible, a recording already exists, so nothing changes and
            // true is still returned.
            if (!_audioFrame.IsVisible)
            {
                _recordButton.IsEnabled = false;
                _timerLabel.Text = "00:00";

                if (_soundRecorder == null)
                {
                    // The sound helper comes from the base view the first time record is pressed.
                    _soundRecorder = SoundHelper;
                    // Removing the handler before adding it keeps PlaybackDidEnd from being
                    // attached twice.
                    _soundRecorder.PlaybackDidEnd -= PlaybackDidEnd;
                    _soundRecorder.PlaybackDidEnd += PlaybackDidEnd;
                }

                // A press while recording acts as stop. A new recording starts only when no file
                // path is stored.
                if (!_soundRecorder.IsRecording)
                {
                    if (string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
                    {
                        string error;
                        string filepath = string.Empty;
                        // Init supplies the target path and an error text. The path is stored even
                        // when an error comes back, and recording starts only when the error is
                        // null.
                        _soundRecorder.Init(out filepath, out error);
                        ReportData.SharedInstance.AudioRecordingFilepath = filepath;

                        if (error != null)
                        {
                            await NavPage.DisplayAlert(LocalizationStrings.Error, error, LocalizationStrings.OK);
                        }
                        else
                        {
                            //Record is audio Recording
                            _soundRecorder.StartRecord();
                            // Next stays disabled while recording, until OnStopButton enables it.
                            NavPage.SetNextButtonEnabled(false);
                            _stopButton.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    OnStopButton();
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes the local file and, unless the file name contains MyAudio, asks the web service
        /// to delete the media, using the file name without its extension as the key. Files written
        /// by InitAudio carry that prefix, so they are only deleted locally.
        /// </summary>
        private void DeleteRecord()
        {
            try
            {
                FileHandler.DeleteFile(ReportData.SharedInstance.AudioRecordingFilepath);

                var filename = Path.GetFileNameWithoutExtension(ReportData.SharedInstance.AudioRecordingFilepath);

                if(!filename.Contains("MyAudio"))
                    WebServices.DeleteMedia(MediaTypeEnumeration.Audio, filename);
            }
            catch (Exception)
            {

            }
            
            // Runs even when the delete throws, so the audio state is cleared and the record row
            // shown in every case.
            ClearAudioState();

            _audioFrame.IsVisible = false;
            _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
        }

        /// <summary>
        /// Resets every audio field on the shared report data. With the audio id at 0,
        /// GetUserAnswer no longer writes a duration, and with no path, Next depends on the text
        /// alone.
        /// </summary>
        private void ClearAudioState()
        {
            ReportData.SharedInstance.AudioRecordingFilepath = null;
            ReportData.SharedInstance.AudioRecordingBase64 = string.Empty;
            ReportData.SharedInstance.CurrentStatementData.AudioId = 0;
            ReportData.SharedInstance.CurrentStatementData.AudioDuration = null;
        }

        /// <summary>
        /// Shared by the stop button and the 120-tick limit: it ends the recording, then stops the
        /// timer and moves the elapsed time into the position label.
        /// </summary>
        private void StopButtonClicked(object sender, EventArgs e)
        {
            OnStopButton();
            StopRecordTimer();
        }

        /// <summary>
        /// Uses _soundRecorder, which is set the first time record is pressed; the stop button
        /// stays disabled until recording starts.
        /// </summary>
        private void OnStopButton()
        {
            if (_soundRecorder.IsRecording)
            {
                _soundRecorder.EndRecord();
                _stopButton.IsEnabled = false;

                if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
                {
                    NavPage.SetNextButtonEnabled(true);
                    _audioFrame.IsVisible = true;
                    // With a network connection the file is uploaded right away. Otherwise its
                    // path is kept as the statement's UnuploadedAudioUri.
                    if (WebServices.HasNetworkConnection())
                    {
                        WebServices.UploadMedia(MediaTypeEnumeration.Audio, ReportData.SharedInstance.AudioRecordingFilepath, -1);
                    }
                    else
                    {
                        ReportData.SharedInstance.CurrentStatementData.UnuploadedAudioUri = ReportData.SharedInstance.AudioRecordingFilepath;
                    }
 
                    CheckDataEntered();
                    // Loads the new file into the media player so it can be replayed from the
                    // audio frame.
                    InitRecord();
                }
            }
            else if (_soundRecorder.IsPlaying)
            {
                _soundRecorder.StopPlaying();
                _stopButton.IsEnabled = false;

                if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingFilepath))
                {
                    _audioFrame.IsVisible = !string.IsNullOrWhiteSpace(ReportData.SharedInstance.AudioRecordingFilepath);
                }
            }

            // Whichever branch ran, record is enabled again and the button row is set opposite to
            // the frame.
            _recordButton.IsEnabled = true;
            _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
        }

        /// <summary>
        /// When the sound helper's playback ends, shows the audio frame and hides the record row.
        /// </summary>
        private void PlaybackDidEnd(object sender, EventArgs args)
        {
            _audioFrame.IsVisible = true;
            _recordingButtonsLayout.IsVisible = !_audioFrame.IsVisible;
        }

        /// <summary>
        /// Holds how far the page content was raised for the keyboard. OnKeyboardWillHide lowers it
        /// by the same amount and resets it to 0.
        /// </summary>
        private double viewOffsetByKeyboard;
        private void OnKeyboardWillDisplay(Rectangle keyboardRect)
        {
            viewOffsetByKeyboard = 0;
            // Raises the page only when the editor's bottom falls below the keyboard's top. For
            // example, with Y 200, an editor bottom of 300 and the keyboard at 420, the content
            // moves up 80 over 350 ms.
            if (Y + _improvementsEditor.Bounds.Bottom > keyboardRect.Y)
            {
                viewOffsetByKeyboard = (Y + _improvementsEditor.Bounds.Bottom) - keyboardRect.Y;
            }

            if (viewOffsetByKeyboard > 0)
            {
                var adjustedRect = NavPage.Content.Bounds;
                adjustedRect.Y = adjustedRect.Y - viewOffsetByKeyboard;
                NavPage.Content.LayoutTo(adjustedRect, 350, Easing.SinOut);
            }
        }

        private void OnKeyboardWillHide(Rectangle keyboardRect)
        {
            // Only a positive offset is undone, so a hide without an earlier raise leaves the
            // layout alone.
            if (viewOffsetByKeyboard > 0)
            {
                var adjustedRect = NavPage.Content.Bounds;
                adjustedRect.Y = adjustedRect.Y + viewOffsetByKeyboard;
                NavPage.Content.LayoutTo(adjustedRect,350,Easing.SinOut);
                viewOffsetByKeyboard = 0;
            }
        }
    }
}
