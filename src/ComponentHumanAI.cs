/*
 * Drives a computer-controlled player by producing the same input a pad would. Each active update
 * picks a target and chooses a weapon from the target's height and distance. It then works out
 * aim, horizontal movement and jumps, and sends them in a MessageControlInfo to its root object.
 * Target choice runs on the first update and afterwards only on frames whose AI frame number
 * matches this AI's own, so the previous target is kept in between. linkup must run before update,
 * since it caches the weapon component and registers for updates; unregisterAll removes that
 * registration.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Windows.Controls;

namespace StickRun
{
    class ComponentHumanAI : GameComponent, IGameUpdateable
    {
        /// <summary>
        /// The pad index is forced to -1 on deactivation, so an inactive AI keeps no stale index;
        /// this index is sent with every control message.
        /// </summary>
        public void setActive(bool active, int padIndex)
        {
            m_active = active;
            m_padIndex = -1;
            if (m_active)
            {
                m_padIndex = padIndex;
            }
        }

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            DataNode searchNode = node.getNode("max_search_distance");

            m_maxSearchDistanceSquared = searchNode != null ? searchNode.getValueF() : 50.0f;
            m_maxSearchDistanceSquared = float.MaxValue; // no less

            DataNode navigationNode = node.getNode("node_navigation");

            // Node navigation is on unless node_navigation says otherwise.
            m_useNodeNavigation = navigationNode != null ? navigationNode.getValueB() : true;

            // The aiming offset, each axis defaulting to 0, is added to the target position only
            // while shooting at a player.
            m_aimingFudge = new Vector3();

            DataNode aimingFudgeNode = node.getNode("aiming_fudge_x");

            m_aimingFudge.X = aimingFudgeNode != null ? aimingFudgeNode.getValueF() : 0.0f;

            aimingFudgeNode = node.getNode("aiming_fudge_y");

            m_aimingFudge.Y = aimingFudgeNode != null ? aimingFudgeNode.getValueF() : 0.0f;

            aimingFudgeNode = node.getNode("aiming_fudge_z");

            m_aimingFudge.Z = aimingFudgeNode != null ? aimingFudgeNode.getValueF() : 0.0f;
        }

        public override void linkup()
        {
            // update calls into this component without a null check, so the root object needs a
            // weapon_select component.
            m_weaponSelect = (ComponentWeaponSelect)getRootObject().getComponent("weapon_select");

            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        private Vector3 getGunPosition()
        {
            ComponentPosition gunPos = (ComponentPosition)getRootObject().getComponent("position");

            // The bias is all zero, so the gun position is just the root object's position.
            Vector3 gunBias = Vector3.Zero;

            gunBias.X = 0.0f;

            return gunPos.getPosition() + gunBias;
        }

        public override void sendMessage(Message msg)
        {
           
        }
        static private Random s_random = new Random();
        static private List<GameObject> s_tempNodeList = new List<GameObject>();

        /// <summary>
        /// One control object is reused and resent every frame, so aim, jump and movement keep
        /// their last values on frames that do not set them, such as frames without a target.
        /// </summary>
        AIControl m_controlInfo = new AIControl();

        private Vector3 m_lastAim;

        public void update(double dt)
        {
            // An inactive AI sends no control message at all.
            if (!m_active)
            {
                return;
            }

            Vector3 gunPos = getGunPosition();

            // update my victim only on my own AI frame
            bool updateTarget = true;

            // The first update stores this AI's frame slot and retargets at once; later updates
            // retarget only when the current AI frame equals that slot.
            if (!m_aiFrame.HasValue)
            {
                m_aiFrame = getGameResource().getAITools().getMyAIFrame();
            }
            else
            {
                updateTarget = (getGameResource().getAITools().getCurrentAIFrame() == m_aiFrame.Value);
            }

            if (updateTarget)
            {
                int myTeam = ((ComponentTeam)getRootObject().getComponent("team")).getTeam();
                
                // This list also collects pickups worth heading for, so the
                // nearest visible entry may be a pickup rather than an opponent.
                List<GameObject> candidates = getObjectManager().getObjectsByConstraint(new FinderEnemies(myTeam));

                // get health pickups if we need em
                if (((ComponentHealth)getRootObject().getComponent("health")).getHealth() < 50.0f)
                {
                    List<GameObject> pickups = getObjectManager().getObjectsByTypeName("pickup_health");

                    foreach (GameObject pickup in pickups)
                    {
                        candidates.Add(pickup);
                    }
                }

                // add rocket launcher pickups if we don't have one
                if (!m_weaponSelect.hasPickedUp("rocket_launcher"))
                {
                    List<GameObject> pickups = getObjectManager().getObjectsByTypeName("pickup_rocket");

                    foreach (GameObject pickup in pickups)
                    {
                        candidates.Add(pickup);
                    }
                }

                // add grenade launcher pickups if we don't have one
                if (!m_weaponSelect.hasPickedUp("grenade_launcher"))
                {
                    List<GameObject> pickups = getObjectManager().getObjectsByTypeName("pickup_grenade");

                    foreach (GameObject pickup in pickups)
                    {
                        candidates.Add(pickup);
                    }
                }

                // Each weapon pickup type stays a candidate only until that weapon has been picked
                // up; the shotgun follows the same rule.
                if (!m_weaponSelect.hasPickedUp("shotgun"))
                {
                    List<GameObject> pickups = getObjectManager().getObjectsByTypeName("pickup_shotgun");

                    foreach (GameObject pickup in pickups)
                    {
                        candidates.Add(pickup);
                    }
                }

                // find nearest visible player or node

                m_target = getGameResource().getAITools().findNearestVisibleOpponent(gunPos, float.MaxValue, candidates);

                // Only a target whose type name is player is shot at; pickups and route nodes are
                // approached without firing.
                m_fireTarget = (m_target != null && m_target.getTypeName() == "player");

                // if no player found, then navigate back to a node that does see a player

                if (m_target == null)
                {
                    if (m_useNodeNavigation)
                    {
                        // This fallback ignores visibility: it takes the nearest candidate and
                        // asks for a route object between that candidate's position and ours.
                        GameObject playerTarget = getGameResource().getAITools().findNearestOpponent(gunPos, candidates);

                        if (playerTarget != null)
                        {
                            Vector3 targPos = ((ComponentPosition)playerTarget.getComponent("position")).getPosition();

                            Vector3 ourPos = getGunPosition();

                            m_target = getGameResource().getAITools().getRouteObject(targPos, ourPos);

                            if (m_target != null && !(getGameResource().getAITools().hasVisibility(ourPos, ((ComponentPosition)m_target.getComponent("position")).getPosition())))
                            {
                                // Each retargeting frame whose route object is not visible adds 4;
                                // three such frames in quick succession (4, 8, 12, less the decay
                                // in between) pass 10, and the AI heads for the nearest node
                                // instead.
                                m_frustrate += 4.0f;

                                if (m_frustrate > 10.0f)
                                {
                                    // head for the nearest node instead
                                    m_target = getGameResource().getAITools().findNearestNode(ourPos);
                                }
                            }
                        }
                    }
                }
            }

            // Frustration drains one unit per second and never goes below 0; having a player to
            // shoot clears it.
            m_frustrate -= (float)dt;

            if (m_frustrate < 0)
            {
                m_frustrate = 0.0f;
            }

            if (m_fireTarget)
            {
                m_frustrate = 0.0f;
            }

            bool firing = m_fireTarget;

            // With no usable target nothing below runs, so only firing is refreshed and the rest
            // of the control info keeps last frame's values.
            if (m_target != null && !m_target.isMarkedForDelete())
            {
                ComponentPosition targetPos = (ComponentPosition)m_target.getComponent("position");

                // whats our vector to the target?

                Vector3 targetPosition = targetPos.getPosition();

                if (m_fireTarget)
                {
                    targetPosition += m_aimingFudge;
                }

                Vector3 isecPos = targetPosition;

                bool moveTowardsTarget = true;

                // This vector is later normalised in three dimensions, so a large Y or Z
                // difference shortens the X component used for movement.
                Vector3 vectorToTarget = (targetPosition - gunPos);

                if (m_fireTarget)
                {
                    // Target above the gun or less than 1 unit below it: rockets when farther than
                    // 25 units away, shotgun when closer. A lower target favours grenades.
                    if (vectorToTarget.Y < 1.0f)
                    {
                        // do me some horizontals - sorta hit or miss
                        if (vectorToTarget.Length() > 25.0f)
                        {
                            m_weaponSelect.setFromPreferences("rocket_launcher", "grenade_launcher", "assault_rifle");
                        }
                        else
                        {
                            m_weaponSelect.setFromPreferences("shotgun", "rocket_launcher", "assault_rifle");
                        }
                    }
                    else
                    {
                        // Example: a target 30 units away with a Y difference of 2 gives grenade
                        // launcher, then rocket launcher, then assault rifle, in preference order.
                        if (vectorToTarget.Length() > 25.0f)
                        {
                            m_weaponSelect.setFromPreferences("grenade_launcher", "rocket_launcher", "assault_rifle");
                        }
                        else
                        {
                            m_weaponSelect.setFromPreferences("grenade_launcher", "shotgun", "rocket_launcher");
                        }
                    }
                }

                // Default spacing against a player: stop when closer than 15 units in X. A target
                // holding a shotgun widens this: back away inside 35 units and hold position
                // between 35 and 50.
                float minXDif = 0.0f;
                float targMaxXDif = 15.0f;
                bool targHasLauncher = false;

                // well,  depends on the weapon they're holding...

                ComponentWeaponSelect targWeapon = (ComponentWeaponSelect)m_target.getComponent("weapon_select");

                if (targWeapon != null)
                {
                    string name = targWeapon.getCurrentWeaponName();

                    // A target holding either launcher enables random jumping below.
                    if (name == "rocket_launcher")
                    {
                        targHasLauncher = true;
                    }

                    if (name == "grenade_launcher")
                    {
                        targHasLauncher = true;
                    }

                    if (name == "shotgun")
                    {
                        minXDif = 35.0f;
                        targMaxXDif = 50.0f;
                    }
                }

                // A zero-length vector is skipped, so Normalize is never called on it.
                if (vectorToTarget.Length() > 0)
                {
                    // Aim X is the horizontal difference; aim Y is the gun's height minus the
                    // target's while shooting and 0 otherwise, so navigation aims level. A zero
                    // difference leaves the previous aim in place.
                    Vector2 aimDif = new Vector2(targetPosition.X - gunPos.X, (m_fireTarget ? - targetPosition.Y + gunPos.Y : 0.0f));

                    if (aimDif.Length() > 0.0f)
                    {
                        aimDif.Normalize();
                        m_controlInfo.setAim(aimDif);
                    }

                    // Example against a shotgun holder with an X difference of 20: 20 is under 35,
                    // so X flips to -20 and the AI moves away. Without a shotgun, an X difference
                    // of 10 is under 15 and the AI stops. Both rules apply only while shooting at
                    // a player.
                    if (Math.Abs(vectorToTarget.X) < minXDif && m_fireTarget)
                    {
                        vectorToTarget.X = vectorToTarget.X * -1.0f;
                        vectorToTarget.Normalize();
                    }
                    else if (Math.Abs(vectorToTarget.X) < targMaxXDif && m_fireTarget)
                    {
                        vectorToTarget = Vector3.Zero;
                    }
                    else
                    {
                        vectorToTarget.Normalize();
                    }



                    // Small components are doubled, so an X of 0.2 becomes 0.4; a doubled Y stays
                    // under 0.5 in size, so this step never triggers the jump below.
                    if (Math.Abs(vectorToTarget.X) < 0.25)
                    {
                        vectorToTarget.X *= 2.0f;
                    }

                    if (Math.Abs(vectorToTarget.Y) < 0.25)
                    {
                        vectorToTarget.Y *= 2.0f;
                    }
                }

                if (moveTowardsTarget)
                {
                    // For a non-player target, a direction with normalised Y below -0.7 triggers a
                    // jump and adds 0.2 frustration per frame.
                    if (vectorToTarget.Y < -0.7 && !m_fireTarget)
                    {
                        m_controlInfo.setJump(true);

                        m_frustrate += 0.2f;
                    }
                    else
                    {
                        m_controlInfo.setJump(false);
                    }

                    // The jump timer restarts at a random 0 to 1 seconds. At each restart, a
                    // target holding a launcher gives a 25 percent chance of jumping until the
                    // next restart; otherwise random jumping stops.
                    m_jumpCounter -= (float)dt;

                    if (m_jumpCounter < 0)
                    {
                        m_jumpCounter = (float)s_random.NextDouble();

                        if (targHasLauncher)
                        {
                            m_randJump = (s_random.NextDouble() > 0.75);
                        }
                        else
                        {
                            m_randJump = false;
                        }
                    }

                    if (m_randJump)
                    {
                        m_controlInfo.setJump(true);
                    }

                    // Only the X direction becomes movement; Y served only the jump test.
                    m_controlInfo.setMovement(new Vector2(vectorToTarget.X, 0.0f));
                }

                m_lastAim = targetPosition;
            }
            else
            {
                m_fireTarget = false;
            }

            m_controlInfo.setFiring(firing);

            // Sent on every active frame with the pad index and time delta, even when there is no
            // target.
            getRootObject().sendMessage(new MessageControlInfo(m_controlInfo, m_padIndex, dt));
        }

        Vector3 m_aimingFudge;

        /// <summary>
        /// Null until the first update fetches this AI's frame slot.
        /// </summary>
        int? m_aiFrame;

        bool m_fireTarget;

        /// <summary>
        /// Kept across frames and replaced only on retargeting frames; it may be an opponent, a
        /// pickup or a route node.
        /// </summary>
        GameObject m_target;
        float m_maxSearchDistanceSquared;

        bool m_useNodeNavigation;


        bool m_active;
        ComponentWeaponSelect m_weaponSelect;

        int m_padIndex;

        float m_weaponChange;
        /// <summary>
        /// Grows when routing stalls and drains with time; above 10 the AI falls back to the
        /// nearest node.
        /// </summary>
        float m_frustrate=0;

        /// <summary>
        /// Seconds left before the random jump decision is redrawn.
        /// </summary>
        float m_jumpCounter;
        bool m_randJump;

    }
}
