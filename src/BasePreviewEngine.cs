/*
 * Previews one library item through three native objects: a timeline, a graph helper and a frame
 * feedback. The constructor makes the timeline and the feedback, with this engine as the
 * feedback's callback. Each Play builds a fresh graph through ConfigureGraphHelper, runs it and
 * starts a 100 ms timer whose handler raises progress events until the position reaches the
 * duration. Pause, Resume, Stop and GoTo act only once a graph exists, and each state change and
 * its event happen only when the native call returns a non-negative HRESULT. Frames reach
 * UpdateSample from the feedback and go out as VideoStreamUpdated; subclasses change the graph
 * through the virtual members.
 */
using System;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.DAL;

namespace Calvirel.BrabeLor.PreviewEngine
{
    unsafe internal partial class BasePreviewEngine : IPreviewEngine, ISampleCallback, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Created in the constructor, reset to an empty node each time PreviewItem is set, and
        /// deleted in Cleanup.
        /// </summary>
        protected CTimeline*        m_pTimeline;
        /// <summary>
        /// Null until the first Play, and replaced by a new graph on every Play; the null checks in
        /// the other members guard against calls made before that.
        /// </summary>
        protected CGraphHelper*     m_pGraphHelper;
        /// <summary>
        /// Created once with this engine as its callback and handed to every new graph, so it
        /// outlives each graph and is deleted only in Cleanup.
        /// </summary>
        private unsafe CSampleGrabberCB.CFeedback*    m_pFeedback;

        protected ILibraryItem		m_item;
        protected PlaybackState		m_playbackState;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so progress handlers run
        /// off the thread that called Play.
        /// </summary>
        protected Timer             m_playbackTimer;
        #endregion

        #region Construction
        public BasePreviewEngine()
        {
            m_playbackState = PlaybackState.Stop;

            m_pTimeline = CTimeline.New();
            m_pFeedback = CSampleGrabberCB.CFeedback.New(this);

            // With 100 ms, a playing item raises about ten progress events per second.
            m_playbackTimer = new Timer(100);
            m_playbackTimer.Elapsed += new ElapsedEventHandler(OnPlaybackTimedEvent);
        }
        #endregion

        #region Properties
        public virtual ILibraryItem PreviewItem
        {
            get { return m_item; }
            // SetPreviewItem sees the new item while m_item still holds the old one, and its bool
            // result is ignored. The graph is not rebuilt here, so the new item is rendered only
            // on the next Play.
            set
            {
                SetPreviewItem(value);

                m_item = value;

                CTimeline.CreateEmptyNode(m_pTimeline, 0);
            }
        }

        /// <summary>
        /// Read from the graph helper; zero before Play has configured one.
        /// </summary>
        public virtual TimeSpan Duration
        {
            get
            {
                if (m_pGraphHelper == null)
                {
                    return TimeSpan.Zero;
                }

                // The native value is taken as TimeSpan ticks of 100 ns; for example, 50,000,000
                // gives 5 seconds.
                return new TimeSpan(CGraphHelper.GetDuration(m_pGraphHelper));
            }
        }

        public virtual TimeSpan CurrentPosition
        {
            get
            {
                if (m_pGraphHelper == null)
                {
                    return TimeSpan.Zero;
                }

                return new TimeSpan(CGraphHelper.GetCurrentPosition(m_pGraphHelper));
            }
        }
        #endregion

        #region Public Methods
        public virtual void Play()
        {
            // Every Play discards the old graph and renders the item again, so Play starts from a
            // new graph, while Resume keeps the existing one.
            this.ConfigureGraphHelper();
            
            int hr = CGraphHelper.Run(m_pGraphHelper);

            Debug.WriteLine(String.Format("Preview Engine: current playing item {0}",
                m_item.FullPath));

            // On a negative HRESULT the method returns without starting the timer or changing the
            // state, but the new graph stays in m_pGraphHelper.
            if (hr < 0)
            {
                return;
            }

            // The timer starts before listeners hear of Play, so a handler that calls Pause or
            // Stop can still stop it.
            m_playbackTimer.Start();

            m_playbackState = PlaybackState.Play;

            RaisePlaybackStateChanged(this, PlaybackState.Play);
        }

