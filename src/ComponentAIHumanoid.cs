/*
 * Drives a computer-controlled humanoid by building an AIControl each frame and sending it to its
 * root object as a MessageControlInfo with pad index -1. A sleeping instance sends an idle control
 * until its sleep time runs out. After that, on its assigned AI frame, it looks for the nearest
 * human-controlled object within 50 units that a Box2D ray reaches without hitting a static body.
 * Once awake, it keeps a horizontal distance from the target, jumps on a random timer, and fires
 * when any rocket launcher on its root object reports good aim and can fire. A static count caps
 * how many instances are awake at once, and damage messages wake an instance under the same cap.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Box2D.XNA;

namespace StickRun
{
    class ComponentAIHumanoid : GameComponent, IGameUpdateable
    {
        /// <summary>
        /// Reused across frames: any field not set in a frame keeps its last value, so after the
        /// target is lost the last movement and aim are sent again until they are set anew.
        /// </summary>
        AIControl m_controlInfo = new AIControl();
        /// <summary>
        /// Object being chased; null while searching, and cleared when it is deleted, when no human
        /// player controls it, or when no launcher is ready.
        /// </summary>
        GameObject m_target;
        /// <summary>
        /// Horizontal distance kept from the target; while awake it is rerolled to a whole number
        /// from 5 to 14 every 4 to 8 seconds.
        /// </summary>
        float m_maintainDist = 6f;

        static Random m_random = new Random();
        
        /// <summary>
        /// Whether this instance is counted in m_numAwake: the count is incremented when this turns
        /// true, and decremented when it turns false or when the component unregisters while awake.
        /// </summary>
        bool m_awake;
        /// <summary>
        /// Counts down while asleep, and idle controls are sent while it stays above zero; counts
        /// up while awake with no target, and above 0.5 the instance sleeps again.
        /// </summary>
        float m_sleepTime = 1f;
        /// <summary>
        /// These caps on the shared m_numAwake count are 12 normally and 8 on custom levels; a
        /// sleeping instance at the cap neither searches nor wakes from damage.
        /// </summary>
        static int m_maxAwake = 12;
        static int m_maxAwakeCustom = 8;
        static int m_numAwake;

        /// <summary>
        /// Offset from the body position to the point that aim is measured from.
        /// </summary>
        Vector3 m_gunCenter;
        /// <summary>
        /// Position at linkup; the chased X is clamped to within m_constraintWidth of this X.
        /// </summary>
        Vector3 m_startPos;

        /// <summary>
        /// Set by raycastCallback during a line-of-sight ray cast.
        /// </summary>
        bool m_hitStatic;
        float m_maintainDistTimer;
        float m_constraintWidth;

        float m_jumpTimer;

        /// <summary>
        /// Frame slot on which this instance may search for targets; it is compared with the AI
        /// tools' current frame.
        /// </summary>
        int m_aiFrame;

        ComponentPosition m_positionComp;

        List<GameComponent> m_compList;

        public override void  componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_awake = false;
 	        
            m_gunCenter = node.getVector();
            m_maintainDistTimer = 4f;
            m_constraintWidth = node.getNode("use_width").getValueF();
            // Random.Next excludes its upper bound, so the first jump comes after 3 to 9 seconds.
            m_jumpTimer = m_random.Next(3, 10);

            m_aiFrame = getGameResource().getAITools().getMyAIFrame();
        }

        public override void unregisterAll()
        {
            // A stale awake count would lower how many other instances may wake.
            getGameResource().getUpdateManager().removeUpdatable(this);

            if (m_awake)
            {
                m_numAwake--;
            }
        }

        public override void  linkup()
        {
            m_compList = getObjectManager().getComponentsByComponentName("human_player");

            m_positionComp = (ComponentPosition)getRootObject().getComponent("position");

            m_startPos = m_positionComp.getPosition();

            getGameResource().getUpdateManager().addUpdatable(this);
        }

        /// <summary>
        /// Box2D ray cast callback. Returning 0 ends the cast at a static fixture, and returning 1
        /// ignores the fixture and continues; because fixtures are not reported in order along the
        /// ray, a static hit anywhere on the segment sets m_hitStatic.
        /// </summary>
        public float raycastCallback(Fixture f, Vector2 point, Vector2 normal, float fraction)
        {
            if (f.GetBody().GetType() == BodyType.Static)
            {
                m_hitStatic = true;

                return 0f;
            }

            return 1f;
        }

        public void update(double dt)
        {
            if (m_awake == false)
            {
                // While asleep with time left, this sends an idle control aiming left and returns;
                // once the time runs out, control falls through to the cap check and the search.
                m_sleepTime -= (float)dt;
                if (m_sleepTime > 0f)
                {
                    m_controlInfo.setAim(new Vector2(-1f, 0f));
                    m_controlInfo.setMovement(new Vector2(0f, 0f));
                    m_controlInfo.setFiring(false);
                    m_controlInfo.setJump(false);

                    getRootObject().sendMessage(new MessageControlInfo(m_controlInfo, -1, dt));

                    return;
                }
            }
            else
            {
                m_maintainDistTimer -= (float)dt;
                if (m_maintainDistTimer < 0f)
                {
                    m_maintainDist = m_random.Next(5, 15);

                    m_maintainDistTimer = 4f + (float)(m_random.NextDouble() * 4.0);
                }

                // Jump is held for one frame when the timer expires and is cleared on every other
                // awake frame.
                m_jumpTimer -= (float)dt;
                if (m_jumpTimer < 0f)
                {
                    m_controlInfo.setJump(true);

                    m_jumpTimer = m_random.Next(3, 10);
                }
                else
                {
                    m_controlInfo.setJump(false);
                }

                // With no target, time accumulates from the current m_sleepTime. Example: after
                // waking from damage at 0, the instance sleeps once 0.5 seconds pass, and later
                // frames count that time back down while sending idle controls.
                if (m_target == null)
                {
                    m_sleepTime += (float)dt;

                    if (m_sleepTime > 0.5f)
                    {
                        m_awake = false;
                        m_numAwake--;
                    }
                }
            }

            // A sleeping instance stops here without sending any control when too many are awake.
            if (m_awake == false)
            {
                if (m_numAwake >= m_maxAwake)
                {
                    return;
                }

                if (this.getGameResource().getCurrentGameInfo().m_customLevel == true &&
                    m_numAwake >= m_maxAwakeCustom)
                {
                    return;
                }
            }

            // Firing is cleared every frame and set again only when a shot is clear.
            m_controlInfo.setFiring(false);

            Vector3 myPos = m_positionComp.getPosition();

            // Searching runs only on this instance's AI frame, which spreads ray casts across
            // frames; on other frames with no target, only the control is resent.
            if (m_target == null && m_aiFrame == this.getGameResource().getAITools().getCurrentAIFrame())
            {
                float dist = float.MaxValue;

                foreach (GameComponent gc in m_compList)
                {
                    ComponentHumanPlayer chp = (ComponentHumanPlayer)gc;
                    GameObject controlled = chp.getControllingObject();

                    if (controlled != null)
                    {
                        ComponentPosition cp = (ComponentPosition)controlled.getComponent("position");

                        if (cp != null)
                        {
                            float d = (cp.getPosition() - myPos).Length();

                            // While no target is set, every candidate is tested; once one is set,
                            // only a closer one can replace it.
                            if (m_target == null || d < dist)
                            {
                                // Only players within 50 units, with no static body on the
                                // straight segment between the two positions, can wake the
                                // instance.
                                if (d < 50f)
                                {
                                    m_hitStatic = false;

                                    RayCastCallback raycast = new RayCastCallback(raycastCallback);

                                    this.getGameResource().getPhysicsManager().getWorld().RayCast(raycast, new Vector2(myPos.X, myPos.Y), new Vector2(cp.getPosition().X, cp.getPosition().Y));

                                    if (m_hitStatic == false)
                                    {
                                        if (m_awake == false)
                                        {
                                            m_numAwake++;
                                        }

                                        m_awake = true;
                                    }
                                }
                                
                                // An awake instance, including one woken earlier or by damage,
                                // takes the nearest candidate even if it is out of range or behind
                                // a static body.
                                if (m_awake == true)
                                {
                                    m_target = controlled;
                                    dist = d;
                                }
                            }
                        }
                    }
                }
            }
            else if (m_target != null)
            {
                ComponentPosition targetPositionComp = (ComponentPosition)m_target.getComponent("position");
                if (targetPositionComp != null)
                {
                    Vector3 targetPos = targetPositionComp.getPosition();
                    // Aim uses the real target position measured from the gun center, while
                    // movement uses the clamped position below.
                    Vector3 aimDir = (targetPositionComp.getPosition() - (myPos + m_gunCenter));

                    if (targetPos.X < m_startPos.X - m_constraintWidth)
                    {
                        targetPos.X = m_startPos.X - m_constraintWidth;
                    }
                    if (targetPos.X > m_startPos.X + m_constraintWidth)
                    {
                        targetPos.X = m_startPos.X + m_constraintWidth;
                    }

                    // Example with m_maintainDist 6: a target 10 units right gives 10 > 6 and
                    // movement +1; at 5.5 it lies in the 5 to 6 band and movement is 0; at 3 it is
                    // under 5 and movement is -1, backing away.
                    double dist = Math.Abs(targetPos.X - myPos.X);
                    double dir = Math.Sign(targetPos.X - myPos.X);
                    if (dist > m_maintainDist)
                    {
                        m_controlInfo.setMovement(new Vector2(MathHelper.Clamp((float)(dir), -1f, 1f), 0f));
                    }
                    else if (dist < m_maintainDist - 1f)
                    {
                        m_controlInfo.setMovement(new Vector2(MathHelper.Clamp((float)-dir, -1f, 1f), 0f));
                    }
                    else
                    {
                        m_controlInfo.setMovement(new Vector2(0f, 0f));
                    }

                    // Y is negated because ComponentRocketLauncher.tryFire negates stick Y again.
                    // The launcher applies the body matrix only for pad indices of 0 or more, so
                    // with -1 the rotation is applied here instead.
                    Vector2 aim = new Vector2(aimDir.X, -aimDir.Y);

                    if (aim.Length() > 0f)
                    {
                        aim.Normalize();
                    }

                    aim = Vector2.Transform(aim, m_positionComp.getMatrix());

                    m_controlInfo.setAim(aim);

                    bool shootClear = false;

                    // Checks each rocket_launcher component by index until one is missing.
                    // hasGoodAim reflects the clamp from that launcher's last tryFire, which came
                    // from the previous control message.
                    int i = 0;
                    while (true)
                    {
                        ComponentRocketLauncher crl = (ComponentRocketLauncher)this.getRootObject().getComponent("rocket_launcher", i);

                        if (crl == null)
                        {
                            break;
                        }

                        shootClear |= crl.hasGoodAim() && crl.canFire();

                        i++;
                    }

                    if (shootClear == true)
                    {
                        m_hitStatic = false;

                        if (m_hitStatic == false)
                        {
                            m_controlInfo.setFiring(true);
                        }
                        else
                        {
                            m_target = null;
                            m_maintainDistTimer = 0f;
                        }
                    }
                    else
                    {
                        // With no launcher ready, for example during a cooldown, the target is
                        // dropped and searched for again on the next matching AI frame.
                        m_target = null;
                    }
                }

                if (m_target != null)
                {
                    // Drops a target that is marked for deletion or that no human player controls
                    // any more.
                    if (m_target.isMarkedForDelete() == true)
                    {
                        m_target = null;
                    }
                    else
                    {
                        bool found = false;

                        foreach (GameComponent gc in m_compList)
                        {
                            ComponentHumanPlayer chp = (ComponentHumanPlayer)gc;
                            if (chp.getControllingObject() == m_target)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found == false)
                        {
                            m_target = null;
                        }
                    }
                }
            }

            // Sent on every path that reaches here, including frames with no target.
            getRootObject().sendMessage(new MessageControlInfo(m_controlInfo, -1, dt));
        }

        public override void sendMessage(Message msg)
        {
            // Damage wakes the instance unless it is asleep and the cap is reached; resetting
            // m_sleepTime to 0 means that, with no target, it sleeps again after just over 0.5
            // seconds.
            if (msg is MessageDamage)
            {
                if (m_awake == false)
                {
                    if (m_numAwake >= m_maxAwake)
                    {
                        return;
                    }

                    if (this.getGameResource().getCurrentGameInfo().m_customLevel == true &&
                        m_numAwake >= m_maxAwakeCustom)
                    {
                        return;
                    }
                }

                if (m_awake == false)
                {
                    m_numAwake++;
                }

                m_awake = true;
                                
                m_sleepTime = 0f;
            }
        }
    }
}
