/*
 * A Message carrying only a short group number, set at construction and read by getGroup.
 */
namespace StickRun
{
    class MessageSetCollisionGroup : Message
    {
        short m_group;

        public MessageSetCollisionGroup(short group)
        {
            m_group = group;
        }

        public short getGroup()
        {
            return m_group;
        }
    }
}
