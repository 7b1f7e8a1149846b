/*
 * Stores a team index, read from the "index" data node or from a MessageSetTeam. On linkup and on
 * each team change it sends the root object a collision group equal to the negated index.
 */
namespace StickRun
{
    class ComponentTeam : GameComponent
    {
        int m_teamIndex = 0;
        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_teamIndex = node.getNode("index").getValueI();
        }

        public override void linkup()
        {
            // Team 2 becomes group -2, and in Box2D filtering fixtures that share a negative group
            // never collide with each other; team 0 gives group 0, which Box2D treats as no group.
            getRootObject().sendMessage(new MessageSetCollisionGroup((short)(-m_teamIndex)));
        }

        public override void unregisterAll()
        {
        }

        public int getTeam() { return m_teamIndex; }
        public ComponentTeam()
        {

        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageSetTeam)
            {
                MessageSetTeam mst = (MessageSetTeam)msg;
                m_teamIndex = mst.getTeamId();
                getRootObject().sendMessage(new MessageSetCollisionGroup((short)(-m_teamIndex)));
            }
        }
    }
}
