/*
 * Maps the keyboard and mouse state held by the player manager onto a gamepad-style interface: a
 * movement stick, an aim stick pointing from the player toward the mouse, two triggers and button
 * edges. update must run once per frame before any queries. It shifts the current button and
 * trigger states into the previous ones and counts down queued rumbles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace StickRun
{
    class ControlInfo : IControlInfo
    {
        bool m_allowKeyboard;
        int m_padIndex;
        List<Rumble> m_rumbles = new List<Rumble>();

        bool[] m_downPreviously;
        bool[] m_down;

        float[] m_trigPrev = new float[2];
        float[] m_triggers = new float[2];

        GameResource m_gameResource;

        public ControlInfo(int padIndex, GameResource gr)
        {
            m_gameResource = gr;
            // One entry per Control value; update casts each index to Control.
            m_downPreviously = new bool[(int)Control.eMax];
            m_down = new bool[(int)Control.eMax];

            for (int i = 0; i < (int)Control.eMax; i++)
            {
                m_downPreviously[i] = false;
                m_down[i] = false;
            }
            m_padIndex = padIndex;
            m_allowKeyboard = false;
        }

        /// <summary>
        /// Keyboard and mouse are treated as always present.
        /// </summary>
        public bool isConnected()
        {
            return true;
        }

        public Vector2 getStickStatus(int index)
        {
            // Later checks override earlier ones, so holding Left and Right together gives an X of
            // 1; only the negative Y direction is mapped.
            if (index == 0)
            {
                Vector2 res = Vector2.Zero;
                if (m_gameResource.getPlayerManager().isDown(Key.Left))
                    res.X = -1;
                if (m_gameResource.getPlayerManager().isDown(Key.Right))
                    res.X = 1;
                if (m_gameResource.getPlayerManager().isDown(Key.A))
                    res.X = -1;
                if (m_gameResource.getPlayerManager().isDown(Key.D))
                    res.X = 1;
                if (m_gameResource.getPlayerManager().isDown(Key.S))
                    res.Y = -1;
                if (m_gameResource.getPlayerManager().isDown(Key.Down))
                    res.Y = -1;
                return res;
            }
            else
            {
                // Any other index gives the unit direction from the player's world position to the
                // mouse's world position, with Y negated. Example: a mouse offset of (3, 4)
                // returns (0.6, -0.8), and a zero offset returns zero.
                Vector2 dir = m_gameResource.getPlayerManager().getMousePos() - m_gameResource.getPlayerManager().getPlayerPos();
                if (dir.Length() > 0)
                    dir.Normalize();
                dir.Y = dir.Y * -1;
                return dir;
            }
        }
        /// <summary>
        /// Trigger 0 is Space and trigger 1 is mouse button 0, each reported as 0 or 1.
        /// </summary>
        public float getTriggerStatus(int index)
        {
            if (index == 0 && m_gameResource.getPlayerManager().isDown(Key.Space))
                return 1;
            if (index == 1 && m_gameResource.getPlayerManager().getMouse(0))
                return 1;
            return 0;
        }
        /// <summary>
        /// Only eActionY has a mapping, to W or Up; every other control reads as not pressed.
        /// </summary>
        private bool isPressedInternal(Control control)
        {
            bool res = false;
            if (control == Control.eActionY)
            {
                return m_gameResource.getPlayerManager().isDown(Key.W) ||
                    m_gameResource.getPlayerManager().isDown(Key.Up);
            }
            return res;
        }

        public float getTriggerStatusPrev(int index)
        {
            // Holds the trigger value from before the latest update, so comparing it with
            // getTriggerStatus detects a fresh press.
            return m_trigPrev[index];
        }

        public void update(float dt)
        {
            // get [prev] info for controls
            for (int i = 0; i < (int)Control.eMax; i++)
            {
                m_downPreviously[i] = m_down[i];
                m_down[i] = isPressedInternal((Control)i);
            }

            // Expired rumbles are collected and removed after the loop, because removing items
            // from a list while enumerating it with foreach throws.
            List<Rumble> remove = new List<Rumble>();
            float lowFreq = 0, highFreq = 0;
            foreach (Rumble r in m_rumbles)
            {
                // A rumble expires once its timer drops below zero; live rumbles add to two sums,
                // each clamped to 0 through 1.
                r.m_timer -= dt;
                if (r.m_timer < 0)
                {
                    remove.Add(r);
                }
                else
                {
                    lowFreq += r.m_amt;
                    highFreq += r.m_lowAmt;
                }
            }
            lowFreq = MathHelper.Clamp(lowFreq, 0, 1);
            highFreq = MathHelper.Clamp(highFreq, 0, 1);

            foreach (Rumble r in remove)
            {
                m_rumbles.Remove(r);
            }


            m_trigPrev[0] = m_triggers[0];
            m_trigPrev[1] = m_triggers[1];
            m_triggers[0] = getTriggerStatus(0);
            m_triggers[1] = getTriggerStatus(1);

        }

        /// <summary>
        /// True only on the first update after a control goes from up to down; a control held
        /// across updates reports false.
        /// </summary>
        public bool pressedThisFrame(Control c)
        {
            if (m_downPreviously[(int)c] == false && m_down[(int)c] == true)
                return true;

            return false;
        }
        public bool isPressed(Control c)
        {
            if (m_down[(int)c] == true)
                return true;

            return false;
        }

        public void addRumble(Rumble r)
        {
            m_rumbles.Add(r);
        }
    }
}
