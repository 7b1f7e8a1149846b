/*
 * Sets the render camera each frame from the human players. It averages the positions it follows,
 * optionally adding a ground point found by a ray cast from each one, and turns the spread of
 * those points into a zoom value. linkup fetches four human_player components from the root object
 * and registers for updates, and unregisterAll removes that registration. Position and zoom ease
 * toward their targets and are written to the render scene camera as X, Y and Z. Until a player
 * has been found, both snap straight to their targets instead of easing.
 */
using System;
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace StickRun
{
    class ComponentCameraController : GameComponent, IGameUpdateable
    {
        private float m_aspectRatio;
        private Vector3 m_targetPos;
        private Vector3 m_pos;
        /// <summary>
        /// Length of the ray cast from each followed player, and the distance used when the ray
        /// hits no ground.
        /// </summary>
        private float m_maxGroundZoom = 25;

        private float m_minZoom, m_maxZoom, m_targetZoom;
        private float m_zoom;
        private float m_cameraSpeed = 8;
        private bool m_set = false;
        /// <summary>
        /// Cleared on the first update if the object manager has no object of type ground, which
        /// turns ray tests off for the rest of this component's life.
        /// </summary>
        private bool m_shouldRayTest = true;
        
        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_minZoom = node.getNode("min_zoom").getValueF();
            m_maxZoom = node.getNode("max_zoom").getValueF();
            // Fixed 16:9 ratio; update divides the horizontal spread by it so width and height can
            // be compared as one zoom value.
            m_aspectRatio = 16f / 9f;
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public override void linkup()
        {
            for (int i = 0; i < 4; i++)
            {
                m_players[i] = (ComponentHumanPlayer)getRootObject().getComponent("human_player", i);
            }

            getGameResource().getUpdateManager().addUpdatable(this);
        }

        private ComponentHumanPlayer[] m_players = new ComponentHumanPlayer[4];
        private bool m_runDetectionStage = false;
        
        /// <summary>
        /// Box2D ray cast callback. Among static bodies whose user data is a GameObject of type
        /// ground, it keeps the hit with the smallest Y in t_highest. Returning 1 lets the cast
        /// continue past each hit, so every fixture on the ray is checked.
        /// </summary>
        public float raycastCallback(Fixture f, Vector2 point, Vector2 normal, float fraction)
        {
            if (f.GetBody().GetType() == BodyType.Static)
            {
                GameObject gameObject = (GameObject)f.GetBody().GetUserData();

                if (gameObject != null && gameObject.getTypeName() == "ground" && point.Y < t_highest.Y)
                {
                    t_highest = point;
                }
            }
            return 1;
        }

        /// <summary>
        /// Shared between update and raycastCallback. update seeds it with the ray's end point
        /// before each cast, so it stays there when nothing is hit.
        /// </summary>
        private Vector2 t_highest;

        public void update(double dt)
        {
            if (m_runDetectionStage == false)
            {
                // determine whether ray test should stay on
                var gameObject = getObjectManager().getObjectByTypeName("ground");

                if (gameObject == null)
                {
                    m_shouldRayTest = false;
                }

                m_runDetectionStage = true;
            }

            int count = 0;
            Vector3 totalPos = Vector3.Zero;

            Vector3 maxPos = new Vector3(-999999, -999999, -999999);
            Vector3 minPos = new Vector3(999999, 999999, 999999);

            float additionalZoom = 0;

            int playersFollowed = 4;

            // With m_cameraStyle set, only player index 0 is followed; otherwise all four slots
            // are checked.
            if (getGameResource().getCurrentGameInfo().m_cameraStyle)
                playersFollowed = 1;

            for (int i = 0; i < playersFollowed; i++)
            {
                GameObject gameObject = m_players[i].getControllingObject();
                if (m_players[i].isActive())
                {
                    bool ok = false;
                    Vector3 curPos = Vector3.Zero;

                    // A dead player is framed at its death zoom position; a controlling object, if
                    // present, replaces that with its position component's position.
                    if (m_players[i].isDead())
                    {
                        curPos = m_players[i].getDeathZoomPos();
                        ok = true;
                    }

                    if (gameObject != null)
                    {
                        // The literal 0 selects the int overload, so this reads
                        // camera_zoom_addition from the object's integer values; the largest value
                        // across players is kept.
                        additionalZoom = Math.Max((float)gameObject.getValue("camera_zoom_addition", 0), additionalZoom);

                        ComponentPosition pos = (ComponentPosition)gameObject.getComponent("position");
                        if (pos != null)
                        {
                            curPos = pos.getPosition();
                        }

                        ok = true;
                    }

                    if (ok)
                    {
                        count++;

                        totalPos += curPos;

                        if (curPos.X > maxPos.X)
                            maxPos.X = curPos.X;
                        if (curPos.Y > maxPos.Y)
                            maxPos.Y = curPos.Y;

                        if (curPos.X < minPos.X)
                            minPos.X = curPos.X;
                        if (curPos.Y < minPos.Y)
                            minPos.Y = curPos.Y;

                        // Example: a player at (10, 0) with a ground hit at (10, 8) adds both
                        // points, so on their own they average to (10, 4) with a vertical spread
                        // of 8. With no hit, the second point is (10, 25).
                        if (m_shouldRayTest)
                        {
                            RayCastCallback cb = raycastCallback;
                            Vector2 curPos2 = new Vector2(curPos.X, curPos.Y);
                            t_highest = curPos2 + new Vector2(0, m_maxGroundZoom);

                            getGameResource().getPhysicsManager().getWorld().RayCast(cb, curPos2, t_highest);

                            totalPos += new Vector3(t_highest, 0);
                            count++;

                            if (t_highest.X > maxPos.X)
                                maxPos.X = t_highest.X;
                            if (t_highest.Y > maxPos.Y)
                                maxPos.Y = t_highest.Y;

                            if (t_highest.X < minPos.X)
                                minPos.X = t_highest.X;
                            if (t_highest.Y < minPos.Y)
                                minPos.Y = t_highest.Y;
                        }
                    }
                }
            }

            // With no player found, the target stays unchanged and the bounds keep their sentinel
            // values, so the spread below goes negative and the zoom clamps to its lower limit.
            if (count != 0)
            {
                Vector3 averagePos = totalPos / (float)(count);

                if (!m_set)
                    m_pos = averagePos;
                m_targetPos = averagePos;
            }

            // Moves dt times speed of the remaining gap each update; at 60 updates a second and
            // speed 8, that is about 13 percent per frame.
            m_pos = m_pos + (m_targetPos - m_pos) * (float)dt * m_cameraSpeed;

            // Outside versus mode and before the game finishes, 10 units of margin are added on
            // every side of the framed area.
            if (!(getGameResource().getCurrentGameInfo().m_isVs || getGameResource().getCurrentGameInfo().isFinished()))
            {
                maxPos.X += 10;
                maxPos.Y += 10;
                minPos.X -= 10;
                minPos.Y -= 10;
            }

            // Example: players spanning 32 wide and 4 tall become 52 by 24 with the margin. 52
            // divided by 16/9 gives 29.25, the larger value, so the target zoom is 29.25 before
            // clamping.
            Vector3 disp = maxPos - minPos;
            disp.X /= m_aspectRatio;

            float longestDisp = Math.Max(disp.X, disp.Y);

            longestDisp += additionalZoom;

            // A finished game allows zooming in as close as 14 instead of the configured min_zoom.
            if (getGameResource().getCurrentGameInfo().isFinished())
                longestDisp = MathHelper.Clamp(longestDisp, 14, m_maxZoom);
            else
                longestDisp = MathHelper.Clamp(longestDisp, m_minZoom, m_maxZoom);
            m_targetZoom = longestDisp;

            if (!m_set)
                m_zoom = m_targetZoom;

            m_zoom = m_zoom + (m_targetZoom - m_zoom) * (float)dt * m_cameraSpeed;

            getGameResource().getRenderScene().getCamera().m_pos = new Vector3(
                m_pos.X, m_pos.Y, m_zoom);

            // Snapping ends only once an update has followed at least one player.
            if (count > 0)
            {
                m_set = true;
            }
        }
    }
}
