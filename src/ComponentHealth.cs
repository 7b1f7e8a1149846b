namespace StickRun
{
    /// <summary>
    /// Holds an object's health. Damage lowers it; damage and setHealth keep the controlling player's
    /// health bar in step; the first time it reaches zero the object is destroyed and the damaging
    /// player scores.
    /// </summary>
    class ComponentHealth : GameComponent
    {
        float m_health;
        bool m_dead;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            DataNode healthNode = node.getNode("health");
            m_health = healthNode != null ? healthNode.getValueF() : 100.0f;
        }

        public float getHealth()
        {
            return m_health;
        }

        public void setHealth(float health)
        {
            m_health = health;
            ComponentHumanPlayer controller = getControllingPlayer();
            if (controller != null)
            {
                controller.setHumanoidHealth(m_health);
            }
        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageDamage && !m_dead)
            {
                MessageDamage damage = (MessageDamage)msg;
                setHealth(m_health - damage.getDamage());

                if (m_health <= 0.0f)
                {
                    m_dead = true;
                    ComponentHumanPlayer controller = getControllingPlayer();
                    if (controller != null)
                    {
                        controller.setKilled(2.0f);
                    }
                    if (damage.getPlayer() != null && damage.getPlayer() != controller)
                    {
                        damage.getPlayer().addScore(1);
                    }
                    // Sent before the mark, as the destroyed handlers skip objects already marked.
                    getRootObject().sendMessage(MessageDestroyed.get());
                    getRootObject().markForDelete();
                }
            }
        }

        /// <summary>
        /// The human player whose controlling object is this one, or null.
        /// </summary>
        private ComponentHumanPlayer getControllingPlayer()
        {
            foreach (GameComponent component in getObjectManager().getComponentsByComponentName("human_player"))
            {
                ComponentHumanPlayer player = (ComponentHumanPlayer)component;
                if (player.getControllingObject() == getRootObject())
                {
                    return player;
                }
            }
            return null;
        }
    }
}
