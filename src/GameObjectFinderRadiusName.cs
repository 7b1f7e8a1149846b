/*
 * Matches objects of one exact type name whose position lies within a fixed radius of a fixed
 * point.
 */
using System;


using Microsoft.Xna.Framework;

namespace StickRun
{
    class GameObjectFinderRadiusName : IGameObjectFinder
    {
        public GameObjectFinderRadiusName(String name, Vector3 pos, float radius)
        {
            m_name = name;
            m_pos = pos;
            m_radius = radius;
        }

        public bool satisfies(GameObject obj)
        {
            // The name is checked before the position lookup; an object without a position
            // component fails, and a distance equal to the radius passes.
            if (obj.getTypeName() == m_name)
            {
                ComponentPosition posInfo = (ComponentPosition)obj.getComponent("position");

                if (posInfo == null)
                {
                    return false;
                }

                float distance = (posInfo.getPosition() - m_pos).Length();

                return (distance <= m_radius);
            }

            return false;
        }

        private Vector3 m_pos;

        private float m_radius;

        private String m_name;
    }
}
