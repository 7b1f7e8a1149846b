/*
 * Holds one colour read from data and lets code change it later. getColor(node, r, g, b) reads
 * three child nodes as byte channels, uses 255 for any missing channel, and always uses alpha 255.
 * Example: a node with only r set to 0 gives opaque (0, 255, 255).
 */
using System;
using System.Windows.Media;

namespace StickRun
{
    class ComponentColor : GameComponent
    {
        private Color m_color;

        public static Color getColor(DataNode node, string r, string g, string b)
        {
            DataNode pr = node.getNode(r);
            DataNode pg = node.getNode(g);
            DataNode pb = node.getNode(b);
            byte alpha = 255;
            byte tr;
            if (pr == null)
                tr = 255;
            else
                tr = Convert.ToByte(pr.getValue());
            byte tg;
            if (pg == null)
                tg = 255;
            else
                tg = Convert.ToByte(pg.getValue());
            byte tb;
            if (pb == null)
                tb = 255;
            else
                tb = Convert.ToByte(pb.getValue());

            return Color.FromArgb(alpha, tr, tg, tb);
        }

        public static Color getColor(DataNode node)
        {
            return getColor(node, "r", "g", "b");
        }

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_color = getColor(node);
        }

        public Color getColor()
        {
            return m_color;
        }

        public override void unregisterAll()
        {
        }

        public void setColor(Color c)
        {
            m_color = c;
        }
    }
}
