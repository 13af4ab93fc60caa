/*
 * Dialog for picking an item or a group from the questionnaire library tree. After the base window
 * connects, LoadData fills the tree. Selecting a non-group item shows its name and description and
 * enables the import button. On an OK close, the last such item and the selected node's ID are
 * kept for SelectedItem and SelectedID. GroupOnly switches to a compact layout for choosing a
 * folder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client.Dialog;
using Torrira.QLib.DataModel;
using Torrira.WebService.DataManager.Client.SecurityManager2;

namespace Torrira.WebService.DataManager.Client.QLib
{
    public partial class QLibItemSelector : QLibBaseWindow
    {
        /// <summary>
        /// Stays -1 until an OK close finds a selected node.
        /// </summary>
        private int m_selectedID;
        private QLibItem m_selectedItem;
        private QLibItem m_lastSelectedItem;

        /// <summary>
        /// Filter passed to the tree when it loads; it is Unknown unless the caller sets ItemType.
        /// </summary>
        private QLibItemType m_itemTypeToDisplay = QLibItemType.Unknown;

        public QLibItemSelector()
        {
            m_selectedID = -1;
            InitializeComponent();
        }
        

        #region Public Properties

        public QLibItem SelectedItem
        {
            get { return m_selectedItem; }
        }

        public QLibItemType ItemType
        {
            get { return m_itemTypeToDisplay; }
            set { m_itemTypeToDisplay = value; }
        }

        public bool GroupOnly
        {
            get { return itemTreeView1.GroupOnly; }
            set { itemTreeView1.GroupOnly = value; }
        }

        public int SelectedID
        {
            get { return m_selectedID; }
        }

        #endregion

        #region Event Handler

        private void QLibItemSelector_Load(object sender, EventArgs e)
        {
            itemTreeView1.ItemSelectionChanged +=new ItemTreeView.ItemSelectionChangedHandler(itemTreeView1_ItemSelectionChanged);
            // In group mode the button is enabled at once, because selecting a group node never
            // enables it.
            if (GroupOnly)
            {
                button_Import.Text = ResourceProvider.GetString("QLib_Select");
                button_Import.Enabled = true;
                panel_Details.Visible = false;
                panel_Search.Visible = false;
                panel_CompactInterface.Visible = true;
            }
            else
            {
                // The base Load handler is subscribed first and has already centred the overlay
                // for the old size, so the overlay is centred again after widening.
                this.Size = new System.Drawing.Size(656, this.Size.Height);
                PositionLoader();
            }
        }

        private void itemTreeView1_ItemSelectionChanged(QLibItem _selectedItem)
        {
            switch (_selectedItem.GetQItemType())
            {
                // Group and unknown nodes neither replace the remembered item nor enable the
                // button.
                case QLibItemType.Group:
                case QLibItemType.Unknown:
                    break;
                default:
                    {
                        m_lastSelectedItem = _selectedItem;
                    
                        textBox_Name.Text = _selectedItem.Name;
                        textBox_Description.Text = _selectedItem.Description;

                        button_Import.Enabled = true;
                        break;
                    }
            }
        }

        private void button_Import_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_Close_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

        private void itemTreeView1_Load(object sender, EventArgs e)
        {

        }

        protected override void LoadData()
        {
            base.LoadData();
            itemTreeView1.Proxy = Proxy;
            itemTreeView1.AllowDragDrop = false;
            itemTreeView1.LoadData(m_itemTypeToDisplay);

            if (GroupOnly)
            {
                // Selecting the root gives an OK close a node to read an ID from, even if the user
                // picks nothing.
                itemTreeView1.SelectRootNode();
            }
        }

        private void button_Search_Click(object sender, EventArgs e)
        {
            itemTreeView1.Search();
        }

        private void QLibItemSelector_FormClosing(object sender, FormClosingEventArgs e)
        {
            // SelectedItem becomes the last non-group item selected, which can be null in group
            // mode. The ID comes from the node key, and int.Parse requires that key to be numeric.
            if (DialogResult == DialogResult.OK)
            {
                m_selectedItem = m_lastSelectedItem;
                if (itemTreeView1.SelectedNode != null)
                    m_selectedID = int.Parse(itemTreeView1.SelectedNode.Key);
                else 
                    m_selectedID = -1;
                
            }
            else
            {
                // On cancel, SelectedID keeps its earlier value, which is -1 unless an earlier OK
                // close set it.
                m_selectedItem = null;
            }
        }
    }
}
