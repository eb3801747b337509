/*
 * Previews a whole movie by loading its element lists from the movie library DAL and passing all
 * playback to one Movie object. The constructor subscribes to Movie's state, frame and progress
 * events. The handlers raise the same events again with this engine as sender, and the state
 * handler also records the state, so State() reports what Movie last announced, not what was last
 * asked for. Frames can also come through UpdateSample, and both paths end in VideoStreamUpdated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using Calvirel.BrabeLor.MovieEngine;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.DAL;

namespace Calvirel.BrabeLor.PreviewEngine
{
    internal partial class MoviePreviewEngine : IPreviewEngine, ISampleCallback
    {
        #region Member Variables

        /// <summary>
        /// Created once and kept for the engine's lifetime; PreviewItem replaces its element
        /// collections rather than the Movie itself.
        /// </summary>
        Movie m_movie;

        /// <summary>
        /// Changed only in OnPlaybackState, so the calls below do not set it themselves.
        /// </summary>
        PlaybackState m_playbackState;
        ILibraryItem m_item;

        #endregion

        #region Construction
        public MoviePreviewEngine()
        {
            m_playbackState = PlaybackState.Stop;

            m_movie = new Movie();

            m_movie.PlaybackStateChanged += new PlaybackStateChangedEventHandler(OnPlaybackState);
            m_movie.VideoStreamUpdated += new VideoStreamUpdatedHandler(OnUpdateVideoStream);
            m_movie.PlaybackProgressChanged += new PlaybackProgressEventHandler(OnPlaybackProgress);
        }
        #endregion

        #region Properties
        public virtual ILibraryItem PreviewItem
        {
            set
            {
                MovieLibraryDAL movieDAL = null;

                List<IMovieElement> videos = null;
                List<IMovieElement> musics = null;
                List<IMovieElement> graphics = null;

                string name = null;
                string description = null;

                movieDAL = MovieLibraryDAL.GetInstance();

                // The lists and strings are set before the call because ref arguments must be
                // assigned, and LoadMovie may replace them; name and description are not read
                // afterwards.
                videos = new List<IMovieElement>();
                musics = new List<IMovieElement>();
                graphics = new List<IMovieElement>();

                name = String.Empty;
                description = String.Empty;

                // The movie is looked up by item name. If the load fails, the movie gets empty
                // element lists, so nothing of the previous movie plays under the new item.
                // The final argument false is passed as is to the DAL load call.
                if(movieDAL.LoadMovie(value.Name, ref name, ref description, ref videos, ref musics, ref graphics, false))
                {
                    ObservableCollection<IMovieElement> newVideos = null;
                    ObservableCollection<IMovieElement> newMusics = null;
                    ObservableCollection<IMovieElement> newGraphics = null;

                    // Each list is copied in order into a new ObservableCollection, so the Movie
                    // never shares an instance with the DAL's lists or with a previous item.
                    newVideos = new ObservableCollection<IMovieElement>();

                    foreach(IMovieElement video in videos)
                    {
                        newVideos.Add(video);
                    }

                    newMusics = new ObservableCollection<IMovieElement>();

                    foreach (IMovieElement music in musics)
                    {
                        newMusics.Add(music);
                    }

                    newGraphics = new ObservableCollection<IMovieElement>();

                    foreach (IMovieElement graphic in graphics)
                    {
                        newGraphics.Add(graphic);
                    }

                    m_movie.Videos = newVideos;
                    m_movie.Musics = newMusics;
                    m_movie.Graphics = newGraphics;
                }
                else
                {
                    m_movie.Videos = new ObservableCollection<IMovieElement>();
                    m_movie.Musics = new ObservableCollection<IMovieElement>();
                    m_movie.Graphics = new ObservableCollection<IMovieElement>();
                }

                // The item is stored only after the collections are set, so an exception from
                // LoadMovie leaves the previous item in place.
                m_item = value;
            }

            get { return m_item; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The state changes here only if Movie raises PlaybackStateChanged, which reaches
        /// OnPlaybackState.
        /// </summary>
        public virtual void Play()
        {
            m_movie.Play();
        }

        public virtual void Pause()
        {
            m_movie.Pause();
        }

        public virtual void Resume()
        {
            // Movie is given no separate resume call; Resume and Play both call Movie.Play.
            m_movie.Play();
        }

        public virtual void Stop()
        {
            m_movie.Stop();
        }

        public virtual TimeSpan Duration
        {
            get { return m_movie.Duration; }
        }

        public virtual TimeSpan CurrentPosition
        {
            get { return m_movie.CurrentPosition; }
        }

        /// <summary>
        /// No null check is needed because m_movie is set in the constructor.
        /// </summary>
        public virtual void GoTo(TimeSpan position)
        {
            m_movie.GoTo(position);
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
        /// The time argument is dropped; the frame goes out through the same event as frames
        /// forwarded from Movie.
        /// </summary>
        public virtual void UpdateSample(double time, IntPtr buffer, long bufferSize, int width, int height)
        {
            RaiseVideoStreamUpdated(new VideoStreamUpdatedEventArgs(buffer, bufferSize, width, height));
        }
        #endregion

        #region Events
        event PlaybackStateChangedEventHandler m_PlaybackStateChanged;
        public virtual event PlaybackStateChangedEventHandler PlaybackStateChanged
        {
            add { m_PlaybackStateChanged = (PlaybackStateChangedEventHandler)System.Delegate.Combine(m_PlaybackStateChanged, value); }
            remove { m_PlaybackStateChanged = (PlaybackStateChangedEventHandler)System.Delegate.Remove(m_PlaybackStateChanged, value); }
        }

        protected virtual void RaisePlaybackStateChanged(Object sender, PlaybackState newState)
        {
            // The local copy keeps a handler removed on another thread from leaving a null to
            // invoke.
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

        #region Event Handlers
        /// <summary>
        /// The args pass unchanged, but the sender becomes this engine, so listeners see the engine
        /// rather than the Movie.
        /// </summary>
        private void OnPlaybackProgress(Object sender, PlaybackProgressEventArgs args)
        {
            RaisePlaybackProgressChanged(this, args);
        }

        /// <summary>
        /// The state is stored before the event so handlers that call State() see the new value.
        /// PreviewEngine casts the sender to IPreviewEngine, which is why this engine and not Movie
        /// is passed.
        /// </summary>
        private void OnPlaybackState(Object sender, PlaybackState newState)
        {
            m_playbackState = newState;

            RaisePlaybackStateChanged(this, newState);
        }

        /// <summary>
        /// Movie's frame arguments are passed on without change.
        /// </summary>
        private void OnUpdateVideoStream(VideoStreamUpdatedEventArgs args)
        {
            RaiseVideoStreamUpdated(args);
        }
        #endregion
    }
}
