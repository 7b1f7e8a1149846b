// Plain stand-in for the Silverlight runtime API: System.Windows.Controls.MediaElement. There is no
// sound device: nothing is fetched or decoded, and Play and Stop only change the state. A stream
// source (a sound effect) ends as soon as it has been reported playing; a fetched one never ends.
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class MediaElement : FrameworkElement
    {
        static readonly List<string> s_played = new List<string>();

        MediaStreamSource m_streamSource;
        MediaElementState m_reportedState = MediaElementState.Closed;
        bool m_changePending;

        /// <summary>Raised through the dispatcher after a stream source has been reported playing.</summary>
        public event RoutedEventHandler MediaEnded;

        public Uri Source { get; set; }
        public TimeSpan BufferingTime { get; set; }
        public TimeSpan Position { get; set; }
        public MediaElementState CurrentState { get; private set; } = MediaElementState.Closed;

        public void SetSource(MediaStreamSource mediaStreamSource)
        {
            m_streamSource = mediaStreamSource;
        }

        public void Play()
        {
            if (m_streamSource != null)
            {
                s_played.Add(m_streamSource.Name);
            }
            setState(MediaElementState.Playing);
        }

        public void Stop()
        {
            Position = TimeSpan.Zero;
            setState(MediaElementState.Stopped);
        }

        /// <summary>
        /// The host's: the names of the stream sources (the sound effects) played since the last
        /// call, in order.
        /// </summary>
        public static string[] TakePlayed()
        {
            string[] played = s_played.ToArray();
            s_played.Clear();
            return played;
        }

        void setState(MediaElementState state)
        {
            if (state == CurrentState)
            {
                return;
            }
            CurrentState = state;
            if (!m_changePending)
            {
                m_changePending = true;
                Deployment.Current.Dispatcher.BeginInvoke(reportState);
            }
        }

        void reportState()
        {
            m_changePending = false;
            if (CurrentState != m_reportedState)
            {
                m_reportedState = CurrentState;
                if (CurrentState == MediaElementState.Playing && m_streamSource != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(end);
                }
            }
        }

        void end()
        {
            if (CurrentState == MediaElementState.Playing)
            {
                MediaEnded?.Invoke(this, new RoutedEventArgs());
            }
        }
    }
}