        public virtual void Pause()
        {
            if (m_pGraphHelper == null)
                return;

            // The timer stops before the native call, so no more progress events arrive even if
            // Pause then fails and the state stays as it was.
            m_playbackTimer.Stop();

            int hr = CGraphHelper.Pause(m_pGraphHelper);

            if (hr < 0)
            {
                return;
            }

            m_playbackState = PlaybackState.Pause;

            RaisePlaybackStateChanged(this, PlaybackState.Pause);
        }

        public virtual void Resume()
        {
            if (m_pGraphHelper == null)
                return;

            int hr = CGraphHelper.Run(m_pGraphHelper);

            // A negative HRESULT means Run failed: the timer stays stopped and the state is kept.
            if (hr < 0)
            {
                return;
            }

            m_playbackTimer.Start();

            m_playbackState = PlaybackState.Play;

            RaisePlaybackStateChanged(this, PlaybackState.Play);
        }

        public virtual void Stop()
        {
            if (m_pGraphHelper == null)
                return;

            // As in Pause, the timer stops first, whatever the native Stop returns.
            m_playbackTimer.Stop();

            int hr = CGraphHelper.Stop(m_pGraphHelper);

            if (hr < 0)
            {
                return;
            }
            
            m_playbackState = PlaybackState.Stop;

            RaisePlaybackStateChanged(this, PlaybackState.Stop);
        }

        public virtual void GoTo(TimeSpan position)
        {
            if (m_pGraphHelper != null)
            {
                // The ticks go to the graph as they are; GoTo changes no state and raises no
                // event.
                CGraphHelper.GoToPos(m_pGraphHelper, position.Ticks);
            }
        }

