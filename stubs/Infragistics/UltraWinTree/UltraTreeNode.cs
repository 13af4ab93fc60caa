// Stand-in of the WinForms control suite for this project (not the vendor's code): the tree node,
// a WinForms TreeNode with a key, images, the row it is bound to and its cells, and the node
// collections of the tree.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    public class UltraTreeNode : TreeNode
    {
        private TreeNodesCollection m_nodes;
        private NodeImagesCollection m_leftImages;
        private NodeImagesCollection m_rightImages;

        public UltraTreeNode(string _key, string _text)
            : base(_text)
        {
            this.Name = _key;
        }

        public string Key
        {
            get { return this.Name; }
        }

        /// <summary>
        /// The DataRowView of a bound node, else null.
        /// </summary>
        public object ListObject { get; internal set; }

        /// <summary>
        /// The cells of a bound node, one per column of its row; none for other nodes.
        /// </summary>
        public UltraTreeNodeCellsCollection Cells
        {
            get { return new UltraTreeNodeCellsCollection(this.ListObject as DataRowView); }
        }

        public new UltraTreeNode Parent
        {
            get { return base.Parent as UltraTreeNode; }
        }

        public new TreeNodesCollection Nodes
        {
            get { return m_nodes ?? (m_nodes = new TreeNodesCollection(base.Nodes)); }
        }

        public bool Expanded
        {
            get { return this.IsExpanded; }
            set
            {
                if (value)
                {
                    this.Expand();
                }
                else
                {
                    this.Collapse();
                }
            }
        }

        public bool Selected
        {
            get
            {
                UltraTree tree = this.TreeView as UltraTree;
                return tree != null && tree.SelectedNodes.Nodes.Contains(this);
            }
            set
            {
                UltraTree tree = this.TreeView as UltraTree;
                if (tree != null)
                {
                    tree.SelectNode(this, value);
                }
            }
        }

        /// <summary>
        /// The images before the text; the tree shows the first one.
        /// </summary>
        public NodeImagesCollection LeftImages
        {
            get { return m_leftImages ?? (m_leftImages = new NodeImagesCollection(this)); }
        }

        /// <summary>
        /// The images after the text.
        /// </summary>
        public NodeImagesCollection RightImages
        {
            get { return m_rightImages ?? (m_rightImages = new NodeImagesCollection(this)); }
        }

        /// <summary>
        /// Moves the node, with its children, to the end of another collection.
        /// </summary>
        public void Reposition(TreeNodesCollection _nodes)
        {
            this.Remove();
            _nodes.Add(this);
        }

        /// <summary>
        /// Starts the in-place edit of the text; the tree raises AfterLabelEdit when it ends.
        /// </summary>
        public new void BeginEdit()
        {
            if (this.TreeView != null)
            {
                this.TreeView.LabelEdit = true;
                base.BeginEdit();
            }
        }

        internal void OnImagesChanged()
        {
            if (m_leftImages != null && m_leftImages.Count > 0)
            {
                this.ImageKey = this.SelectedImageKey = UltraTree.LeftImageKey(m_leftImages[0]);
            }
            if (this.TreeView != null)
            {
                this.TreeView.Invalidate();
            }
        }
    }

    public class NodeImagesCollection : Collection<Image>
    {
        private readonly UltraTreeNode m_node;

        internal NodeImagesCollection(UltraTreeNode _node)
        {
            m_node = _node;
        }

        protected override void InsertItem(int _index, Image _item)
        {
            base.InsertItem(_index, _item);
            m_node.OnImagesChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            m_node.OnImagesChanged();
        }
    }

    /// <summary>
    /// The child nodes of the tree or of a node.
    /// </summary>
    public class TreeNodesCollection : IEnumerable<UltraTreeNode>
    {
        private readonly TreeNodeCollection m_nodes;

        internal TreeNodesCollection(TreeNodeCollection _nodes)
        {
            m_nodes = _nodes;
        }

        public int Count
        {
            get { return m_nodes.Count; }
        }

        public UltraTreeNode this[int _index]
        {
            get { return (UltraTreeNode)m_nodes[_index]; }
        }

        public UltraTreeNode Add(UltraTreeNode _node)
        {
            m_nodes.Add(_node);
            return _node;
        }

        public void Clear()
        {
            m_nodes.Clear();
        }

        public IEnumerator<UltraTreeNode> GetEnumerator()
        {
            foreach (TreeNode node in m_nodes)
            {
                yield return (UltraTreeNode)node;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// The selected nodes; also what the tree drags.
    /// </summary>
    public class SelectedNodesCollection : IEnumerable<UltraTreeNode>
    {
        internal readonly List<UltraTreeNode> Nodes = new List<UltraTreeNode>();

        public int Count
        {
            get { return this.Nodes.Count; }
        }

        public UltraTreeNode this[int _index]
        {
            get { return this.Nodes[_index]; }
        }

        public object Clone()
        {
            SelectedNodesCollection copy = new SelectedNodesCollection();
            copy.Nodes.AddRange(this.Nodes);
            return copy;
        }

        /// <summary>
        /// Orders the nodes as they stand in the tree, from top to bottom.
        /// </summary>
        public void SortByPosition()
        {
            this.Nodes.Sort((a, b) => string.CompareOrdinal(PositionOf(a), PositionOf(b)));
        }

        private static string PositionOf(TreeNode _node)
        {
            string index = _node.Index.ToString("D6");
            return _node.Parent == null ? index : PositionOf(_node.Parent) + "." + index;
        }

        public IEnumerator<UltraTreeNode> GetEnumerator()
        {
            return this.Nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// The cells of a bound node, by column name.
    /// </summary>
    public class UltraTreeNodeCellsCollection
    {
        private readonly DataRowView m_row;

        internal UltraTreeNodeCellsCollection(DataRowView _row)
        {
            m_row = _row;
        }

        public int Count
        {
            get { return m_row != null ? m_row.Row.Table.Columns.Count : 0; }
        }

        public UltraTreeNodeCell this[string _key]
        {
            get { return new UltraTreeNodeCell(m_row, _key); }
        }
    }

    /// <summary>
    /// A cell of a bound node: its Value reads and writes the row's column.
    /// </summary>
    public class UltraTreeNodeCell
    {
        private readonly DataRowView m_row;
        private readonly string m_key;

        internal UltraTreeNodeCell(DataRowView _row, string _key)
        {
            m_row = _row;
            m_key = _key;
        }

        public object Value
        {
            get { return m_row[m_key]; }
            set { m_row[m_key] = value; }
        }
    }
}
