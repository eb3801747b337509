/*
 * Checks the shared engine registry: which engine counts as current, and that Release drops the
 * engines so the next read builds new ones.
 */
using System.Collections.Generic;

using Calvirel.BrabeLor.Models;
using Xunit;

using static Calvirel.BrabeLor.PreviewEngine.Tests.EngineTests;

namespace Calvirel.BrabeLor.PreviewEngine.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void CurrentPreviewEngine_IsTheEngineThatLastEnteredPlay()
        {
            // Indices 1 and 2 are the clip and photo engines in registry order.
            IPreviewEngine clip = (IPreviewEngine)PreviewEngine.PreviewEngines[1];
            IPreviewEngine photo = (IPreviewEngine)PreviewEngine.PreviewEngines[2];
            clip.PreviewItem = new LibraryItem("tone.wav", Data("tone.wav"));
            photo.PreviewItem = new LibraryItem("photo.jpg", Data("photo.jpg"));

            clip.Play();
            photo.Play();
            // Stopping the clip after the photo started leaves the photo current, so Stop does not
            // clear the current engine.
            clip.Stop();

            Assert.Same(photo, PreviewEngine.CurrentPreviewEngine);
            photo.Stop();
        }

        [Fact]
        public void Release_DisposesAndForgetsTheEngines()
        {
            List<IPlayback> before = PreviewEngine.PreviewEngines;
            IPreviewEngine clip = (IPreviewEngine)before[1];
            Recorder recorder = new Recorder(clip, Data("tone.wav"));
            clip.Play();

            // After Release, Pause on the released clip raises no state, so the recorder holds
            // only the first Play.
            PreviewEngine.Release();
            clip.Pause();

            Assert.Null(PreviewEngine.CurrentPreviewEngine);
            Assert.Equal(PlaybackState.Play, Assert.Single(recorder.States).State);
            List<IPlayback> after = PreviewEngine.PreviewEngines;
            Assert.NotSame(before, after);
            // None of the newly built engines is one of the released instances.
            Assert.All(after, engine => Assert.DoesNotContain(engine, before));
        }
    }
}
