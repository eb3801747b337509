/*
 * Previews music with the base engine's behaviour unchanged.
 */
using System.Windows;

using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.PreviewEngine
{
    internal class MusicPreviewEngine : BasePreviewEngine
    {
        public MusicPreviewEngine() : base()
        {
        }
    }
}
