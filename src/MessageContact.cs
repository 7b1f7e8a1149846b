/*
 * Carries a physics contact to a game object: always the other party, and, when built with an
 * impulse, the impulse, whether the contact is touching, and the world normal.
 */
using Microsoft.Xna.Framework;

using Box2D.XNA;

namespace StickRun
{
    class MessageContact : Message
    {
        object m_other;
        ContactImpulse m_impulse;
        bool m_flip;
        Vector2 m_worldNormal;
        bool m_isTouching;
        bool m_hasImpulse;

        /// <summary>
        /// Without an impulse, only the other party is kept; isTouching stays false and the normal
        /// stays zero.
        /// </summary>
        public MessageContact(object other, Contact contact)
        {
            m_other = other;
            m_hasImpulse = false;
        }

        public MessageContact(object other, Contact contact, ref ContactImpulse impulse, bool flip)
        {
            m_isTouching = contact.IsTouching();
            m_other = other;
            m_impulse = impulse;
            m_flip = flip;

            Box2D.XNA.WorldManifold wm;
            contact.GetWorldManifold(out wm);

            // Box2D's manifold normal points from fixture A to fixture B; flip negates it so it is
            // reported from the other side.
            if (m_flip == true)
            {
                m_worldNormal = -wm._normal;
            }
            else
            {
                m_worldNormal = wm._normal;
            }

            m_hasImpulse = true;
        }

        public bool isTouching()
        {
            return m_isTouching;
        }

        public object getOther()
        {
            return m_other;
        }

        public ContactImpulse getImpulse()
        {
            return m_impulse;
        }

        public Vector2 getWorldNormal()
        {
            return m_worldNormal;
        }

        public bool hasImpulse()
        {
            return m_hasImpulse;
        }
    }
}
