using System;
using System.Threading;

using Calvirel.BrabeLor.Models;
using Xunit;

using static Calvirel.BrabeLor.PreviewEngine.Tests.EngineTests;

namespace Calvirel.BrabeLor.PreviewEngine.Tests
{
    public class PreviewPictureTests
    {
        static VideoStreamUpdatedEventArgs PlayAndTakeTheFrame(IPreviewEngine engine, string path)
        {
            Recorder recorder = new Recorder(engine, path);

            engine.Play();
            Assert.True(recorder.WaitForEnd());
            engine.Stop();

            return Assert.Single(recorder.Frames);
        }

        [Fact]
        public void Transition_ItemsPictureFirst_ElseDock()
        {
            TransitionPreviewEngine engine = new TransitionPreviewEngine();

            VideoStreamUpdatedEventArgs photo = PlayAndTakeTheFrame(engine, Data("photo.jpg"));
            VideoStreamUpdatedEventArgs music = PlayAndTakeTheFrame(engine, Data("tone.wav"));

            Assert.Equal((64, 48), (photo.Width, photo.Height));
            Assert.Equal((640, 480), (music.Width, music.Height));
        }

        [Fact]
        public void Graphic_OverDock_DoneOnTheFirstTick()
        {
            GraphicPreviewEngine engine = new GraphicPreviewEngine();
            Recorder recorder = new Recorder(engine, Data("tone.wav"));

            engine.Play();

            Assert.True(recorder.WaitForEnd());
            Thread.Sleep(300);
            VideoStreamUpdatedEventArgs frame = Assert.Single(recorder.Frames);
            Assert.Equal((640, 480), (frame.Width, frame.Height));
            Assert.Equal(TimeSpan.Zero, Assert.Single(recorder.Progress).Args.Position);
        }
    }
}
