/*
 * Runs the main menu state named level_select. The constructor builds the logo, buttons and two
 * text blocks once. enter puts them on the canvas, starts the menu music, restarts the fader and
 * sets the audio button labels from the static audio flags; exit takes everything off again.
 * update polls every button each frame. A level button stores the scene path and versus flag in
 * the current game info and sets the transition name, while the audio buttons toggle the global
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xna.Framework;

namespace StickRun {
    class StateLevelSelect : State {
        public StateLevelSelect(GameResource gr) {
            m_gameResource = gr;
            m_logo = new Sprite(114, 40, "data/Logo.png", 572, 61, gr);
            m_level0 = new GameButton(gr, "Deathmatch 1", new Vector2(300, 180));
            m_level1 = new GameButton(gr, "Deathmatch 2", new Vector2(300, 220));
            m_about = new GameButton(gr, "X360 Demo", new Vector2(580,440));
            m_musicOnOff = new GameButton(gr, "Music: On", new Vector2(10, 300));
            m_soundOnOff = new GameButton(gr, "SFX: On", new Vector2(10, 340));
            m_promoText = new TextBlock()
            {
                Text = "Like this? Try 'Stick Unleashed'\r\non X360 Indie for co-op action with \r\nvehicles, level editor and more!",
                Foreground = new SolidColorBrush(Colors.White),
                TextAlignment = TextAlignment.Right,
                Width = 780,
                FontFamily = new FontFamily("Z_PERISCOPE.ttf#Z_Periscope"),
                FontSize = 12,
                RenderTransform = new TranslateTransform() { X = 0, Y = 375 }
            };
            m_versionText = new TextBlock()
            {
                Text = "BETA Version 1.0",
                Foreground = new SolidColorBrush(Colors.White),
                TextAlignment = TextAlignment.Left,
                Width = 780,
                FontFamily = new FontFamily("Z_PERISCOPE.ttf#Z_Periscope"),
                FontSize = 12,
                RenderTransform = new TranslateTransform() { X = 20, Y = 375 }
            };
        }

        public override void draw() { 

        }

        public override void enter() {
            m_level0.add();
            m_level1.add();
            m_logo.add();
            m_about.add();
            m_gameResource.getCanvas().Children.Add(m_promoText);
            m_gameResource.getCanvas().Children.Add(m_versionText);
            // Cleared on each entry so that a transition chosen on an earlier visit does not fire
            // again straight away.
            m_transition = null;
            m_gameResource.getAudioManager().playMusic("menu.mp3");
            m_gameResource.getFader().set(0);
            // Restarts the fader from 0 with target 1 each time the menu is entered.
            m_gameResource.getFader().setTarget(1);
            // The flags are static rather than owned by this state, so the labels are set from
            // them on every entry instead of once in the constructor.
            if (AudioManager.m_music) {
                m_musicOnOff.setText("Music: On");
            } else {
                m_musicOnOff.setText("Music: Off");
            }
            if (AudioManager.m_sfx) {
                m_soundOnOff.setText("SFX: On");
            } else {
                m_soundOnOff.setText("SFX: Off");
            }
            m_musicOnOff.add();
            m_soundOnOff.add();
        }

        public override void exit() {
            m_logo.remove();
            m_level0.remove();
            m_level1.remove();
            m_about.remove();
            m_gameResource.getCanvas().Children.Remove(m_promoText);
            m_gameResource.getCanvas().Children.Remove(m_versionText);
            m_musicOnOff.remove();
            m_soundOnOff.remove();
        }

        public override string getName() {
            return "level_select";
        }

        public override string getTransition() {
            // Stays null until a level button is clicked.
            return m_transition;
        }

        public override void update(double deltaTime) {
            m_level0.update();
            m_level1.update();
            m_about.update();
            m_musicOnOff.update();
            m_soundOnOff.update();
            // Both level buttons run the same steps with different scenes; if both report a click
            // in one update, the later button's values stand.
            if (m_level0.getClicked()) { 
                m_gameResource.getCurrentGameInfo().m_levelName = "scenes/dm1.scene";
                m_gameResource.getCurrentGameInfo().m_isVs = true;
                // The camera style screen is shown first only while StateSelectCameraStyle.s_set
                // is false; once it is set, the level loads directly.
                if (!StateSelectCameraStyle.s_set)
                {
                    m_transition = "camera_style";
                }
                else
                {
                    m_transition = "load_level";
                }
            }
            if (m_level1.getClicked()) {
                m_gameResource.getCurrentGameInfo().m_levelName = "scenes/dm2.scene";
                m_gameResource.getCurrentGameInfo().m_isVs = true;
                if (!StateSelectCameraStyle.s_set)
                {
                    m_transition = "camera_style";
                }
                else
                {
                    m_transition = "load_level";
                } 
            }
            if (m_musicOnOff.getClicked()) {
                // The flag is flipped before the branch, so the branch acts on the new value:
                // turning music on starts playback and turning it off stops it.
                AudioManager.m_music = !AudioManager.m_music;
                if (AudioManager.m_music) { 
                //play music
                    m_gameResource.getAudioManager().startMusic();
                    m_musicOnOff.setText("Music: On");
             
                } else {
                    //stop music
                    m_gameResource.getAudioManager().stopMusic();
                    m_musicOnOff.setText("Music: Off");
                }
            } 
            if (m_soundOnOff.getClicked()) {
                // Only the flag and the label change here; no sound is started or stopped.
                AudioManager.m_sfx = !AudioManager.m_sfx;
                if (AudioManager.m_sfx) {
                    m_soundOnOff.setText("SFX: On");
                } else {
                    m_soundOnOff.setText("SFX: Off");
                }
            }

            if (m_about.getClicked()) {
                // Opens an external product page in the browser window; the state's transition is
                // left unchanged.
                System.Windows.Browser.HtmlPage.Window.Navigate(new Uri("http://marketplace.xbox.com/en-US/Product/Stick-Unleashed/66acd000-77fe-1000-9115-d802585507ae", UriKind.RelativeOrAbsolute), "");
            }
        }

        private GameResource m_gameResource;
        private GameButton m_level0;
        private GameButton m_level1;
        private GameButton m_about;
        /// <summary>
        /// Name of the state to move to, or null when none has been chosen.
        /// </summary>
        private string m_transition;
        private Sprite m_logo;
        private TextBlock m_promoText;
        private TextBlock m_versionText;
        private GameButton m_musicOnOff;
        private GameButton m_soundOnOff;


    }
}
