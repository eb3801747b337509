/*
 * Picks one of the six registered preview engines by its name on the command line, prints its
 * state, progress and frame events to the console, sets the item and plays it. The progress
 * handler sets a ManualResetEvent once the position reaches the duration, and Main blocks on that
 * event before stopping the engine. Main returns 2 for bad arguments, 1 when the engine is still
 * stopped after Play, and 0 after playback ends.
 */
using System;
using System.IO;
using System.Threading;

using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PreviewEngine;

namespace Calvirel.BrabeLor.PreviewEngine.Example
{
    /// <summary>
    /// Previews one item with one engine: dotnet run --project example -- ENGINE ITEM, where ENGINE
    /// is movie, clip, photo, music, transition or graphic and ITEM a file, or a movie's name.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The index found in this array selects the engine from PreviewEngine.PreviewEngines, so
        /// the order must match that list's order.
        /// </summary>
        static readonly string[] EngineNames = { "movie", "clip", "photo", "music", "transition", "graphic" };

        static int Main(string[] args)
        {
            // Any argument count other than two, or an unknown engine name, gives -1; IndexOf is
            // case-sensitive, so "Clip" is rejected.
            int index = args.Length == 2 ? Array.IndexOf(EngineNames, args[0]) : -1;

            if (index < 0)
            {
                Console.Error.WriteLine("usage: example <movie|clip|photo|music|transition|graphic> <file, or a movie's name>");
                return 2;
            }

            // The registry lists engines as IPlayback; the cast reaches PreviewItem, State and
            // PlaybackStateChanged.
            IPreviewEngine engine = (IPreviewEngine)PreviewEngine.PreviewEngines[index];
            ManualResetEvent finished = new ManualResetEvent(false);

            engine.PlaybackStateChanged += (sender, state) => Console.WriteLine("state: {0}", state);
            engine.PlaybackProgressChanged += (sender, progress) =>
            {
                Console.WriteLine("progress: {0} {1} / {2}", progress.Name, progress.Position, progress.Duration);

                // A duration of zero, as for a photo, ends the wait on the first report.
                if (progress.Position >= progress.Duration)
                {
                    finished.Set();
                }
            };
            engine.VideoStreamUpdated += frame =>
                Console.WriteLine("frame: {0}x{1}, {2} bytes", frame.Width, frame.Height, frame.BufferSize);

            engine.PreviewItem = new LibraryItem(Path.GetFileName(args[1]), args[1]);
            engine.Play();

            // A failed Play leaves the state at Stop, so this check catches it; without it,
            // WaitOne would never return.
            if (engine.State() == PlaybackState.Stop)
            {
                Console.WriteLine("{0} could not be played", args[1]);
                return 1;
            }

            // No timeout: this returns only when the progress handler sees the end.
            finished.WaitOne();
            engine.Stop();

            return 0;
        }
    }
}
