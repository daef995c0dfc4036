/*
 * Builds one summary block with two question-and-answer pairs, specific activity and description,
 * followed by an audio row, and puts it first in the inherited ViewLayout. Shared ReportData
 * decides the audio row: a non-empty recording file path gives a Play button, and anything else
 * gives a grey "none recorded" label. Two players back the button: an ISoundHelper that plays from
 * the file path, and a plugin player loaded from the Base64 recording while the view is built.
 * InitServices must run before PrepareStreamPlayer, because loading needs the plugin player, and
 * CleanUp depends on the sound helper resolved there.
 */
using Xamarin.Forms;
using Plugin.SimpleAudioPlayer;
using SafetyProduct.Resources;
using SafetyProduct.CustomControls;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Cells.Summary_Cells
{    
    public class SummaryDescriptionView : SummaryPortionView
    {
        /// <summary>
        /// Plugin player created for each view; PlayAudio uses it only when the report carries a
        /// Base64 recording.
        /// </summary>
        ISimpleAudioPlayer _player;
        /// <summary>
        /// Platform sound helper resolved through DependencyService; it plays from the file path
        /// and is released in CleanUp.
        /// </summary>
        ISoundHelper _audioPlayer;

        /// <summary>
        /// Assigned only when a recording file path exists; otherwise it stays null.
        /// </summary>
        MultyLineButton _audioPlayButton;

        public SummaryDescriptionView(string specificActivityQuestion, string specificActivity, string descriptionQuestion, string description)
        {
            // Resolves both players first, because PrepareStreamPlayer below calls Load on the
            // plugin player.
            InitServices();

            PrepareStreamPlayer();

            var specificActivityQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = specificActivityQuestion
            };

            specificActivityQuestionLabel.TextColor = App.LookupColor("BlueTextColor");

            var specificActivityAnswerLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = specificActivity
            };

            specificActivityAnswerLabel.TextColor = App.LookupColor("BlueTextColor");

            var specificActivityQuestionAnswerGroup = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 4,
                Children = 
                {
                    specificActivityQuestionLabel,
                    specificActivityAnswerLabel
                }
            };

            var descriptionQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = descriptionQuestion
            };

            descriptionQuestionLabel.TextColor = App.LookupColor("BlueTextColor");

            var descriptionAnswerLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = description
            };

            descriptionAnswerLabel.TextColor = App.LookupColor("BlueTextColor");

            var descriptionQuestionAnswerGroup = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 4,
                Children =
                {
                    descriptionQuestionLabel,
                    descriptionAnswerLabel
                }
            };

            var audioQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize
            };
            
            audioQuestionLabel.TextColor = App.LookupColor("BlueTextColor");

            audioQuestionLabel.Text = LocalizationStrings.Audio;

            var textOrAudio = new StackLayout
            {
                Spacing = 10, 
                HorizontalOptions = LayoutOptions.Start,
                Children = { audioQuestionLabel }
            };

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };

            var audioImage = new Xamarin.Forms.Image
            {
                Source = "audio_small",
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start
            };

            // A null path is treated like an empty one, so both reach the "none recorded" branch.
            // This check only decides whether the button appears; PlayAudio decides later whether
            // the file or the Base64 data is played.
            if ((ReportData.SharedInstance.AudioRecordingFilepath ?? "") != "")
            {                
                _audioPlayButton = new MultyLineButton
                {
                    CornerRadius = 8,
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 12,
                    BorderWidth = 3,
                    BorderColor = Xamarin.Forms.Color.FromHex("#43bdac"),
                    TextColor = Colors.DefaultButtonTextColor,
                    Text = LocalizationStrings.Play,
                    BackgroundColor = Colors.DefaultButtonBGColor,
                    HeightRequest = 36,
                    WidthRequest = 100,
                    VerticalOptions = LayoutOptions.Center,
                };
                
                // Every tap toggles playback through PlayAudio; the button text does not change
                // between states.
                _audioPlayButton.Clicked += (s, e) =>
                {
                    PlayAudio();
                };

                layout.Children.Add(audioImage);
                layout.Children.Add(_audioPlayButton);
                
                textOrAudio.Children.Add(layout); 
            }
            else
            {
                var label = new Label
                {
                    Text = LocalizationStrings.None_Recorded,
                    TextColor = Color.Gray
                };

                textOrAudio.Children.Add(label);
            }

            // This order sets the order on screen: activity, description, then audio.
            var answerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 8,
                Children = {
                    specificActivityQuestionAnswerGroup,
                    descriptionQuestionAnswerGroup,
                    textOrAudio,
                }
            };

            // Index 0 puts these answers ahead of any children the base view already holds in
            // ViewLayout.
            ViewLayout.Children.Insert(0, answerLayout);
        }

        /// <summary>
        /// Releases the sound helper after the base cleanup; the plugin player is not released
        /// here.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            _audioPlayer.CleanUp();
        }

        /// <summary>
        /// Decodes the shared Base64 recording into a memory stream and passes it to the plugin
        /// player's Load. Nothing happens when the string is null or empty. Any exception from
        /// decoding or loading is discarded, so the view is still built.
        /// </summary>
        void PrepareStreamPlayer()
        {
            if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingBase64))
            {
                try
                {
                    using (var audioStream = StreamHelper.GetMemoryStreamFromBase64(ReportData.SharedInstance.AudioRecordingBase64))
                    {
                        _player.Load(audioStream);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Picks the player by whether Base64 data exists, not by the file path that made the
        /// button appear. Example: path "rec.m4a" with empty Base64 means the first tap passes that
        /// path to the helper's PlayAudio and the second tap calls StopPlaying. With Base64
        /// present, taps alternate between Play and Pause on the plugin player.
        /// </summary>
        void PlayAudio()
        {
            if (string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingBase64))
            {
                if (!_audioPlayer.IsPlaying)
                {
                    _audioPlayer.PlayAudio(ReportData.SharedInstance.AudioRecordingFilepath);
                    
                }
                else
                {
                    _audioPlayer.StopPlaying();
                }
            }
            else
            {
                if (!_player.IsPlaying)
                {
                    _player.Play();
                }
                else
                {
                    _player.Pause();
                }   
            }
        }

        /// <summary>
        /// The null check keeps a helper that is already resolved, but a new plugin player is
        /// created on every call.
        /// </summary>
        void InitServices()
        {
            if (_audioPlayer == null)
            {
                _audioPlayer = DependencyService.Get<ISoundHelper>();
            }

            _player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
        }
    }
}
