/*
 * Builds a visibility graph between AI node objects and searches it for routes. Each node adds its
 * root object to a static list shared by all nodes at linkup and schedules one update. That update
 * links the node to every other listed node that AITools reports as visible, then removes the node
 * from the update manager so the scan runs only once. getBestNodeTo picks the neighbour with the
 * shortest hop count to a target, found by depth-first recursion through getLengthTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StickRun
{
    class ComponentAINode : GameComponent, IGameUpdateable, IGameRenderable
    {
        /// <summary>
        /// Shared by every instance. A node's single scan only sees nodes already in the list when
        /// its update runs.
        /// </summary>
        private static List<GameObject> m_nodes = new List<GameObject>();

        public static List<GameObject> getAll()
        {
            return m_nodes;
        }

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            
        }

        public override void linkup()
        {
            m_nodes.Add(getRootObject());
            getGameResource().getUpdateManager().addUpdatable(this);
            m_posComp = (ComponentPosition)getRootObject().getComponent("position");
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
            m_nodes.Remove(getRootObject());
        }

        public void update(double dt)
        {
            // Inactive static bodies are switched on for the visibility checks and switched off
            // again at the end, restoring their earlier state.
            List<Box2D.XNA.Body> bodiesNotActive = new List<Box2D.XNA.Body>();
            for (Box2D.XNA.Body b = getGameResource().getPhysicsManager().getWorld().GetBodyList(); b != null; b = b.GetNext())
            {
                if (b.GetType() == Box2D.XNA.BodyType.Static && !b.IsActive())
                {
                    bodiesNotActive.Add(b);
                    b.SetActive(true);
                }
            }

            List<GameObject> otherNodes = ComponentAINode.getAll();
            foreach (GameObject other in otherNodes)
            {
                if (other == getRootObject())
                    continue;
                ComponentPosition otherPos = (ComponentPosition)other.getComponent("position");
                if (getGameResource().getAITools().hasVisibility(m_posComp.getPosition(), otherPos.getPosition()))
                {
                    // Links are one-way: the other node only gets a link back if its own scan sees
                    // this node.
                    m_network.Add(other);
                }
            }

            foreach (Box2D.XNA.Body b in bodiesNotActive)
                b.SetActive(false);

            // Self-removal means the network is built once, on the first update after linkup.
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        /// <summary>
        /// Returns the root when the target is this node itself, and null when no neighbour reaches
        /// the target. Example: if neighbour A reports 1 hop and B reports 3, A is returned.
        /// </summary>
        public GameObject getBestNodeTo(GameObject target)
        {
            if (target == getRootObject())
                return getRootObject();

            int lowestLength = int.MaxValue;
            GameObject bestNode = null;
            foreach (GameObject networked in m_network)
            {
                ComponentAINode aiNode = (ComponentAINode)networked.getComponent("ai_node");
                // Each neighbour starts its search with a fresh visited list and a length of 0.
                int length = aiNode.getLengthTo(target, 0, new List<GameObject>());
                if (length < lowestLength && length != -1)
                {
                    lowestLength = length;
                    bestNode = networked;
                }

            }
            return bestNode;
        }

        /// <summary>
        /// Returns the hop count to target, or -1 when the target is not reached or this node is
        /// already in hitSoFar. Example: called on A with lengthSoFar 0 when target is in A's
        /// network, it returns 1.
        /// </summary>
        public int getLengthTo(GameObject target, int lengthSoFar, List<GameObject> hitSoFar)
        {
            // Reaching the target itself returns 0 whatever lengthSoFar is.
            if (target == getRootObject())
                return 0;
            if (hitSoFar.Contains(getRootObject()))
                return -1;

            if (m_network.Contains(target))
                return lengthSoFar + 1;

            int lowestLength = int.MaxValue;
            bool found = false;
            foreach (GameObject net in m_network)
            {
                ComponentAINode aiNode = (ComponentAINode)net.getComponent("ai_node");
                // hitSoFar is one list shared by all branches of the search, so a node visited in
                // one branch counts as visited for the others too.
                hitSoFar.Add(getRootObject());
                int length = aiNode.getLengthTo(target, lengthSoFar + 1, hitSoFar);
                if (length < lowestLength && length != -1)
                {
                    lowestLength = length;
                    found = true;
                }
            }

            if (found)
                return lowestLength;

            return -1;
        }

        private List<GameObject> m_network = new List<GameObject>();
        private ComponentPosition m_posComp;

        public void render(Camera c)
        {
        }
    }
}
