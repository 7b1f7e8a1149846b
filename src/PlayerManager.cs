/*
 * Keeps the current keyboard and mouse state fed in from outside, plus the player's position, and
 * owns the single ControlInfo that reads them. update advances that ControlInfo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class PlayerManager
    {
        ControlInfo m_controlInfo;

        Vector2 m_mousePos;
        GameResource m_gameResource;

        Vector2 m_unmodMousePos;
        Vector2 m_playerPos;

        bool[] m_keyIsDown = new bool[2048];
        bool[] m_mouseButtonDown = new bool[2];

        public PlayerManager(GameResource gr)
        {
            m_gameResource = gr;
            m_controlInfo = new ControlInfo(0, gr);
        }

        public void handleKey(Key key, bool down)
        {
            // Key codes outside 1 through 2047 are ignored.
            if ((int)key < 2048 && (int)key > 0)
            {
                m_keyIsDown[(int)key] = down;
            }
        }
        public void setMouse(int mb, bool down)
        {
            // mb indexes a two-entry array, so only buttons 0 and 1 are valid.
            m_mouseButtonDown[mb] = down;
        }
        public bool getMouse(int mb)
        {
            return m_mouseButtonDown[mb];
        }

        public ControlInfo getPlayerControlInfo()
        {
            return m_controlInfo;
        }

        public void update(float dt)
        {
            m_controlInfo.update(dt);
        }

        public bool isDown(Key key)
        {
            return m_keyIsDown[(int)key];
        }

        /// <summary>
        /// The raw screen position is kept for UI hit tests, and a world position is made by
        /// inverting the current camera matrix. That world position is fixed when this is called,
        /// so later camera moves change it only on the next call.
        /// </summary>
        public void setMousePos(float x, float y)
        {
            m_unmodMousePos = new Vector2(x, y);
            var cameraMatrix = m_gameResource.getRenderScene().getCamera().get();
            var screenToWorld = Matrix.Invert(cameraMatrix);

            m_mousePos = Vector2.Transform(new Vector2(x, y), screenToWorld);
        }
        public Vector2 getUnmodifiedMouse()
        {
            return m_unmodMousePos;
        }

        public void setPlayerPos(Vector2 ppos)
        {
            m_playerPos = ppos;
        }
        public Vector2 getPlayerPos()
        {
            return m_playerPos;
        }
        public Vector2 getMousePos()
        {
            return m_mousePos;
        }

    }
}
