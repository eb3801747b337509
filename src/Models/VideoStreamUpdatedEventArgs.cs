using System;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// One video frame of 32-bit pixels; the buffer belongs to the sender and is valid only
    /// while the event runs.
    /// </summary>
    public class VideoStreamUpdatedEventArgs : EventArgs
    {
        public VideoStreamUpdatedEventArgs(IntPtr buffer, long bufferSize, int width, int height)
        {
            Buffer = buffer;
            BufferSize = bufferSize;
            Width = width;
            Height = height;
        }

        public IntPtr Buffer { get; private set; }
        public long BufferSize { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
