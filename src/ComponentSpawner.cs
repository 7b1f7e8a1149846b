/*
 * Spawns copies of a data-defined object at its own position on a random timer, with an optional
 * cap on how many stay alive. It reads filename, max, min, degrade and random, plus optional
 * enabled and count nodes. It registers for updates already in componentInitialise, while the
 * position component is only fetched in linkup. A spawner that starts disabled waits for a
 * MessageTrigger. Each spawn multiplies the maximum delay by degrade, never below min.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class ComponentSpawner : GameComponent, IGameUpdateable
    {
        /// <summary>
        /// A single Random instance shared by all spawners.
        /// </summary>
        private static Random s_random = new Random();

        private string m_spawnObj;
        private float m_timer;
        private float m_timerMax;
        private float m_timerMin;
        private float m_timerMaxDegrade;
        private float m_timerRandom;
        private bool m_enabled = true;
        private List<GameObject> m_spawned = new List<GameObject>();
        /// <summary>
        /// -1 means there is no cap on live spawned objects.
        /// </summary>
        private int m_count = -1;
        private ComponentPosition m_posComp;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_spawnObj = node.getNode("filename").getValue();
            m_timerMax = node.getNode("max").getValueF();
            // The first delay is exactly min; the random spread only applies to later delays.
            m_timer = m_timerMin = node.getNode("min").getValueF();
            m_timerMaxDegrade = node.getNode("degrade").getValueF();
            m_timerRandom = node.getNode("random").getValueF();
            if (node.getNode("enabled") != null)
                m_enabled = node.getNode("enabled").getValueB();
            if (node.getNode("count") != null)
                m_count = node.getNode("count").getValueI();
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public override void linkup()
        {
            m_posComp = (ComponentPosition)getRootObject().getComponent("position");
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageTrigger)
                m_enabled = true;
        }

        public void update(double dt)
        {
            if (!m_enabled)
                return;

            m_timer -= (float)dt;

            // Forgets spawned objects that are marked for delete, so they no longer count toward
            // the cap.
            for (int i = 0; i < m_spawned.Count; i++)
            {
                if (m_spawned[i].isMarkedForDelete())
                    m_spawned.Remove(m_spawned[i]);
            }

            // While the cap is reached the timer keeps running down, so a spawn happens on the
            // first update after a slot frees.
            if (m_count != -1 && m_spawned.Count >= m_count)
                return;
            if (m_timer < 0.0f)
            {
                // Next delay = min + random(0..max-min) + random(0..random). For example, min 2,
                // max 6 and random 1 give a delay from 2 to 7.
                m_timer = (float)(s_random.NextDouble() * m_timerRandom) + m_timerMin + (float)(s_random.NextDouble() * (m_timerMax - m_timerMin));
                // Example: max 6 with degrade 0.9 becomes 5.4, then 4.86, and so on until it
                // reaches min. A degrade above 1 would raise it instead.
                m_timerMax *= m_timerMaxDegrade;
                if (m_timerMax < m_timerMin)
                    m_timerMax = m_timerMin;
                GameObject go = getGameResource().getGameObjectManager().addObject(DataNodeResource.getDataNode(m_spawnObj));
                if (go != null)
                {
                    // The new object is moved to the spawner's position with an angle of 0.
                    go.sendMessage(new MessageTeleport(m_posComp.getPosition(), 0.0f));
                }
                m_spawned.Add(go);
            }
        }
    }
}
