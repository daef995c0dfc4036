// Stand-in for Plugin.SimpleAudioPlayer: a player with no sound; Play keeps playing until Pause or Stop.
using System;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer : IDisposable
    {
        double Duration { get; }
        bool IsPlaying { get; }
        bool Load(Stream audioStream);
        void Play();
        void Pause();
        void Stop();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer() => new Player();

        sealed class Player : ISimpleAudioPlayer
        {
            long _length = -1;
            /// <summary>
            /// Duration is bytes / 16000 (48000 bytes gives 3 s), not the decoded length; a stream
            /// that cannot seek gives 0.
            /// </summary>
            public double Duration => Math.Max(_length, 0) / 16000d;
            public bool IsPlaying { get; private set; }

            public bool Load(Stream audioStream)
            {
                IsPlaying = false;
                _length = audioStream?.CanSeek == true ? audioStream.Length : audioStream == null ? -1 : 0;
                return audioStream != null;
            }

            public void Play() => IsPlaying = _length >= 0;
            public void Pause() => IsPlaying = false;
            public void Stop() => IsPlaying = false;
            public void Dispose() => Stop();
        }
    }
}
