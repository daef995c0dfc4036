/*
 * Builds a summary block with the improvement question and its response above an audio row, then
 * puts it first in the inherited ViewLayout. Shared ReportData decides the audio row: a non-empty
 * recording file path gives a Play button next to a small icon, and anything else gives a grey
 * "none recorded" label. A tap toggles either a file-path sound helper or a plugin player loaded
 * from the Base64 recording, whichever PlayAudio selects. Services are resolved before the stream
 * is loaded, and CleanUp releases the sound helper.
 */
using Xamarin.Forms;
using Plugin.SimpleAudioPlayer;
using SafetyProduct.Resources;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Cells.Summary_Cells
{
    public class SummaryImprovementView : SummaryPortionView
    {
        /// <summary>
        /// Plugin player created for each view and loaded from Base64 data when the report has it.
        /// </summary>
        ISimpleAudioPlayer _player;
        /// <summary>
        /// Platform helper for playing from the file path; CleanUp needs it to be resolved in the
        /// constructor.
        /// </summary>
        ISoundHelper _audioPlayer;

        /// <summary>
        /// Null unless a recording file path exists.
        /// </summary>
        Button _audioPlayButton;

        public SummaryImprovementView(string improvementQuestion, string improvementResponse)
        {
            // Must come before PrepareStreamPlayer, which calls Load on _player.
            InitServices();

            PrepareStreamPlayer();

            var improvementQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = improvementQuestion
            };

            improvementQuestionLabel.TextColor = App.LookupColor("BlueTextColor");

            var improvementResponseLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = improvementResponse
            };

            improvementResponseLabel.TextColor = App.LookupColor("BlueTextColor");

            // Holds the question label above the response label, 4 units apart.
            var improvementQuestionAnswerGroup = new StackLayout { Spacing = 4 };
            improvementQuestionAnswerGroup.HorizontalOptions = LayoutOptions.Start;

            improvementQuestionAnswerGroup.Children.Add(improvementQuestionLabel);
            improvementQuestionAnswerGroup.Children.Add(improvementResponseLabel);
            
            var audioQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
            };

            audioQuestionLabel.TextColor = App.LookupColor("BlueTextColor");

            audioQuestionLabel.Text = LocalizationStrings.Audio;

            audioQuestionLabel.FontSize = Fonts.SummaryQuestionFontSize;

            var textOrAudio = new StackLayout { Spacing = 10, HorizontalOptions = LayoutOptions.Start };
            textOrAudio.Children.Add(audioQuestionLabel);


            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal
                , Spacing = 5
            };

            var audioImage = new Xamarin.Forms.Image
            {
                Source = "audio_small",
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start
            };

            // Null and "" are treated the same; either shows the "none recorded" label and no
            // button.
            if ((ReportData.SharedInstance.AudioRecordingFilepath ?? "") != "")
            {
                _audioPlayButton = new Button
                {
                    CornerRadius = 8,
                    HorizontalOptions = LayoutOptions.Start
                    ,FontSize = 12,
                    BorderWidth = 3,
                    BorderColor = Xamarin.Forms.Color.FromHex("#43bdac"),
                    TextColor = Colors.DefaultButtonTextColor,
                    Text = LocalizationStrings.Play,
                    BackgroundColor = Colors.DefaultButtonBGColor,
                    HeightRequest = 36,
                    WidthRequest = 100
                    ,VerticalOptions = LayoutOptions.Center
                };

                // Every tap goes through PlayAudio, which switches between playing and stopped or
                // paused.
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

            // Holds only two groups: the question-and-answer pair first, then the audio row.
            var answerLayout = new StackLayout { HorizontalOptions = LayoutOptions.Start, Spacing = 8 };
            answerLayout.Children.Add(improvementQuestionAnswerGroup);
            answerLayout.Children.Add(textOrAudio);

            // Inserted at index 0 so it comes before any children the base class already added.
            ViewLayout.Children.Insert(0, answerLayout);
        }


        public override void CleanUp()
        {
            base.CleanUp();
            _audioPlayer.CleanUp();
        }

        /// <summary>
        /// Skips null or empty Base64; otherwise decodes it into a memory stream and passes it to
        /// the plugin player. Exceptions from decoding or loading are discarded, so the view is
        /// still built.
        /// </summary>
        void PrepareStreamPlayer()
        {
            if (!string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingBase64))
            {
                try
                {
                    var audioStream = StreamHelper.GetMemoryStreamFromBase64(ReportData.SharedInstance.AudioRecordingBase64);
                    _player.Load(audioStream);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// With empty Base64, the helper plays the file path, or stops if it is already playing.
        /// Otherwise the plugin player plays or pauses. Example: with Base64 present, taps
        /// alternate Play, Pause, Play.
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
        /// Keeps a helper that is already set, but always creates a new plugin player.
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
