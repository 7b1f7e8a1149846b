/*
 * Owns the game's shared subsystems and drives them once per frame from update(); each subsystem
 * is constructed with this instance so it can reach the others through the getters. The frame is
 * drawn first. Then, only while the game is running, scaled updates, physics, AI, removal of
 * marked objects and the player manager run in that order. The fader runs every frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Xna.Framework;


using Box2D.XNA;

namespace StickRun
{
    class GameResource
    {
        /// <summary>
        /// One generator shared by all callers through the static field.
        /// </summary>
        public static Random s_random = new Random();
        UpdateManager m_updateManager = new UpdateManager();
        PhysicsManager m_physicsManager = new PhysicsManager();
        GameObjectManager m_gameObjectManager;
        RenderScene m_renderScene;
        Canvas m_gameCanvas;
        CurrentGameInfo m_gameInfo = new CurrentGameInfo();
        VectorCharacterResource m_vectorCharacterResource;
        PlayerManager m_playerManager;
        AITools m_aiTools;
        AudioManager m_audioManager;

        Fader m_fader;
        public GameResource(Canvas canvas)
        {
            m_gameCanvas = canvas;
            m_fader = new Fader(this);
            m_gameObjectManager = new GameObjectManager(this);
            m_renderScene = new RenderScene(this);
            m_vectorCharacterResource = new VectorCharacterResource(this);

            m_aiTools = new AITools(this);
            m_playerManager = new PlayerManager(this);
            // AudioManager stores this instance in a static field, so its handlers use whichever
            // GameResource was constructed last.
            m_audioManager = new AudioManager(this);
        }

        public Canvas getCanvas()
        {
            return m_gameCanvas;
        }

        public UpdateManager getUpdateManager()
        {
            return m_updateManager;
        }

        public PhysicsManager getPhysicsManager()
        {
            return m_physicsManager;
        }

        public GameObjectManager getGameObjectManager()
        {
            return m_gameObjectManager;
        }

        public RenderScene getRenderScene()
        {
            return m_renderScene;
        }

        public CurrentGameInfo getCurrentGameInfo()
        {
            return m_gameInfo;
        }

        public VectorCharacterResource getVectorCharacterResource()
        {
            return m_vectorCharacterResource;
        }

        public AITools getAITools()
        {
            return m_aiTools;
        }

        public PlayerManager getPlayerManager()
        {
            return m_playerManager;
        }

        public AudioManager getAudioManager()
        {
            return m_audioManager;
        }

        public Fader getFader()
        {
            return m_fader;
        }
        
        public void update(double dt)
        {
            // Caps the step so a long frame cannot cause one huge step: 0.1 s becomes 0.04 s, and
            // a negative value becomes 0.
            dt = MathHelper.Clamp((float)dt, 0, 0.04f);
            if (m_gameInfo.m_rendering)
            {
                // Rendering happens before this frame's update, so it shows the state left by the
                // previous call.
                m_renderScene.render(0, 5);
            }

            if (m_gameInfo.m_running)
            {
                // Only the update manager and physics are scaled by game speed. At speed 0.5 a
                // 0.04 s step becomes 0.02 s, while AI, players and the fader get the unscaled
                // step.
                m_updateManager.update((float)dt * (float)m_gameInfo.getGameSpeed());
                m_physicsManager.update((float)dt * (float)m_gameInfo.getGameSpeed());

                m_aiTools.update(dt);
                // Runs after updates, physics and AI, so objects marked during this step are gone
                // before the player manager runs.
                m_gameObjectManager.removeMarked();
                m_playerManager.update((float)dt);
            }
            // Sits outside the running check so fades continue while paused, since the pause state
            // sets m_running to false.
            m_fader.update((float)dt);
        }
    }
}
