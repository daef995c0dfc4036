/*
 * Records microphone audio to .m4a files and plays audio files back, telling shared code when
 * playback ends. Init must run before recording: it configures a MediaRecorder and picks a
 * timestamped output path in an AudioRecordings folder. StartRecord and EndRecord then drive that
 * recorder, which EndRecord releases, so Init is needed again for each recording. Playback creates
 * a new MediaPlayer and arms a one-shot timer for the clip's duration. When the timer fires or
 * StopPlaying is called, PlaybackEnded releases the player and raises PlaybackDidEnd on the UI
 * thread.
 */
using Java.Lang;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Resources;
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
using Activity = Android.App.Activity;
using Android.Media;
using Android.Runtime;
using Android.OS;
using System.IO;

namespace SafetyProduct.Droid.Dependency
{
    /// <summary>
    /// Turns an AudioTrack marker-reached callback into the OnPlaybackDidEnd action. Periodic
    /// position callbacks are ignored.
    /// </summary>
    public class PlaybackEndListener : Java.Lang.Object, AudioTrack.IOnPlaybackPositionUpdateListener
    {
        public Action OnPlaybackDidEnd { get; set; }

        public void OnPeriodicNotification(AudioTrack track)
        { }

        public void OnMarkerReached(AudioTrack track)
        {
            OnPlaybackDidEnd?.Invoke();
        }
    }

    public class SoundHelper : ISoundHelper
    {
        public event EventHandler PlaybackDidEnd;

        private MediaRecorder _mediaRecorder;
        private MediaPlayer _mediaPlayer;

        private System.Threading.Timer _stopTimer;
        private string _soundFilePath;

        /// <summary>
        /// Holds the start timestamp while recording, the recorded length in milliseconds after
        /// EndRecord, and the player's duration in milliseconds during playback.
        /// </summary>
        private long _audioLength;
        private bool _endPlaying;

        public bool IsRecording { get; set; }
        public bool IsPlaying { get; set; }

        public void Init(out string fullFilePath, out string error)
        {
            error = null;
            fullFilePath = null;
            try
            {
                _mediaRecorder = new MediaRecorder();

                // The setters follow MediaRecorder's required order: source, then output format,
                // then encoder settings and output file, with Prepare last. Out of order,
                // MediaRecorder throws IllegalStateException. The settings give stereo HE-AAC at
                // 128 kbps and 44.1 kHz in an MPEG-4 container.
                _mediaRecorder.SetAudioSource(AudioSource.Mic);
                _mediaRecorder.SetOutputFormat(OutputFormat.Mpeg4);
                _mediaRecorder.SetAudioEncoder(AudioEncoder.HeAac);
                _mediaRecorder.SetAudioChannels(2);
                _mediaRecorder.SetAudioEncodingBitRate(128000);
                _mediaRecorder.SetAudioSamplingRate(44100);

                // Create folder if it does not exist

                var audioDirectory = GetAudioDirectory();

                // Generate a unique file name
                string fileName = $"MyAudio_{DateTime.Now.ToString("yyyyMMddHHmmss")}.m4a";

                _soundFilePath = Path.Combine(audioDirectory, fileName);

                // Make sure file doesn't already exist, then delete it if it does

                if (File.Exists(_soundFilePath))
                {
                    File.Delete(_soundFilePath);
                }

                fullFilePath = _soundFilePath;

                _mediaRecorder.SetOutputFile(fullFilePath);
                _mediaRecorder.Prepare();

            }
            catch (System.Exception e)
            {
                // Any failure is reported with this message, not only a missing permission. If
                // only Prepare failed, fullFilePath already holds the chosen path.
                error = LocalizationStrings.CantFindMicrofonePermissions;
            }

        }


        public void StartRecord()
        {
            // StartRecord does nothing while a recording or playback is already in progress.
            if (!IsRecording && !IsPlaying)
            {
                IsRecording = true;
                StartRecorder();
            }
        }

