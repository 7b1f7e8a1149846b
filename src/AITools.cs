/*
 * Provides line-of-sight and nearest-object queries for AI, working over the physics world and the
 * set of AI nodes. hasVisibility casts a ray through the physics world and reports whether any
 * static body lies between two points. The node and opponent searches build on that check.
 * getRouteObject combines two nearest-node searches with the starting node's own route lookup to
 * pick the next node toward a target. Two counters cycle through 0 to 30: getMyAIFrame hands out
 * successive values to callers, and update advances the shared current value once per call.
 */
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace StickRun {
    class AITools {

        /// <summary>
        /// Both counters wrap after this value, so each takes 31 distinct values, 0 through 30.
        /// </summary>
        private const int s_maxFrames = 30;

        public AITools(GameResource gr) {
            m_gameResource = gr;
            // The delegate is created once and reused by every raycast rather than built per
            // query.
            m_raycastCallback = new RayCastCallback(this.raycastCallback);
        }

        /// <summary>
        /// Increments before returning, so from a fresh instance the first call yields 1, the
        /// thirtieth yields 30 and the thirty-first wraps to 0; successive callers therefore
        /// receive consecutive values.
        /// </summary>
        public int getMyAIFrame() {
            m_aiFrame++;
            if (m_aiFrame > s_maxFrames) {
                m_aiFrame = 0;
            }
            return m_aiFrame;
        }

        public int getCurrentAIFrame() {
            return m_currentFrame;
        }

        public void update(double dt) {
            // Advances the shared counter once per update with the same wrap as getMyAIFrame; dt
            // is not used.
            m_currentFrame++;
            if (m_currentFrame > s_maxFrames)
            {
                m_currentFrame = 0;
            }
        }


        /// <summary>
        /// Box2D calls this for each fixture the ray crosses. Returning 0 ends the raycast at the
        /// first static body, while returning 1 lets the ray continue past non-static bodies
        /// without clipping it.
        /// </summary>
        public float raycastCallback(Fixture f, Vector2 point, Vector2 normal, float fraction)
        {
            //take first hit of a static object
           
            if (f.GetBody().GetType() == BodyType.Static)
            {
                m_hitStatic = true;
                return 0;
            }
            return 1;
        }

        public bool hasVisibility(Vector3 posA, Vector3 posB) {
            return hasVisibility(new Vector2(posA.X, posA.Y), new Vector2(posB.X, posB.Y));
        }


        public bool hasVisibility(Vector2 posA, Vector2 posB){
            // The flag is instance state that is reset here and set by the callback, so visibility
            // queries on one instance must not overlap.
            m_hitStatic = false;
            m_gameResource.getPhysicsManager().getWorld().RayCast(m_raycastCallback, posA, posB);
            return !m_hitStatic; 
        }

        public List<GameObject> findNetwork(Vector3 pos) {
            // The same list instance is cleared and returned on every call, so the next call
            // overwrites a caller's earlier result.
            m_visibleNodes.Clear();
            List<GameObject> aiNodes = ComponentAINode.getAll();
            foreach (GameObject g in aiNodes) { 
                ComponentPosition c = (ComponentPosition)g.getComponent("position");
                if (hasVisibility(c.getPosition(), pos))
                {
                    m_visibleNodes.Add(g);
                }
            }
            return m_visibleNodes;
        }


        public GameObject findNearestNode(Vector3 pos) {

            float best = float.MaxValue;
            List<GameObject> aiNodes = ComponentAINode.getAll();
            GameObject g = null;
            foreach (GameObject gi in aiNodes) {
                 ComponentPosition c = (ComponentPosition)gi.getComponent("position");
                float distSquared = (c.getPosition() - pos).LengthSquared();
                // Distance is checked first, so the raycast only runs for nodes closer than the
                // best found so far; the distance includes Z. Returns null when no node exists or
                // none is visible from pos.
                if (distSquared < best && hasVisibility(c.getPosition(), pos))
                {
                    best = distSquared;
                    g = gi;
                }
            }
            return g;

        }

        public GameObject getRouteObject(Vector3 target, Vector3 start) {
            GameObject targetNode = findNearestNode(target);
            GameObject myNode = findNearestNode(start);
            // This also covers the case where both searches found nothing, in which case null is
            // returned.
            if (targetNode == myNode) {
                return myNode;
            }
            if (myNode == null) {
                return null;
            }
            ComponentAINode n = ((ComponentAINode)myNode.getComponent("ai_node"));
            // targetNode may be null here when no node can see the target.
            return n.getBestNodeTo(targetNode); 
        }
    
        /// <summary>
        /// Returns the route node toward the nearest opponent that has a route, not the opponent
        /// itself. An opponent that is closer than the current best but has no route is skipped,
        /// and the search continues.
        /// </summary>
        public GameObject findNearestRouteOpponent(Vector3 pos, List<GameObject> objects)
        {

            GameObject best = null;
            float bestDist = float.MaxValue;
            foreach (GameObject gi in objects)
            {
                GameObject posobj = gi;
                if (posobj != null)
                {
                    ComponentPosition c = (ComponentPosition)posobj.getComponent("position");
                    if (c != null)
                    {
                        float distSquared = (c.getPosition() - pos).LengthSquared();
                        if (distSquared < bestDist)
                        {
                            // Each call runs two full nearest-node searches with raycasts, so this
                            // only happens for opponents closer than the best so far.
                            GameObject routeObject = getRouteObject(c.getPosition(), pos);
                            if (routeObject != null) {
                                best = routeObject;
                                bestDist = distSquared;
                            } 
                        }
                    }
                }
            }
            return best;

        }


        public GameObject findNearestOpponent(Vector3 pos, List<GameObject> objects)
        {

            GameObject best = null;
            float bestDist = float.MaxValue;
            foreach (GameObject gi in objects)
            {
                GameObject posobj = gi;
                if (posobj != null)
                {
                    ComponentPosition c = (ComponentPosition)posobj.getComponent("position");
                    if (c != null)
                    {
                        float distSquared = (c.getPosition() - pos).LengthSquared();
                        // The strict comparison keeps the earlier object when distances are equal;
                        // no visibility check is made here.
                        if (distSquared < bestDist)
                        {
                            best = posobj;
                            bestDist = distSquared;
                        }
                    }
                }
            }
            return best;

        }
        
        /// <summary>
        /// maxDistanceSquared is compared with the squared distance, so a range of 10 units is
        /// passed as 100; objects exactly at that distance are excluded.
        /// </summary>
        public GameObject findNearestVisibleOpponent(Vector3 pos, float maxDistanceSquared, List<GameObject> objects)
        {

            GameObject best = null;
            float bestDist = float.MaxValue;
            foreach (GameObject gi in objects)
            {
                GameObject posobj = gi;
                if (posobj != null)
                {
                    ComponentPosition c = (ComponentPosition)posobj.getComponent("position");
                    if (c != null)
                    {
                        float distSquared = (c.getPosition() - pos).LengthSquared();
                        // The raycast comes last in the chain, so it only runs for candidates that
                        // pass both distance tests.
                        if (distSquared < bestDist && distSquared < maxDistanceSquared && hasVisibility(pos, c.getPosition()))
                        {
                            best = posobj;
                            bestDist = distSquared;
                        }
                    }
                }
            }
            return best;

        }


        private GameResource m_gameResource;
        private bool m_hitStatic;
        private List<GameObject> m_visibleNodes = new List<GameObject>();
        private int m_aiFrame ;
        private int m_currentFrame;
        private RayCastCallback m_raycastCallback;
    }
}
