// Stand-in for the editor's native media engine (a renderer over the operating system's media
// graph), which is not part of this project: only the members the preview engines call. The movie
// plays its videos one after another through a CGraphHelper; musics and graphics are held, not
// rendered.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;

using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.MovieEngine
{
    public unsafe class Movie : ISampleCallback
    {
        ObservableCollection<IMovieElement> m_videos = new ObservableCollection<IMovieElement>();
        CSampleGrabberCB.CFeedback* m_pFeedback;
        /// <summary>
        /// Built by Play for the current videos; null until then and after Videos is set.
        /// </summary>
        CGraphHelper* m_pGraphHelper;
        /// <summary>
        /// Where each rendered video ends in the graph, and its name.
        /// </summary>
        List<(long End, String Name)> m_videoEnds = new List<(long End, String Name)>();
        Timer m_playbackTimer;

        public Movie()
        {
            Musics = new ObservableCollection<IMovieElement>();
            Graphics = new ObservableCollection<IMovieElement>();

            m_pFeedback = CSampleGrabberCB.CFeedback.New(this);

            m_playbackTimer = new Timer(100);
            m_playbackTimer.Elapsed += OnPlaybackTimedEvent;
        }

        public ObservableCollection<IMovieElement> Videos
        {
            get { return m_videos; }
            set
            {
                Stop();

                if (m_pGraphHelper != null)
                {
                    CGraphHelper.Delete(m_pGraphHelper);
                    m_pGraphHelper = null;
                }

                m_videos = value;
            }
        }

        public ObservableCollection<IMovieElement> Musics { get; set; }
        public ObservableCollection<IMovieElement> Graphics { get; set; }

        public TimeSpan Duration
        {
            get { return m_pGraphHelper == null ? TimeSpan.Zero : new TimeSpan(CGraphHelper.GetDuration(m_pGraphHelper)); }
        }

        public TimeSpan CurrentPosition
        {
            get { return m_pGraphHelper == null ? TimeSpan.Zero : new TimeSpan(CGraphHelper.GetCurrentPosition(m_pGraphHelper)); }
        }

        public event PlaybackStateChangedEventHandler PlaybackStateChanged;
        public event PlaybackProgressEventHandler PlaybackProgressChanged;
        public event VideoStreamUpdatedHandler VideoStreamUpdated;

        /// <summary>
        /// Builds the graph of the videos on the first Play after they are set, then runs it from
        /// where it stands, so a paused movie goes on.
        /// </summary>
        public void Play()
        {
            if (m_pGraphHelper == null)
            {
                m_pGraphHelper = CGraphHelper.New(m_pFeedback);
                m_videoEnds.Clear();

                foreach (IMovieElement video in m_videos)
                {
                    if (CGraphHelper.RenderFile(m_pGraphHelper, video.FullPath) >= 0)
                    {
                        m_videoEnds.Add((CGraphHelper.GetDuration(m_pGraphHelper), video.Name));
                    }
                }
            }

            if (CGraphHelper.Run(m_pGraphHelper) < 0)
            {
                return;
            }

            m_playbackTimer.Start();
            PlaybackStateChanged?.Invoke(this, PlaybackState.Play);
        }

        public void Pause()
        {
            if (m_pGraphHelper == null)
                return;

            m_playbackTimer.Stop();
            CGraphHelper.Pause(m_pGraphHelper);
            PlaybackStateChanged?.Invoke(this, PlaybackState.Pause);
        }

        public void Stop()
        {
            if (m_pGraphHelper == null)
                return;

            m_playbackTimer.Stop();
            CGraphHelper.Stop(m_pGraphHelper);
            PlaybackStateChanged?.Invoke(this, PlaybackState.Stop);
        }

        public void GoTo(TimeSpan position)
        {
            if (m_pGraphHelper != null)
            {
                CGraphHelper.GoToPos(m_pGraphHelper, position.Ticks);
            }
        }

        public void UpdateSample(double time, IntPtr buffer, long bufferSize, int width, int height)
        {
            VideoStreamUpdated?.Invoke(new VideoStreamUpdatedEventArgs(buffer, bufferSize, width, height));
        }

        /// <summary>
        /// Reports the position under the name of the video playing there; at the end the
        /// position is the duration and the movie stops.
        /// </summary>
        void OnPlaybackTimedEvent(Object sender, ElapsedEventArgs args)
        {
            if (m_pGraphHelper == null)
                return;

            TimeSpan position = CurrentPosition;
            TimeSpan duration = Duration;
            String name = String.Empty;

            foreach ((long End, String Name) video in m_videoEnds)
            {
                name = video.Name;

                if (video.End > position.Ticks)
                    break;
            }

            PlaybackProgressChanged?.Invoke(this, new PlaybackProgressEventArgs(name, position, duration));

            if (position >= duration)
            {
                Stop();
            }
        }
    }
}
