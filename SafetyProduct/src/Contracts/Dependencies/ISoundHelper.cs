/*
 * Declares audio recording and playback with state flags; Init returns a file path and an error
 * text through out parameters.
 */
using System;

namespace SafetyProduct.Contracts.Dependencies
{
    public interface ISoundHelper
    {
        event EventHandler PlaybackDidEnd;
        bool IsRecording { get; }
        bool IsPlaying { get; }
        void Init(out string fullFilePath, out string error);
        void StartRecord();
        void EndRecord();
        void PlayAudio(string filename);
        void StopPlaying();
        void CleanUp();
    }
}
