/*
 * Previews a photo through the base engine but reports zero duration and position, so the first
 * timer tick sends one final progress event and stops the timer.
 */
using System;
using System.Windows;

using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.PreviewEngine
{
    unsafe internal class PhotoPreviewEngine : BasePreviewEngine
    {
        private unsafe byte* pBuffer;
        public PhotoPreviewEngine():base()
        {
            bool bCallDispose = false;
            try
            {
                pBuffer = null;

                bCallDispose = true;
            }
            finally
            {
                // This runs only if an exception leaves the try before the flag is set; the native
                // objects are then released.
                if (!bCallDispose)
                {
                    this.Dispose(true);
                }
            }
        }

        public override TimeSpan Duration
        {
            get { return TimeSpan.Zero; }
        }

        public override TimeSpan CurrentPosition
        {
            get { return TimeSpan.Zero; }
        }
    }
}
