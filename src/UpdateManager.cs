/*
 * Keeps the list of objects updated each frame. Additions and removals are queued and applied at
 * the start of update, so changes made during the update loop do not alter the list being
 * iterated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace StickRun
{
    class UpdateManager
    {
        List<IGameUpdateable> m_updateList = new List<IGameUpdateable>();
        List<IGameUpdateable> m_removeList = new List<IGameUpdateable>();
        List<IGameUpdateable> m_addList = new List<IGameUpdateable>();

        public UpdateManager()
        {
        }

        public void addUpdatable(IGameUpdateable up)
        {
            // Duplicates are ignored. A registered object that is removed and then re-added before
            // the next update skips the add, because it is still listed, so the removal wins.
            if (m_updateList.Contains(up) == false &&
                m_addList.Contains(up) == false)
            {
                m_addList.Add(up);
            }
        }

        public void removeUpdatable(IGameUpdateable up)
        {
            m_removeList.Add(up);
        }

        public void clear()
        {
            m_updateList.Clear();
            m_addList.Clear();
            m_removeList.Clear();
        }

        public void update(double dt)
        {
            // Adds are applied before removals, so an object added and removed in the same frame
            // never runs.
            foreach (IGameUpdateable add in m_addList)
            {
                m_updateList.Add(add);
            }
            m_addList.Clear();

            foreach(IGameUpdateable remove in m_removeList)
            {
                m_updateList.Remove(remove);
            }
            m_removeList.Clear();

            foreach (IGameUpdateable up in m_updateList)
            {
                up.update(dt);
            }
        }
    }
}
