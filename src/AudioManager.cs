using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Controls;

namespace StickRun
{
    /// <summary>
    /// Plays one-shot sound effects from app resources and one streamed music track; the sfx and
    /// music flags are static so the pause menu can toggle them without an instance.
    /// </summary>
    class AudioManager
    {
        public static bool m_sfx = true;
        public static bool m_music = true;

        /// <summary>
        /// Static because the static MediaEnded handlers need the canvas to remove finished
        /// elements.
        /// </summary>
        static GameResource m_gameResource;
        Dictionary<string, MediaElement> m_samples = new Dictionary<string,MediaElement>();

        MediaElement m_musicElement = null;
        string m_lastMusic = null;
        public AudioManager(GameResource gr)
        {
            m_gameResource = gr;
        }

        public void playCue(string st)
        {
            if (m_sfx == false) return;
            // grab our wav from the application resources
                StreamResourceInfo AudioStreamInfo = Application.GetResourceStream(new Uri(
                    st, UriKind.Relative));

                // create a new media element
                MediaElement mediaElement = new MediaElement();
                // WAV resources are wrapped in WaveMediaStreamSource so MediaElement can play
                // them.
                mediaElement.SetSource(new WaveMSS.WaveMediaStreamSource(AudioStreamInfo.Stream)); // use SetSource for silverlight
                mediaElement.BufferingTime=new System.TimeSpan(0,0,0,0,50);
                mediaElement.Play();
                mediaElement.MediaEnded+=new RoutedEventHandler(Audio_MediaEnded);
                // The element must be in the visual tree to play; the handler below removes it
                // again once the effect has ended.
                m_gameResource.getCanvas().Children.Add(mediaElement);
        }

        /// <summary>
        /// Restarts playback when the track has ended, which keeps the music looping.
        /// </summary>
        public static void Audio_MediaEndedLoop(object sender, RoutedEventArgs e)
        {
            if (sender is MediaElement)
            {
                MediaElement me = (sender as MediaElement);
                me.Stop();
                me.Position = TimeSpan.Zero;
                me.Play();
            }
        }

        /// <summary>
        /// Detaches and removes a one-shot element once it has ended, so effects do not pile up on
        /// the canvas.
        /// </summary>
        public static void Audio_MediaEnded(object sender, RoutedEventArgs e)
        {
            if (sender is MediaElement)
            {
                MediaElement me = (sender as MediaElement);
                me.MediaEnded -= Audio_MediaEnded;
                m_gameResource.getCanvas().Children.Remove(me);
            }
        }

        public void playMusic(string st)
        {
            // Remembered even when music is off, so startMusic can resume this track later.
            m_lastMusic = st;
            if (m_music == false) return;

            // Only one music element is kept; the previous one is stopped and taken off the canvas
            // first.
            if (m_musicElement != null)
            {
                m_musicElement.Stop();
                m_gameResource.getCanvas().Children.Remove(m_musicElement);
            }
            st = "http://music.example/Stick_Arena_mp3/" + st;
            m_musicElement = new MediaElement();
            m_musicElement.Source = new Uri(st, UriKind.Absolute);
            m_musicElement.BufferingTime = new System.TimeSpan(0, 0, 0, 0, 50);
            m_musicElement.Play();
            m_musicElement.MediaEnded += new RoutedEventHandler(Audio_MediaEndedLoop);
            m_gameResource.getCanvas().Children.Add(m_musicElement);
        }

        public void stopMusic()
        {
            if (m_musicElement != null)
            {
                m_musicElement.Stop();
                m_gameResource.getCanvas().Children.Remove(m_musicElement);
            }
        }

        /// <summary>
        /// Rebuilds the element from the last track name rather than resuming the old element.
        /// </summary>
        public void startMusic()
        {
            if (m_musicElement != null)
            {
                m_musicElement.Stop();
                m_gameResource.getCanvas().Children.Remove(m_musicElement);
            }

            playMusic(m_lastMusic);
        }
    }
}
