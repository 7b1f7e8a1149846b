/*
 * Tears down a loaded level. enter stops the game running, and getTransition returns the next
 * state's name from the start. exit resets the game info, turns rendering off, and clears objects,
 * updaters and the render scene.
 */
using System;

namespace StickRun
{
    class StateUnloadLevel : State
    {
        GameResource m_resource;
        string m_next;
        string m_name;

        public StateUnloadLevel(GameResource res, string name, string next)
        {
            m_next = next;
            m_name = name;
            m_resource = res;
        }

        public override void draw()
        {
        }

        public override void enter()
        {
            m_resource.getCurrentGameInfo().m_running = false;
        }

        public override void exit()
        {
            // Garbage collection runs both before and after the teardown.
            GC.Collect();

            m_resource.getCurrentGameInfo().reset();

            m_resource.getCurrentGameInfo().m_rendering = false;

            m_resource.getGameObjectManager().clear();
            m_resource.getUpdateManager().clear();
            m_resource.getRenderScene().clear();

            GC.Collect();
        }


        public override string getTransition()
        {
            return m_next;
        }

        public override void update(double deltaTime)
        {
        }

        public override string getName()
        {
            return m_name;
        }
    }
}
