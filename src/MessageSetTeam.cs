/*
 * Message telling a component which team id its object belongs to.
 */
namespace StickRun
{
    class MessageSetTeam : Message
    {
        int m_teamId;

        public MessageSetTeam(int teamId)
        {
            m_teamId = teamId;
        }

        public int getTeamId()
        {
            return m_teamId;
        }
    }
}
