/*
 * Chooses which of the root object's rocket_launcher components is enabled. linkup collects those
 * components in component order and caches the human_player components. An eActionY press,
 * setWeaponIndex or setFromPreferences only changes m_weaponIndex and sets the m_update flag. The
 * next update() applies the change by enabling the single weapon at that index and passing the
 * index to each human player controlling this object. linkup has to run before update or any
 * selection call, since they all read m_allowedWeapons.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StickRun
{
    class ComponentWeaponSelect : GameComponent, IGameUpdateable
    {
        int m_weaponIndex;
        /// <summary>
        /// True means the stored index has not yet been applied to the weapons and players; it
        /// starts true so the first update applies the initial selection.
        /// </summary>
        bool m_update;
        List<ComponentRocketLauncher> m_allowedWeapons;
        List<GameComponent> m_compList;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_update = true;
            m_weaponIndex = 0;
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public override void linkup()
        {
            m_weaponIndex = 0;
            int numRocketCmps = getRootObject().numOfComponent("rocket_launcher");
            m_allowedWeapons = new List<ComponentRocketLauncher>(numRocketCmps);
            for (int i = 0; i < numRocketCmps; i++)
            {
                ComponentRocketLauncher cmp = (ComponentRocketLauncher)getRootObject().getComponent("rocket_launcher", i);
                m_allowedWeapons.Add(cmp);
                // Only index 0 starts enabled, so the first listed weapon is active straight after
                // linkup.
                cmp.setEnabled(i == m_weaponIndex);
            }

            // Captured once here, so human players created after linkup are not visited in update.
            m_compList = getObjectManager().getComponentsByComponentName("human_player");
        }

        public string getCurrentWeaponName()
        {
            // Returns null when the index is out of range, including when no weapons were found.
            if (m_weaponIndex < m_allowedWeapons.Count && m_weaponIndex >= 0)
            {
                return m_allowedWeapons[m_weaponIndex].getWeaponName();
            }
            return null;
        }

        public void update(double dt)
        {
            if (m_update == true)
            {
                int weaponIndexMax = m_allowedWeapons.Count;
                // Wraps an out-of-range index: past the end to 0, below 0 to the last weapon; with no
                // weapons nothing is enabled.
                if (m_weaponIndex >= weaponIndexMax)
                {
                    m_weaponIndex = 0;
                }
                if(m_weaponIndex < 0)
                {
                    m_weaponIndex = weaponIndexMax - 1;
                }

                int i;
                // Enables exactly one weapon and disables all the others.
                for(i = 0; i < weaponIndexMax; i++)
                {
                    m_allowedWeapons[i].setEnabled(i == m_weaponIndex);
                }
                m_update = false;

                foreach (GameComponent gc in m_compList)
                {
                    ComponentHumanPlayer chp = (ComponentHumanPlayer)gc;
                    // Only the player whose controlling object is this root receives the index.
                    if (chp.getControllingObject() == getRootObject())
                    {
                        chp.setWeaponIndex(m_weaponIndex);
                    }
                }
            }
        }

        public void setWeaponIndex(int wi)
        {
            m_weaponIndex = wi;
            m_update = true;
            // Walks forward from wi to the first picked-up weapon, wrapping to 0. For example,
            // with 3 weapons, wi 1 and only weapon 2 picked up, the index ends at 2.
            while (!m_allowedWeapons[m_weaponIndex].isPickedUp())
            {
                m_weaponIndex++;
                if (m_weaponIndex == m_allowedWeapons.Count)
                {
                    m_weaponIndex = 0;
                }
            }
        }

        public bool hasPickedUp(String weapon)
        {
            foreach (ComponentRocketLauncher crl in m_allowedWeapons)
            {
                // String == compares by ordinal value, so names must match exactly, including
                // case.
                if(crl.getWeaponName() == weapon && crl.isPickedUp())
                {
                    return true;
                }
            }
            return false;
        }

        public void setFromPreferences(String pref, String pref2, String pref3)
        {
            // Tries pref, then pref2, then pref3. Within each pass the first picked-up weapon with
            // that name, in list order, wins. If nothing matches, the index and m_update are left
            // unchanged.
            int weaponIndex = 0;
            foreach (ComponentRocketLauncher crl in m_allowedWeapons)
            {
                if (crl.getWeaponName() == pref && crl.isPickedUp())
                {
                    m_weaponIndex = weaponIndex;
                    m_update = true;
                    return;
                }
                weaponIndex++;
            }

            weaponIndex = 0;
            foreach (ComponentRocketLauncher crl in m_allowedWeapons)
            {
                if (crl.getWeaponName() == pref2 && crl.isPickedUp())
                {
                    m_weaponIndex = weaponIndex;
                    m_update = true;
                    return;
                }
                weaponIndex++;
            }

            weaponIndex = 0;
            foreach (ComponentRocketLauncher crl in m_allowedWeapons)
            {
                if (crl.getWeaponName() == pref3 && crl.isPickedUp())
                {
                    m_weaponIndex = weaponIndex;
                    m_update = true;
                    return;
                }
                weaponIndex++;
            }
        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageControlInfo)
            {
                MessageControlInfo mci = (MessageControlInfo)msg;
                if (mci.getControlInfo().pressedThisFrame(Control.eActionY))
                {
                    // Cycles to the next picked-up weapon: with 3 weapons at index 2 the step
                    // wraps to 0, then skips past any weapon not yet picked up.
                    m_weaponIndex++;
                    if (m_weaponIndex == m_allowedWeapons.Count) m_weaponIndex = 0;
                    while(!m_allowedWeapons[m_weaponIndex].isPickedUp())
                    {
                        m_weaponIndex++;
                        if (m_weaponIndex == m_allowedWeapons.Count)
                        {
                            m_weaponIndex = 0;
                        }
                    }
                    m_update = true;
                }
            }
        }

        public List<ComponentRocketLauncher> getWeaponList()
        {
            // Returns the component's own list rather than a copy.
            return m_allowedWeapons;
        }
    }
}
