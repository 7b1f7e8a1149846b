/*
 * Holds control state that other code sets through the setters, and answers the same queries a
 * player's input would. Stick 0 is movement and any other index is aim. Trigger 1 reads 1.0 while
 * firing and trigger 0 reads 1.0 while jumping. eActionY mirrors the change-weapon flag.
 */
using Microsoft.Xna.Framework;

namespace StickRun
{
    class AIControl : IControlInfo
    {

        bool m_isFiring = false;
        bool m_jump = false;
        Vector2 m_movement = Vector2.Zero;
        Vector2 m_aim = Vector2.Zero;
        /// <summary>
        /// Unlike the other flags this has no initialiser, but a bool field still starts false.
        /// </summary>
        bool m_changeWeapon;

        public AIControl()
        {
        }

        public void setMovement(Vector2 dir)
        {
            m_movement = dir;
        }

        public void setAim(Vector2 aim)
        {
            m_aim = aim;
        }

        public void setFiring(bool firing)
        {
            m_isFiring = firing;
        }

        public void setJump(bool jump)
        {
            m_jump = jump;
        }

        public void setChangeWeapon(bool changeWeapon)
        {
            m_changeWeapon = changeWeapon;
        }

        public bool isPressed(Control c)
        {
            if (c == Control.eActionY) return m_changeWeapon;
            return false;
        }

        public bool pressedThisFrame(Control c)
        {
            // Returns the raw flag, so a true value keeps reporting a fresh press every frame
            // until setChangeWeapon(false) is called.
            if (c == Control.eActionY) return m_changeWeapon;
            return false;
        }

        public float getTriggerStatusPrev(int trigger)
        {
            return 0;
        }

        public float getTriggerStatus(int trigger)
        {
            if (trigger == 1 && m_isFiring == true)
            {
                return 1.0f;
            }
            if (trigger == 0 && m_jump == true)
            {
                return 1.0f;
            }
            return 0.0f;
        }

        public Vector2 getStickStatus(int index)
        {
            if (index == 0) return m_movement;
            return m_aim;
        }
    }
}
