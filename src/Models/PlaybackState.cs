/*
 * The three playback states and the event delegates; a frame handler gets no sender, unlike state
 * and progress handlers.
 */
using System;

namespace Calvirel.BrabeLor.Models
{
    public enum PlaybackState
    {
        Stop,
        Play,
        Pause
    }

    public delegate void PlaybackStateChangedEventHandler(Object sender, PlaybackState newState);
    public delegate void PlaybackProgressEventHandler(Object sender, PlaybackProgressEventArgs args);
    public delegate void VideoStreamUpdatedHandler(VideoStreamUpdatedEventArgs args);
}
