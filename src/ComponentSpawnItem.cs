/*
 * Keeps at most one random pickup alive at its own position. The update runs only while registered
 * between linkup and unregisterAll. While no item exists, a timer counts down and then spawns one
 * of four fixed object files. When that item is marked for deletion, a new delay is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class ComponentSpawnItem : GameComponent, IGameUpdateable
    {
        private List<string> m_spawnObjects = new List<string>();
        private GameObject m_spawnedObject = null;
        /// <summary>
        /// Starts at 0, so the first update with a positive dt spawns right away.
        /// </summary>
        private float m_timer = 0.0f;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_spawnObjects.Add("objects/p_health.object");
            m_spawnObjects.Add("objects/p_rocket.object");
            m_spawnObjects.Add("objects/p_grenade.object");
            m_spawnObjects.Add("objects/p_shotgun.object");
        }

        public override void linkup()
        {
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public override void sendMessage(Message msg)
        {
        }

        public void update(double dt)
        {
            if (m_spawnedObject == null)
            {
                m_timer -= (float)dt;
                if (m_timer < 0.0f)
                {
                    // Next's upper bound is exclusive, so each of the four entries can be picked.
                    string objectFile = m_spawnObjects[GameResource.s_random.Next(0, m_spawnObjects.Count)];
                    m_spawnedObject = getObjectManager().addObject(objectFile);
                    // The spawner's position component is looked up on every spawn.
                    m_spawnedObject.sendMessage(new MessageTeleport(((ComponentPosition)getRootObject().getComponent("position")).getPosition(), 0.0f));
                }
            }
            if (m_spawnedObject != null)
            {
                // The timer does not run while an item exists; the next delay only starts once
                // that item is marked for deletion.
                if (m_spawnedObject.isMarkedForDelete())
                {
                    m_spawnedObject = null;
                    // New delay is 4 plus up to 6, in the same units as dt. Example: NextDouble
                    // 0.5 gives 7.
                    m_timer = 4.0f + (float)GameResource.s_random.NextDouble() * 6.0f;
                }
            }
        }
    }
}
