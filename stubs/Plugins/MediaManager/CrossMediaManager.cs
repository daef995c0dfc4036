// Stand-in for MediaManager: a player with no sound. Play(uri) loads and plays; playback ends on its own 0.5 s later
// (position jumps to the end, MediaItemFinished) unless paused or stopped first. Duration: from a WAV header, else size at 128 kbit/s.
using System;
using System.IO;
using System.Threading.Tasks;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;

namespace MediaManager.Player
{
    public enum MediaPlayerState { Stopped, Loading, Buffering, Playing, Paused, Failed }
}

namespace MediaManager.Media
{
    public interface IMediaItem
    {
        string MediaUri { get; }
        TimeSpan Duration { get; }
    }

    public class MediaItemEventArgs : EventArgs { }
}

namespace MediaManager.Playback
{
    public enum RepeatMode { Off, One, All }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(MediaPlayerState state) { State = state; }
        public MediaPlayerState State { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position) { Position = position; }
        public TimeSpan Position { get; }
    }
}

namespace MediaManager
{
    public interface IMediaManager
    {
        event EventHandler<StateChangedEventArgs> StateChanged;
        event EventHandler<PositionChangedEventArgs> PositionChanged;
        event EventHandler<MediaItemEventArgs> MediaItemFinished;
        MediaPlayerState State { get; }
        TimeSpan Position { get; }
        TimeSpan Duration { get; }
        RepeatMode RepeatMode { get; set; }
        Task<IMediaItem> Play(string uri);
        Task Play();
        Task Pause();
        Task Stop();
        Task SeekTo(TimeSpan position);
    }

    public static class MediaManagerExtensions
    {
        public static bool IsPlaying(this IMediaManager mediaManager) => mediaManager.State == MediaPlayerState.Playing;
        public static Task SeekToStart(this IMediaManager mediaManager) => mediaManager.SeekTo(TimeSpan.Zero);
    }

    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; set; } = new Manager();

        sealed class Item : IMediaItem
        {
            public string MediaUri { get; init; }
            public TimeSpan Duration { get; init; }
        }

        sealed class Manager : IMediaManager
        {
            Item _item;
            int _run;

            public event EventHandler<StateChangedEventArgs> StateChanged;
            public event EventHandler<PositionChangedEventArgs> PositionChanged;
            public event EventHandler<MediaItemEventArgs> MediaItemFinished;
            public MediaPlayerState State { get; private set; }
            /// <summary>
            /// Position stays where Play, SeekTo or Stop left it, so PositionChanged fires only
            /// from SeekTo, including the jump to the end in Finish. The real player advances
            /// Position during playback and reports it as it goes.
            /// </summary>
            public TimeSpan Position { get; private set; }
            public TimeSpan Duration => _item?.Duration ?? TimeSpan.Zero;
            /// <summary>
            /// RepeatMode is stored but never read: Finish stops and raises MediaItemFinished even
            /// with One or All, where the real player would start the item again.
            /// </summary>
            public RepeatMode RepeatMode { get; set; }

            public async Task<IMediaItem> Play(string uri)
            {
                SetState(MediaPlayerState.Loading);
                _item = new Item { MediaUri = uri, Duration = ReadDuration(uri) };
                Position = TimeSpan.Zero;
                await Play();
                return _item;
            }

            public Task Play()
            {
                if (_item == null) return Task.CompletedTask;
                if (Position >= Duration) Position = TimeSpan.Zero;
                SetState(MediaPlayerState.Playing);
                int run = ++_run;
                _ = Task.Delay(500).ContinueWith(_ => Finish(run));
                return Task.CompletedTask;
            }

            public Task Pause()
            {
                _run++;
                if (State == MediaPlayerState.Playing) SetState(MediaPlayerState.Paused);
                return Task.CompletedTask;
            }

            public Task Stop()
            {
                _run++;
                Position = TimeSpan.Zero;
                SetState(MediaPlayerState.Stopped);
                return Task.CompletedTask;
            }

            public Task SeekTo(TimeSpan position)
            {
                Position = position;
                PositionChanged?.Invoke(this, new PositionChangedEventArgs(position));
                return Task.CompletedTask;
            }

            void Finish(int run)
            {
                if (run != _run || State != MediaPlayerState.Playing) return;
                SeekTo(Duration);
                SetState(MediaPlayerState.Stopped);
                MediaItemFinished?.Invoke(this, new MediaItemEventArgs());
            }

            void SetState(MediaPlayerState state)
            {
                if (State == state) return;
                State = state;
                StateChanged?.Invoke(this, new StateChangedEventArgs(state));
            }

            static TimeSpan ReadDuration(string uri)
            {
                if (string.IsNullOrEmpty(uri) || !File.Exists(uri)) return TimeSpan.Zero;
                var bytes = File.ReadAllBytes(uri);
                if (bytes.Length > 44 && bytes[0] == 'R' && bytes[1] == 'I' && bytes[2] == 'F' && bytes[3] == 'F' && BitConverter.ToInt32(bytes, 28) > 0)
                    return TimeSpan.FromSeconds((bytes.Length - 44) / (double)BitConverter.ToInt32(bytes, 28));
                return TimeSpan.FromSeconds(bytes.Length / 16000d);
            }
        }
    }
}
