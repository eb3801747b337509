/*
 * Adds item selection, a state query and state-change notification to IPlayback.
 */
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.PreviewEngine
{
    internal interface IPreviewEngine : IPlayback
    {
        ILibraryItem PreviewItem { get; set; }
        PlaybackState State();

        event PlaybackStateChangedEventHandler PlaybackStateChanged;
    }
}
