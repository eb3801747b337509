/*
 * Previews a transition by rendering, on each Play, the item and then two fixed pictures from the
 * entry executable's folder into the same graph.
 */
using System;
using System.IO;
using System.Windows;
using System.Reflection;
using System.Timers;

using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.DAL;

namespace Calvirel.BrabeLor.PreviewEngine
{
    unsafe internal class TransitionPreviewEngine : BasePreviewEngine
    {
        /// <summary>
        /// After the item, renders the two pictures the transition goes between.
        /// </summary>
        protected override void ConfigureGraphHelper()
        {
            base.ConfigureGraphHelper();

            // Picture 0 is rendered before picture 1, so the graph receives them in that order.
            CGraphHelper.RenderFile(m_pGraphHelper, GetPreviewPicture(0));
            CGraphHelper.RenderFile(m_pGraphHelper, GetPreviewPicture(1));
        }

        /// <summary>
        /// Maps 0 to Dock.jpg and 1 to Forest.jpg beside the entry assembly; any other index throws
        /// instead of returning a path.
        /// </summary>
        private string GetPreviewPicture(int index)
        {
            string fullPath = null;
            string folder = null;

            // Get current executable path
            fullPath = Assembly.GetEntryAssembly().Location;

            // Get the location of current executable
            folder = Path.GetDirectoryName(fullPath);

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
    }
}
