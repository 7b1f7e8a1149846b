/*
 * Message carrying a velocity and an offset, both fixed at construction. The constructor names the
 * offset as being in body space, and getOffset returns it unchanged.
 */
using Microsoft.Xna.Framework;

namespace StickRun
{
    class MessagePush : Message
    {
        private Vector2 m_velocity;
        private Vector2 m_offset;

        public MessagePush(Vector2 velocity, Vector2 bodySpaceOffset)
        {
            m_velocity = velocity;
            m_offset = bodySpaceOffset;
        }

        public Vector2 getOffset()
        {
            return m_offset;
        }

        public Vector2 getVelocity()
        {
            return m_velocity;
        }
    }
}
