/*
 * Creates the project's pages and arranges them in the WinForms tree. InitNodes walks the
 * configured node names, creates a page for each name that has a factory in the table, gives it a
 * tree node and loads it. BuildNodes then wires the dependencies and builds the views, and
 * BuildTreeView places each tree node under its parent's. _nodes holds the pages with their node
 * names in creation order. AddSubNode appends sub-pages to it, RefreshNodesAfterDynamicChange
 * drops them, and every lookup reads from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using calravia.WSConfig.Configurator.Nodes;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Managers
{
    /// <summary>
    /// The project tree: one page per enabled node name (GenericUtilities.ConfigNodes) that has a
    /// node class, under its parent page, in the order of the list.
    /// </summary>
    internal class TreeViewManager
    {
        /// <summary>
        /// A table entry: the parent node name (null for the top page) and a factory that creates
        /// the page.
        /// </summary>
        private class NodeClass
        {
            internal NodeClass(string parent, Func<BTTreeNode> create)
            {
                Parent = parent;
                Create = create;
            }

            internal readonly string Parent;
            internal readonly Func<BTTreeNode> Create;
        }

        /// <summary>Node name → parent node name and node class.</summary>
        private static readonly Dictionary<string, NodeClass> _nodeClasses = new Dictionary<string, NodeClass>
        {
            { "root", new NodeClass(null, () => new RootNode()) },
            { "network", new NodeClass("root", () => new NetworkNode()) },
            { "security", new NodeClass("root", () => new SecurityNode()) },
            { "services", new NodeClass("root", () => new ServicesNode()) },
            { "remoteCommands", new NodeClass("root", () => new RemoteCommandsNode()) },
            { "generalParameters", new NodeClass("root", () => new GeneralParametersNode()) },
            { "webPages", new NodeClass("root", () => new WebPagesNode()) },
            { "ethernet", new NodeClass("network", () => new EthernetNode()) },
            { "address", new NodeClass("network", () => new AddressNode()) },
            { "authentication", new NodeClass("security", () => new AuthenticationNode()) },
            { "ipEnabling", new NodeClass("security", () => new IPEnablingNode()) },
            { "openBlock", new NodeClass("security", () => AppHelper.GetProject().OpenBlock is WSConfigProject.OpenBlockOmzNode ? new OpenBlockOmzNode() : new OpenBlockNode()) },
            { "emailNotification", new NodeClass("services", () => new EmailNotificationNode()) },
            { "myHomePortal", new NodeClass("services", () => new MyHomePortalNode()) },
            { "remoteAccess", new NodeClass("remoteCommands", () => new RemoteAccessNode()) },
            { "univocalIdentifier", new NodeClass("remoteCommands", () => new UnivocalIdentifierNode()) },
            { "clock", new NodeClass("generalParameters", () => new ClockNode()) },
            { "language", new NodeClass("generalParameters", () => new LanguageNode()) },
            { "webSession", new NodeClass("generalParameters", () => new WebSessionNode()) },
            { "homePage", new NodeClass("webPages", () => new WebPagesHomePageNode()) },
            { "scenarios", new NodeClass("webPages", () => new WebPagesScenariosNode()) },
            { "lights", new NodeClass("webPages", () => AppHelper.GetProject().Lights is WSConfigProject.LightsOmzNode ? new WebPagesLightsOmzNode() : new WebPagesLightsNode()) },
            { "automation", new NodeClass("webPages", () => AppHelper.GetProject().Automation is WSConfigProject.AutomationOmzNode ? new WebPagesAutomationOmzNode() : new WebPagesAutomationNode()) },
            { "tempControlMain", new NodeClass("webPages", () => AppHelper.GetProject().TempControl is WSConfigProject.TempControlOmzNode ? new WebPagesTempControlOmzNode() : new WebPagesTempControlNode()) },
            { "controlUnits", new NodeClass("tempControlMain", () => new WebPagesTempControlUnitsNode()) },
            { "externalProbes", new NodeClass("tempControlMain", () => new WebPagesTempExternalProbesNode()) },
            { "notControlledZones", new NodeClass("tempControlMain", () => new WebPagesTempNotControlledZonesNode()) },
            { "alarms", new NodeClass("webPages", () => AppHelper.GetProject().Alarms is WSConfigProject.AlarmsOmzNode ? new WebPagesAlarmsOmzNode() : new WebPagesAlarmsNode()) },
            { "cameras", new NodeClass("webPages", () => AppHelper.GetProject().CamerasOmz != null ? new WebPagesCamerasOmzNode() : (BTTreeNode)new WebPagesCamerasNode()) },
            { "appliances", new NodeClass("webPages", () => new WebPagesAppliancesNode()) },
            { "answerMachine", new NodeClass("webPages", () => new WebPagesAnswerMachineNode()) },
        };

        private static TreeViewManager _instance;

        private readonly TreeView _treeView;
        /// <summary>
        /// Pairs of node name and page. Sub-pages are keyed by their name without the session id,
        /// so several pages can share a key, and GetNodesFromName returns all of them.
        /// </summary>
        private readonly List<KeyValuePair<string, BTTreeNode>> _nodes = new List<KeyValuePair<string, BTTreeNode>>();

        internal event TreeViewAfterSelectedEventHandler TreeViewAfterSelected;

        private TreeViewManager(TreeView treeView)
        {
            _treeView = treeView;
            _treeView.ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            _treeView.AfterSelect += delegate(object sender, TreeViewEventArgs e)
            {
                // The page passed on comes from the selected tree node's Tag; a cleared selection
                // raises nothing.
                if (TreeViewAfterSelected != null && SelectedNode != null)
                    TreeViewAfterSelected(SelectedNode);
            };
        }

        /// <summary>
        /// Only the first tree passed in is used; later calls ignore their argument until
        /// ReleaseInstance.
        /// </summary>
        internal static TreeViewManager GetInstance(TreeView treeView)
        {
            if (_instance == null)
                _instance = new TreeViewManager(treeView);
            return _instance;
        }

        internal static void ReleaseInstance()
        {
            _instance = null;
        }

        internal TreeView GetTreeView
        {
            get { return _treeView; }
        }

        internal BTTreeNode SelectedNode
        {
            // Tag holds the page set by AddTreeNode; the result is null when nothing is selected.
            get { return _treeView.SelectedNode == null ? null : (BTTreeNode)_treeView.SelectedNode.Tag; }
        }

        /// <summary>Every page of the tree, in tree order.</summary>
        internal List<BTTreeNode> AllNodes
        {
            // Builds a new list on each read, so callers may change it without touching _nodes,
            // but each read costs a copy.
            get { return _nodes.ConvertAll(pair => pair.Value); }
        }

        internal Image GetTreeImage(string key)
        {
            return (Image)TreeViewRes.ResourceManager.GetObject(key);
        }

        /// <summary>Creates the pages of the enabled nodes and loads their data.</summary>
        internal void InitNodes()
        {
            // Only the page list is cleared here; BuildTreeView refills the tree view. Names with
            // no entry in the table are skipped, and the variant factories pick their class from
            // the project loaded at this moment.
            _nodes.Clear();
            foreach (string name in GenericUtilities.ConfigNodes)
            {
                NodeClass nodeClass;
                if (!_nodeClasses.TryGetValue(name, out nodeClass))
                    continue;
                BTTreeNode node = nodeClass.Create();
                // The tree node is created before InitNode, so a page that hangs sub-pages through
                // AddSubNode while loading already has the tree node they go under.
                AddTreeNode(node);
                _nodes.Add(new KeyValuePair<string, BTTreeNode>(name, node));
                node.InitNode();
            }
        }

        /// <summary>Fills the tree with the pages, each under its parent; runs on the tree's thread.</summary>
        internal void BuildTreeView()
        {
            if (_treeView.InvokeRequired)
            {
                _treeView.Invoke(new SafeUpdateTreeview(BuildTreeView));
                return;
            }
            // BeginUpdate holds back repainting until EndUpdate while every node is moved.
            _treeView.BeginUpdate();
            _treeView.Nodes.Clear();
            Dictionary<string, TreeNode> treeNodes = new Dictionary<string, TreeNode>();
            foreach (KeyValuePair<string, BTTreeNode> pair in _nodes)
            {
                // Sub-pages hang under their page's tree node already.
                if (!_nodeClasses.ContainsKey(pair.Key))
                    continue;
                TreeNode treeNode = pair.Value.GetNodeAttributes().TreeNodeImpl;
                TreeNode parent;
                // A parent is found only if its name came earlier in the list; otherwise the page
                // goes to the top level. For example, if tempControlMain is not configured,
                // controlUnits appears as a top-level node.
                if (_nodeClasses[pair.Key].Parent != null && treeNodes.TryGetValue(_nodeClasses[pair.Key].Parent, out parent))
                    parent.Nodes.Add(treeNode);
                else
                    _treeView.Nodes.Add(treeNode);
                // Recorded so that later pages naming this one as their parent can find it.
                treeNodes[pair.Key] = treeNode;
            }
            _treeView.ExpandAll();
            _treeView.EndUpdate();
        }

        private TreeNode AddTreeNode(BTTreeNode node)
        {
            var attributes = node.GetNodeAttributes();
            // Each image key is loaded from the resources only once; pages with the same key share
            // the image.
            if (!_treeView.ImageList.Images.ContainsKey(attributes.ImageKey))
                _treeView.ImageList.Images.Add(attributes.ImageKey, GetTreeImage(attributes.ImageKey));
            // Name carries the page's full name and Tag holds the page itself, which SelectedNode
            // reads back.
            attributes.TreeNodeImpl = new TreeNode(attributes.Label) { Name = attributes.Name, Tag = node, ImageKey = attributes.ImageKey, SelectedImageKey = attributes.ImageKey };
            return attributes.TreeNodeImpl;
        }

        /// <summary>Sets the pages' dependencies and builds their views.</summary>
        internal void BuildNodes()
        {
            // Two passes: every page has its dependencies set before any page builds its view.
            foreach (BTTreeNode node in AllNodes)
                node.DefineNodeDependencies();
            foreach (BTTreeNode node in AllNodes)
                node.BuildNode();
        }

        internal void SafeSelectRootNode()
        {
            if (_treeView.InvokeRequired)
            {
                _treeView.Invoke(new SafeUpdateTreeview(SafeSelectRootNode));
                return;
            }
            // Selects the first top-level node, which is the root page when root comes first in
            // the configuration. An empty tree selects nothing.
            if (_treeView.Nodes.Count > 0)
                _treeView.SelectedNode = _treeView.Nodes[0];
        }

        internal void ChangeTreeRootLabel(string label)
        {
            if (_treeView.Nodes.Count > 0)
                _treeView.Nodes[0].Text = label;
        }

        /// <summary>The page with this full name (name and session id).</summary>
        internal BTTreeNode GetNodeFromName(string name)
        {
            // Returns the first page whose full name matches, or null when none does.
            return AllNodes.Find(node => node.GetNodeAttributes().Name == name);
        }

        /// <summary>The pages with this node name.</summary>
        internal List<BTTreeNode> GetNodesFromName(string name)
        {
            return _nodes.FindAll(pair => pair.Key == name).ConvertAll(pair => pair.Value);
        }

        internal void SetTreeNodeElementNumber(BTTreeNode node, string label, int count)
        {
            // Replaces the whole text, so the label must be passed each time: label "Items" with
            // count 3 gives "Items (3)".
            node.GetNodeAttributes().TreeNodeImpl.Text = string.Format("{0} ({1})", label, count);
        }

        internal void SetTreeNodeFontStyle(string name, FontStyle fontStyle)
        {
            BTTreeNode node = GetNodeFromName(name);
            // An unknown name is ignored. The new font keeps the tree's family and size and takes
            // the given style.
            if (node != null)
                node.GetNodeAttributes().TreeNodeImpl.NodeFont = new Font(_treeView.Font, fontStyle);
        }

        /// <summary>Hangs a new sub-page under its page.</summary>
        internal void AddSubNode(BTTreeNode father, BTTreeNode child, bool expand)
        {
            string name = child.GetNodeAttributes().Name;
            // The key is the full name minus as many trailing characters as the session id's text
            // has: "zone12" with SessionId 12 becomes "zone", the key GetNodesFromName looks up.
            _nodes.Add(new KeyValuePair<string, BTTreeNode>(name.Substring(0, name.Length - child.SessionId.ToString().Length), child));
            TreeNode fatherTreeNode = father.GetNodeAttributes().TreeNodeImpl;
            fatherTreeNode.Nodes.Add(AddTreeNode(child));
            if (expand)
                fatherTreeNode.Expand();
            // The page is loaded after its tree node is attached, as in InitNodes.
            child.InitNode();
        }

        /// <summary>Builds a dynamic page's sub-pages again from the project's data.</summary>
        internal void RefreshNodesAfterDynamicChange(BTTreeNode node)
        {
            TreeNode treeNode = node.GetNodeAttributes().TreeNodeImpl;
            // Runs before Nodes.Clear because IsBelow walks Parent links, and clearing cuts them.
            // It drops every page at any depth under this node but keeps the node itself.
            _nodes.RemoveAll(pair => IsBelow(pair.Value.GetNodeAttributes().TreeNodeImpl, treeNode));
            // The cast that follows requires a BTDynamicTreeNode and throws InvalidCastException
            // for any other page.
            treeNode.Nodes.Clear();
            ((BTDynamicTreeNode)node).ClearSubNodes();
            node.InitNode();
        }

        private static bool IsBelow(TreeNode treeNode, TreeNode ancestor)
        {
            // Starts from the parent, so a node is not counted as below itself.
            for (treeNode = treeNode.Parent; treeNode != null; treeNode = treeNode.Parent)
                if (treeNode == ancestor)
                    return true;
            return false;
        }

        /// <summary>Shows a page with errors in red.</summary>
        internal void MarkNodeValidity(BTTreeNode node, bool isValid)
        {
            TreeNode treeNode = node.GetNodeAttributes().TreeNodeImpl;
            // A page whose tree node has not been created is skipped; a valid page gets the tree's
            // own color back.
            if (treeNode != null)
                treeNode.ForeColor = isValid ? _treeView.ForeColor : Color.Red;
        }
    }
}
