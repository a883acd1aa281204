/*
 * Copies TreeNodes.dll beside the test host, then checks that the configuration-node parser lists
 * the nodes root and lights, and lists the entity lan with no entity repeated.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using calravia.common.BTConfigNodes;
using Xunit;

namespace calravia.tests
{
    public class ConfigNodesTests
    {
        /// <summary>The parser reads TreeNodes.dll beside the running program: here, the test host.</summary>
        internal static void PutTreeNodesBesideHost()
        {
            // StartupPath is the host process's folder and can differ from the test assembly's
            // base directory, which is where the build places the file; any earlier copy is
            // overwritten.
            string target = Path.Combine(Application.StartupPath, "TreeNodes.dll");
            File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TreeNodes.dll"), target, true);
        }

        [Fact]
        public void ListsEnabledNodesAndEntitiesWithoutRepeats()
        {
            PutTreeNodesBesideHost();
            var parser = new BTConfigNodesParser();
            var nodes = parser.GetNodeList();
            var entities = parser.GetEntityList();
            Assert.Contains("root", nodes);
            Assert.Contains("lights", nodes);
            Assert.Equal(entities.Count, entities.Distinct().Count());
            Assert.Contains("lan", entities);
        }
    }
}
