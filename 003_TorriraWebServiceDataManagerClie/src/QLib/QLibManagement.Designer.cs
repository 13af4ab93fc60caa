namespace Torrira.WebService.DataManager.Client.QLib
{
    partial class QLibManagement
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QLibManagement));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.itemTreeView1 = new ItemTreeView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_NewQuestion = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_NewChoiceList = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_NewJavascript = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_NewIncludeFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_NewFolder = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Rename = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Delete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Search = new System.Windows.Forms.ToolStripButton();
            this.groupBox_Controls = new System.Windows.Forms.GroupBox();
            this.fileControl = new FileControl();
            this.questionCtrl = new QuestionCtrl();
            this.choicesCtrl = new Torrira.WebService.DataManager.Client.QuestionnaireLibrary.ChoicesCtrl();
            this.groupBox_Edit = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_Edit = new System.Windows.Forms.Button();
            this.textBox_ItemName = new System.Windows.Forms.TextBox();
            this.comboBox_Language = new System.Windows.Forms.ComboBox();
            this.label_Language = new System.Windows.Forms.Label();
            this.groupBox_Save = new System.Windows.Forms.GroupBox();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_Save = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_New = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_NewQuestion = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_NewChoiceList = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_NewJavascriptFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_NewIncludeFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_NewFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItem_Quit = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Rename = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItem_Find = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip_ItemTree = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_NewItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_TreeNewQuestion = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_TreeNewChoiceList = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_TreeNewJavascript = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_TreeNewInclude = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_TreeNewFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_TreeRename = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItem_TreeDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_PublishIntoQuestionnaire = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.groupBox_Controls.SuspendLayout();
            this.groupBox_Edit.SuspendLayout();
            this.groupBox_Save.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.contextMenuStrip_ItemTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.itemTreeView1);
            this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox_Controls);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox_Edit);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox_Save);
            // 
            // itemTreeView1
            // 
            this.itemTreeView1.AllowDragDrop = true;
            resources.ApplyResources(this.itemTreeView1, "itemTreeView1");
            this.itemTreeView1.GroupOnly = false;
            this.itemTreeView1.LastSelectedNode = null;
            this.itemTreeView1.Name = "itemTreeView1";
            this.itemTreeView1.ParentWindowMenuStrip = null;
            this.itemTreeView1.Proxy = null;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_NewQuestion,
            this.toolStripButton_NewChoiceList,
            this.toolStripButton_NewJavascript,
            this.toolStripButton_NewIncludeFile,
            this.toolStripButton_NewFolder,
            this.toolStripSeparator1,
            this.toolStripButton_Rename,
            this.toolStripButton_Delete,
            this.toolStripSeparator2,
            this.toolStripButton_Search});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButton_NewQuestion
            // 
            this.toolStripButton_NewQuestion.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_NewQuestion.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.QLibQuestion;
            resources.ApplyResources(this.toolStripButton_NewQuestion, "toolStripButton_NewQuestion");
            this.toolStripButton_NewQuestion.Name = "toolStripButton_NewQuestion";
            this.toolStripButton_NewQuestion.Click += new System.EventHandler(this.toolStripButton_NewQuestion_Click);
            // 
            // toolStripButton_NewChoiceList
            // 
            this.toolStripButton_NewChoiceList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_NewChoiceList.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.QLibChoiceList;
            resources.ApplyResources(this.toolStripButton_NewChoiceList, "toolStripButton_NewChoiceList");
            this.toolStripButton_NewChoiceList.Name = "toolStripButton_NewChoiceList";
            this.toolStripButton_NewChoiceList.Click += new System.EventHandler(this.toolStripButton_NewChoiceList_Click);
            // 
            // toolStripButton_NewJavascript
            // 
            this.toolStripButton_NewJavascript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_NewJavascript.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.QLibJavascript;
            resources.ApplyResources(this.toolStripButton_NewJavascript, "toolStripButton_NewJavascript");
            this.toolStripButton_NewJavascript.Name = "toolStripButton_NewJavascript";
            this.toolStripButton_NewJavascript.Click += new System.EventHandler(this.toolStripButton_NewJavascript_Click);
            // 
            // toolStripButton_NewIncludeFile
            // 
            this.toolStripButton_NewIncludeFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_NewIncludeFile.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.QLibInclude;
            resources.ApplyResources(this.toolStripButton_NewIncludeFile, "toolStripButton_NewIncludeFile");
            this.toolStripButton_NewIncludeFile.Name = "toolStripButton_NewIncludeFile";
            this.toolStripButton_NewIncludeFile.Click += new System.EventHandler(this.toolStripButton_NewIncludeFile_Click);
            // 
            // toolStripButton_NewFolder
            // 
            this.toolStripButton_NewFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_NewFolder.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.QLibFolder;
            resources.ApplyResources(this.toolStripButton_NewFolder, "toolStripButton_NewFolder");
            this.toolStripButton_NewFolder.Name = "toolStripButton_NewFolder";
            this.toolStripButton_NewFolder.Click += new System.EventHandler(this.toolStripButton_NewFolder_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton_Rename
            // 
            this.toolStripButton_Rename.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_Rename, "toolStripButton_Rename");
            this.toolStripButton_Rename.Name = "toolStripButton_Rename";
            this.toolStripButton_Rename.Click += new System.EventHandler(this.toolStripButton_Rename_Click);
            // 
            // toolStripButton_Delete
            // 
            this.toolStripButton_Delete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_Delete, "toolStripButton_Delete");
            this.toolStripButton_Delete.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.delete;
            this.toolStripButton_Delete.Name = "toolStripButton_Delete";
            this.toolStripButton_Delete.Click += new System.EventHandler(this.toolStripButton_Delete_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButton_Search
            // 
            this.toolStripButton_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Search.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.find;
            resources.ApplyResources(this.toolStripButton_Search, "toolStripButton_Search");
            this.toolStripButton_Search.Name = "toolStripButton_Search";
            this.toolStripButton_Search.Click += new System.EventHandler(this.toolStripButton_Search_Click);
            // 
            // groupBox_Controls
            // 
            this.groupBox_Controls.Controls.Add(this.fileControl);
            this.groupBox_Controls.Controls.Add(this.questionCtrl);
            this.groupBox_Controls.Controls.Add(this.choicesCtrl);
            resources.ApplyResources(this.groupBox_Controls, "groupBox_Controls");
            this.groupBox_Controls.Name = "groupBox_Controls";
            this.groupBox_Controls.TabStop = false;
            // 
            // fileControl
            // 
            resources.ApplyResources(this.fileControl, "fileControl");
            this.fileControl.EditMode = false;
            this.fileControl.Name = "fileControl";
            // 
            // questionCtrl
            // 
            resources.ApplyResources(this.questionCtrl, "questionCtrl");
            this.questionCtrl.EditMode = false;
            this.questionCtrl.Name = "questionCtrl";
            // 
            // choicesCtrl
            // 
            resources.ApplyResources(this.choicesCtrl, "choicesCtrl");
            this.choicesCtrl.EditMode = false;
            this.choicesCtrl.Name = "choicesCtrl";
            // 
            // groupBox_Edit
            // 
            this.groupBox_Edit.Controls.Add(this.label1);
            this.groupBox_Edit.Controls.Add(this.button_Edit);
            this.groupBox_Edit.Controls.Add(this.textBox_ItemName);
            this.groupBox_Edit.Controls.Add(this.comboBox_Language);
            this.groupBox_Edit.Controls.Add(this.label_Language);
            resources.ApplyResources(this.groupBox_Edit, "groupBox_Edit");
            this.groupBox_Edit.Name = "groupBox_Edit";
            this.groupBox_Edit.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button_Edit
            // 
            resources.ApplyResources(this.button_Edit, "button_Edit");
            this.button_Edit.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.edit;
            this.button_Edit.Name = "button_Edit";
            this.button_Edit.UseVisualStyleBackColor = true;
            this.button_Edit.Click += new System.EventHandler(this.button_Edit_Click);
            // 
            // textBox_ItemName
            // 
            resources.ApplyResources(this.textBox_ItemName, "textBox_ItemName");
            this.textBox_ItemName.Name = "textBox_ItemName";
            // 
            // comboBox_Language
            // 
            this.comboBox_Language.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_Language, "comboBox_Language");
            this.comboBox_Language.Name = "comboBox_Language";
            // 
            // label_Language
            // 
            resources.ApplyResources(this.label_Language, "label_Language");
            this.label_Language.Name = "label_Language";
            // 
            // groupBox_Save
            // 
            this.groupBox_Save.Controls.Add(this.button_Cancel);
            this.groupBox_Save.Controls.Add(this.button_Save);
            resources.ApplyResources(this.groupBox_Save, "groupBox_Save");
            this.groupBox_Save.Name = "groupBox_Save";
            this.groupBox_Save.TabStop = false;
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_Save
            // 
            resources.ApplyResources(this.button_Save, "button_Save");
            this.button_Save.Name = "button_Save";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem});
            this.menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_New,
            this.toolStripSeparator4,
            this.ToolStripMenuItem_Quit});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // ToolStripMenuItem_New
            // 
            this.ToolStripMenuItem_New.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_NewQuestion,
            this.ToolStripMenuItem_NewChoiceList,
            this.ToolStripMenuItem_NewJavascriptFile,
            this.ToolStripMenuItem_NewIncludeFile,
            this.ToolStripMenuItem_NewFolder});
            this.ToolStripMenuItem_New.Name = "ToolStripMenuItem_New";
            resources.ApplyResources(this.ToolStripMenuItem_New, "ToolStripMenuItem_New");
            // 
            // ToolStripMenuItem_NewQuestion
            // 
            this.ToolStripMenuItem_NewQuestion.Name = "ToolStripMenuItem_NewQuestion";
            resources.ApplyResources(this.ToolStripMenuItem_NewQuestion, "ToolStripMenuItem_NewQuestion");
            this.ToolStripMenuItem_NewQuestion.Click += new System.EventHandler(this.ToolStripMenuItem_NewQuestion_Click);
            // 
            // ToolStripMenuItem_NewChoiceList
            // 
            this.ToolStripMenuItem_NewChoiceList.Name = "ToolStripMenuItem_NewChoiceList";
            resources.ApplyResources(this.ToolStripMenuItem_NewChoiceList, "ToolStripMenuItem_NewChoiceList");
            this.ToolStripMenuItem_NewChoiceList.Click += new System.EventHandler(this.ToolStripMenuItem_NewChoiceList_Click);
            // 
            // ToolStripMenuItem_NewJavascriptFile
            // 
            this.ToolStripMenuItem_NewJavascriptFile.Name = "ToolStripMenuItem_NewJavascriptFile";
            resources.ApplyResources(this.ToolStripMenuItem_NewJavascriptFile, "ToolStripMenuItem_NewJavascriptFile");
            this.ToolStripMenuItem_NewJavascriptFile.Click += new System.EventHandler(this.ToolStripMenuItem_NewJavascriptFile_Click);
            // 
            // ToolStripMenuItem_NewIncludeFile
            // 
            this.ToolStripMenuItem_NewIncludeFile.Name = "ToolStripMenuItem_NewIncludeFile";
            resources.ApplyResources(this.ToolStripMenuItem_NewIncludeFile, "ToolStripMenuItem_NewIncludeFile");
            this.ToolStripMenuItem_NewIncludeFile.Click += new System.EventHandler(this.ToolStripMenuItem_NewIncludeFile_Click);
            // 
            // ToolStripMenuItem_NewFolder
            // 
            this.ToolStripMenuItem_NewFolder.Name = "ToolStripMenuItem_NewFolder";
            resources.ApplyResources(this.ToolStripMenuItem_NewFolder, "ToolStripMenuItem_NewFolder");
            this.ToolStripMenuItem_NewFolder.Click += new System.EventHandler(this.ToolStripMenuItem_NewFolder_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // ToolStripMenuItem_Quit
            // 
            this.ToolStripMenuItem_Quit.Name = "ToolStripMenuItem_Quit";
            resources.ApplyResources(this.ToolStripMenuItem_Quit, "ToolStripMenuItem_Quit");
            this.ToolStripMenuItem_Quit.Click += new System.EventHandler(this.ToolStripMenuItem_Quit_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_Rename,
            this.toolStripMenuItem_Delete,
            this.toolStripSeparator3,
            this.ToolStripMenuItem_Find});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
            // 
            // ToolStripMenuItem_Rename
            // 
            resources.ApplyResources(this.ToolStripMenuItem_Rename, "ToolStripMenuItem_Rename");
            this.ToolStripMenuItem_Rename.Name = "ToolStripMenuItem_Rename";
            this.ToolStripMenuItem_Rename.Click += new System.EventHandler(this.ToolStripMenuItem_Rename_Click);
            // 
            // toolStripMenuItem_Delete
            // 
            resources.ApplyResources(this.toolStripMenuItem_Delete, "toolStripMenuItem_Delete");
            this.toolStripMenuItem_Delete.Name = "toolStripMenuItem_Delete";
            this.toolStripMenuItem_Delete.Click += new System.EventHandler(this.toolStripMenuItem_Delete_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // ToolStripMenuItem_Find
            // 
            this.ToolStripMenuItem_Find.Name = "ToolStripMenuItem_Find";
            resources.ApplyResources(this.ToolStripMenuItem_Find, "ToolStripMenuItem_Find");
            this.ToolStripMenuItem_Find.Click += new System.EventHandler(this.ToolStripMenuItem_Find_Click);
            // 
            // contextMenuStrip_ItemTree
            // 
            this.contextMenuStrip_ItemTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_NewItem,
            this.toolStripMenuItem_TreeRename,
            this.toolStripSeparator5,
            this.ToolStripMenuItem_TreeDelete,
            this.ToolStripMenuItem_PublishIntoQuestionnaire});
            this.contextMenuStrip_ItemTree.Name = "contextMenuStrip_ItemTree";
            resources.ApplyResources(this.contextMenuStrip_ItemTree, "contextMenuStrip_ItemTree");
            // 
            // toolStripMenuItem_NewItem
            // 
            this.toolStripMenuItem_NewItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_TreeNewQuestion,
            this.ToolStripMenuItem_TreeNewChoiceList,
            this.ToolStripMenuItem_TreeNewJavascript,
            this.ToolStripMenuItem_TreeNewInclude,
            this.ToolStripMenuItem_TreeNewFolder});
            this.toolStripMenuItem_NewItem.Name = "toolStripMenuItem_NewItem";
            resources.ApplyResources(this.toolStripMenuItem_NewItem, "toolStripMenuItem_NewItem");
            // 
            // ToolStripMenuItem_TreeNewQuestion
            // 
            this.ToolStripMenuItem_TreeNewQuestion.Name = "ToolStripMenuItem_TreeNewQuestion";
            resources.ApplyResources(this.ToolStripMenuItem_TreeNewQuestion, "ToolStripMenuItem_TreeNewQuestion");
            this.ToolStripMenuItem_TreeNewQuestion.Click += new System.EventHandler(this.toolStripButton_NewQuestion_Click);
            // 
            // ToolStripMenuItem_TreeNewChoiceList
            // 
            this.ToolStripMenuItem_TreeNewChoiceList.Name = "ToolStripMenuItem_TreeNewChoiceList";
            resources.ApplyResources(this.ToolStripMenuItem_TreeNewChoiceList, "ToolStripMenuItem_TreeNewChoiceList");
            this.ToolStripMenuItem_TreeNewChoiceList.Click += new System.EventHandler(this.toolStripButton_NewChoiceList_Click);
            // 
            // ToolStripMenuItem_TreeNewJavascript
            // 
            this.ToolStripMenuItem_TreeNewJavascript.Name = "ToolStripMenuItem_TreeNewJavascript";
            resources.ApplyResources(this.ToolStripMenuItem_TreeNewJavascript, "ToolStripMenuItem_TreeNewJavascript");
            this.ToolStripMenuItem_TreeNewJavascript.Click += new System.EventHandler(this.toolStripButton_NewJavascript_Click);
            // 
            // ToolStripMenuItem_TreeNewInclude
            // 
            this.ToolStripMenuItem_TreeNewInclude.Name = "ToolStripMenuItem_TreeNewInclude";
            resources.ApplyResources(this.ToolStripMenuItem_TreeNewInclude, "ToolStripMenuItem_TreeNewInclude");
            this.ToolStripMenuItem_TreeNewInclude.Click += new System.EventHandler(this.toolStripButton_NewIncludeFile_Click);
            // 
            // ToolStripMenuItem_TreeNewFolder
            // 
            this.ToolStripMenuItem_TreeNewFolder.Name = "ToolStripMenuItem_TreeNewFolder";
            resources.ApplyResources(this.ToolStripMenuItem_TreeNewFolder, "ToolStripMenuItem_TreeNewFolder");
            this.ToolStripMenuItem_TreeNewFolder.Click += new System.EventHandler(this.toolStripButton_NewFolder_Click);
            // 
            // toolStripMenuItem_TreeRename
            // 
            resources.ApplyResources(this.toolStripMenuItem_TreeRename, "toolStripMenuItem_TreeRename");
            this.toolStripMenuItem_TreeRename.Name = "toolStripMenuItem_TreeRename";
            this.toolStripMenuItem_TreeRename.Click += new System.EventHandler(this.toolStripButton_Rename_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // ToolStripMenuItem_TreeDelete
            // 
            resources.ApplyResources(this.ToolStripMenuItem_TreeDelete, "ToolStripMenuItem_TreeDelete");
            this.ToolStripMenuItem_TreeDelete.Name = "ToolStripMenuItem_TreeDelete";
            this.ToolStripMenuItem_TreeDelete.Click += new System.EventHandler(this.toolStripButton_Delete_Click);
            // 
            // ToolStripMenuItem_PublishIntoQuestionnaire
            // 
            this.ToolStripMenuItem_PublishIntoQuestionnaire.Name = "ToolStripMenuItem_PublishIntoQuestionnaire";
            resources.ApplyResources(this.ToolStripMenuItem_PublishIntoQuestionnaire, "ToolStripMenuItem_PublishIntoQuestionnaire");
            this.ToolStripMenuItem_PublishIntoQuestionnaire.Click += new System.EventHandler(this.ToolStripMenuItem_PublishIntoQuestionnaire_Click);
            // 
            // QLibManagement
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Name = "QLibManagement";
            this.Load += new System.EventHandler(this.QLibManagement_Load);
            this.Controls.SetChildIndex(this.menuStrip1, 0);
            this.Controls.SetChildIndex(this.statusStrip1, 0);
            this.Controls.SetChildIndex(this.splitContainer1, 0);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.groupBox_Controls.ResumeLayout(false);
            this.groupBox_Edit.ResumeLayout(false);
            this.groupBox_Edit.PerformLayout();
            this.groupBox_Save.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.contextMenuStrip_ItemTree.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Quit;
        private System.Windows.Forms.GroupBox groupBox_Save;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.GroupBox groupBox_Edit;
        private System.Windows.Forms.ComboBox comboBox_Language;
        private System.Windows.Forms.Label label_Language;
        private System.Windows.Forms.TextBox textBox_ItemName;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox_Controls;
        private QuestionCtrl questionCtrl;
        private Torrira.WebService.DataManager.Client.QuestionnaireLibrary.ChoicesCtrl choicesCtrl;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton_NewQuestion;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_Edit;
        private System.Windows.Forms.ToolStripButton toolStripButton_NewChoiceList;
        private System.Windows.Forms.ToolStripButton toolStripButton_NewJavascript;
        private System.Windows.Forms.ToolStripButton toolStripButton_NewIncludeFile;
        private System.Windows.Forms.ToolStripButton toolStripButton_NewFolder;
        private FileControl fileControl;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton_Delete;
        private System.Windows.Forms.ToolStripButton toolStripButton_Rename;
        private ItemTreeView itemTreeView1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButton_Search;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Rename;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Delete;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_New;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_NewQuestion;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_NewChoiceList;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_NewJavascriptFile;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_NewIncludeFile;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Find;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_ItemTree;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_NewItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_TreeRename;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_NewFolder;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_TreeNewQuestion;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_TreeNewChoiceList;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_TreeNewJavascript;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_TreeNewInclude;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_TreeNewFolder;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_TreeDelete;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_PublishIntoQuestionnaire;
    }
}
