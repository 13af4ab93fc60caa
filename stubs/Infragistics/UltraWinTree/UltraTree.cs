// Stand-in of the WinForms control suite for this project (not the vendor's code): the tree, a
// WinForms TreeView of UltraTreeNodes. It keeps a selection of several nodes (Ctrl+click when the
// SelectionType is Extended), draws its node texts itself (selection, right images, draw filter),
// raises the suite's select, label-edit and drag events, and binds to a DataSet table: one node per
// row, child nodes through the table's child relations, kept in step with the rows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Infragistics.Win.UltraWinScrollBar;

namespace Infragistics.Win.UltraWinTree
{
    public class UltraTree : TreeView, ISupportInitialize
    {
        private static ImageList s_leftImages;

        private readonly TreeNodesCollection m_nodes;
        private readonly SelectedNodesCollection m_selected = new SelectedNodesCollection();
        private readonly UltraTreeColumnSettings m_columnSettings = new UltraTreeColumnSettings();
        private readonly Dictionary<DataTable, UltraTreeColumnSet> m_columnSets = new Dictionary<DataTable, UltraTreeColumnSet>();
        private Override m_override = new Override();
        private NodeConnectorStyle m_nodeConnectorStyle;
        private object m_dataSource;
        private string m_dataMember;
        private int m_binding;

        public UltraTree()
        {
            m_nodes = new TreeNodesCollection(base.Nodes);
            this.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.HideSelection = false;
            // shows the nodes' LeftImages; a designer's ImageList takes its place
            this.ImageList = LeftImageList;
        }

        public new event AfterNodeSelectEventHandler AfterSelect;
        public new event AfterNodeChangedEventHandler AfterLabelEdit;
        public event EventHandler SelectionDragStart;
        public event ColumnSetGeneratedEventHandler ColumnSetGenerated;

        public DefaultableBoolean DrawsFocusRect { get; set; }
        public int ImagePadding { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ScrollBarLook ScrollBarLook { get; set; }
        public DefaultableBoolean UseFlatMode { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public object ActiveCell { get; set; }
        public IUIElementDrawFilter DrawFilter { get; set; }

        public Color NodeConnectorColor
        {
            get { return this.LineColor; }
            set { this.LineColor = value; }
        }

        public NodeConnectorStyle NodeConnectorStyle
        {
            get { return m_nodeConnectorStyle; }
            set
            {
                m_nodeConnectorStyle = value;
                this.ShowLines = value != NodeConnectorStyle.None;
            }
        }

        public UltraTreeColumnSettings ColumnSettings
        {
            get { return m_columnSettings; }
        }

        /// <summary>
        /// The node settings; the image of NodeAppearance and SelectedNodeAppearance (an index or
        /// key in ImageList) is the nodes' image.
        /// </summary>
        public Override Override
        {
            get { return m_override; }
            set
            {
                m_override = value;
                this.ApplyImages();
            }
        }

        public new TreeNodesCollection Nodes
        {
            get { return m_nodes; }
        }

        /// <summary>
        /// The selected nodes in the order they were selected.
        /// </summary>
        public SelectedNodesCollection SelectedNodes
        {
            get
            {
                m_selected.Nodes.RemoveAll(node => node.TreeView != this);
                return m_selected;
            }
        }

        public UltraTreeNode ActiveNode
        {
            get { return this.SelectedNode as UltraTreeNode; }
            set
            {
                if (value == null)
                {
                    m_selected.Nodes.Clear();
                }
                this.SelectedNode = value;
            }
        }

        public string DataMember
        {
            get { return m_dataMember; }
            set
            {
                if (value != m_dataMember)
                {
                    m_dataMember = value;
                    this.Rebind();
                }
            }
        }

        /// <summary>
        /// A DataSet (with DataMember naming the table of the root nodes), a DataTable or a DataView.
        /// </summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                this.Rebind();
            }
        }

        public UltraTreeNode GetNodeFromPoint(Point _point)
        {
            return this.GetNodeAt(_point) as UltraTreeNode;
        }

