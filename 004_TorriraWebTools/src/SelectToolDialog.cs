using System;
using System.Drawing;
using System.Windows.Forms;

namespace Torrira.WebTools
{
    /// <summary>
    /// Lists the tool types of a manager with their tools and hands back the id of the tool
    /// chosen.
    /// </summary>
    public class SelectToolDialog : Form
    {
        private TreeView m_tree;
        private Button m_okButton;
        private Button m_cancelButton;
        private int m_selectedToolId;

        public SelectToolDialog(WebToolManager _manager, int _selectedToolId)
        {
            this.Text = "Web tools";
            this.ClientSize = new Size(320, 360);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            m_tree = new TreeView();
            m_tree.Location = new Point(8, 8);
            m_tree.Size = new Size(304, 308);
            m_tree.HideSelection = false;
            m_tree.AfterSelect += new TreeViewEventHandler(m_tree_AfterSelect);
            m_tree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(m_tree_NodeMouseDoubleClick);

            m_okButton = new Button();
            m_okButton.Text = "OK";
            m_okButton.Location = new Point(156, 326);
            m_okButton.DialogResult = DialogResult.OK;
            m_okButton.Enabled = false;

            m_cancelButton = new Button();
            m_cancelButton.Text = "Cancel";
            m_cancelButton.Location = new Point(237, 326);
            m_cancelButton.DialogResult = DialogResult.Cancel;

            this.Controls.Add(m_tree);
            this.Controls.Add(m_okButton);
            this.Controls.Add(m_cancelButton);
            this.AcceptButton = m_okButton;
            this.CancelButton = m_cancelButton;

            foreach (WebToolType type in _manager.GetTypes())
            {
                TreeNode typeNode = m_tree.Nodes.Add(type.Name);
                foreach (WebTool tool in _manager.GetTools(type))
                {
                    TreeNode toolNode = typeNode.Nodes.Add(tool.Name);
                    toolNode.Tag = tool.Id;
                    if (tool.Id == _selectedToolId)
                    {
                        m_tree.SelectedNode = toolNode;
                    }
                }
                typeNode.Expand();
            }
        }

        /// <summary>
        /// Id of the tool node selected, 0 when a type or nothing is selected. Kept from the
        /// selection, as Mono's tree forgets its selected node once the dialog is closed.
        /// </summary>
        public int SelectedToolId
        {
            get
            {
                return m_selectedToolId;
            }
        }

        private void m_tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            m_selectedToolId = e.Node != null && e.Node.Tag is int ? (int)e.Node.Tag : 0;
            m_okButton.Enabled = SelectedToolId != 0;
        }

        private void m_tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (SelectedToolId != 0)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Shows the dialog on the tool given; true and the chosen id on OK, false on cancel.
        /// </summary>
        public static bool Execute(WebToolManager _manager, ref int _selectedToolId)
        {
            using (SelectToolDialog dialog = new SelectToolDialog(_manager, _selectedToolId))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _selectedToolId = dialog.SelectedToolId;
                    return true;
                }
            }
            return false;
        }
    }
}
