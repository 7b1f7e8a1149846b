/*
 * Matches only objects whose type name is player and whose team component holds a team different
 * from the one given at construction; the team component is cast without a null check.
 */
using System.Linq;

namespace StickRun
{
    class FinderEnemies : IGameObjectFinder
    {
        //find objects from an opposing team
        public FinderEnemies(int team)
        {
            m_team = team;
        }

        public bool satisfies(GameObject g){
            if (g.getTypeName() == "player")
            {
                if (((ComponentTeam)g.getComponent("team")).getTeam() != m_team)
                {
                    return true;
                }
            }
            return false;
        }
        private int m_team;
    };
}
