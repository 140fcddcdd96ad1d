/*
 * Converts a TreeView to and from an XML file in which each tree node is an element named after
 * its text, with its tag kept in a "Tag" attribute and nesting that mirrors the tree. Saving first
 * writes a small document to memory containing a comment and an empty SMenu root, loads it into
 * the shared XmlDocument, appends the tree recursively and writes the file last. Loading reads the
 * file into the same document, makes each child of the named root a top-level node and recurses
 * through TransXML. The fields carry the current call's tree, path and document between these
 * steps.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace TreeExXML
{
    class TreeExXMLCls
    {
        private TreeView thetreeview;
        private string xmlfilepath;
        private XmlTextWriter textWriter;
        private XmlNode Xmlroot;
        private XmlDocument textdoc;

        public TreeExXMLCls()
        {
            this.textdoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that a file might
            // reference.
            this.textdoc.XmlResolver = null;
        }

        ~TreeExXMLCls()
        {
        }

        /// <summary>
        /// Builds an empty SMenu root with a comment in memory, appends the whole tree, and only
        /// then rewrites the file, so a node that can't be saved leaves the file as it was.
        /// Always returns 0.
        /// </summary>
        public int TreeToXML(TreeView TheTreeView, string XMLFilePath)
        {
            thetreeview = TheTreeView;
            xmlfilepath = XMLFilePath;
            MemoryStream skeleton = new MemoryStream();
            textWriter = new XmlTextWriter(skeleton, null);
            textWriter.Formatting = Formatting.Indented;
            textWriter.WriteStartDocument();
            textWriter.WriteComment("请勿修改此文件！请勿修改此文件！");
            textWriter.WriteStartElement("SMenu");
            textWriter.WriteEndElement();
            textWriter.WriteEndDocument();
            textWriter.Close();
            // Reloading the written bytes gives a document that already holds the declaration,
            // comment and root, and the later Save keeps them.
            textdoc.Load(new MemoryStream(skeleton.ToArray()));
            textdoc.CreateElement(thetreeview.Nodes[0].Text);
            Xmlroot = textdoc.SelectSingleNode("SMenu");
            TransTreeSav(thetreeview.Nodes, (XmlElement)Xmlroot);
            textdoc.Save(xmlfilepath);
            return 0;
        }

        /// <summary>
        /// Works depth-first, appending each node to ParXmlnode before its children, so element
        /// order follows tree order. Node text is used directly as the element name, so text that
        /// is not a valid XML name throws here, before the file is written.
        /// </summary>
        private int TransTreeSav(TreeNodeCollection nodes, XmlElement ParXmlnode)
        {
            Xmlroot = textdoc.SelectSingleNode("SMenu");
            XmlElement newelement;
            foreach (TreeNode node in nodes)
            {
                newelement = textdoc.CreateElement(node.Text);
                newelement.SetAttribute("Tag", (string)node.Tag);
                ParXmlnode.AppendChild(newelement);
                if (node.Nodes.Count > 0)
                {
                    TransTreeSav(node.Nodes, newelement);
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads the file and builds top-level nodes from the children of the element named
        /// XmlRoot; each top-level element's first attribute becomes its tag.
        /// </summary>
        public int XMLToTree(string XMLFilePath, TreeView TheTreeView, string XmlRoot)
        {
            thetreeview = TheTreeView;
            xmlfilepath = XMLFilePath;
            textdoc.Load(xmlfilepath);
            XmlNode Xmlroot = textdoc.SelectSingleNode(XmlRoot);//XML所有节点
            TreeNode newNode;//生成的TREE节点
            foreach (XmlNode pNode in Xmlroot.ChildNodes)
            {
                newNode = new TreeNode();//创建新树节点
                newNode.Text = pNode.Name;//使新树节点与XML节点名称相同
                newNode.Tag = pNode.Attributes[0].Value;
                thetreeview.Nodes.Add(newNode);
                TransXML(pNode.ChildNodes, newNode);
            }
            return 0;
        }

        /// <summary>
        /// Adds child elements below parentnode in document order; an element without attributes
        /// gets a null tag.
        /// </summary>
        private int TransXML(XmlNodeList Xmlnodes, TreeNode parentnode)
        {
            TreeNode newnode;
            foreach (XmlNode Xmlnode in Xmlnodes)
            {
                newnode = new TreeNode();
                newnode.Text = Xmlnode.Name;
                if (Xmlnode.Attributes.Count > 0 && Xmlnode.Attributes[0] != null)
                {
                    newnode.Tag = Xmlnode.Attributes[0].Value;
                }
                parentnode.Nodes.Add(newnode);
                if (Xmlnode.ChildNodes.Count > 0)
                {
                    TransXML(Xmlnode.ChildNodes, newnode);
                }
            }

            return 0;
        }

        /// <summary>
        /// Looks up a node by a backslash-separated path of node texts; for example, "A\B" means
        /// the top-level node "A", then its child "B". Only the first matching top-level node is
        /// used, and when nothing matches, a new detached TreeNode is returned instead of null.
        /// </summary>
        private TreeNode GetNodeByPath(string path, TreeView treeView)
        {
            TreeNode node = new TreeNode();
            string[] pathLevel = path.Split('\\');
            int n = 0;
            foreach (TreeNode nc in treeView.Nodes)
            {
                if (nc.Text == pathLevel[n])
                {
                    node = nc;
                    n++;
                    break;
                }
            }
            if (n < pathLevel.Length)
            {
                node = GetSubNode(node, pathLevel, n);
            }
            return node;

        }

        /// <summary>
        /// Descends one level for each matched segment, starting at index i, and recurses until the
        /// path is used up; with no matching child it returns a new empty TreeNode.
        /// </summary>
        private TreeNode GetSubNode(TreeNode node, string[] pathLevel, int i)
        {
            TreeNode subNode = new TreeNode();
            foreach (TreeNode nc in node.Nodes)
            {
                if (nc.Text == pathLevel[i])
                {
                    subNode = nc;
                    i++;
                    if (i == pathLevel.Length)
                    {
                        break;
                    }
                    else if (i < pathLevel.Length)
                    {
                        subNode = GetSubNode(subNode, pathLevel, i);
                    }
                }
            }
            return subNode;
        }
    }
}