        public virtual String Name
        {
            get
            {
                if (m_item != null)
                {
                    return m_item.Name;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public virtual PlaybackState State()
        {
            return m_playbackState;
        }

        #endregion

        #region ISampleCallback
        /// <summary>
        /// The time argument is dropped, and the buffer pointer and its size go to handlers as they
        /// are.
        /// </summary>
        public virtual void UpdateSample(double time, System.IntPtr buffer, long bufferSize, int width, int height)
        {   
            RaiseVideoStreamUpdated(new VideoStreamUpdatedEventArgs(buffer, bufferSize, width, height));
        }
        #endregion

        #region Events
        /// <summary>
        /// Explicit accessors store handlers in private fields so the Raise methods can read them;
        /// there is no lock.
        /// </summary>
        event PlaybackStateChangedEventHandler m_PlaybackStateChanged;
        public virtual event PlaybackStateChangedEventHandler PlaybackStateChanged
        {
            add { m_PlaybackStateChanged = (PlaybackStateChangedEventHandler)System.Delegate.Combine(m_PlaybackStateChanged, value); }
            remove { m_PlaybackStateChanged = (PlaybackStateChangedEventHandler)System.Delegate.Remove(m_PlaybackStateChanged, value); }
        }

        protected virtual void RaisePlaybackStateChanged(Object sender, PlaybackState newState)
        {
            // Copying the delegate to a local means a handler removed on another thread after the
            // null check cannot leave a null to invoke.
            PlaybackStateChangedEventHandler handler = m_PlaybackStateChanged;

            if (null != handler)
            {
                handler(sender, newState);
            }
        }

        event PlaybackProgressEventHandler m_PlaybackProgressChanged;
        public virtual event PlaybackProgressEventHandler PlaybackProgressChanged
        {
            add { m_PlaybackProgressChanged = (PlaybackProgressEventHandler)System.Delegate.Combine(m_PlaybackProgressChanged, value); }
            remove { m_PlaybackProgressChanged = (PlaybackProgressEventHandler)System.Delegate.Remove(m_PlaybackProgressChanged, value); }
        }

        protected virtual void RaisePlaybackProgressChanged(Object sender, PlaybackProgressEventArgs args)
        {
            PlaybackProgressEventHandler handler = m_PlaybackProgressChanged;

            if (null != handler)
            {
                handler(sender, args);
            }
        }

        event VideoStreamUpdatedHandler m_VideoStreamUpdated;
        public virtual event VideoStreamUpdatedHandler VideoStreamUpdated
        {
            add { m_VideoStreamUpdated = (VideoStreamUpdatedHandler)System.Delegate.Combine(m_VideoStreamUpdated, value); }
            remove { m_VideoStreamUpdated = (VideoStreamUpdatedHandler)System.Delegate.Remove(m_VideoStreamUpdated, value); }
        }

        protected virtual void RaiseVideoStreamUpdated(VideoStreamUpdatedEventArgs value)
        {
            VideoStreamUpdatedHandler handler = m_VideoStreamUpdated;

            if (null != handler)
            {
                handler(value);
            }
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Stops the playback timer, then deletes the native objects and sets each field to null,
        /// so calling this twice is harmless.
        /// </summary>
        private void Cleanup()
        {
            m_playbackTimer.Stop();

            if(this.m_pTimeline != null) 
            {
                CTimeline.Delete(this.m_pTimeline);
                this.m_pTimeline = null;
            } 
            if(this.m_pGraphHelper != null) 
            { 
                CGraphHelper.Delete(this.m_pGraphHelper);
                this.m_pGraphHelper = null;
            } 
            if(this.m_pFeedback != null) 
            {
                CSampleGrabberCB.CFeedback.Delete(this.m_pFeedback);
                this.m_pFeedback = null; 
            }
        }

        /// <summary>
        /// Replaces any earlier graph with a new one that hands its frames to the feedback, and
        /// renders the current item into it when one is set.
        /// </summary>
        virtual protected void ConfigureGraphHelper()
        {
            if (m_pGraphHelper != null)
            {
                CGraphHelper.Delete(m_pGraphHelper);
                m_pGraphHelper = null;
            }

            // The new graph gets the same feedback, so frames from every graph still come back to
            // UpdateSample.
            m_pGraphHelper = CGraphHelper.New(m_pFeedback);

            if (m_item != null)
            {
                // With no item set, the graph is created but nothing is rendered into it.
                CGraphHelper.RenderFile(m_pGraphHelper, m_item.FullPath);
            }
        }

        virtual protected bool SetPreviewItem(ILibraryItem item)
        {
            return false;
        }

        /// <summary>
        /// Runs on each tick while playing. When the position has reached the duration it reports
        /// one last event with the position set to the duration and stops the timer, but the state
        /// stays Play. For example, with a duration of 10 s and a position of 10.05 s, the event
        /// carries 10 s and 10 s. Engines that report zero for both values reach this branch on the
        /// first tick.
        /// </summary>
        virtual protected void OnPlaybackTimedEvent(Object sender, ElapsedEventArgs args)
        {
            // The timer passes itself as sender, so a null sender means a direct call and is
            // ignored.
            if (sender == null)
                return;

            if (m_pGraphHelper == null)
                return;

            TimeSpan position = this.CurrentPosition;
            TimeSpan duration = this.Duration;

            if (position >= duration)
            {
                Debug.WriteLine("Base Preview Engine:  Play finished");
                RaisePlaybackProgressChanged(this, new PlaybackProgressEventArgs(Name, duration, duration));
                m_playbackTimer.Stop();
            }
            else
            {
                Debug.WriteLine(String.Format("Base Preview Engine: current playback position {0}, duration {1}",
                    position, duration)); 

                RaisePlaybackProgressChanged(this, new PlaybackProgressEventArgs(Name, position, duration));
            }
        }
        #endregion

        #region IDisposable Members

        virtual protected void Dispose(bool disposing)
        {
            // With disposing false, nothing is released.
            if (disposing)
            {
                Cleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already released the native objects, so finalization is not needed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
