/*
 * Matches game objects whose position lies within a radius of a point set by setPosition, which
 * starts at the origin.
 */
using Microsoft.Xna.Framework;

namespace StickRun
{
    class GameObjectFinderRadius  : IGameObjectFinder
    {
        public GameObjectFinderRadius(float radius)
        {
            m_radius = radius;
        }

        public void setPosition(Vector3 pos)
        {
            m_pos = pos;
        }

        public bool satisfies(GameObject obj)
        {
            ComponentPosition posInfo = (ComponentPosition)obj.getComponent("position");

            // Objects without a position component never match.
            if (posInfo == null)
            {
                return false;
            }

            float distance = (posInfo.getPosition() - m_pos).Length();

            // The edge counts: a distance equal to the radius matches.
            return (distance <= m_radius);
        }

        private Vector3 m_pos;

        private float m_radius;
    }
}
