/*
 * Keeps one lazily created instance of each of six preview engines in static fields and hands them
 * out as a list of IPlayback in a fixed order: movie, clip, photo, music, transition, graphic.
 * Building the list subscribes to each engine's state changes, so the engine that last reported
 * Play becomes CurrentPreviewEngine. Release reverses all of this, and the next access builds
 * everything again. All state is static, and there is no locking.
 */
using System;
using System.Collections.Generic;

using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.PreviewEngine
{
    public class PreviewEngine
    {
        #region Private Variables

        /// <summary>
        /// Null means the list has not been built yet, or has been cleared by Release.
        /// </summary>
        static List<IPlayback> m_previewEngines;
        /// <summary>
        /// The engine that last entered Play, kept by OnPlaybackStateChanged.
        /// </summary>
        static IPreviewEngine m_currentPreviewEngine;
        static IPreviewEngine m_clipPreviewEngine;
        static IPreviewEngine m_graphicPreviewEngine;
        static IPreviewEngine m_musicPreviewEngine;
        static IPreviewEngine m_transitionPreviewEngine;
        static IPreviewEngine m_photoPreviewEngine;
        static IPreviewEngine m_moviePreviewEngine;
        #endregion

        #region Construction
        /// <summary>
        /// Disposes the engines that are IDisposable and forgets them, the list and the current
        /// engine, so that the next access to PreviewEngines creates them afresh.
        /// </summary>
        static public void Release()
        {
            IPreviewEngine[] engines = { m_moviePreviewEngine, m_clipPreviewEngine, m_photoPreviewEngine,
                m_musicPreviewEngine, m_transitionPreviewEngine, m_graphicPreviewEngine };

            foreach (IPreviewEngine engine in engines)
            {
                if (null != engine)
                {
                    engine.PlaybackStateChanged -= OnPlaybackStateChanged;
                    (engine as IDisposable)?.Dispose();
                }
            }

            m_previewEngines = null;
            m_currentPreviewEngine = null;
            m_moviePreviewEngine = null;
            m_clipPreviewEngine = null;
            m_photoPreviewEngine = null;
            m_musicPreviewEngine = null;
            m_transitionPreviewEngine = null;
            m_graphicPreviewEngine = null;
        }
        #endregion

        #region Public Properties
        static public List<IPlayback> PreviewEngines
        {
            get
            {
                if (null != m_previewEngines)
                {
                    // Once built, the same list instance is returned to every caller, so a change
                    // one caller makes is seen by the others.
                    return m_previewEngines;
                }

                if (null == m_moviePreviewEngine)
                {
                    m_moviePreviewEngine = new MoviePreviewEngine();
                }

                if (null == m_clipPreviewEngine)
                {
                    m_clipPreviewEngine = new ClipPreviewEngine();
                }

                if (null == m_photoPreviewEngine)
                {
                    m_photoPreviewEngine = new PhotoPreviewEngine();
                }

                if (null == m_musicPreviewEngine)
                {
                    m_musicPreviewEngine = new MusicPreviewEngine();
                }

                if (null == m_transitionPreviewEngine)
                {
                    m_transitionPreviewEngine = new TransitionPreviewEngine();
                }

                if (null == m_graphicPreviewEngine)
                {
                    m_graphicPreviewEngine = new GraphicPreviewEngine();
                }

                m_previewEngines = new List<IPlayback>();
                m_previewEngines.Add(m_moviePreviewEngine);
                m_previewEngines.Add(m_clipPreviewEngine);
                m_previewEngines.Add(m_photoPreviewEngine);
                m_previewEngines.Add(m_musicPreviewEngine);
                m_previewEngines.Add(m_transitionPreviewEngine);
                m_previewEngines.Add(m_graphicPreviewEngine);

                // The foreach casts each item to IPreviewEngine, which works because all six
                // entries are created as preview engines.
                foreach (IPreviewEngine engine in m_previewEngines)
                {
                    // Handlers are attached only when the list is built, and Release detaches
                    // them, so a rebuild does not subscribe twice.
                    engine.PlaybackStateChanged += OnPlaybackStateChanged;
                }

                return m_previewEngines;
            }
        }

        public static IPlayback CurrentPreviewEngine
        {
            get
            {
                return m_currentPreviewEngine;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Pause and Stop leave the current engine as it is; it changes only when another engine
        /// reports Play, or is cleared by Release.
        /// </summary>
        static void OnPlaybackStateChanged(Object sender, PlaybackState newState)
        {
            if (PlaybackState.Play == newState)
            {
                // The cast needs the sender to be the engine itself; both BasePreviewEngine and
                // MoviePreviewEngine pass this.
                m_currentPreviewEngine = (IPreviewEngine)sender;
            }
        }
        #endregion
    }
}
