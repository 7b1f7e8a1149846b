/*
 * Tracks which human players currently control the owning object, up to a configured number of
 * slots, and reflects that occupancy in the object's color, health and animation parts. Players
 * join through MessageAttemptAssumeControl, which is answered with MessageAcceptControl and
 * appends them to the slot list. They leave through MessageAbandonControl. Slot order is join
 * order, so slot 0 is always the earliest remaining player. linkup must run before update, because
 * it fills the player list and position component and registers the component for updates. Other
 * code calls isValidFor and getColor to map a control slot to a pad index or a color.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class ComponentControlAcceptManager : GameComponent, IGameUpdateable
    {
        /// <summary>
        /// Slot capacity, read from the "num" node; isFull compares against it and it sizes
        /// m_enables.
        /// </summary>
        int m_maxControllers;
        bool m_humanoid;

        /// <summary>
        /// Controlling players in join order, where the list index is the control slot; removing a
        /// player shifts every later player down one slot.
        /// </summary>
        List<ComponentHumanPlayer> m_controlSlots = new List<ComponentHumanPlayer>();
        /// <summary>
        /// Every "human_player" component in the object manager, gathered in linkup and used by
        /// update's proximity scan.
        /// </summary>
        List<GameComponent> m_humanPlayers = new List<GameComponent>();

        ComponentPosition m_positionComp;
        ComponentAnimate m_animComp;

        string m_name;

        string m_enterPrompt;

        /// <summary>
        /// Per-slot animation part names from nodes "enable0" up to "enable" plus num-1; a slot
        /// with no such node stays null and updateAnimation skips it.
        /// </summary>
        string[] m_enables;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_maxControllers = node.getNode("num").getValueI();

            m_enables = new string[m_maxControllers];

            for (int i = 0; i < m_maxControllers; i++)
            {
                DataNode enable = node.getNode("enable" + i);

                if (enable != null)
                {
                    m_enables[i] = enable.getValue();
                }
            }

            m_humanoid = node.getNode("humanoid").getValueB();

            m_name = node.getNode("name").getValue();

            // Picks singular or plural wording, e.g. num 1 gives "(max. 1 player)" and num 3 gives
            // "(max. 3 players)".
            if (m_maxControllers > 1)
                m_enterPrompt = "Press A to enter " + m_name + " (max. " + m_maxControllers + " players)";
            else
                m_enterPrompt = "Press A to enter " + m_name + " (max. " + m_maxControllers + " player)";
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public override void linkup()
        {
            m_humanPlayers = getObjectManager().getComponentsByComponentName("human_player");

            m_positionComp = (ComponentPosition)getRootObject().getComponent("position");
            m_animComp = (ComponentAnimate)getRootObject().getComponent("animate_character");

            // Pairs with the removal in unregisterAll.
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        /// <summary>
        /// Decides whether a controller may drive a control type here. A -1 for either index
        /// accepts anything. An index inside the slot list must match that slot's pad; an index
        /// beyond it falls back to the last slot only with canSlide. E.g. with 2 slots, type 3 and
        /// canSlide compares against slot 1's pad, and without canSlide returns false. An empty
        /// slot list gives false unless an index is -1.
        /// </summary>
        public bool isValidFor(int controlTypeIndex, int controllerIndex, bool canSlide)
        {
            if (controllerIndex == -1 || controlTypeIndex == -1)
                return true;

            if (controlTypeIndex < m_controlSlots.Count)
            {
                if (m_controlSlots[controlTypeIndex].getPadIndex() == controllerIndex)
                    return true;
            }
            else
            {

                if (canSlide && m_controlSlots.Count > 0)
                {
                    if ((m_controlSlots[m_controlSlots.Count - 1]).getPadIndex() == controllerIndex)
                        return true;
                }
            }

            return false;
        }

        public void update(double dt)
        {
            // Only non-humanoid objects with a free slot scan for nearby humanoid-controlled
            // objects.
            if (!m_humanoid && !isFull())
            {
                //See if we are within a player. If so, ask to take control
                float dist;
                bool nearHumanoid = false;

                foreach (GameComponent gc in m_humanPlayers)
                {
                    ComponentHumanPlayer player = (ComponentHumanPlayer)gc;

                    GameObject target = player.getControllingObject();


                    // Skips players controlling nothing and players already controlling this
                    // object.
                    if (target != null && target != getRootObject())
                    {
                        ComponentControlAcceptManager manager = (ComponentControlAcceptManager)target.getComponent("control_accept_manager");

                        if (manager != null)
                        {
                            if (manager.isHumanoid())
                            {
                                ComponentPosition position = (ComponentPosition)target.getComponent("position");

                                if (position != null && m_positionComp != null)
                                {
                                    Vector3 pos = Vector3.Subtract(m_positionComp.getPosition(), position.getPosition());

                                    dist = pos.Length();

                                    // Within 4 units marks a humanoid as near; within 3 also ends
                                    // the scan early.
                                    if (dist < 4)
                                       nearHumanoid = true;

                                    if (dist < 3)
                                    {
                                        nearHumanoid = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public bool isEmpty()
        {
            return m_controlSlots.Count == 0;
        }

        public bool isHumanoid()
        {
            return m_humanoid;
        }

        public bool isFull()
        {
            // Also true when the count exceeds the maximum, so a maximum of 0 is always full.
            if (m_controlSlots.Count >= m_maxControllers)
                return true;

            return false;
        }

        /// <summary>
        /// Linear search by pad index; returns the first matching slot's player, or null when no
        /// slot holds that pad.
        /// </summary>
        public ComponentHumanPlayer getHumanPlayerByPadIndex(int index)
        {
            for (int i = 0; i < m_controlSlots.Count; i++)
            {
                if (m_controlSlots[i] != null)
                {
                    if (m_controlSlots[i].getPadIndex() == index)
                    {
                        return m_controlSlots[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// For each slot with a configured part name, shows the part only when the slot is
        /// occupied, tints it with getColor without sliding (white for an empty slot) and resets it
        /// to a new Frame.
        /// </summary>
        void updateAnimation()
        {
            if (m_animComp != null)
            {
                for (int i = 0; i < m_maxControllers; i++)
                {
                    string enable = m_enables[i];

                    if (enable != null)
                    {
                        bool slotFull = i < m_controlSlots.Count && m_controlSlots[i] != null;

                        m_animComp.setEnabled(enable, slotFull);
                        m_animComp.overridePartColor(enable, getColor(i, false));
                        m_animComp.setFrame(enable, new Frame());
                    }
                }
            }
        }

        public override void sendMessage(Message msg)
        {
            bool needsAnimUpdate = false;

            // Requests that arrive when full are dropped, so that player receives no
            // MessageAcceptControl.
            if (msg is MessageAttemptAssumeControl && !isFull())
            {
                MessageAttemptAssumeControl takeControl = (MessageAttemptAssumeControl)msg;

                // Acceptance is sent to the player before the player is stored in a slot.
                takeControl.getHumanPlayer().sendMessage(new MessageAcceptControl(getRootObject()));

                m_controlSlots.Add(takeControl.getHumanPlayer());

                // Only the first player to join sets the object's color; later joiners leave it
                // unchanged.
                if (m_controlSlots.Count == 1)
                {
                    ComponentColor color = (ComponentColor)getRootObject().getComponent("color");
                    if (color != null)
                    {
                           color.setColor(takeControl.getHumanPlayer().getColor());
                    }
                }

                // A humanoid object takes its health from the joining player.
                if (m_humanoid)
                {
                    ComponentHealth health = (ComponentHealth)getRootObject().getComponent("health");
                    if (health != null)
                    {
                        health.setHealth(takeControl.getHumanPlayer().getHumanoidHealth());
                    }
                }

                needsAnimUpdate = true;
            }

            if (msg is MessageAbandonControl)
            {
                MessageAbandonControl giveUpControl = (MessageAbandonControl)msg;

                // List.Remove drops the first matching entry and does nothing if the player holds
                // no slot; the remaining slots shift down.
                m_controlSlots.Remove(giveUpControl.getHumanPlayer());

                if (m_controlSlots.Count == 0)
                {
                    ComponentColor color = (ComponentColor)getRootObject().getComponent("color");
                    if (color != null)
                    {
                        color.setColor(System.Windows.Media.Colors.White);
                    }

                    // A humanoid left with no controllers deletes its own object.
                    if (m_humanoid)
                    {
                        getRootObject().markForDelete();
                    }
                     
                }
                else
                {
                    // Color passes to the new slot 0, the earliest remaining player.
                    ComponentColor color = (ComponentColor)getRootObject().getComponent("color");
                    if (color != null)
                    {
                        color.setColor(m_controlSlots[0].getColor());
                    }
                }

                // Animation part colors are reset after any departure, before updateAnimation
                // re-tints the occupied slots.
                ComponentAnimate animate = (ComponentAnimate)getRootObject().getComponent("animate_character");

                if (animate != null)
                {
                    animate.resetColor();
                }

                needsAnimUpdate = true;
            }

            // The animation refresh runs once, after whichever message changed the slots.
            if (needsAnimUpdate)
                updateAnimation();
        }

        /// <summary>
        /// Color for a slot: that slot's player color; beyond the list, the last player's color
        /// with canSlide; otherwise white, e.g. always white when no one is in control.
        /// </summary>
        public System.Windows.Media.Color getColor(int controlTypeIndex, bool canSlide)
        {
            System.Windows.Media.Color retVal = System.Windows.Media.Colors.White;

            if (controlTypeIndex < m_controlSlots.Count)
            {
                retVal = m_controlSlots[controlTypeIndex].getColor();
            }
            else if (canSlide && m_controlSlots.Count > 0)
            {

                retVal = (m_controlSlots[m_controlSlots.Count - 1]).getColor();
            }

            return retVal;
        }
    }





}
