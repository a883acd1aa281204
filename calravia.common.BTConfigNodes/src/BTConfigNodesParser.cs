/*
 * Loads an XML document embedded as a resource in an assembly file in the application's startup
 * folder, then answers name queries against it. GetInstance hands out one lazily created parser
 * under a lock, and the constructor stores the parsed document in a static field, so every
 * instance reads whichever document was loaded last. GetNodeList returns the names of enabled node
 * elements, and GetEntityList returns the distinct names of entity children of enabled nodes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace calravia.common.BTConfigNodes
{
    public class BTConfigNodesParser
    {
        private static readonly Object _lockObj = new Object();

        private const string _dllFileName = "TreeNodes.dll";

        private static XmlDocument _xmlDocument;

        private static BTConfigNodesParser _instance;

        public static BTConfigNodesParser GetInstance()
        {
            lock (_lockObj)
            {
                if (_instance == null)
                {
                    _instance = new BTConfigNodesParser();

                }
                return _instance;
            }
        }

        public static void ReleaseInstance()
        {
            // Clearing the reference makes the next GetInstance call construct a new parser and
            // reload the resource.
            _instance = null;
        }

        public BTConfigNodesParser()
        {
            _xmlDocument = new XmlDocument();

            Assembly myAssembly = Assembly.LoadFile(Path.Combine(Application.StartupPath, _dllFileName));

            // If no resource has exactly this name, the stream is null and the StreamReader
            // constructor throws.
            using (StreamReader reader = new StreamReader((myAssembly.GetManifestResourceStream("treeNodes.xml"))))
            {
                _xmlDocument.LoadXml(reader.ReadToEnd());
            }
        }

        public List<string> GetNodeList()
        {
            List<string> nodeList = new List<string>();

            // The root element must be named treeNodes, and the leading // searches the whole
            // document. A node counts only when its enabled attribute is exactly "1".
            XmlNodeList selectNodes = _xmlDocument.SelectSingleNode("treeNodes").SelectNodes("//node[@enabled = \"1\"]");

            if (selectNodes != null)
            {
                foreach (XmlNode node in selectNodes)
                {
                    nodeList.Add(node.Attributes["name"].Value);
                }
            }

            return nodeList;
        }

        public List<string> GetEntityList()
        {
            List<string> entityList = new List<string>();

            XmlNodeList selectNodes = _xmlDocument.SelectSingleNode("treeNodes").SelectNodes("//node[@enabled = \"1\"]/entity");

            if (selectNodes != null)
                foreach (XmlNode node in selectNodes)
                {
                    // This check keeps the first occurrence of each name in document order, so an
                    // entity listed under two enabled nodes appears once.
                    if (!entityList.Exists(s => s == node.Attributes["name"].Value))
                    {
                        entityList.Add(node.Attributes["name"].Value);
                    }
                }

            return entityList;
        }

    }
}
