// Stand-in for Mono.Android: Android.Media. MediaRecorder writes a real file: an MP4 'ftyp' box and a 'free' box holding the
// recorded milliseconds. MediaPlayer reads that duration back (any other readable file plays for DefaultDuration ms).
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Android.Media
{
    public enum AudioSource { Default = 0, Mic = 1 }
    public enum OutputFormat { Default = 0, ThreeGpp = 1, Mpeg4 = 2, AacAdts = 6 }
    public enum AudioEncoder { Default = 0, AmrNb = 1, Aac = 3, HeAac = 4 }

    public class MediaRecorder : Java.Lang.Object
    {
        enum State { Initial, Configured, Prepared, Recording, Released }
        State _state;
        string _path;
        long _start;

        void Require(State s) { if (_state != s) throw new Java.Lang.IllegalStateException($"MediaRecorder is {_state}, not {s}"); }
        public void SetAudioSource(AudioSource source) { Require(State.Initial); _state = State.Configured; }
        public void SetOutputFormat(OutputFormat format) => Require(State.Configured);
        public void SetAudioEncoder(AudioEncoder encoder) => Require(State.Configured);
        public void SetAudioChannels(int channels) => Require(State.Configured);
        public void SetAudioEncodingBitRate(int bitRate) => Require(State.Configured);
        public void SetAudioSamplingRate(int rate) => Require(State.Configured);
        public void SetOutputFile(string path) { Require(State.Configured); _path = path; }

        public void Prepare()
        {
            Require(State.Configured);
            if (_path == null) throw new Java.Lang.IllegalStateException("no output file");
            File.WriteAllBytes(_path, Array.Empty<byte>());
            _state = State.Prepared;
        }

        public void Start() { Require(State.Prepared); _start = Environment.TickCount64; _state = State.Recording; }

        /// <summary>
        /// Android's stop throws a RuntimeException when no valid audio has arrived, for example
        /// after a very short recording; this Stop never throws for that.
        /// </summary>
        public void Stop()
        {
            Require(State.Recording);
            var bytes = new byte[36];
            BinaryPrimitives.WriteInt32BigEndian(bytes, 20);
            Encoding.ASCII.GetBytes("ftypM4A \0\0\0\0M4A ").CopyTo(bytes, 4);
            BinaryPrimitives.WriteInt32BigEndian(bytes.AsSpan(20), 16);
            Encoding.ASCII.GetBytes("free").CopyTo(bytes, 24);
            BinaryPrimitives.WriteInt64BigEndian(bytes.AsSpan(28), Environment.TickCount64 - _start);
            File.WriteAllBytes(_path, bytes);
            _state = State.Initial;
        }

        public void Reset() { if (_state != State.Released) { _state = State.Initial; _path = null; } }
        public void Release() => _state = State.Released;
    }

    public class MediaPlayer : Java.Lang.Object
    {
        public const int DefaultDuration = 1000;
        string _path;
        bool _prepared, _released;

        public int Duration { get; private set; }

        public void SetDataSource(string path)
        {
            if (_path != null || _released) throw new Java.Lang.IllegalStateException("data source already set");
            _path = path;
        }

        public void Prepare()
        {
            if (_path == null || _released) throw new Java.Lang.IllegalStateException("no data source");
            var bytes = File.ReadAllBytes(_path);
            if (bytes.Length == 0) throw new IOException("Prepare failed.: status=0x1");
            var recorded = bytes.Length >= 36 && Encoding.ASCII.GetString(bytes, 4, 4) == "ftyp" && Encoding.ASCII.GetString(bytes, 24, 4) == "free";
            Duration = recorded ? (int)BinaryPrimitives.ReadInt64BigEndian(bytes.AsSpan(28)) : DefaultDuration;
            _prepared = true;
        }

        /// <summary>
        /// Nothing plays here, because Start only checks the prepared flag, while Android's
        /// MediaPlayer starts audio output.
        /// </summary>
        public void Start()
        {
            if (!_prepared) throw new Java.Lang.IllegalStateException("not prepared");
        }

        /// <summary>
        /// Stop is empty here, so Start works again at once; Android's MediaPlayer needs a new
        /// Prepare after Stop.
        /// </summary>
        public void Stop() { }
        public void Reset() { _path = null; _prepared = false; Duration = 0; }
        public void Release() { Reset(); _released = true; }
    }

    public class AudioTrack : Java.Lang.Object
    {
        public interface IOnPlaybackPositionUpdateListener
        {
            void OnMarkerReached(AudioTrack track);
            void OnPeriodicNotification(AudioTrack track);
        }
    }
}
