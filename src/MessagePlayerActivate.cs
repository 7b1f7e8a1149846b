/*
 * A Message carrying only a player id, set at construction and read by getPlayerId.
 */
namespace StickRun
{
    class MessagePlayerActivate : Message
    {
        int m_playerId;

        public MessagePlayerActivate(int playerId)
        {
            m_playerId = playerId;
        }

        public int getPlayerId()
        {
            return m_playerId;
        }
    }
}
