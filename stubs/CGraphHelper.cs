// Stand-in for the editor's native media engine (a renderer over the operating system's media
// graph), which is not part of this project: only the members the preview engines call. It does
// not decode or render; it reads each file's length and picture size with TagLibSharp, keeps a
// playback clock, and hands the feedback one blank frame of the picture's size on Run.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Calvirel.BrabeLor.MovieEngine
{
    /// <summary>
    /// A media graph that plays the rendered files one after another. Times are in 100-ns units.
    /// </summary>
    public unsafe struct CGraphHelper
    {
        const int E_FAIL = unchecked((int)0x80004005);

        CSampleGrabberCB.CFeedback* m_pFeedback;
        int m_fileCount;
        int m_width;
        int m_height;
        long m_duration;
        /// <summary>
        /// The position at the last Run, Pause, Stop or GoToPos.
        /// </summary>
        long m_position;
        /// <summary>
        /// The Stopwatch timestamp of the last Run while the graph runs, else 0.
        /// </summary>
        long m_runTimestamp;

        public static CGraphHelper* New(CSampleGrabberCB.CFeedback* pFeedback)
        {
            CGraphHelper* pGraphHelper = (CGraphHelper*)NativeMemory.AllocZeroed((nuint)sizeof(CGraphHelper));

            pGraphHelper->m_pFeedback = pFeedback;

            return pGraphHelper;
        }

        /// <summary>
        /// Adds a media file after those already rendered; E_FAIL, adding nothing, when the file
        /// is missing or not media.
        /// </summary>
        public static int RenderFile(CGraphHelper* pGraphHelper, string path)
        {
            TagLib.Properties properties;

            try
            {
                using (TagLib.File file = TagLib.File.Create(path))
                {
                    properties = file.Properties;
                }
            }
            catch (Exception)
            {
                return E_FAIL;
            }

            if (properties == null || properties.MediaTypes == TagLib.MediaTypes.None)
            {
                return E_FAIL;
            }

            if (pGraphHelper->m_width == 0)
            {
                if ((properties.MediaTypes & TagLib.MediaTypes.Video) != 0)
                {
                    pGraphHelper->m_width = properties.VideoWidth;
                    pGraphHelper->m_height = properties.VideoHeight;
                }
                else if ((properties.MediaTypes & TagLib.MediaTypes.Photo) != 0)
                {
                    pGraphHelper->m_width = properties.PhotoWidth;
                    pGraphHelper->m_height = properties.PhotoHeight;
                }
            }

            pGraphHelper->m_duration += properties.Duration.Ticks;
            pGraphHelper->m_fileCount++;

            return 0;
        }

        /// <summary>
        /// Starts the clock and hands the feedback one blank 32-bit frame when a rendered file
        /// has a picture; E_FAIL when nothing was rendered.
        /// </summary>
        public static int Run(CGraphHelper* pGraphHelper)
        {
            if (pGraphHelper->m_fileCount == 0)
            {
                return E_FAIL;
            }

            pGraphHelper->m_position = GetCurrentPosition(pGraphHelper);
            pGraphHelper->m_runTimestamp = Stopwatch.GetTimestamp();

            if (pGraphHelper->m_width > 0)
            {
                long bufferSize = 4L * pGraphHelper->m_width * pGraphHelper->m_height;
                void* pFrame = NativeMemory.AllocZeroed((nuint)bufferSize);

                CSampleGrabberCB.CFeedback.SampleCB(pGraphHelper->m_pFeedback, pGraphHelper->m_position / 1e7,
                    (IntPtr)pFrame, bufferSize, pGraphHelper->m_width, pGraphHelper->m_height);

                NativeMemory.Free(pFrame);
            }

            return 0;
        }

        public static int Pause(CGraphHelper* pGraphHelper)
        {
            pGraphHelper->m_position = GetCurrentPosition(pGraphHelper);
            pGraphHelper->m_runTimestamp = 0;

            return 0;
        }

        public static int Stop(CGraphHelper* pGraphHelper)
        {
            pGraphHelper->m_position = 0;
            pGraphHelper->m_runTimestamp = 0;

            return 0;
        }

        public static int GoToPos(CGraphHelper* pGraphHelper, long position)
        {
            pGraphHelper->m_position = Math.Clamp(position, 0, pGraphHelper->m_duration);

            if (pGraphHelper->m_runTimestamp != 0)
            {
                pGraphHelper->m_runTimestamp = Stopwatch.GetTimestamp();
            }

            return 0;
        }

        public static long GetCurrentPosition(CGraphHelper* pGraphHelper)
        {
            long position = pGraphHelper->m_position;

            if (pGraphHelper->m_runTimestamp != 0)
            {
                position += Stopwatch.GetElapsedTime(pGraphHelper->m_runTimestamp).Ticks;
            }

            return Math.Min(position, pGraphHelper->m_duration);
        }

        public static long GetDuration(CGraphHelper* pGraphHelper)
        {
            return pGraphHelper->m_duration;
        }

        public static void Delete(CGraphHelper* pGraphHelper)
        {
            NativeMemory.Free(pGraphHelper);
        }
    }
}
