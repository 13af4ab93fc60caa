// Stand-in of the WinForms control suite for this project (not the vendor's code): the node
// settings, column sets, enums, event arguments and delegates of the tree.
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Infragistics.Win.UltraWinTree
{
    public enum ViewStyle { Default, Standard }

    public enum NodeConnectorStyle { Default, None }

    public enum ShowExpansionIndicator { Default, CheckOnExpand }

    public enum ShowBandNodes { Default }

    /// <summary>
    /// Extended lets Ctrl+click select several nodes; the other values select one node.
    /// </summary>
    public enum SelectType { Default, None, Extended }

    public class Override
    {
        public Override()
        {
            this.NodeAppearance = new Appearance();
        }

        public Appearance ActiveNodeAppearance { get; set; }
        public Appearance NodeAppearance { get; set; }
        public Appearance SelectedNodeAppearance { get; set; }
        public ShowExpansionIndicator ShowExpansionIndicator { get; set; }
        public SelectType SelectionType { get; set; }
    }

    public class UltraTreeColumnSettings
    {
        public ShowBandNodes ShowBandNodes { get; set; }
    }

    /// <summary>
    /// The columns of a bound table; NodeTextColumn gives the nodes' text (the first column
    /// unless the ColumnSetGenerated handler picks another).
    /// </summary>
    public class UltraTreeColumnSet
    {
        private readonly UltraTreeColumnsCollection m_columns = new UltraTreeColumnsCollection();

        internal UltraTreeColumnSet(DataTable _table)
        {
            foreach (DataColumn column in _table.Columns)
            {
                m_columns.Add(new UltraTreeNodeColumn(column.ColumnName));
            }
            this.NodeTextColumn = m_columns.Count > 0 ? m_columns[0] : null;
        }

        public UltraTreeNodeColumn NodeTextColumn { get; set; }

        public UltraTreeColumnsCollection Columns
        {
            get { return m_columns; }
        }
    }

    public class UltraTreeColumnsCollection : KeyedCollection<string, UltraTreeNodeColumn>
    {
        protected override string GetKeyForItem(UltraTreeNodeColumn _item)
        {
            return _item.Key;
        }
    }

    public class UltraTreeNodeColumn
    {
        internal UltraTreeNodeColumn(string _key)
        {
            this.Key = _key;
        }

        public string Key { get; private set; }
    }

    public class SelectEventArgs : EventArgs
    {
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(UltraTreeNode _node)
        {
            this.TreeNode = _node;
        }

        public UltraTreeNode TreeNode { get; private set; }
    }

    public class ColumnSetGeneratedEventArgs : EventArgs
    {
        public ColumnSetGeneratedEventArgs(UltraTreeColumnSet _columnSet)
        {
            this.ColumnSet = _columnSet;
        }

        public UltraTreeColumnSet ColumnSet { get; private set; }
    }

    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);

    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

    public delegate void ColumnSetGeneratedEventHandler(object sender, ColumnSetGeneratedEventArgs e);
}
