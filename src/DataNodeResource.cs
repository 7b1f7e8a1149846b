/*
 * Caches parsed DataNode files by filename in a static dictionary, so each file is loaded once and
 * every later request gets the same shared instance.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace StickRun
{
    class DataNodeResource
    {
        static Dictionary<string, DataNode> m_dataNodes = new Dictionary<string,DataNode>();

        public static DataNode getDataNode(string filename)
        {
            DataNode dn;

            if (m_dataNodes.TryGetValue(filename, out dn) == false)
            {
                dn = DataNode.createFromFile(filename);
                m_dataNodes[filename] = dn;
            }

            return dn;
        }
    }
}
