// Stand-in for the editor's native media engine (a renderer over the operating system's media
// graph), which is not part of this project: only the members the preview engines call.
using System.Runtime.InteropServices;

namespace Calvirel.BrabeLor.MovieEngine
{
    /// <summary>
    /// The native timeline: a row of nodes, which the preview engines only ever leave empty.
    /// </summary>
    public unsafe struct CTimeline
    {
        const int E_INVALIDARG = unchecked((int)0x80070057);

        int m_nodeCount;

        public static CTimeline* New()
        {
            return (CTimeline*)NativeMemory.AllocZeroed((nuint)sizeof(CTimeline));
        }

        /// <summary>
        /// Inserts an empty node at index; returns 0, or E_INVALIDARG for an index out of range.
        /// </summary>
        public static int CreateEmptyNode(CTimeline* pTimeline, int index)
        {
            if (index < 0 || index > pTimeline->m_nodeCount)
            {
                return E_INVALIDARG;
            }

            pTimeline->m_nodeCount++;

            return 0;
        }

        public static void Delete(CTimeline* pTimeline)
        {
            NativeMemory.Free(pTimeline);
        }
    }
}
