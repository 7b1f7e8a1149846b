/*
 * Works as a weapon pickup. When an object of type player touches it, each rocket launcher on that
 * player whose weapon name matches this pickup's weapon is marked picked up, and the pickup is
 * deleted.
 */
namespace StickRun
{
    using Microsoft.Xna.Framework.Graphics;

    class ComponentWeaponPickup : GameComponent
    {
        string m_weaponName;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_weaponName = node.getNode("weapon").getValue();

        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageContact)
            {
                MessageContact m = (MessageContact)msg;

                GameObject obj = (GameObject)m.getOther();
                // Only players collect the pickup. Contacts with anything else leave it in place.
                if (obj.getTypeName() == "player")
                {
                    int nLaunchers = obj.numOfComponent("rocket_launcher");
                    for (int n = 0; n < nLaunchers; n++)
                    {
                        ComponentRocketLauncher r = (ComponentRocketLauncher)obj.getComponent("rocket_launcher", n);
                        if(r.getWeaponName() == m_weaponName)
                        {
                            r.setPickedUp();
                        }
                    }
                    // Deleted even when no launcher matched the weapon name.
                    getRootObject().markForDelete();

                }


            }

        }

        public override void linkup()
        {
        }

        public override void unregisterAll()
        {
        }

    }
}
