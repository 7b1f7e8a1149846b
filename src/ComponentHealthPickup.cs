/*
 * Health pickup: on contact with an object whose type name is "player", adds 50 to that object's
 * health, clamped to 0..100, and marks itself for deletion. Example: health 80 becomes 100, and
 * health 30 becomes 80. Contacts with any other object type are ignored.
 */
using Microsoft.Xna.Framework;

namespace StickRun
{
    class ComponentHealthPickup : GameComponent
    {
        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageContact)
            {
                MessageContact mc = (MessageContact)msg;
                GameObject other = (GameObject)mc.getOther();
                if (other.getTypeName() == "player")
                {
                    // The result is cast and used directly, so the player object must have a
                    // "health" component.
                    ComponentHealth health = (ComponentHealth)other.getComponent("health");
                    health.setHealth(MathHelper.Clamp(health.getHealth() + 50.0f, 0.0f, 100.0f));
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
