namespace Torrira.WebService.DataManager.Client
{
    partial class AppearanceSchemeManagementForm
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppearanceSchemeManagementForm));
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonSaveAs = new System.Windows.Forms.Button();
            this.listViewSchemeList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelConnectionStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripSplitButtonCancel = new System.Windows.Forms.ToolStripDropDownButton();
            this.labelProgress = new System.Windows.Forms.ToolStripStatusLabel();
            this.saveFileDialogSCH = new System.Windows.Forms.SaveFileDialog();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.AccessibleDescription = null;
            this.buttonClose.AccessibleName = null;
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.BackgroundImage = null;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Font = null;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // buttonSaveAs
            // 
            this.buttonSaveAs.AccessibleDescription = null;
            this.buttonSaveAs.AccessibleName = null;
            resources.ApplyResources(this.buttonSaveAs, "buttonSaveAs");
            this.buttonSaveAs.BackgroundImage = null;
            this.buttonSaveAs.Font = null;
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.UseVisualStyleBackColor = true;
            this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // listViewSchemeList
            // 
            this.listViewSchemeList.AccessibleDescription = null;
            this.listViewSchemeList.AccessibleName = null;
            resources.ApplyResources(this.listViewSchemeList, "listViewSchemeList");
            this.listViewSchemeList.BackgroundImage = null;
            this.listViewSchemeList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewSchemeList.Font = null;
            this.listViewSchemeList.FullRowSelect = true;
            this.listViewSchemeList.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("listViewSchemeList.Items")))});
            this.listViewSchemeList.Name = "listViewSchemeList";
            this.listViewSchemeList.UseCompatibleStateImageBehavior = false;
            this.listViewSchemeList.View = System.Windows.Forms.View.Details;
            this.listViewSchemeList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewSchemeList_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // statusStrip1
            // 
            this.statusStrip1.AccessibleDescription = null;
            this.statusStrip1.AccessibleName = null;
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.BackgroundImage = null;
            this.statusStrip1.Font = null;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelConnectionStatus,
            this.toolStripStatusLabel1,
            this.toolStripProgressBar1,
            this.toolStripSplitButtonCancel,
            this.labelProgress});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabelConnectionStatus
            // 
            this.toolStripStatusLabelConnectionStatus.AccessibleDescription = null;
            this.toolStripStatusLabelConnectionStatus.AccessibleName = null;
            resources.ApplyResources(this.toolStripStatusLabelConnectionStatus, "toolStripStatusLabelConnectionStatus");
            this.toolStripStatusLabelConnectionStatus.BackgroundImage = null;
            this.toolStripStatusLabelConnectionStatus.Name = "toolStripStatusLabelConnectionStatus";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.AccessibleDescription = null;
            this.toolStripStatusLabel1.AccessibleName = null;
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.BackgroundImage = null;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.AccessibleDescription = null;
            this.toolStripProgressBar1.AccessibleName = null;
            resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            // 
            // toolStripSplitButtonCancel
            // 
            this.toolStripSplitButtonCancel.AccessibleDescription = null;
            this.toolStripSplitButtonCancel.AccessibleName = null;
            resources.ApplyResources(this.toolStripSplitButtonCancel, "toolStripSplitButtonCancel");
            this.toolStripSplitButtonCancel.BackgroundImage = null;
            this.toolStripSplitButtonCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripSplitButtonCancel.Name = "toolStripSplitButtonCancel";
            this.toolStripSplitButtonCancel.ShowDropDownArrow = false;
            // 
            // labelProgress
            // 
            this.labelProgress.AccessibleDescription = null;
            this.labelProgress.AccessibleName = null;
            resources.ApplyResources(this.labelProgress, "labelProgress");
            this.labelProgress.BackgroundImage = null;
            this.labelProgress.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.labelProgress.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Overflow = System.Windows.Forms.ToolStripItemOverflow.Always;
            this.labelProgress.Spring = true;
            // 
            // saveFileDialogSCH
            // 
            this.saveFileDialogSCH.DefaultExt = "que";
            resources.ApplyResources(this.saveFileDialogSCH, "saveFileDialogSCH");
            // 
            // AppearanceSchemeManagementForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.listViewSchemeList);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSaveAs);
            this.Font = null;
            this.Icon = null;
            this.Name = "AppearanceSchemeManagementForm";
            this.Load += new System.EventHandler(this.AppearanceSchemeManagement_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AppearanceSchemeManagement_FormClosing);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonSaveAs;
        private System.Windows.Forms.ListView listViewSchemeList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelConnectionStatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripSplitButtonCancel;
        private System.Windows.Forms.ToolStripStatusLabel labelProgress;
        private System.Windows.Forms.SaveFileDialog saveFileDialogSCH;
    }
}
