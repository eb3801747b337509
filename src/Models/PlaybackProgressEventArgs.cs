/*
 * Immutable progress report giving the playing item's name, position and duration; callers treat
 * Position reaching Duration as the end of playback.
 */
using System;

namespace Calvirel.BrabeLor.Models
{
    public class PlaybackProgressEventArgs : EventArgs
    {
        public PlaybackProgressEventArgs(String name, TimeSpan position, TimeSpan duration)
        {
            Name = name;
            Position = position;
            Duration = duration;
        }

        public String Name { get; private set; }
        public TimeSpan Position { get; private set; }
        public TimeSpan Duration { get; private set; }
    }
}
