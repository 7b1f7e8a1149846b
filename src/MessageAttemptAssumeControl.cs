/*
 * Message that carries a ComponentHumanPlayer reference. It is set once in the constructor and
 * read back through getHumanPlayer.
 */
namespace StickRun
{
    class MessageAttemptAssumeControl : Message
    {
        private ComponentHumanPlayer m_humanPlayer;

        public MessageAttemptAssumeControl(ComponentHumanPlayer humanPlayer)
        {
            m_humanPlayer = humanPlayer;
        }

        public ComponentHumanPlayer getHumanPlayer()
        {
            return m_humanPlayer;
        }
    }
}
