using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace StickRun.Tests
{
    public class DataNodeTests
    {
        private static DataNode parse(string xml)
        {
            return new DataNode(XElement.Parse(xml));
        }

        [Fact]
        public void ReadsNamesValuesChildrenInOrderAndVectors()
        {
            // getNode by name returns a matching child; getNode by index counts all children, so
            // index 1 is the first component.
            DataNode node = parse("<player><name> red </name><component><type>health</type><health>75.5</health><on>1</on></component>"
                + "<component><type>team</type><index>3</index><x>1</x><z>-2.5</z></component></player>");

            Assert.Equal("player", node.getName());
            // The name and two components; grandchildren are not counted.
            Assert.Equal(3, node.getNodeCount());
            // The value is trimmed: " red " reads as "red".
            Assert.Equal("red", node.getNode("name").getValue());
            Assert.Equal("health", node.getNode(1).getNode("type").getValue());
            Assert.Equal("team", node.getNode(2).getNode("type").getValue());
            Assert.Equal(75.5f, node.getNode(1).getNode("health").getValueF());
            // "1" reads as true.
            Assert.True(node.getNode(1).getNode("on").getValueB());
            Assert.Equal(3, node.getNode(2).getNode("index").getValueI());
            Assert.Null(node.getNode("missing"));
            // x, y and z are read, and the missing y counts as 0.
            Assert.Equal(new Vector3(1, 0, -2.5f), node.getNode(2).getVector());
            // The named children give X and Y: index 3 and x 1.
            Assert.Equal(new Vector2(3, 1), node.getNode(2).getVector("index", "x"));
        }

        [Fact]
        public void MergeOverridesLeavesMatchesComponentsByTypeAndAppendsTheRest()
        {
            DataNode prefab = parse("<node><name>spawn</name><component><type>position</type><x>1</x><y>2</y></component>"
                + "<component><type>team</type><index>1</index></component></node>");
            // name is replaced, team matches by type and takes index 4, and ai_node and extra have
            // no match and are appended: 3 children plus 2 gives 5.
            prefab.merge(parse("<object><name>dm_spawn</name><component><type>team</type><index>4</index></component>"
                + "<component><type>ai_node</type></component><extra>5</extra></object>"));

            Assert.Equal("dm_spawn", prefab.getNode("name").getValue());
            // The position component the merge does not touch keeps its values.
            Assert.Equal(new Vector2(1, 2), prefab.getNode(1).getVector("x", "y"));
            Assert.Equal(4, prefab.getNode(2).getNode("index").getValueI());
            Assert.Equal("ai_node", prefab.getNode(3).getNode("type").getValue());
            Assert.Equal("5", prefab.getNode("extra").getValue());
            Assert.Equal(5, prefab.getNodeCount());
        }
    }
}
