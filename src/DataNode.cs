using System;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace StickRun
{
    /// <summary>
    /// One element of an XML data file: its name, its trimmed text as the value and its child
    /// elements in order.
    /// </summary>
    class DataNode
    {
        XElement m_element;

        public DataNode(XElement element)
        {
            m_element = element;
        }

        /// <summary>
        /// Opens the file as an application resource and returns its root element.
        /// </summary>
        public static DataNode createFromFile(string filename)
        {
            System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(new Uri(filename, UriKind.Relative));
            using (info.Stream)
            {
                return new DataNode(XDocument.Load(info.Stream).Root);
            }
        }

        public string getName()
        {
            return m_element.Name.LocalName;
        }

        /// <summary>
        /// The element's own text, without that of its children.
        /// </summary>
        public string getValue()
        {
            string text = "";
            foreach (XNode child in m_element.Nodes())
            {
                if (child is XText)
                {
                    text += ((XText)child).Value;
                }
            }
            return text.Trim();
        }

        public float getValueF()
        {
            return float.Parse(getValue(), CultureInfo.InvariantCulture);
        }

        public int getValueI()
        {
            return int.Parse(getValue(), CultureInfo.InvariantCulture);
        }

        public bool getValueB()
        {
            string value = getValue();
            return value == "true" || value == "1";
        }

        public int getNodeCount()
        {
            int count = 0;
            foreach (XElement child in m_element.Elements())
            {
                count++;
            }
            return count;
        }

        public DataNode getNode(int index)
        {
            int i = 0;
            foreach (XElement child in m_element.Elements())
            {
                if (i++ == index)
                {
                    return new DataNode(child);
                }
            }
            return null;
        }

        /// <summary>
        /// The first child of that name, or null.
        /// </summary>
        public DataNode getNode(string name)
        {
            XElement child = m_element.Element(name);
            return child == null ? null : new DataNode(child);
        }

        public Vector3 getVector()
        {
            return getVector("x", "y", "z");
        }

        public Vector2 getVector(string x, string y)
        {
            return new Vector2(getChildF(x), getChildF(y));
        }

        public Vector3 getVector(string x, string y, string z)
        {
            return new Vector3(getChildF(x), getChildF(y), getChildF(z));
        }

        /// <summary>
        /// A missing child counts 0.
        /// </summary>
        float getChildF(string name)
        {
            DataNode child = getNode(name);
            return child == null ? 0 : child.getValueF();
        }

        /// <summary>
        /// Lays each child of over on this node: a leaf replaces the value of the first child of
        /// the same name, or is appended; a child with children merges into the first child of the
        /// same name whose type child matches its own, or is appended as a copy.
        /// </summary>
        public void merge(DataNode over)
        {
            foreach (XElement child in over.m_element.Elements())
            {
                XElement target = null;
                foreach (XElement mine in m_element.Elements(child.Name))
                {
                    if (!child.HasElements || child.Element("type") == null || (string)mine.Element("type") == (string)child.Element("type"))
                    {
                        target = mine;
                        break;
                    }
                }

                if (target == null)
                {
                    m_element.Add(new XElement(child));
                }
                else if (child.HasElements)
                {
                    new DataNode(target).merge(new DataNode(child));
                }
                else
                {
                    target.Value = child.Value;
                }
            }
        }
    }
}