        public UltraTreeNode GetNodeFromPoint(int _x, int _y)
        {
            return this.GetNodeAt(_x, _y) as UltraTreeNode;
        }

        public void EndUpdate(bool _immediate)
        {
            this.EndUpdate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        internal static ImageList LeftImageList
        {
            get
            {
                if (s_leftImages == null)
                {
                    s_leftImages = new ImageList();
                    s_leftImages.ColorDepth = ColorDepth.Depth32Bit;
                    // index 0, shown for nodes without a left image
                    s_leftImages.Images.Add(new Bitmap(16, 16));
                }
                return s_leftImages;
            }
        }

        /// <summary>
        /// The key of an image in the left-image list, from its pixels, so that the same picture
        /// loaded again is stored once.
        /// </summary>
        internal static string LeftImageKey(Image _image)
        {
            Bitmap bitmap = new Bitmap(_image);
            BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] pixels = new int[bitmap.Width * bitmap.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            bitmap.UnlockBits(data);
            bitmap.Dispose();
            int hash = 17;
            foreach (int pixel in pixels)
            {
                hash = hash * 31 + pixel;
            }
            string key = _image.Width + "x" + _image.Height + ":" + hash;
            if (!LeftImageList.Images.ContainsKey(key))
            {
                LeftImageList.Images.Add(key, _image);
            }
            return key;
        }

        /// <summary>
        /// Makes the node the only selected one, unless it is selected already.
        /// </summary>
        internal void SelectNode(UltraTreeNode _node, bool _selected)
        {
            if (!_selected)
            {
                m_selected.Nodes.Remove(_node);
            }
            else if (this.SelectedNode != _node)
            {
                this.SelectedNode = _node;
            }
            else if (!m_selected.Nodes.Contains(_node))
            {
                this.SelectOnly(_node);
            }
            this.Invalidate();
        }

        private void SelectOnly(UltraTreeNode _node)
        {
            m_selected.Nodes.Clear();
            m_selected.Nodes.Add(_node);
            this.Invalidate();
            if (this.AfterSelect != null)
            {
                this.AfterSelect(this, new SelectEventArgs());
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            UltraTreeNode node = e.Node as UltraTreeNode;
            // Ctrl+click adds to an Extended selection; any other selection replaces it
            if (node != null && m_override.SelectionType == SelectType.Extended && (Control.ModifierKeys & Keys.Control) != 0)
            {
                if (!m_selected.Nodes.Contains(node))
                {
                    m_selected.Nodes.Add(node);
                }
                this.Invalidate();
                if (this.AfterSelect != null)
                {
                    this.AfterSelect(this, new SelectEventArgs());
                }
            }
            else if (node != null)
            {
                this.SelectOnly(node);
            }
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            UltraTreeNode node = e.Item as UltraTreeNode;
            if (node != null && !node.Selected)
            {
                node.Selected = true;
            }
            if (this.SelectionDragStart != null)
            {
                this.SelectionDragStart(this, EventArgs.Empty);
            }
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            this.LabelEdit = false;
            UltraTreeNode node = e.Node as UltraTreeNode;
            if (node != null && e.Label != null)
            {
                // the node takes the new text before the handlers read it
                e.CancelEdit = true;
                node.Text = e.Label;
                if (this.AfterLabelEdit != null)
                {
                    this.AfterLabelEdit(this, new NodeEventArgs(node));
                }
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            UltraTreeNode node = e.Node as UltraTreeNode;
            if (node == null || e.Bounds.IsEmpty)
            {
                e.DrawDefault = true;
                base.OnDrawNode(e);
                return;
            }

            bool selected = m_selected.Nodes.Contains(node);
            Rectangle bounds = e.Bounds;
            using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : this.BackColor))
            {
                e.Graphics.FillRectangle(back, bounds);
            }
            TextRenderer.DrawText(e.Graphics, node.Text, node.NodeFont ?? this.Font, bounds, selected ? SystemColors.HighlightText : this.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            int x = bounds.Right + 2;
            foreach (Image image in node.RightImages)
            {
                e.Graphics.DrawImage(image, x, bounds.Top + (bounds.Height - image.Height) / 2);
                x += image.Width + 2;
            }
            if (this.DrawFilter != null)
            {
                this.DrawFilter.DrawElement(DrawPhase.AfterDrawElement, new UIElementDrawParams(e.Graphics, bounds, new UIElement(node)));
            }
            base.OnDrawNode(e);
        }

        private void ApplyImages()
        {
            object image = m_override.NodeAppearance != null ? m_override.NodeAppearance.Image : null;
            if (image is int)
            {
                this.ImageIndex = (int)image;
            }
            else if (image is string)
            {
                this.ImageKey = (string)image;
            }
            image = m_override.SelectedNodeAppearance != null ? m_override.SelectedNodeAppearance.Image : null;
            if (image is int)
            {
                this.SelectedImageIndex = (int)image;
            }
            else if (image is string)
            {
                this.SelectedImageKey = (string)image;
            }
        }

        private void Rebind()
        {
            m_binding++;
            base.Nodes.Clear();
            m_selected.Nodes.Clear();
            m_columnSets.Clear();
            DataTable table = m_dataSource as DataTable;
            DataSet dataSet = m_dataSource as DataSet;
            if (dataSet != null && !string.IsNullOrEmpty(m_dataMember))
            {
                table = dataSet.Tables[m_dataMember];
            }
            DataView view = m_dataSource as DataView ?? (table != null ? table.DefaultView : null);
            if (view != null)
            {
                this.ApplyImages();
                this.Bind(base.Nodes, null, view);
            }
        }

        private void Bind(TreeNodeCollection _nodes, UltraTreeNode _owner, DataView _view)
        {
            UltraTreeColumnSet columnSet;
            if (!m_columnSets.TryGetValue(_view.Table, out columnSet))
            {
                columnSet = new UltraTreeColumnSet(_view.Table);
                m_columnSets[_view.Table] = columnSet;
                if (this.ColumnSetGenerated != null)
                {
                    this.ColumnSetGenerated(this, new ColumnSetGeneratedEventArgs(columnSet));
                }
            }
            foreach (DataRowView row in _view)
            {
                _nodes.Add(this.NodeOf(row, columnSet));
            }
            int binding = m_binding;
            _view.ListChanged += (sender, e) =>
            {
                if (binding == m_binding && (_owner == null || _owner.TreeView == this))
                {
                    this.OnBoundListChanged(_nodes, _view, columnSet, e);
                }
            };
        }

        private UltraTreeNode NodeOf(DataRowView _row, UltraTreeColumnSet _columnSet)
        {
            UltraTreeNode node = new UltraTreeNode(null, Convert.ToString(_row[_columnSet.NodeTextColumn.Key]));
            node.ListObject = _row;
            foreach (DataRelation relation in _row.Row.Table.ChildRelations)
            {
                this.Bind(((TreeNode)node).Nodes, node, _row.CreateChildView(relation));
            }
            return node;
        }

        private void OnBoundListChanged(TreeNodeCollection _nodes, DataView _view, UltraTreeColumnSet _columnSet, ListChangedEventArgs e)
        {
            int index = e.NewIndex;
            if (e.ListChangedType == ListChangedType.ItemChanged && index >= 0 && index < _nodes.Count && index < _view.Count)
            {
                _nodes[index].Text = Convert.ToString(_view[index][_columnSet.NodeTextColumn.Key]);
            }
            else if (e.ListChangedType == ListChangedType.ItemDeleted && index >= 0 && index < _nodes.Count)
            {
                _nodes.RemoveAt(index);
            }
            else if (e.ListChangedType == ListChangedType.ItemAdded && index >= 0 && index <= _nodes.Count && index < _view.Count)
            {
                _nodes.Insert(index, this.NodeOf(_view[index], _columnSet));
            }
            else
            {
                _nodes.Clear();
                foreach (DataRowView row in _view)
                {
                    _nodes.Add(this.NodeOf(row, _columnSet));
                }
            }
        }
    }
}