        public void EndRecord()
        {
            try
            {
                _mediaRecorder?.Stop();
                // StartRecorder stored ElapsedRealtime here, so subtracting gives the length. For
                // example, a start at 50000 ms and a stop at 62500 ms gives 12500 ms.
                _audioLength = global::Android.OS.SystemClock.ElapsedRealtime() - _audioLength;
                IsRecording = false;
                _mediaRecorder?.Reset();
                // A released recorder cannot be restarted, which is why Init must run again before
                // the next recording.
                _mediaRecorder?.Release();
            }
            catch (Java.Lang.RuntimeException e)
            {
                // stop was called too fast. reset the recorder and ignore the exeption.
                IsRecording = false;
                _mediaRecorder?.Reset();
                _mediaRecorder?.Release();
            }
            catch (System.Exception)
            {
                // Just in case
            }
        }

        public void PlayRecordedAudio()
        {
            // Plays the path chosen by the most recent Init.
            Playback(_soundFilePath);
        }

        public void PlayAudio(string filename)
        {
            Playback(filename);
        }

        public void StopPlaying()
        {
            // Acts only while playing, because PlaybackEnded uses _mediaPlayer, which is set to
            // null once playback has ended.
            if (IsPlaying)
            {
                try
                {
                    PlaybackEnded();
                }
                catch (System.Exception e)
                {
                    // Just in case
                }
            }
        }

        public void CleanUp()
        {
            try
            {
                // Releases the native recorder, the player and the timer. The fields keep their
                // references afterwards.
                if (_mediaRecorder != null)
                {
                    _mediaRecorder?.Release();
                }

                if (_mediaPlayer != null)
                {
                    _mediaPlayer?.Release();
                }

                if (_stopTimer != null)
                {
                    _stopTimer?.Dispose();
                }
                IsPlaying = false;
            }
            catch (System.Exception e)
            {
                var extraData = new Dictionary<string, string>
                {
                    {"Class => Xamarin.Android SoundHelper", "method => CleanUp() catched an error"}
                };
            }
        }

        #region Private Methods

        private void StartRecorder()
        {
            try
            {
                IsRecording = true;
                _mediaRecorder.Start();
                // The timestamp is taken right after Start succeeds, and EndRecord subtracts from
                // it.
                _audioLength = global::Android.OS.SystemClock.ElapsedRealtime();
            }
            catch (System.Exception e)
            {

            }

        }

        private void Playback(string filename)
        {
            _mediaPlayer = new MediaPlayer();
            try
            {

                _mediaPlayer.SetDataSource(filename);
                // Prepare is synchronous, so the clip duration is known by the time PlayAudioTrack
                // reads it.
                _mediaPlayer.Prepare();
                _mediaPlayer.Start();
                PlayAudioTrack();
            }
            catch (System.Exception e)
            {
            }
        }

        private void PlayAudioTrack()
        {
            _stopTimer?.Dispose();
            // Any earlier timer is disposed first, so an old clip's end cannot fire during this
            // one. The new timer is created without a due time and stays idle until Change.
            _stopTimer = new System.Threading.Timer(AudioEnd);

            _audioLength = _mediaPlayer.Duration;

            // A due time equal to the clip length and a period of 0 fire AudioEnd exactly once.
            // For example, a 12500 ms clip ends playback 12.5 s after this call.
            _stopTimer.Change(_audioLength, 0);
            _mediaPlayer.Start();
            IsPlaying = true;

        }

        private string GetAudioDirectory()
        {
            var myDocs = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            var file = Path.Combine(myDocs, "AudioRecordings");

            if (!Directory.Exists(file))
            {
                Directory.CreateDirectory(file);
            }

            return file;
        }

        private void AudioEnd(object o)
        {
            _endPlaying = true;
            try
            {
                // Runs on a thread-pool thread from the timer, which is why PlaybackEnded posts
                // the event to the UI thread.
                PlaybackEnded();
            }
            catch (System.Exception e)
            {
                // Just in case
            }
            _endPlaying = false;
        }

        private void PlaybackEnded()
        {
            IsPlaying = false;
            _mediaPlayer.Release();
            _mediaPlayer = null;

            if (PlaybackDidEnd != null)
            {
                ((Android.App.Activity)Xamarin.Forms.Forms.Context).RunOnUiThread(() =>
                {
                    PlaybackDidEnd(null, null);
                });
            }
        }


        #endregion
    }
}
