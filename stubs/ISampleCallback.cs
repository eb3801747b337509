// Stand-in for the editor's native media engine (a renderer over the operating system's media
// graph), which is not part of this project: only the members the preview engines call.
using System;

namespace Calvirel.BrabeLor.MovieEngine
{
    /// <summary>
    /// Receives the frames that the sample grabber takes from a running graph.
    /// </summary>
    public interface ISampleCallback
    {
        void UpdateSample(double time, IntPtr buffer, long bufferSize, int width, int height);
    }
}
