// Stand-in for the editor's native media engine (a renderer over the operating system's media
// graph), which is not part of this project: only the members the preview engines call.
using System;
using System.Runtime.InteropServices;

namespace Calvirel.BrabeLor.MovieEngine
{
    public static class CSampleGrabberCB
    {
        /// <summary>
        /// Native holder of a managed ISampleCallback, through a GCHandle, to which a graph hands
        /// its frames.
        /// </summary>
        public unsafe struct CFeedback
        {
            IntPtr m_callback;

            public static CFeedback* New(ISampleCallback callback)
            {
                CFeedback* pFeedback = (CFeedback*)NativeMemory.AllocZeroed((nuint)sizeof(CFeedback));

                pFeedback->m_callback = GCHandle.ToIntPtr(GCHandle.Alloc(callback));

                return pFeedback;
            }

            public static void SampleCB(CFeedback* pFeedback, double time, IntPtr buffer, long bufferSize, int width, int height)
            {
                ISampleCallback callback = (ISampleCallback)GCHandle.FromIntPtr(pFeedback->m_callback).Target;

                callback.UpdateSample(time, buffer, bufferSize, width, height);
            }

            public static void Delete(CFeedback* pFeedback)
            {
                GCHandle.FromIntPtr(pFeedback->m_callback).Free();
                NativeMemory.Free(pFeedback);
            }
        }
    }
}
