/*
 * Holds one game entity built from a data node: components grouped by type name, typed named
 * values, a type name and a tag name. build creates each component through ComponentBuilder and
 * fills the float, int and string tables. Only after that does it call linkup on every component,
 * so components can look each other up. sendMessage and unregisterAll fan out to every component,
 * and unregisterAll also empties the component table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace StickRun
{
    class GameObject
    { 
        string m_name;
        string m_typeName;
        GameObjectManager m_gameRoot;
        Dictionary<string, List<GameComponent>> m_componentList = new Dictionary<string, List<GameComponent>>();
        private bool m_markedForDelete = false;
        Dictionary<string, float> m_floatMap = new Dictionary<string, float>();
        Dictionary<string, int> m_intMap = new Dictionary<string, int>();
        Dictionary<string, string> m_stringMap = new Dictionary<string, string>();


        public GameObject(GameObjectManager gameRoot)
        {
            m_gameRoot = gameRoot;
        }

        public GameObject(DataNode dataNode, GameObjectManager gameRoot, GameResource gameResource)
        {
            build(dataNode, gameRoot, gameResource);

        }

        private DataNode m_initialDataNode;

        /// <summary>
        /// The type name comes from the node's own name and the tag from a child named name. Value
        /// children need type, value and name entries, and a repeated name overwrites the earlier
        /// value.
        /// </summary>
        private void build(DataNode dataNode, GameObjectManager gameRoot, GameResource gameResource)
        {
            m_initialDataNode = dataNode;

            m_gameRoot = gameRoot;
            int count = dataNode.getNodeCount();
            m_typeName = dataNode.getName();

            for (int i = 0; i < count; i++)
            {
                DataNode node = dataNode.getNode(i);
                if (node.getName() == "component")
                {
                    // A null result from the builder is skipped, so a component type it cannot
                    // build leaves no entry.
                    GameComponent component = ComponentBuilder.buildComponent(node.getNode("type").getValue(), node,
                        gameResource, gameRoot, this);
                    if (component != null)
                    {
                        string typeName = node.getNode("type").getValue();
                        addComponent(typeName, component);
                    }
                }
                else if (node.getName() == "value")
                {
                    string type = node.getNode("type").getValue();
                    string val = node.getNode("value").getValue();
                    string valName = node.getNode("name").getValue();

                    if (type == "float" || type == "double")
                    {
                        // Invariant culture makes a value like 1.5 parse the same on any locale;
                        // types other than float, double, int and string are ignored.
                        m_floatMap[valName] = (float)Convert.ToDouble(val, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (type == "int")
                    {
                        m_intMap[valName] = Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (type == "string")
                    {
                        m_stringMap[valName] = val;
                    }
                }
                else if (node.getName() == "name")
                {
                    m_name = node.getValue();
                }
                
            }

            // Linking happens after every child is read, so each component's linkup can find
            // siblings that appear later in the data.
            linkup();

        }

        /// <summary>
        /// Several components of one type are kept in insertion order and addressed by index.
        /// </summary>
        public void addComponent(string typename, GameComponent component)
        {
            if (!m_componentList.Keys.Contains(typename))
            {
                m_componentList[typename] = new List<GameComponent>();
            }
            m_componentList[typename].Add(component);
        }

        protected GameObjectManager getGameRoot()
        {
            return m_gameRoot;
        }

        public GameComponent getComponent(string name)
        {
            return getComponent(name, 0);
        }
        /// <summary>
        /// Returns null when the type is absent or the index is past its last component.
        /// </summary>
        public GameComponent getComponent(string name, int index)
        {
            if (hasComponent(name, index))
            {
                return m_componentList[name][index];
            }
            return null;
        }
        public bool hasComponent(string name, int index) 
        {
            return m_componentList.ContainsKey(name) && m_componentList[name].Count > index;
        }
        public int numOfComponent(string name)
        {
            if (m_componentList.ContainsKey(name))
            {
                return m_componentList[name].Count;
            }
            return 0;
        }
        public bool hasComponent(string name)
        {
            return m_componentList.ContainsKey(name);
        }

        /// <summary>
        /// Only sets a flag; the object is not removed here.
        /// </summary>
        public void markForDelete()
        {
            m_markedForDelete = true;
        }
        public bool isMarkedForDelete()
        {
            return m_markedForDelete;
        }

        public void linkup()
        {
            foreach (List<GameComponent> components in m_componentList.Values)
            {
                foreach (GameComponent comp in components)
                {
                    comp.linkup();
                }
            }
        }

        public void sendMessage(Message msg)
        {
            foreach (List<GameComponent> components in m_componentList.Values)
            {
                foreach (GameComponent comp in components)
                {
                    comp.sendMessage(msg);
                }
            }
        }

        public string getTagName() { return m_name; }
        public void setTagName(string name) { m_name = name; }
        public string getTypeName() { return m_typeName; }


        /// <summary>
        /// TryGetValue sets the out value to zero on a miss, so the default must be restored
        /// afterwards.
        /// </summary>
        public float getValue(string name, float def)
        {
            float ret = def;
            if (!m_floatMap.TryGetValue(name, out ret))
                ret = def;
            return ret;
        }
        public int getValue(string name, int def)
        {
            int ret = def;
            if (!m_intMap.TryGetValue(name, out ret))
                ret = def;
            return ret;
        }
        public void setValue(string name, int val)
        {
            m_intMap[name] = val;
        }
        public string getStringValue(string name, string def)
        {
            string ret = def;
            if (!m_stringMap.TryGetValue(name, out ret))
                ret = def;
            return ret;
        }

        public void unregisterAll()
        {
            foreach (List<GameComponent> components in m_componentList.Values)
            {
                foreach (GameComponent comp in components)
                {
                    comp.unregisterAll();
                }
            }
            // After clearing, later messages and linkups reach no components.
            m_componentList.Clear();
        }

        public System.Collections.Generic.List<System.Collections.Generic.List<GameComponent>> getLists()
        {
            // Returns a new outer list, but the inner lists are the same ones the object still
            // uses.
            return m_componentList.Values.ToList();
        }
    }
}
