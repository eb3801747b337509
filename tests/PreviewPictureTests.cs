/*
 * Checks the pictures that the transition and graphic engines produce, using the EngineTests
 * helpers: each play must give exactly one frame, and its size shows which picture was used.
 */
using System;

using Calvirel.BrabeLor.Models;
using Xunit;

using static Calvirel.BrabeLor.PreviewEngine.Tests.EngineTests;

namespace Calvirel.BrabeLor.PreviewEngine.Tests
{
    public class PreviewPictureTests
    {
        [Fact]
        public void Transition_ItemsPictureFirst_ElseDock()
        {
            TransitionPreviewEngine engine = new TransitionPreviewEngine();

            // The same engine is reused for a second item; the photo gives its own 64×48 size,
            // while the wav has no picture and gives 640×480.
            VideoStreamUpdatedEventArgs photo = Assert.Single(PlayToTheEnd(engine, Data("photo.jpg")).Frames);
            VideoStreamUpdatedEventArgs music = Assert.Single(PlayToTheEnd(engine, Data("tone.wav")).Frames);

            Assert.Equal((64, 48), (photo.Width, photo.Height));
            Assert.Equal((640, 480), (music.Width, music.Height));
        }

        [Fact]
        public void Graphic_OverDock_DoneOnTheFirstTick()
        {
            Recorder recorder = PlayToTheEnd(new GraphicPreviewEngine(), Data("tone.wav"));

            VideoStreamUpdatedEventArgs frame = Assert.Single(recorder.Frames);
            Assert.Equal((640, 480), (frame.Width, frame.Height));
            // The single report is at position zero, so the graphic engine finishes on its first
            // tick.
            Assert.Equal(TimeSpan.Zero, Assert.Single(recorder.Progress).Args.Position);
        }
    }
}
