/*
 * Control surface shared by every preview engine: playback commands, the position and length as
 * TimeSpans, a name, and progress and frame events.
 */
using System;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// The playback surface that every preview engine offers.
    /// </summary>
    public interface IPlayback
    {
        void Play();
        void Pause();
        void Resume();
        void Stop();
        void GoTo(TimeSpan position);

        TimeSpan Duration { get; }
        TimeSpan CurrentPosition { get; }
        String Name { get; }

        event PlaybackProgressEventHandler PlaybackProgressChanged;
        event VideoStreamUpdatedHandler VideoStreamUpdated;
    }
}
