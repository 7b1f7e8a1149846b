/*
 * Carries a target position and angle to whichever component receives it. Both are set in the
 * constructor and only read afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class MessageTeleport : Message
    {
        private Microsoft.Xna.Framework.Vector3 m_position;
        private float m_angle;

        public MessageTeleport(Vector3 pos, float angle)
        {
            m_position = pos;
            m_angle = angle;
        }

        public float getAngle() { return m_angle; }
        public Microsoft.Xna.Framework.Vector3 getPosition() { return m_position; }
    }
}
