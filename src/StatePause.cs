/*
 * Pause menu state. enter labels the toggles from the current settings, adds the buttons, halts
 * game updates and sets the fader target. update polls every button each frame, toggles the
 * camera, music and SFX settings in place, and records a transition name for resume, quit or view
 * controls. exit removes the buttons and sets the game running again, whatever the next state is.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StickRun
{
    class StatePause : State
    {
        GameResource m_gameResource;
        string m_transition;
        GameButton m_resume;
        GameButton m_cameraStyle;
        GameButton m_musicOnOff;
        GameButton m_soundOnOff;
        GameButton m_quitToMenu;
        GameButton m_viewControls;
        /// <summary>
        /// The buttons are built once here and then added or removed on each enter and exit.
        /// </summary>
        public StatePause(GameResource res)
        {
            m_gameResource = res;
            m_quitToMenu = new GameButton(res, "Quit to menu", new Vector2(300, 350));
            m_resume = new GameButton(res, "Resume", new Vector2(300, 400));
            m_cameraStyle = new GameButton(res, "Camera: all", new Vector2(300, 100));
            m_musicOnOff = new GameButton(res, "Music: On", new Vector2(300, 150));
            m_soundOnOff = new GameButton(res, "SFX: On", new Vector2(300, 200));
            m_viewControls = new GameButton(res, "View controls", new Vector2(300, 250)); 
        }

        public override void enter()
        {
            // The camera-style button is added only in vs games.
            if (m_gameResource.getCurrentGameInfo().m_isVs)
            {
                if (m_gameResource.getCurrentGameInfo().m_cameraStyle == false)
                {
                    m_cameraStyle.setText("Camera: all");
                }
                else
                {
                    m_cameraStyle.setText("Camera: player");
                }
                m_cameraStyle.add();
            }

            if (AudioManager.m_music == true)
            {
                m_musicOnOff.setText("Music: On");
            }
            else
            {
                m_musicOnOff.setText("Music: Off");
            }

            if (AudioManager.m_sfx == true)
            {
                m_soundOnOff.setText("SFX: On");
            }
            else
            {
                m_soundOnOff.setText("SFX: Off");
            }
            m_musicOnOff.add();
            m_soundOnOff.add();

            m_resume.add();
            m_quitToMenu.add();
            m_viewControls.add();
            // With m_running false, GameResource.update still renders and runs the fader but stops
            // game updates, physics, AI and players.
            m_gameResource.getCurrentGameInfo().m_running = false;
            // Cleared on every entry; otherwise the state, when entered again after a previous
            // exit, would report its old transition and leave at once.
            m_transition = null;
            m_gameResource.getFader().setTarget(0.5);
        }

        public override void exit()
        {
            m_cameraStyle.remove();
            m_resume.remove();
            m_musicOnOff.remove();
            m_soundOnOff.remove();
            m_quitToMenu.remove();
            m_viewControls.remove();
            // Set even when leaving for scores or the controls view.
            m_gameResource.getCurrentGameInfo().m_running = true;
        }

        public override void update(double deltaTime)
        {
            m_resume.update();
            m_cameraStyle.update();
            m_musicOnOff.update();
            m_soundOnOff.update();
            m_quitToMenu.update();
            m_viewControls.update();

            // Several clicks in one frame overwrite each other, so the last of resume, quit and
            // view controls to be checked wins.
            if (m_resume.getClicked())
            {
                m_transition = "game";
            }

            if (m_cameraStyle.getClicked())
            {
                m_gameResource.getCurrentGameInfo().m_cameraStyle = !m_gameResource.getCurrentGameInfo().m_cameraStyle;
                if (m_gameResource.getCurrentGameInfo().m_cameraStyle == false)
                {
                    m_cameraStyle.setText("Camera: all");
                }
                else
                {
                    m_cameraStyle.setText("Camera: player");
                }
            }

            if (m_musicOnOff.getClicked())
            {
                AudioManager.m_music = !AudioManager.m_music;
                if (AudioManager.m_music)
                {
                    // startMusic replays the last track requested through playMusic.
                    m_gameResource.getAudioManager().startMusic();
                    m_musicOnOff.setText("Music: On");
                }
                else
                {
                    m_gameResource.getAudioManager().stopMusic();
                    m_musicOnOff.setText("Music: Off");
                }
            }
            if (m_soundOnOff.getClicked())
            {

                // Only flips the flag; playCue checks it for each new effect, so sounds already
                // playing continue.
                AudioManager.m_sfx = !AudioManager.m_sfx;
                if (AudioManager.m_sfx == true)
                {
                    m_soundOnOff.setText("SFX: On");
                }
                else
                {
                    m_soundOnOff.setText("SFX: Off");
                }
            }

            if (m_quitToMenu.getClicked())
            {
                // The game info is completed before switching to scores.
                m_gameResource.getCurrentGameInfo().complete();
                m_transition = "scores";
            }
            if (m_viewControls.getClicked())
            {
                m_transition = "view_controls_pause";
            }
        }

        public override void draw()
        {
        }

        public override string getTransition()
        {
            return m_transition;
        }
        public override string getName()
        {
            return "pause";
        }
    }
}
