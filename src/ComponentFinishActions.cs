/*
 * Runs end-of-round effects on every update once linkup has registered it. Outside vs mode, the
 * first update that sees the game complete removes each team object not on team 1, and does this a
 * single time. Whenever the game reports finished, it lowers the game speed step by step.
 */
namespace StickRun
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    class ComponentFinishActions : GameComponent, IGameUpdateable
    {
        double m_gameSpeed = 1.0;
        /// <summary>
        /// Set after the one-time cleanup. Nothing shown clears it, so the cleanup runs at most
        /// once per component.
        /// </summary>
        bool m_hasFired;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {

        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public override void linkup()
        {
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public void update(double dt)
        {
            if (!getGameResource().getCurrentGameInfo().m_isVs)
            {
                if (getGameResource().getCurrentGameInfo().isComplete())
                {
                    if(!m_hasFired)
                    {
                        List<GameObject> teamObjects = getObjectManager().getObjectsByComponentName("team");
                        foreach(GameObject go in teamObjects)
                        {
                            ComponentTeam team = (ComponentTeam)go.getComponent("team");
                            // Team 1 objects stay. Every other team object gets MessageDestroyed
                            // and is then marked for deletion.
                            if(team.getTeam() != 1)
                            {
                                go.sendMessage(MessageDestroyed.get());
                                go.markForDelete();
                            }
                        }

                        m_hasFired = true;
                    }
                }
            }

            if (getGameResource().getCurrentGameInfo().isFinished())
            {
                if(m_gameSpeed>0.4)
                {
                    // The step is fixed per update, not scaled by dt. Starting from 1.0, it takes
                    // about 48 updates to stop near 0.4.
                    m_gameSpeed -= 0.0125;
                }
                getGameResource().getCurrentGameInfo().setGameSpeed(m_gameSpeed);
            }
        }
    }
}
