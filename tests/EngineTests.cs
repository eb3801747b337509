/*
 * Tests the preview engines against small media files in a data folder: each test sets an item,
 * plays it, and checks the states, progress reports and frames captured by a Recorder.
 * PlayToTheEnd plays an item, waits for the report whose position equals its duration, then pauses
 * briefly so that late events are also caught. Parallel runs are disabled because the tests share
 * the engine registry and MovieLibrary.xml, which one test writes and another deletes. A last test
 * checks that the movie library leaves its refs unchanged when the file is missing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.PreviewEngine;
using Xunit;

// The tests share the registry and the movie library file next to the test host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calvirel.BrabeLor.PreviewEngine.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Media files must be copied to the data folder under the test host's base directory.
        /// </summary>
        internal static string Data(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        /// <summary>
        /// Sets the item on the engine and records what the engine raises.
        /// </summary>
        internal class Recorder
        {
            /// <summary>
            /// Concurrent queues let event handlers enqueue while the test thread snapshots the
            /// queues with ToArray.
            /// </summary>
            public ConcurrentQueue<(Object Sender, PlaybackState State)> States = new ConcurrentQueue<(Object, PlaybackState)>();
            public ConcurrentQueue<(Object Sender, PlaybackProgressEventArgs Args)> Progress = new ConcurrentQueue<(Object, PlaybackProgressEventArgs)>();
            public ConcurrentQueue<VideoStreamUpdatedEventArgs> Frames = new ConcurrentQueue<VideoStreamUpdatedEventArgs>();

            /// <summary>
            /// Handlers are attached before PreviewItem is set, so no event raised by setting the
            /// item is missed.
            /// </summary>
            public Recorder(IPreviewEngine engine, string path)
            {
                engine.PlaybackStateChanged += (sender, state) => States.Enqueue((sender, state));
                engine.PlaybackProgressChanged += (sender, args) => Progress.Enqueue((sender, args));
                engine.VideoStreamUpdated += args => Frames.Enqueue(args);
                engine.PreviewItem = new LibraryItem(Path.GetFileName(path), path);
            }

            public bool WaitForEnd()
            {
                // Each poll takes a fresh snapshot and checks only the latest report; it returns
                // false after 10 seconds. Exact equality requires the reported position to stop at
                // the duration.
                return SpinWait.SpinUntil(() => Progress.ToArray() is var all && all.Length > 0
                    && all[^1].Args.Position == all[^1].Args.Duration, TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// Plays the item to the end, then waits a few more ticks of the timer.
        /// </summary>
        internal static Recorder PlayToTheEnd(IPreviewEngine engine, string path)
        {
            Recorder recorder = new Recorder(engine, path);

            engine.Play();

            Assert.True(recorder.WaitForEnd());
            // The extra 300 ms lets later events arrive, so the Single assertions also catch extra
            // states, frames or reports.
            Thread.Sleep(300);

            return recorder;
        }

        [Fact]
        public void Registry_GivesTheSixEnginesInOrder_AndTheSameListAgain()
        {
            List<IPlayback> engines = PreviewEngine.PreviewEngines;

            Assert.Collection(engines,
                e => Assert.IsType<MoviePreviewEngine>(e), e => Assert.IsType<ClipPreviewEngine>(e),
                e => Assert.IsType<PhotoPreviewEngine>(e), e => Assert.IsType<MusicPreviewEngine>(e),
                e => Assert.IsType<TransitionPreviewEngine>(e), e => Assert.IsType<GraphicPreviewEngine>(e));
            // A second read gives the same list instance, so the engines persist until Release.
            Assert.Same(engines, PreviewEngine.PreviewEngines);
        }

        [Fact]
        public void Clip_PlaysTheVideo_FrameOfItsSize_ProgressUpToItsLength()
        {
            ClipPreviewEngine engine = new ClipPreviewEngine();
            Recorder recorder = PlayToTheEnd(engine, Data("clip.mp4"));

            // A clip is expected to raise only Play, with no Stop when it reaches the end.
            Assert.Equal((engine, PlaybackState.Play), Assert.Single(recorder.States));
            VideoStreamUpdatedEventArgs frame = Assert.Single(recorder.Frames);
            // 96 × 64 pixels at 4 bytes each gives 24,576 bytes.
            Assert.Equal((96, 64, 96 * 64 * 4L), (frame.Width, frame.Height, frame.BufferSize));
            PlaybackProgressEventArgs last = recorder.Progress.ToArray()[^1].Args;
            Assert.Equal(("clip.mp4", TimeSpan.FromSeconds(0.5)), (last.Name, last.Position));
            Assert.Equal(TimeSpan.FromSeconds(0.5), engine.Duration);
        }

        [Fact]
        public void Music_PauseResumeStopRaiseTheirStates_GoToMovesThePosition()
        {
            MusicPreviewEngine engine = new MusicPreviewEngine();
            Recorder recorder = new Recorder(engine, Data("tone.wav"));

            engine.Play();
            engine.Pause();
            // GoTo works while paused, and the paused clock holds the position at exactly 0.3 s.
            engine.GoTo(TimeSpan.FromSeconds(0.3));
            Assert.Equal(TimeSpan.FromSeconds(0.3), engine.CurrentPosition);
            engine.Resume();
            Assert.True(recorder.WaitForEnd());
            engine.Stop();

            // Resume raises Play a second time.
            Assert.Equal(new[] { PlaybackState.Play, PlaybackState.Pause, PlaybackState.Play, PlaybackState.Stop },
                Array.ConvertAll(recorder.States.ToArray(), s => s.State));
            Assert.Empty(recorder.Frames);
            Assert.Equal(PlaybackState.Stop, engine.State());
            // Stop resets the position to zero.
            Assert.Equal(TimeSpan.Zero, engine.CurrentPosition);
        }

        [Fact]
        public void Photo_OneFrameOfItsSize_DoneOnTheFirstTick()
        {
            Recorder recorder = PlayToTheEnd(new PhotoPreviewEngine(), Data("photo.jpg"));

            VideoStreamUpdatedEventArgs frame = Assert.Single(recorder.Frames);
            Assert.Equal((64, 48), (frame.Width, frame.Height));
            // A photo has zero duration, so its first progress report is already the end and is
            // the only report.
            Assert.Equal(TimeSpan.Zero, Assert.Single(recorder.Progress).Args.Duration);
        }

        [Fact]
        public void Movie_FoundByName_PlaysItsVideos_AnUnknownNamePlaysNothing()
        {
            // LoadMovie reads the file next to the entry assembly, so this test assumes the test
            // host runs from AppContext.BaseDirectory.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "MovieLibrary.xml"),
                "<MovieLibrary><Movie Name=\"Holiday\" Description=\"Sea\">"
                + "<Video Name=\"Beach\" FullPath=\"" + Data("clip.mp4") + "\" />"
                + "<Video Name=\"Waves\" FullPath=\"" + Data("tone.wav") + "\" />"
                + "<Music Name=\"Tune\" FullPath=\"" + Data("tone.wav") + "\" /></Movie></MovieLibrary>");
            MoviePreviewEngine engine = new MoviePreviewEngine();
            // For the movie engine, the item's path is the movie's name rather than a file.
            Recorder recorder = new Recorder(engine, "Holiday");

            engine.Play();

            // The two videos run 0.5 s each, so the total is 0.5 + 0.5 = 1 s; the music adds
            // nothing.
            Assert.Equal(TimeSpan.FromSeconds(1), engine.Duration);
            Assert.True(recorder.WaitForEnd());
            // The Stop state can follow the last report by a tick, so the test allows up to a
            // second for it.
            SpinWait.SpinUntil(() => recorder.States.Count == 2, TimeSpan.FromSeconds(1));
            Assert.Equal(new[] { (engine, PlaybackState.Play), (engine, PlaybackState.Stop) },
                Array.ConvertAll(recorder.States.ToArray(), s => ((MoviePreviewEngine)s.Sender, s.State)));
            // A report names the video under its position: before 0.5 s that is Beach; at 0.5 s,
            // Beach's end is no longer past the position, so the report names Waves, as does the
            // final report at 1 s.
            Assert.All(recorder.Progress, p => Assert.Equal((engine, p.Args.Position < TimeSpan.FromSeconds(0.5) ? "Beach" : "Waves"),
                ((MoviePreviewEngine)p.Sender, p.Args.Name)));
            // The first frame takes the clip's picture size, since the wav has no picture.
            Assert.Equal((96, 64), (recorder.Frames.ToArray()[0].Width, recorder.Frames.ToArray()[0].Height));

            // An unknown name finds no movie, so Play leaves the duration at zero and the state at
            // Stop.
            engine.PreviewItem = new LibraryItem("Unknown", "Unknown");
            engine.Play();

            Assert.Equal((TimeSpan.Zero, PlaybackState.Stop), (engine.Duration, engine.State()));
            engine.Stop();
        }

        [Fact]
        public void MissingFile_PlayFailsAtRun_StateStaysStop_NoEvent()
        {
            ClipPreviewEngine engine = new ClipPreviewEngine();
            Recorder recorder = new Recorder(engine, Data("missing.mp4"));

            engine.Play();
            // The wait shows that no late event follows the failed Play.
            Thread.Sleep(300);

            Assert.Equal(PlaybackState.Stop, engine.State());
            Assert.Empty(recorder.States);
            Assert.Empty(recorder.Progress);
            Assert.Empty(recorder.Frames);
        }

        [Fact]
        public void MovieLibrary_MissingFile_ReturnsFalse_LeavesTheRefs()
        {
            // Deleting the file forces the branch where the library file is missing.
            File.Delete(Path.Combine(AppContext.BaseDirectory, "MovieLibrary.xml"));
            string name = "kept";
            string description = "kept";
            List<IMovieElement> videos = new List<IMovieElement>();
            List<IMovieElement> kept = videos;

            // The same list is passed for all three refs, so a single Same check proves none of
            // them was replaced.
            Assert.False(MovieLibraryDAL.GetInstance().LoadMovie("Holiday", ref name, ref description,
                ref videos, ref videos, ref videos, false));
            Assert.Equal(("kept", "kept"), (name, description));
            Assert.Same(kept, videos);
        }
    }
}
