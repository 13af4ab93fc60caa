#region Using Directives

using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Torrira.QLib.DataModel;
using Infragistics.Win.UltraWinTree;
using Torrira.WebService.DataManager.Client.Properties;

using UltraTree_Drag_and_Drop_CS;

#endregion Using Directives

namespace Torrira.WebService.DataManager.Client.QLib
{
    using Resources = Torrira.WebService.DataManager.Client.Properties.Resources;  // 005 has a namespace Torrira.Resources
    /// <summary>
    /// QLib node tree view with events to develop around the treeview working with .QLib files being edited in memory
    /// </summary>
    public partial class ItemTreeView : UserControl
    {
        #region Delegates
        
        /// <summary>
        /// This delegate has a "SelectedItem" of type QLibItem. This gets passed back to the user control when the selection
        /// changes in the tree view.
        /// </summary>
        /// <param name="_selectedItem"></param>
        public delegate void ItemSelectionChangedHandler(QLibItem _selectedItem);
        /// <summary>
        /// This delegate has a "SelectedItem" of type QLibItem. This gets passed back to the user control when the selection
        /// in the tree view has been double-clicked.
        /// </summary>
        /// <param name="_selectedItem"></param>
        public delegate void ItemDoubleClickHandler(QLibItem _selectedItem);
        /// <summary>
        /// Allows a form to know that there has been a name or content change and refresh itself for a selected item
        /// </summary>
        /// <param name="_selectedItem"></param>
        public delegate void ItemUpdatedHandler(QLibItem _selectedItem);
                
        #endregion Delegates

        #region Events

        /// <summary>
        /// This event notifies the user control's listener than an item has been selected
        /// </summary>
        public event ItemSelectionChangedHandler ItemSelectionChanged;
        /// <summary>
        /// This event notifies the user control's listener that an item has been selected with a double-click
        /// </summary>
        public event ItemDoubleClickHandler ItemDoubleClick;
        /// <summary>
        /// Raised after a rename that went through UpdateItem, with the refreshed item.
        /// </summary>
        public event ItemUpdatedHandler ItemUpdated;
        #endregion Events

        #region Private Fields

        private Torrira.WebService.DataManager.Client.QuestionnaireLibraryManager.QuestionnaireLibraryService libraryManagerProxy;
        private DataTable loadedItems;
        
        /// <summary>
        /// When true, BuildTreeView adds only folder nodes below the type roots.
        /// </summary>
        private bool m_groupOnly;
        
        private UltraTreeNode lastSelectedNode;
        private QLibItem lastSelectedItem;

        /// <summary>
        /// Set by BuildTreeView from the top-level rows. GetRootNode and the drag checks rely on
        /// them.
        /// </summary>
        private UltraTreeNode questionRootNode;
        private UltraTreeNode choiceListRootNode;
        private UltraTreeNode javascriptRootNode;
        private UltraTreeNode includeFileRootNode;

        private MenuStrip parentWindowMenuStrip;
        UltraTree_DropHightLight_DrawFilter_Class UltraTree_DropHightLight_DrawFilter = new UltraTree_DropHightLight_DrawFilter_Class();
        #endregion Private Fields

        #region Constructor
        
        public ItemTreeView()
        {
            this.InitializeComponent();

            // Extended selection allows multi-node drags and makes AllowDragDrop report true by
            // default.
            this.ultraTree1.Override.SelectionType = SelectType.Extended;
            this.ultraTree1.DrawFilter = UltraTree_DropHightLight_DrawFilter;
            // The draw filter requests a repaint through this event when the highlight changes.
            UltraTree_DropHightLight_DrawFilter.Invalidate += new EventHandler(UltraTree_DropHightLight_DrawFilter_Invalidate);
            UltraTree_DropHightLight_DrawFilter.QueryStateAllowedForNode += new UltraTree_DropHightLight_DrawFilter_Class.QueryStateAllowedForNodeEventHandler(UltraTree_DropHightLight_DrawFilter_QueryStateAllowedForNode);
        }

        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// There is no separate flag. Drag-drop is tied to the selection type, so turning it off
        /// also sets selection to None.
        /// </summary>
        public bool AllowDragDrop
        {
            get { return this.ultraTree1.Override.SelectionType == SelectType.Extended; }
            set
            {
                if (value)
                {
                    this.ultraTree1.Override.SelectionType = SelectType.Extended;
                }
                else
                {
                    this.ultraTree1.Override.SelectionType = SelectType.None;
                }
            }
        }

