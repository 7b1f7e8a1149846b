/*
 * Message carrying a damage amount and the ComponentHumanPlayer passed as its source; both are set
 * once by the constructor and only read afterwards.
 */
using Microsoft.Xna.Framework;

namespace StickRun
{
    class MessageDamage : Message
    {
        float m_amt;
        ComponentHumanPlayer m_humanBlame;
        public MessageDamage(float amt, ComponentHumanPlayer fromPlayer)
        {
            m_amt = amt;
            m_humanBlame = fromPlayer;
        }

        public float getDamage()
        {
            return m_amt;
        }

        public ComponentHumanPlayer getPlayer()
        {
            return m_humanBlame;
        }
    }
}
