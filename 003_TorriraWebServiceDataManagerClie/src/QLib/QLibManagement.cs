/*
 * Windows Forms window for browsing and editing library items (questions, choice lists, JavaScript
 * and include files, and folders) that are held on a server and shown in a tree. The tree raises
 * selection, double-click and update events. Selecting an item picks one of three editor controls,
 * loads the item in the current language, and enables rename and delete from permission flags
 * cached by LoadSecurity. Saving sends the item through Proxy.UpdateItem and keeps the server's
 * returned copy. It then either adds a new node under LastSelectedNode or updates the existing
 * node and its LoadedItems row. LoadSecurity disables creation for any type that has no root node
 * in the tree, so it depends on the tree already holding its data.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Torrira.QLib.DataModel;
using Torrira.WebService.DataManager.Client.Properties;
using Torrira.WebService.Tools;

#endregion

namespace Torrira.WebService.DataManager.Client.QLib
{
    using Resources = Torrira.WebService.DataManager.Client.Properties.Resources;  // 005 has a namespace Torrira.Resources
    public partial class QLibManagement : QLibBaseWindow
    {
        #region Instance Variables

        private const string DEFAULT_LANGUAGE = "en";

        /// <summary>
        /// Language code passed to LoadQLibItem, SaveChanges and LanguageChanged. Only the language
        /// combo box changes it, and it starts at the value the constructor selects in that combo.
        /// </summary>
        private string currentLangId = "en";

        /// <summary>
        /// Set only by button_Select_Click, from currentItem, and exposed through SelectedItem.
        /// </summary>
        private QLibItem selectedItem;
        /// <summary>
        /// Last selected or updated item that is neither a folder nor a search node. Folder and
        /// search selections leave it unchanged, so publishing still targets the last real item.
        /// </summary>
        private QLibItem currentItem;

        /// <summary>
        /// Editor currently shown: choicesCtrl, questionCtrl or fileControl. It is null until the
        /// first item is displayed. Save, cancel, edit mode and language switching all act through
        /// it.
        /// </summary>
        private QLibBaseControl displayedControl;

        /// <summary>
        /// Filled by LoadSecurity. They stay false until then, so CanModify returns false for every
        /// type before security is loaded.
        /// </summary>
        private bool canModifyQuestion;
        private bool canModifyChoiceList;
        private bool canModifyJavascript;
        private bool canModifyInclude;

        /// <summary>
        /// Filled by LoadSecurity in the same way as the modify flags, and read only by
        /// CanDelete(QLibItemType).
        /// </summary>
        private bool canDeleteQuestion;
        private bool canDeleteChoiceList;
        private bool canDeleteJavascript;
        private bool canDeleteInclude;

        #endregion

        #region Constructors

        public QLibManagement()
        {
            // Must come first, because every control used below is created here.
            this.InitializeComponent();

            // DisplayMember and ValueMember name the two columns of the table that AllLanguages
            // builds.
            this.comboBox_Language.DataSource = AllLanguages();
            this.comboBox_Language.DisplayMember = "Caption";
            this.comboBox_Language.ValueMember = "LanguageId";
            this.comboBox_Language.SelectedValue = this.currentLangId;
            // Subscribed after DataSource and SelectedValue are set, so the initial binding does
            // not call LanguageChanged on an editor.
            this.comboBox_Language.SelectedIndexChanged += new EventHandler(this.comboBox_Language_SelectedIndexChanged);

            this.itemTreeView1.ItemSelectionChanged += new ItemTreeView.ItemSelectionChangedHandler(this.itemTreeView1_ItemSelectionChanged);
            this.itemTreeView1.ItemDoubleClick += new ItemTreeView.ItemDoubleClickHandler(this.itemTreeView1_ItemDoubleClick);
            this.itemTreeView1.ItemUpdated += new ItemTreeView.ItemUpdatedHandler(this.itemTreeView1_ItemUpdated);
            this.itemTreeView1.ContextMenuStrip = this.contextMenuStrip_ItemTree;
            this.itemTreeView1.ParentWindowMenuStrip = this.menuStrip1;

            this.choicesCtrl.ShowCustomFields();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Null unless button_Select_Click has run; it then holds the item that was current when
        /// the window closed.
        /// </summary>
        public QLibItem SelectedItem
        {
            get { return this.selectedItem; }
        }

        #endregion

        #region Event Members
        private void QLibManagement_Load(object sender, EventArgs e)
        {

        }

        protected override void LoadData()
        {
            // The tree receives the proxy before its own LoadData, because it fetches its nodes
            // through it.
            base.LoadData();

            this.itemTreeView1.Proxy = Proxy;
            this.itemTreeView1.LoadData();
        }

        /// <summary>
        /// Asks the server for MODIFY and DELETE rights on each of the four item types, then
        /// decides whether each type may be created.
        /// </summary>
        protected override void LoadSecurity()
        {
            base.LoadSecurity();

            canModifyQuestion = Proxy.HasQLibPermission("MODIFY", "QUESTION");
            canModifyChoiceList = Proxy.HasQLibPermission("MODIFY", "CHOICELIST");
            canModifyJavascript = Proxy.HasQLibPermission("MODIFY", "JAVASCRIPT");
            canModifyInclude = Proxy.HasQLibPermission("MODIFY", "INCLUDE");

            canDeleteQuestion = Proxy.HasQLibPermission("DELETE", "QUESTION");
            canDeleteChoiceList = Proxy.HasQLibPermission("DELETE", "CHOICELIST");
            canDeleteJavascript = Proxy.HasQLibPermission("DELETE", "JAVASCRIPT");
            canDeleteInclude = Proxy.HasQLibPermission("DELETE", "INCLUDE");

            // Each type has three create entry points (toolbar, File > New, tree context menu),
            // which are disabled together. This happens when the tree has no root node for the
            // type or the user lacks CREATE permission. Nothing here re-enables them.
            if (this.itemTreeView1.GetRootNodeByType(QLibItemType.Question) == null || !Proxy.HasQLibPermission("CREATE", "QUESTION"))
            {
                this.toolStripButton_NewQuestion.Enabled = false;
                this.ToolStripMenuItem_NewQuestion.Enabled = false;
                this.ToolStripMenuItem_TreeNewQuestion.Enabled = false;
            }

            if (this.itemTreeView1.GetRootNodeByType(QLibItemType.ChoiceList) == null || !Proxy.HasQLibPermission("CREATE", "CHOICELIST"))
            {
                this.toolStripButton_NewChoiceList.Enabled = false;
                this.ToolStripMenuItem_NewChoiceList.Enabled = false;
                this.ToolStripMenuItem_TreeNewChoiceList.Enabled = false;
            }

            if (this.itemTreeView1.GetRootNodeByType(QLibItemType.Javascript) == null || !Proxy.HasQLibPermission("CREATE", "JAVASCRIPT"))
            {
                this.toolStripButton_NewJavascript.Enabled = false;
                this.ToolStripMenuItem_NewJavascriptFile.Enabled = false;
                this.ToolStripMenuItem_TreeNewJavascript.Enabled = false;
            }

            if (this.itemTreeView1.GetRootNodeByType(QLibItemType.Include) == null || !Proxy.HasQLibPermission("CREATE", "INCLUDE"))
            {
                this.toolStripButton_NewIncludeFile.Enabled = false;
                this.ToolStripMenuItem_NewIncludeFile.Enabled = false;
                this.ToolStripMenuItem_TreeNewInclude.Enabled = false;
            }
        }

        /// <summary>
        /// Builds a LanguageId/Caption table from the neutral cultures, keyed by the two-letter ISO
        /// code and sorted by English name.
        /// </summary>
        private DataTable AllLanguages()
        {
            DataTable dtLanguages = new DataTable("Languages");
            dtLanguages.Columns.Add("LanguageId", typeof(System.String));
            dtLanguages.Columns.Add("Caption", typeof(System.String));

            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                // Cultures whose two-letter code cannot itself be resolved by GetCultureInfo throw
                // and are skipped silently. There is no duplicate check, so two neutral cultures
                // sharing a two-letter code each add a row.
                try
                {
                    CultureInfo.GetCultureInfo(ci.TwoLetterISOLanguageName);
                    dtLanguages.Rows.Add(new object[] { ci.TwoLetterISOLanguageName, ci.EnglishName });
                }
                catch { }
            }

            // DataView.ToTable returns a new table in the view's sort order. An empty table is
            // returned unsorted as it is.
            if (dtLanguages.Rows.Count > 0)
            {
                DataView dv = dtLanguages.DefaultView;
                dv.Sort = "Caption";
                dtLanguages = dv.ToTable();
            }

            return dtLanguages;
        }

        /// <summary>
        /// Decides what the editor area shows and which rename and delete commands are enabled for
        /// the newly selected node.
        /// </summary>
        private void itemTreeView1_ItemSelectionChanged(QLibItem _selectedItem)
        {
            QLibItemType itemType = _selectedItem.GetQItemType();

            bool canmodify = true;
            bool candelete = true;

            switch (itemType)
            {
                case QLibItemType.Folder:
                case QLibItemType.Search:
                    this.HideCurrentDisplayedControl();

                    // Folders take the rights of the item type they sit under, because CanModify
                    // and CanDelete grant nothing to the Folder type itself. Search nodes can be
                    // neither renamed nor deleted.
                    if (itemType == QLibItemType.Folder)
                    {
                        QLibItemType parentType = this.itemTreeView1.GetFolderParentType(_selectedItem);
                        canmodify = CanModify(parentType);
                        candelete = CanDelete(parentType);
                    }
                    else if (itemType == QLibItemType.Search)
                    {
                        candelete = false;
                        canmodify = false;
                    }

                    break;

                default:
                    // Only real items become currentItem and get an editor.
                    this.currentItem = _selectedItem;
                    this.DisplayQItemEditControl(_selectedItem);
                    canmodify = this.CanModify(_selectedItem);
                    candelete = this.CanDelete(_selectedItem);
                    break;
            }

            // Four rename entry points (Edit button, Edit menu, tree context menu, toolbar) and
            // three delete entry points are kept in step.
            this.button_Edit.Enabled = canmodify;
            this.ToolStripMenuItem_Rename.Enabled = canmodify;
            this.toolStripMenuItem_TreeRename.Enabled = canmodify;
            this.toolStripButton_Rename.Enabled = canmodify;

            this.toolStripButton_Delete.Enabled = candelete;
            this.toolStripMenuItem_Delete.Enabled = candelete;
            this.ToolStripMenuItem_TreeDelete.Enabled = candelete;
        }

        private void itemTreeView1_ItemDoubleClick(QLibItem _selectedItem)
        {
            // Double-click enters edit mode only when the user may modify items of that type.
            if (this.CanModify(_selectedItem))
            {
                this.ItemEditMode(true);
            }
        }

        void itemTreeView1_ItemUpdated(QLibItem _selectedItem)
        {
            // Keeps currentItem and the name box in step after the tree reports a change to an
            // item.
            this.currentItem = _selectedItem;

            this.textBox_ItemName.Text = _selectedItem.Name;
        }

        /// <summary>
        /// Hides the previous editor, picks the editor by the item's runtime type, and shows it
        /// read-only with the item's name. An item that matches none of the three types leaves
        /// displayedControl unchanged.
        /// </summary>
        private void DisplayQItemEditControl(QLibItem _item)
        {
            if (this.displayedControl != null)
            {
                this.displayedControl.Visible = false;
            }

            if (_item is QLibChoiceList)
            {
                this.displayedControl = choicesCtrl;
            }
            else if (_item is QLibQuestion)
            {
                this.displayedControl = questionCtrl;
            }
            else if (_item is QLibFile)
            {
                this.displayedControl = fileControl;
            }

            if (this.displayedControl != null)
            {
                // The item is shown read-only first. CreateNewQLibItem turns edit mode on after
                // this call for new items.
                this.ItemEditMode(false);
                this.displayedControl.LoadQLibItem(_item, this.currentLangId);
                this.textBox_ItemName.Text = _item.Name;
                this.groupBox_Controls.Visible = true;
                this.groupBox_Edit.Visible = true;
                this.groupBox_Save.Visible = true;
                this.displayedControl.Visible = true;
            }
        }

        /// <summary>
        /// Validates the editor's input, writes the editor and name-box values into the item, and
        /// saves it on the server. It then reflects the result in LoadedItems and the tree.
        /// </summary>
        private void button_Save_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.displayedControl.IsUserInputValid)
                {
                    QLibItem changed = this.displayedControl.SaveChanges(this.currentLangId);

                    // The name box wins over any name held by the editor's item.
                    if (changed.Name != this.textBox_ItemName.Text)
                    {
                        changed.Name = this.textBox_ItemName.Text;
                    }

                    // When the server's reply parses to exactly one item, that copy replaces the
                    // local one. A differing name means the server changed it, and the user is
                    // warned.
                    DataSet changedDataSet = this.Proxy.UpdateItem(changed.ToDataSet());
                    List<QLibItem> items = QLibItemFactory.Instance.QLibItemsFromDataSet(changedDataSet);

                    if (items.Count == 1)
                    {
                        if (changed.Name != items[0].Name)
                        {
                            QLibManager.DisplayItemRenamedWarning(changed.Name, items[0].Name);
                        }
                        changed = items[0];
                    }
                    changed.AcceptChanges();

                    // For a new item, CreateNewQLibItem set LastSelectedNode to a parent node
                    // whose key differs from the item's key. This branch therefore adds a
                    // LoadedItems row and a child node, and sends the parent link to the server.
                    if (this.itemTreeView1.LastSelectedNode.Key != changed.UniqueKey.ToString())
                    {
                        // Row layout: unique key, item id, item type, parent node key, name.
                        // CreateFolder uses the same order.
                        this.itemTreeView1.LoadedItems.Add(new object[] { changed.UniqueKey, changed.ID, changed.GetQItemType(), this.itemTreeView1.LastSelectedNode.Key, changed.Name });

                        UltraTreeNode newNode = new UltraTreeNode(changed.UniqueKey.ToString(), changed.Name);
                        newNode.Tag = changed.Description;
                        this.itemTreeView1.LastSelectedNode.Nodes.Add(newNode);
                        // The parent node key must parse as an integer. If it does not, int.Parse
                        // throws and the error is shown by the catch below.
                        this.Proxy.UpdateItemParent(changed.UniqueKey, int.Parse(this.itemTreeView1.LastSelectedNode.Key));

                        // The new node becomes LastSelectedNode, so the next save of this item
                        // takes the update branch.
                        this.itemTreeView1.LastSelectedNode = newNode;
                    }
                    else
                    {
                        // Find looks the row up by the table's primary key, using the item's
                        // UniqueKey.
                        DataRow dr = this.itemTreeView1.LoadedItems.Find(changed.UniqueKey);
                        dr["Name"] = changed.Name;
                        this.itemTreeView1.LastSelectedNode.Text = changed.Name;
                        this.itemTreeView1.LastSelectedNode.Tag = changed.Description;
                    }

                    // The editor is reloaded from the saved copy, so it shows what the server
                    // kept.
                    this.displayedControl.LoadQLibItem(changed, this.currentLangId);
                    this.ItemEditMode(false);

                    // Re-enables Edit, which CreateNewQLibItem disables for new items.
                    if (this.CanModify(changed))
                    {
                        this.button_Edit.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Server and parsing errors end here before ItemEditMode(false), so the editor
                // stays editable and the user can retry.
                this.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Leaves edit mode and discards unsaved edits, either by reloading the selected item or by
        /// hiding the editor.
        /// </summary>
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            if (this.displayedControl != null)
            {
                this.ItemEditMode(false);

                UltraTreeNode utn = this.itemTreeView1.SelectedNode;

                // Root and folder nodes are not items. Any other node is reloaded from the server
                // so unsaved edits are discarded.
                if (utn != null && !this.itemTreeView1.IsRootNode(utn) && this.itemTreeView1.SelectedNodeType != QLibItemType.Folder)
                {
                    DataRow row = this.itemTreeView1.LoadedItems.Find(utn.Key);
                    // The column holds a boxed short. It must be unboxed as short before the enum
                    // cast, because unboxing requires the exact stored type.
                    QLibItemType type = (QLibItemType)(short)row["ItemType"];

                    QLibItem retreive = this.itemTreeView1.LoadItem((int)row["ItemId"], type);

                    this.DisplayQItemEditControl(retreive);
                }
                else
                {
                    this.HideCurrentDisplayedControl();
                }
            }
        }

        /// <summary>
        /// SelectedValue can be null while the combo box rebinds; that case is ignored. Otherwise
        /// the editor is told both the old and the new language so it can switch its content.
        /// </summary>
        private void comboBox_Language_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.comboBox_Language.SelectedValue != null)
            {
                string oldLangId = this.currentLangId;
                this.currentLangId = this.comboBox_Language.SelectedValue.ToString();

                if (this.displayedControl != null)
                {
                    this.displayedControl.LanguageChanged(oldLangId, this.currentLangId);
                }
            }
        }

        private void CreateNewQLibItem(QLibItemType _itemType)
        {
            // The tree chooses the parent node for the new item. button_Save_Click attaches the
            // saved item under this node.
            this.itemTreeView1.LastSelectedNode = this.itemTreeView1.CurrentSelectedNode(_itemType);

            QLibItem newItem = QLibItemFactory.Instance.CreateQLibItem(_itemType);

            this.DisplayQItemEditControl(newItem);
            this.ItemEditMode(true);

            // Edit stays disabled because the new item is already being edited. Save re-enables it
            // when allowed.
            this.button_Edit.Enabled = false;
        }

        private void toolStripButton_NewQuestion_Click(object sender, EventArgs e)
        {
            this.CreateNewQLibItem(QLibItemType.Question);
        }

        private void toolStripButton_NewChoiceList_Click(object sender, EventArgs e)
        {
            this.CreateNewQLibItem(QLibItemType.ChoiceList);
        }

        private void toolStripButton_NewJavascript_Click(object sender, EventArgs e)
        {
            this.CreateNewQLibItem(QLibItemType.Javascript);
        }

        private void toolStripButton_NewIncludeFile_Click(object sender, EventArgs e)
        {
            this.CreateNewQLibItem(QLibItemType.Include);
        }

        /// <summary>
        /// Requires a selected node. The parent is taken from FindFirstFolderNode, the server
        /// returns the new folder id, and that id becomes the new node's key.
        /// </summary>
        private void CreateFolder()
        {
            if (this.itemTreeView1.SelectedNode != null)
            {
                FolderPopup fp = new FolderPopup();

                if (fp.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        string folderName = fp.FolderName;
                        UltraTreeNode parentFolder = this.itemTreeView1.FindFirstFolderNode();
                        int newFolderId = this.Proxy.CreateFolder(folderName, int.Parse(parentFolder.Key));
                        UltraTreeNode folder = new UltraTreeNode(newFolderId.ToString(), folderName);
                        folder.LeftImages.Add(Resources.QLibFolder);
                        // Folders store 0 as item id and item type in LoadedItems.
                        this.itemTreeView1.LoadedItems.Add(new object[] { newFolderId, 0, 0, parentFolder.Key, folderName });
                        parentFolder.Nodes.Add(folder);
                    }
                    catch (Exception ex)
                    {
                        this.ShowError(ex.Message);
                    }
                }
            }
            else
            {
                MessageBox.Show(ResourceProvider.GetString("QLib_SelectParentNodeFolder"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void toolStripButton_NewFolder_Click(object sender, EventArgs e)
        {
            this.CreateFolder();
        }

        /// <summary>
        /// Only acts on a selected non-root node (one that has a parent). Items are deleted alone
        /// after confirmation, and folders are deleted with their whole subtree after a separate
        /// confirmation.
        /// </summary>
        private void DeleteItem()
        {
            if (this.itemTreeView1.SelectedNode != null && this.itemTreeView1.SelectedNode.Parent != null)
            {
                if (this.itemTreeView1.SelectedNodeType != QLibItemType.Folder)
                {
                    if (MessageBox.Show(string.Format(ResourceProvider.GetString("QLib_DeleteNodeConfirmation"), this.itemTreeView1.SelectedNode.Text), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        this.DeleteNode(this.itemTreeView1.SelectedNode);
                        // Runs even if deletion failed, because DeleteNode catches and shows its
                        // own errors.
                        this.HideCurrentDisplayedControl();
                    }
                }
                else
                {
                    if (MessageBox.Show(string.Format(ResourceProvider.GetString("QLib_DeleteNodeChildConfirmation"), this.itemTreeView1.SelectedNode.Text), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        this.RecursiveDelete(this.itemTreeView1.SelectedNode);
                        this.HideCurrentDisplayedControl();
                    }
                }
            }
        }

        /// <summary>
        /// Hides the editor and its three group boxes and leaves edit mode. displayedControl keeps
        /// its value.
        /// </summary>
        private void HideCurrentDisplayedControl()
        {
            if (this.displayedControl != null)
            {
                this.displayedControl.Visible = false;
            }

            this.ItemEditMode(false);

            this.groupBox_Controls.Visible = false;
            this.groupBox_Edit.Visible = false;
            this.groupBox_Save.Visible = false;
        }

        private void toolStripButton_Delete_Click(object sender, EventArgs e)
        {
            this.DeleteItem();
        }

        /// <summary>
        /// Deletes on the server first. If that call throws, the LoadedItems row and the tree node
        /// are both kept.
        /// </summary>
        private void DeleteNode(UltraTreeNode _node)
        {
            try
            {
                Proxy.DeleteItem(int.Parse(_node.Key));
                this.itemTreeView1.LoadedItems.Remove(this.itemTreeView1.LoadedItems.Find(_node.Key));
                _node.Remove();
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Post-order delete. Children are visited from the last index down, because removing a
        /// node shifts the indices of the nodes after it. A child whose delete fails stays, and its
        /// parent is still attempted.
        /// </summary>
        private void RecursiveDelete(UltraTreeNode _node)
        {
            for (int i = _node.Nodes.Count - 1; i >= 0; i--)
            {
                this.RecursiveDelete(_node.Nodes[i]);
            }
            this.DeleteNode(_node);
        }

        private void button_Edit_Click(object sender, EventArgs e)
        {
            this.ItemEditMode(true);
        }

        /// <summary>
        /// A null item can never be modified.
        /// </summary>
        private bool CanModify(QLibItem _item)
        {
            if (_item == null)
            {
                return false;
            }

            QLibItemType type = _item.GetQItemType();

            return CanModify(type);
        }

        /// <summary>
        /// Only the four item types can grant rights; Folder, Search and any other type always
        /// return false.
        /// </summary>
        private bool CanModify(QLibItemType _itemType)
        {
            if (
                (
                    _itemType == QLibItemType.Question
                    && this.canModifyQuestion
                )
                ||
                (
                    _itemType == QLibItemType.ChoiceList
                    && this.canModifyChoiceList
                )
                ||
                (
                    _itemType == QLibItemType.Javascript
                    && this.canModifyJavascript
                )
                ||
                (
                    _itemType == QLibItemType.Include
                    && this.canModifyInclude
                )
            )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null item can never be deleted.
        /// </summary>
        private bool CanDelete(QLibItem _item)
        {
            if (_item == null)
            {
                return false;
            }

            QLibItemType type = _item.GetQItemType();

            return this.CanDelete(type);
        }

        private bool CanDelete(QLibItemType _itemType)
        {
            if (
                (
                    _itemType == QLibItemType.Question
                    && this.canDeleteQuestion
                )
                ||
                (
                    _itemType == QLibItemType.ChoiceList
                    && this.canDeleteChoiceList
                )
                ||
                (
                    _itemType == QLibItemType.Javascript
                    && this.canDeleteJavascript
                )
                ||
                (
                    _itemType == QLibItemType.Include
                    && this.canDeleteInclude
                )
            )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns the editor, name box, Save and Cancel on or off together. The language combo stays
        /// disabled for the file editor even in edit mode.
        /// </summary>
        private void ItemEditMode(bool _edit)
        {
            if (this.displayedControl != null)
            {
                this.displayedControl.EditMode = _edit;
            }

            this.textBox_ItemName.Enabled = _edit;
            this.comboBox_Language.Enabled = (_edit && this.displayedControl != this.fileControl);
            this.button_Save.Enabled = _edit;
            this.button_Cancel.Enabled = _edit;
        }

        private void Rename()
        {
            // Starts inline label editing on the selected tree node; does nothing when no node is
            // selected.
            UltraTreeNode lastNode = this.itemTreeView1.SelectedNode;

            if (lastNode != null)
            {
                lastNode.BeginEdit();
            }
        }

        private void toolStripButton_Rename_Click(object sender, EventArgs e)
        {
            this.Rename();
        }

        private void button_Select_Click(object sender, EventArgs e)
        {
            // Copies the current item into SelectedItem before closing, so a caller can read it
            // afterwards.
            this.selectedItem = this.currentItem;
            this.Close();
        }

        private void toolStripButton_Search_Click(object sender, EventArgs e)
        {
            this.itemTreeView1.Search();
        }

        private void ToolStripMenuItem_Quit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ToolStripMenuItem_NewQuestion_Click(object sender, EventArgs e)
        {
            this.CreateNewQLibItem(QLibItemType.Question);
        }

        private void ToolStripMenuItem_NewChoiceList_Click(object sender, EventArgs e)
        {
            this.CreateNewQLibItem(QLibItemType.ChoiceList);
        }

        private void ToolStripMenuItem_NewJavascriptFile_Click(object sender, EventArgs e)
        {
            this.CreateNewQLibItem(QLibItemType.Javascript);
        }

        private void ToolStripMenuItem_NewIncludeFile_Click(object sender, EventArgs e)
        {
            this.CreateNewQLibItem(QLibItemType.Include);
        }

        private void ToolStripMenuItem_NewFolder_Click(object sender, EventArgs e)
        {
            this.CreateFolder();
        }

        private void ToolStripMenuItem_Rename_Click(object sender, EventArgs e)
        {
            this.Rename();
        }

        private void toolStripMenuItem_Delete_Click(object sender, EventArgs e)
        {
            this.DeleteItem();
        }

        private void ToolStripMenuItem_Find_Click(object sender, EventArgs e)
        {
            this.itemTreeView1.Search();
        }

        private void ToolStripMenuItem_PublishIntoQuestionnaire_Click(object sender, EventArgs e)
        {
            // Only include files can be published. The item's name plus ".html" is used as the
            // file name and its content as the data. The questionnaire tree is shown modally and
            // disconnected once its dialog closes.
            if (currentItem != null && currentItem is QLibIncludeFile)
            {
                QLibIncludeFile temp = (QLibIncludeFile)currentItem;
                QuestionnaireTree qt = new QuestionnaireTree();
                qt.ConnectionSettings = this.ConnectionSettings;
                qt.FileName = temp.Name + ".html";
                qt.Data = temp.FileContent;
                qt.ShowDialog();
                qt.Disconnect();
            }
        }

        #endregion
    }
}