        public bool GroupOnly
        {
            get { return this.m_groupOnly; }
            set {m_groupOnly = value; }
        }
        /// <summary>
        /// Object to interact 
        /// </summary>
        public Torrira.WebService.DataManager.Client.QuestionnaireLibraryManager.QuestionnaireLibraryService Proxy
        {
            get { return libraryManagerProxy; }
            set { libraryManagerProxy = value; }
        }
        /// <summary>
        /// This gets the last selected node for the parent to reset it in order to continue remembering
        /// the user position
        /// </summary>
        public UltraTreeNode LastSelectedNode
        {
            get { return lastSelectedNode; }
            set { lastSelectedNode = value; }
        }
        /// <summary>
        /// Get the selected node.
        /// Returns null if no node was selected
        /// </summary>
        public UltraTreeNode SelectedNode
        {
            get
            {
                if (this.ultraTree1.SelectedNodes.Count > 0)
                    return this.ultraTree1.SelectedNodes[0];
                else
                    return null;
            }
        }
        /// <summary>
        /// Returns the key of the selected node. 
        /// Throws exception if the selected node doesn't exist (shouldn't ever happen)
        /// </summary>
        public int SelectedNodeKey
        {
            get
            {
                UltraTreeNode node = SelectedNode;
                if (node != null) return int.Parse(node.Key);
                else throw new Exception("No node selected");
            }
        }
        /// <summary>
        /// Returns the type of QLib item selected.
        /// </summary>
        public QLibItemType SelectedNodeType
        {
            get
            {
                UltraTreeNode node = SelectedNode;
                if (node != null)
                {
                    DataRow dr = this.loadedItems.Rows.Find(node.Key);
                    if (dr != null)
                    {
                        // An unbox must name the stored type, so the boxed short is unboxed before
                        // the enum conversion.
                        return (QLibItemType)(short)dr["ItemType"];
                    }
                    else throw new Exception(ResourceProvider.GetString("QLib_ExceptionUnableToFindKey"));
                }
                else throw new Exception(ResourceProvider.GetString("QLib_ExceptionNoNodeSelected"));
            }
        }
        /// <summary>
        /// Returns all the items loaded in this control on the form taken out of the typed dataset
        /// </summary>
        public DataRowCollection LoadedItems
        {
            get { return this.loadedItems.Rows; }
        }

        /// <summary>
        /// Allows the user to enable and disable the context menu on this control
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get { return this.ultraTree1.ContextMenuStrip; }
            set { this.ultraTree1.ContextMenuStrip = value; }
        }

        /// <summary>
        /// This gives the tree view a way to change the menu strip of the parent window to make editing operations
        /// available.
        /// For a control to use this, it needs to be of type QLibBaseWindow
        /// </summary>
        public MenuStrip ParentWindowMenuStrip
        {
            get { return this.parentWindowMenuStrip; }
            set { parentWindowMenuStrip = value; }
        }

        /// <summary>
        /// Null for Folder, for Undefined, or before LoadData has built the roots.
        /// </summary>
        public UltraTreeNode GetRootNodeByType(QLibItemType _type)
        {
            switch (_type)
            {
                case QLibItemType.Question:
                    return this.questionRootNode;
                case QLibItemType.ChoiceList:
                    return this.choiceListRootNode;
                case QLibItemType.JavaScript:
                    return this.javascriptRootNode;
                case QLibItemType.IncludeFile:
                    return this.includeFileRootNode;
                default:
                    return null;
            }
        }

