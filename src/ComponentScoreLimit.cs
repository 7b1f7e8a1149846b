/*
 * Ends a round when a side reaches a score of 10 and removes the controlled objects of the losing
 * players. Updates are registered at initialisation, but rendering is registered only in linkup,
 * on layer 3. The first update caches all human_player components, and render does nothing until
 * then. In team mode, integer scores are summed per team and render builds team score labels.
 * Otherwise each player's score is checked on its own.
 */
namespace StickRun
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    class ComponentScoreLimit : GameComponent, IGameUpdateable, IGameRenderable
    {
        List<GameComponent> m_compList;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
            getGameResource().getRenderScene().deregisterRenderable(this, 3);
        }

        public override void linkup()
        {
            getGameResource().getRenderScene().registerRenderable(this, 3);
        }

        public void update(double dt)
        {
            // Once the game is finished, the limit stops checking, so no more completions or
            // removals happen from here.
            if(getGameResource().getCurrentGameInfo().isFinished())
            {
                return;
            }

            if(m_compList == null)
            {
                // Fetched lazily, so the list holds the players present at the first update. It is
                // never refreshed afterwards.
                m_compList = getObjectManager().getComponentsByComponentName("human_player");
            }


            if(getGameResource().getCurrentGameInfo().m_isTeamVs)
            {
                int winningTeam = -1;

                // Indexed by team number, so teams must be 0, 1 or 2. Only teams 1 and 2 can win.
                int[] scores = new int[3];

                foreach (GameComponent comp in m_compList)
                {
                    ComponentHumanPlayer hp = (ComponentHumanPlayer)comp;
                    int team = hp.getTeam();
                    scores[team]+=hp.getScoreInt();
                }

                if(scores[1] >= 10)
                {
                    winningTeam = 1;
                    getGameResource().getCurrentGameInfo().complete();
                }

                // Checked after team 1, so if both teams reach 10 in the same update, team 2 wins.
                if(scores[2] >= 10)
                {
                    winningTeam = 2;
                    getGameResource().getCurrentGameInfo().complete();
                }

                if(winningTeam != -1)
                {
                    foreach(GameComponent comp in m_compList)
                    {
                        ComponentHumanPlayer hp = (ComponentHumanPlayer)comp;
                        // Every player not on the winning team loses its object, including any
                        // players on team 0.
                        if(hp.getTeam() != winningTeam)
                        {
                            GameObject go = hp.getControllingObject();
                            if(go!=null)
                            {
                                go.sendMessage(MessageDestroyed.get());
                                go.markForDelete();
                            }
                        }
                    }
                }
                
            }

            else
            {

                ComponentHumanPlayer topPlayer = null;

                foreach (GameComponent comp in m_compList)
                {
                    ComponentHumanPlayer hp = (ComponentHumanPlayer)comp;
                    // Compares the float score. If several players reach 10, the last one in list
                    // order becomes topPlayer.
                    if (hp.getScore() >= 10.0f)
                    {
                        topPlayer = hp;
                        getGameResource().getCurrentGameInfo().complete();
                    }
                }

                if (topPlayer != null)
                {
                    foreach (GameComponent comp in m_compList)
                    {
                        // All other players lose their controlled objects. Players with no current
                        // object are skipped.
                        if (comp != topPlayer)
                        {
                            ComponentHumanPlayer hp = (ComponentHumanPlayer)comp;
                            GameObject go = hp.getControllingObject();
                            if(go != null)
                            {
                                go.sendMessage(MessageDestroyed.get());
                                go.markForDelete();
                            }
                        }
                    }
                }
            }
        }



        void drawWhiteBackedString(int font, string st, Microsoft.Xna.Framework.Vector2 pos, Microsoft.Xna.Framework.Color col)
        {
        }

        public void render(Camera c)
        {
            // Null until the first update has run.
            if (m_compList == null)
            {
                return;
            }

            if(getGameResource().getCurrentGameInfo().m_isTeamVs)
            {
                int[] scores = new int[3];
                foreach (GameComponent comp in m_compList)
                {
                    ComponentHumanPlayer hp = (ComponentHumanPlayer)comp;
                    int team = hp.getTeam();
                    scores[team]+=hp.getScoreInt();
                }

                // The red team total is labelled near the top and the green total near the bottom,
                // both at x 640.
                drawWhiteBackedString(0, "RED TEAM: " + scores[1], new Vector2(640, 72), Color.Red);
                drawWhiteBackedString(0, "GREEN TEAM: " + scores[2], new Vector2(640, 628), Color.Green);
            }

        }
    }
}
