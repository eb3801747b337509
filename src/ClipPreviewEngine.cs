/*
 * Previews a clip with the base engine's behaviour unchanged.
 */
using System.Timers;
using System.Windows;

using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.DAL;

namespace Calvirel.BrabeLor.PreviewEngine
{
    internal unsafe class ClipPreviewEngine : BasePreviewEngine
    {
        public ClipPreviewEngine()
        {
        }
    }
}