        #endregion Public Properties

        #region Public Functions

        /// <summary>
        /// Loads all items
        /// </summary>
        public void LoadData()
        {
            // Undefined turns off the type filter in BuildTreeView.
            LoadData(QLibItemType.Undefined);
        }

        /// <summary>
        /// Loads the component with data based on selection of question, choice list, javascript, or include
        /// </summary>
        public void LoadData(QLibItemType _type)
        {
            // Each load replaces the table with a fresh copy from the service.
            this.loadedItems = Proxy.GetItems().Tables[0];
            // Rows.Find is used throughout this control and only works once this primary key is
            // set.
            this.loadedItems.PrimaryKey = new DataColumn[] { loadedItems.Columns["UniqueItemId"] };
            this.ultraTree1.Nodes.Clear();
            BuildTreeView(null, 0, _type);
        }
        
        private void BuildTreeView(UltraTreeNode _parentNode, int _parentID, QLibItemType _displayType)
        {
            // Starting from ParentId 0 gives the top-level rows, one per item type.
            DataRow[] rows = this.loadedItems.Select("ParentId = " + _parentID.ToString());
            foreach (DataRow dr in rows)
            {
                // The key is UniqueItemId as text; SelectedNodeKey and the service calls parse it
                // back to int.
                UltraTreeNode node = new UltraTreeNode((string)dr["UniqueItemId"].ToString(), (string)dr["Name"].ToString());
                // Search reads the Description through Tag. A null cell is stored as DBNull, whose
                // ToString gives an empty string.
                node.Tag = dr["Description"];
                QLibItemType type = (QLibItemType)(short)dr["ItemType"];
                
                // Folders always pass the type filter so that matching items nested inside them
                // are still reached.
                if ((_displayType == QLibItemType.Undefined) || _displayType == type || type == QLibItemType.Folder)
                {
                    if (_parentNode != null)
                    {
                        // In group-only mode only folders are added below the roots.
                        if (!m_groupOnly || (m_groupOnly && type == QLibItemType.Folder))
                        {
                            if (type == QLibItemType.Folder)
                            {
                                node.LeftImages.Add(Resources.QLibFolder);
                            }
                            _parentNode.Nodes.Add(node);
                        }
                    }
                    else
                    {
                        // Top-level rows become the type roots, with their Name replaced by a
                        // localized title. A top-level row of any other type keeps its name and
                        // sets no root field.
                        switch (type)
                        {
                            case QLibItemType.Question:
                                node.LeftImages.Add(Resources.QLibQuestion);
                                node.Text = ResourceProvider.GetString("QLib_Questions");
                                questionRootNode = node;
                                break;
                            case QLibItemType.ChoiceList:
                                node.LeftImages.Add(Resources.QLibChoiceList);
                                node.Text = ResourceProvider.GetString("QLib_ChoiceLists");
                                choiceListRootNode = node;
                                break;
                            case QLibItemType.JavaScript:
                                node.LeftImages.Add(Resources.QLibJavascript);
                                node.Text = ResourceProvider.GetString("QLib_Javascripts");
                                javascriptRootNode = node;
                                break;
                            case QLibItemType.IncludeFile:
                                node.LeftImages.Add(Resources.QLibInclude);
                                node.Text = ResourceProvider.GetString("QLib_Includes");
                                includeFileRootNode = node;
                                break;
                        }
                        
                        // Only the root of the requested type starts expanded; with Undefined none
                        // does.
                        if (type == _displayType) { node.Expanded = true; }

                        this.ultraTree1.Nodes.Add(node);
                    }
                }

                // Only folders and top-level rows are descended into; items are leaves. The
                // recursion runs whether or not this node was added above.
                if (type == QLibItemType.Folder || _parentID == 0)
                {
                    BuildTreeView(node, (int)dr["UniqueItemId"], _displayType);
                }
            }
        }

