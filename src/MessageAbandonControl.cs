/*
 * Message carrying one ComponentHumanPlayer reference, set by the constructor and read back
 * through getHumanPlayer.
 */
namespace StickRun
{
    class MessageAbandonControl : Message
    {
        ComponentHumanPlayer m_humanPlayer;
        public MessageAbandonControl(ComponentHumanPlayer humanPlayer)
        {
            m_humanPlayer = humanPlayer;
        }

        public ComponentHumanPlayer getHumanPlayer()
        {
            return m_humanPlayer;
        }
    }
}
