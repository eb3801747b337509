using System;
using System.IO;
using System.Windows;
using System.Reflection;
using System.Timers;

using Calvirel.BrabeLor.MovieEngine;

namespace Calvirel.BrabeLor.PreviewEngine
{
    unsafe internal class GraphicPreviewEngine : BasePreviewEngine
    {
        /// <summary>
        /// After the item, renders the picture the graphic stands over.
        /// </summary>
        protected override void ConfigureGraphHelper()
        {
            base.ConfigureGraphHelper();

            CGraphHelper.RenderFile(m_pGraphHelper, GetPreviewPicture());
        }

        /// <summary>
        /// Returns one of two picture files stored next to the entry executable. Index must be 0 or
        /// 1, otherwise it throws.
        /// </summary>
        private string GetPreviewPicture(int index)
        {
            string fullPath = null;
            string folder = null;

            // Get current executable path
            fullPath = Assembly.GetEntryAssembly().Location;

            // Get the location of current executable
            folder = Path.GetDirectoryName(fullPath);

            // Only indexes 0 and 1 map to a picture.
            if (index == 0)
            {
                // Get test picture path
                folder = Path.Combine(folder, @"Dock.jpg");
            }
            else if (index == 1)
            {
                folder = Path.Combine(folder, @"Forest.jpg");
            }
            else
            {
                throw new NotSupportedException("The index can only be 0 and 1");
            }


            return folder;
        }

        /// <summary>
        /// Returns the same path as index 0 of the overload.
        /// </summary>
        private string GetPreviewPicture()
        {
            string fullPath = null;
            string folder = null;

            // Get current executable path
            fullPath = Assembly.GetEntryAssembly().Location;

            // Get the location of current executable
            folder = Path.GetDirectoryName(fullPath);

            // Get test picture path
            folder = Path.Combine(folder, @"Dock.jpg");

            return folder;
        }

        public override TimeSpan Duration
        {
            // A zero Duration together with a zero CurrentPosition makes the base timer report
            // completion on the first tick.
            get { return TimeSpan.Zero; }
        }

        public override TimeSpan CurrentPosition
        {
            get { return TimeSpan.Zero; } 
        }
    }
}