        private UltraTreeNode GetRootNode(QLibItemType _itemType)
        {
            switch (_itemType)
            {
                case QLibItemType.Question:
                    return this.questionRootNode;
                case QLibItemType.ChoiceList:
                    return this.choiceListRootNode;
                case QLibItemType.JavaScript:
                    return this.javascriptRootNode;
                case QLibItemType.IncludeFile:
                    return this.includeFileRootNode;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns the top-level ancestor; a top-level node returns itself.
        /// </summary>
        private UltraTreeNode TopNodeParent(UltraTreeNode _node)
        {
            if (_node.Parent != null)
            {
                return TopNodeParent(_node.Parent);
            }
            else return _node;
        }
        /// <summary>
        /// Compares node references.
        /// </summary>
        private bool TopNodeEquals(UltraTreeNode _nodeToCheck, UltraTreeNode _equalTo)
        {
            return TopNodeParent(_nodeToCheck) == _equalTo;
        }

        public bool IsRootNode(UltraTreeNode _node)
        {
            return _node.Parent == null;
        }

        /// <summary>
        /// Gets the first folder node from the highlighted node. Calls FindFirstFolderNode with null 
        /// for the root node.
        /// </summary>
        /// <returns></returns>
        public UltraTreeNode FindFirstFolderNode()
        {
            // With no root to match, returns the nearest folder or top-level node above the
            // selection, or null when nothing is selected.
            return FindFirstFolderNode(null, this.SelectedNode);
        }
        /// <summary>
        /// Recursive function to get the top level folder node (child of question root, jscript root, etc.)
        /// since there are so many methods that need this functionality If the node passed in is null, this
        /// function will return it. If the node is a folder, the root node is checked. If the folder is the
        /// question root, return the node. If the node is a folder and is not the question root, return the 
        /// node that was passed in for the root. If the parent of the node is null at this point, then
        /// return the root node. If no additional checks pass, the recursive call is made until the root node is
        /// found.
        /// </summary>
        /// <param name="_rootNode"></param>
        /// <param name="_parent"></param>
        /// <returns></returns>
        public UltraTreeNode FindFirstFolderNode(UltraTreeNode _rootNode, UltraTreeNode _parent)
        {
            if (_parent != null)
            {
                DataRow dr = this.loadedItems.Rows.Find(_parent.Key);
                // A node stops the walk if its row is a folder or it has no parent. A non-root
                // node with no row is passed over.
                if ((dr != null && (QLibItemType)(short)dr["ItemType"] == QLibItemType.Folder) || _parent.Parent == null)
                {
                    // When the folder found lies under a different root than _rootNode, _rootNode
                    // is returned instead. With a choice list selected and _rootNode set to the
                    // question root, the question root comes back.
                    if (_rootNode == null) return _parent;
                    else if (TopNodeEquals(_parent, _rootNode)) return _parent;
                    else return _rootNode;
                }
                else
                {
                    return FindFirstFolderNode(_rootNode, _parent.Parent);
                }
            }
            else return _rootNode;
        }
        /// <summary>
        /// Gives the folder that should receive a new item of _itemType: the nearest folder above
        /// the selection under that type's root, otherwise the root itself. Null for types without
        /// a root node.
        /// </summary>
        public UltraTreeNode CurrentSelectedNode(QLibItemType _itemType)
        {
            UltraTreeNode selectedNode = null;

            if (this.ultraTree1.SelectedNodes.Count > 0)
            {
                selectedNode = this.ultraTree1.SelectedNodes[0];
                UltraTreeNode rootNode = GetRootNode(_itemType);
                return FindFirstFolderNode(rootNode, selectedNode);
            }
            else return GetRootNode(_itemType);
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Displays the selected item and notifies any listeners to this control. Raises the interface of
        /// ItemSelectionChanged should it exist.
        /// </summary>
        private void DisplaySelectedItem()
        {
            if (this.ultraTree1.SelectedNodes.Count > 0)
            {
                try
                {
                    UltraTreeNode selectedNode = this.ultraTree1.SelectedNodes[0];
                    DataRow dr = this.loadedItems.Rows.Find(selectedNode.Key);
                    QLibItemType itemType = (QLibItemType)(short)dr["ItemType"];
                    
                    // Folders and top-level nodes never load an item. lastSelectedItem and
                    // lastSelectedNode change only on this branch, so after a folder or root is
                    // selected they still refer to the previously selected item, and a
                    // double-click raises that item.
                    if (itemType != QLibItemType.Folder && (int)dr["ParentId"] != 0)
                    {
                        // Each item selection costs a service round trip. ItemId picks the item
                        // within its type, while node keys hold UniqueItemId.
                        this.lastSelectedItem = LoadItem((int)dr["ItemId"], itemType);
                        this.lastSelectedNode = selectedNode;
                        if (this.ItemSelectionChanged != null) this.ItemSelectionChanged(this.lastSelectedItem);
                        ChangeParentWindowMenuStrip(true);
                    }
                    else if (itemType == QLibItemType.Folder && this.ItemSelectionChanged != null)
                    {
                        // Folders are reported with a QLibItemFolder built from the row alone,
                        // without a service call. Top-level nodes raise no event.
                        this.ItemSelectionChanged(new QLibItemFolder((int)dr["UniqueItemId"], dr["Name"].ToString()));
                    }
                }
                catch (Exception x)
                {
                    // Load errors are shown only when hosted in a QLibBaseWindow; anywhere else
                    // they are swallowed.
                    if (this.ParentForm is QLibBaseWindow)
                    {
                        (this.ParentForm as QLibBaseWindow).ShowError(x.Message);
                    }
                }
            }
        }

        #endregion Private Functions

        #region Event Handlers

        private void ultraTree1_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// This event handler just gets passed back to the user control's listener that a double-click has happened
        /// </summary>
        private void ultraTree1_DoubleClick(object sender, EventArgs e)
        {
            // May pass null if no item has been loaded yet.
            if (this.ItemDoubleClick != null) this.ItemDoubleClick(this.lastSelectedItem);
        }
        private void ultraTree1_AfterSelect(object sender, SelectEventArgs e)
        {
            DisplaySelectedItem();
        }
        #endregion Event Handlers

        #region Public Utilitarian Functions

        /// <summary>
        /// Loads the item by ID and by type. Uses the functions in the library manager proxy which uses the
        /// QLibItemFactory to convert the dataset down to a list with the one (should only be one QLib item per
        /// function returned, ID is a unique key) item returned. This should throw an exception if there is
        /// not an item in that collection at position 0
        /// </summary>
        /// <param name="_id">Matches the item to the one in the database</param>
        /// <param name="_type">Used to only return a specific type of item</param>
        /// <returns></returns>
        public QLibItem LoadItem(int _id, QLibItemType _type)
        {
            List<QLibItem> retVal = null;
            DataSet ds = null;
            switch (_type)
            {
                case QLibItemType.Question:
                    ds = Proxy.GetQuestion(_id);
                    retVal = QLibItemFactory.Instance.QLibItemsFromDataSet(ds);
                    break;
                case QLibItemType.ChoiceList:
                    ds = Proxy.GetChoiceList(_id);
                    retVal = QLibItemFactory.Instance.QLibItemsFromDataSet(ds);
                    break;
                case QLibItemType.JavaScript:
                    // JavaScript and include files share GetFile and differ only in the second
                    // argument.
                    ds = Proxy.GetFile(_id, 1);
                    retVal = QLibItemFactory.Instance.QLibItemsFromDataSet(ds);
                    break;
                case QLibItemType.IncludeFile:
                    ds = Proxy.GetFile(_id, 2);
                    retVal = QLibItemFactory.Instance.QLibItemsFromDataSet(ds);
                    break;
            }
            // Exactly one parsed item is accepted; none or several throw.
            if (retVal.Count == 1)
            {
                retVal[0].AcceptChanges();
                return retVal[0];
            }
            else throw new Exception(ResourceProvider.GetString("QLib_ExceptionItemParser"));
        }
        
        private void ultraTree1_AfterLabelEdit(object sender, NodeEventArgs e)
        {
            string name = e.TreeNode.Text;
            // The edit is applied to the selected node, which is taken to be the node being
            // edited.
            UltraTreeNode editNode = SelectedNode;
            if (editNode != null)
            {
                int iKey = 0;
                if (int.TryParse(editNode.Key, out iKey))
                {
                    // When the edited node is the loaded item, the whole item is sent and the
                    // service's returned copy replaces the cache. Other nodes, such as folders,
                    // are renamed by key only.
                    if (this.lastSelectedItem != null && iKey == lastSelectedItem.UniqueKey)
                    {
                        lastSelectedItem.Name = name;
                        DataSet ds = Proxy.UpdateItem(lastSelectedItem.ToDataSet());
                        List<QLibItem> items = QLibItemFactory.Instance.QLibItemsFromDataSet(ds);
                        if (items.Count > 0)
                        {
                            // The service may store a different name than the one typed, so the
                            // label is reset to match it.
                            if (name != items[0].Name)
                            {
                                e.TreeNode.Text = items[0].Name;
                            }
                            this.lastSelectedItem = items[0];
                        }
                        // ItemUpdated is raised only on the full-update path, not after a plain
                        // rename.
                        if (this.ItemUpdated != null)
                            ItemUpdated(this.lastSelectedItem);
                    }
                    else
                    {
                        Proxy.RenameItem(iKey, name);
                    }
                }
            }
        }

        /// <summary>
        /// This function displays a popup dialog used to find the specified text in the QLib itemtree
        /// </summary>
        public void Search()
        {
            FindAndReplacePopup popup = new FindAndReplacePopup();
            popup.WindowDisplayMode = FindAndReplacePopup.WindowMode.FindOnly;
            popup.ShowDialog();
            // Closing the dialog with no text leaves the tree and its markers untouched.
            if (!String.IsNullOrEmpty(popup.TextToFind))
            {
                int iCounter = 0;
                foreach (UltraTreeNode node in this.ultraTree1.Nodes)
                {
                    // Both sides are lower-cased, which makes the match case-insensitive; the
                    // search text is lowered once here.
                    SearchForMatchRecursive(node, popup.TextToFind.ToLower(), ref iCounter);
                }
                if (iCounter > 0)
                    MessageBox.Show(String.Format(ResourceProvider.GetString("QLib_FoundMatchingItems"), iCounter), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    MessageBox.Show(ResourceProvider.GetString("QLib_NoMatchFound"), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void SearchForMatchRecursive(UltraTreeNode _node, String _textToFind, ref int _count)
        {
            // Children are visited first and every node is cleared, so markers from an earlier
            // search never linger.
            foreach (UltraTreeNode child in _node.Nodes)
            {
                SearchForMatchRecursive(child, _textToFind, ref _count);
            }
            _node.RightImages.Clear();
            if (_node.Text.ToLower().Contains(_textToFind) || Convert.ToString(_node.Tag).ToLower().Contains(_textToFind))
            {
                // Top-level nodes can match but are neither counted nor marked.
                if (_node.Parent != null)
                {
                    // Expands every ancestor and the match itself so the marker is visible.
                    ExpandParentRecurive(_node);
                    _node.RightImages.Add(Resources.arrow_left_blue);
                    _count++;
                }
            }
        }
        private void ExpandParentRecurive(UltraTreeNode _node)
        {
            if (_node.Parent != null)
                ExpandParentRecurive(_node.Parent);
            _node.Expanded = true;
        }
        #endregion Public Utilitiarian Functions

        #region Drag And Drop

        private void ultraTree1_SelectionDragStart(object sender, EventArgs e)
        {
            if (AllowDragDrop)
            {
                // The tree's live SelectedNodes collection is the drag payload; DragDrop clones it
                // before any node moves.
                this.ultraTree1.DoDragDrop(this.ultraTree1.SelectedNodes, DragDropEffects.Move);
            }
        }

        private void ultraTree1_DragDrop(object sender, DragEventArgs e)
        {
            UltraTreeNode droppedNode = null;

            // The target is the node the draw filter highlighted during DragOver, not one
            // recomputed from the drop point.
            UltraTreeNode dropNode = UltraTree_DropHightLight_DrawFilter.DropHightLightNode;
            SelectedNodesCollection nodes;
            nodes = e.Data.GetData(typeof(SelectedNodesCollection)) as SelectedNodesCollection;
            //make Copy...
            nodes = nodes.Clone() as SelectedNodesCollection;
            //sort, so we dont loose first node
            nodes.SortByPosition();

            //Ensure that we've dropped On the node (Not above or below, which would be between
            if (UltraTree_DropHightLight_DrawFilter.DropLinePosition == DropLinePositionEnum.OnNode)
            {
                for (int i = 0; i <= nodes.Count - 1; i++)
                {
                    droppedNode = nodes[i];
                    droppedNode.Reposition(dropNode.Nodes);
                    // Reads the parent after Reposition, so the key sent is that of the drop target.
                    Proxy.UpdateItemParent(int.Parse(droppedNode.Key), int.Parse(droppedNode.Parent.Key));
                }
            }
            UltraTree_DropHightLight_DrawFilter.ClearDropHighlight();
        }

        private void ultraTree1_DragOver(object sender, DragEventArgs e)
        {
            UltraTreeNode node;
            // DragEventArgs carries screen coordinates, but hit testing needs client coordinates.
            Point p = this.ultraTree1.PointToClient(new Point(e.X, e.Y));

            node = this.ultraTree1.GetNodeFromPoint(p);
            if (node == null)
            {
                e.Effect = DragDropEffects.None;
                UltraTree_DropHightLight_DrawFilter.ClearDropHighlight();
                return;
            }

            //This gets the root node (parent of the node currently being hovered by the mouse)
            foreach (UltraTreeNode selNode in (e.Data.GetData(typeof(SelectedNodesCollection)) as SelectedNodesCollection))
            {
                // This is the hovered node's own type, not its parent's. Find relies on the
                // primary key set in LoadData and throws if the node has no row.
                QLibItemType dropNodeParentType = (QLibItemType)(short)this.loadedItems.Rows.Find(node.Key)["ItemType"];
                UltraTreeNode topNodeParent = TopNodeParent(selNode);
                // A drop is refused unless the hovered node shares a root with every dragged node.
                // A non-folder target is accepted only when it is that root itself, and a folder
                // target must lie under it. So dragging a question onto a folder under the choice
                // lists root, or onto another question, is refused.
                if ((dropNodeParentType != QLibItemType.Folder && topNodeParent != node) ||
                    (dropNodeParentType == QLibItemType.Folder && !TopNodeEquals(node, topNodeParent)))
                {
                    e.Effect = DragDropEffects.None;
                    UltraTree_DropHightLight_DrawFilter.ClearDropHighlight();
                    return;
                }
            }
            
            UltraTree_DropHightLight_DrawFilter.SetDropHighlightNode(node, p);
            e.Effect = DragDropEffects.Move;
        }

        private void ultraTree1_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                UltraTree_DropHightLight_DrawFilter.ClearDropHighlight();
            }
        }
        private void UltraTree_DropHightLight_DrawFilter_Invalidate(object sender, EventArgs e)
        {
            this.ultraTree1.Invalidate();
        }

        private void UltraTree_DropHightLight_DrawFilter_QueryStateAllowedForNode(object sender, UltraTree_DropHightLight_DrawFilter_Class.QueryStateAllowedForNodeEventArgs e)
        {
            // Only on-node drops are offered, so between-node lines never appear and the OnNode
            // check in DragDrop is met.
            e.StatesAllowed = (UltraTree_Drag_and_Drop_CS.DropLinePositionEnum.OnNode);
        }

        private void ultraTree1_DragLeave(object sender, EventArgs e)
        {
            UltraTree_DropHightLight_DrawFilter.ClearDropHighlight();
        }

        #endregion Drag And Drop

        #region Context Menus

        /// <summary>
        /// Prior to display, the context menu is changed depending on the type of node right clicked
        /// </summary>
        private void ultraTree1_MouseUp(object sender, MouseEventArgs e)
        {
            // Runs for both mouse buttons. The node under the cursor is selected first, so the
            // menus reflect it.
            UltraTreeNode tree_SelectedNode = this.ultraTree1.GetNodeFromPoint(e.X, e.Y);
            if (tree_SelectedNode != null)
            {
                tree_SelectedNode.Selected = true;
                // True for every node below a top-level node, folders and items alike. False only
                // for the top-level type nodes, whose ParentId is 0.
                bool isFolder = ((int)this.loadedItems.Rows.Find(tree_SelectedNode.Key)["ParentId"]) != 0;
                if (e.Button == MouseButtons.Right && this.ultraTree1.ContextMenuStrip != null)
                {
                    // The indices assume the host's menu order. Entries 1 to 3 are hidden on
                    // top-level nodes.
                    this.ultraTree1.ContextMenuStrip.Items[1].Visible = isFolder;
                    this.ultraTree1.ContextMenuStrip.Items[2].Visible = isFolder;
                    this.ultraTree1.ContextMenuStrip.Items[3].Visible = isFolder;
                    // Reads the item cached by the last item selection, so it follows what
                    // DisplaySelectedItem last loaded.
                    this.ultraTree1.ContextMenuStrip.Items[4].Visible = (lastSelectedItem != null && lastSelectedItem.GetQItemType() == QLibItemType.IncludeFile);
                    this.ultraTree1.ContextMenuStrip.Show();
                }
                ChangeParentWindowMenuStrip(isFolder);
            }
            else if (this.ultraTree1.ContextMenuStrip != null)
            {
                this.ultraTree1.ContextMenuStrip.Close();
            }
        }
        /// <summary>
        /// Used to enable and disable the edit capabilities on the mainmenustrip (Cut, Copy, Paste, Delete)
        /// for the parent window
        /// </summary>
        /// <param name="_displayEditableOptions"></param>
        private void ChangeParentWindowMenuStrip(bool _displayEditableOptions)
        {
            if (this.parentWindowMenuStrip != null)
            {
                // Assumes the host's second menu item is the Edit menu and that its first three
                // entries are the editing commands.
                ToolStripMenuItem editMenuItem = this.parentWindowMenuStrip.Items[1] as ToolStripMenuItem;
                editMenuItem.DropDownItems[0].Visible = _displayEditableOptions;
                editMenuItem.DropDownItems[1].Visible = _displayEditableOptions;
                editMenuItem.DropDownItems[2].Visible = _displayEditableOptions;
            }
        }

        #endregion Context Menus

        /// <summary>
        /// Selects the root node on the form
        /// </summary>
        public void SelectRootNode()
        {
            // This is the first top-level node in load order.
            if (this.ultraTree1.Nodes.Count > 0)
            {
                this.ultraTree1.Nodes[0].Selected = true;
            }
        }
        /// <summary>
        /// Gets the QItemType(parent) of a QLibItemFolder
        /// </summary>
        public QLibItemType GetFolderParentType(QLibItem _folder)
        {
            // Walks up through ParentId until a top-level row and returns that row's type. Folder
            // 12 under folder 7 under the top-level Question row 3 yields Question. A missing row
            // in the chain throws.
            DataRow row = this.loadedItems.Rows.Find(_folder.ID);
            while((int)row["ParentId"] != 0)
            {
                row = this.loadedItems.Rows.Find(row["ParentId"]);
            }
            return (QLibItemType)(short)row["ItemType"];
        }
    }
}
