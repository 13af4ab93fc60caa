namespace Torrira.WebService.DataManager.Client.QLib
{
    partial class QLibItemSelector
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panel_Details;
        private System.Windows.Forms.Button button_Import;
        private System.Windows.Forms.TextBox textBox_Name;
        private System.Windows.Forms.TextBox textBox_Description;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_Close;
        private System.Windows.Forms.Button button_Search;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel_Search;
        private System.Windows.Forms.Panel panel_CompactInterface;
        private System.Windows.Forms.Button button_Close2;
        private System.Windows.Forms.Button button_Select;
        private ItemTreeView itemTreeView1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QLibItemSelector));
            this.panel_Details = new System.Windows.Forms.Panel();
            this.button_Close = new System.Windows.Forms.Button();
            this.button_Import = new System.Windows.Forms.Button();
            this.textBox_Name = new System.Windows.Forms.TextBox();
            this.textBox_Description = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button_Search = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.itemTreeView1 = new Torrira.WebService.DataManager.Client.QLib.ItemTreeView();
            this.panel_CompactInterface = new System.Windows.Forms.Panel();
            this.button_Close2 = new System.Windows.Forms.Button();
            this.button_Select = new System.Windows.Forms.Button();
            this.panel_Search = new System.Windows.Forms.Panel();
            this.panel_Details.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel_CompactInterface.SuspendLayout();
            this.panel_Search.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Details
            // 
            this.panel_Details.Controls.Add(this.button_Close);
            this.panel_Details.Controls.Add(this.button_Import);
            this.panel_Details.Controls.Add(this.textBox_Name);
            this.panel_Details.Controls.Add(this.textBox_Description);
            this.panel_Details.Controls.Add(this.label2);
            this.panel_Details.Controls.Add(this.label1);
            resources.ApplyResources(this.panel_Details, "panel_Details");
            this.panel_Details.Name = "panel_Details";
            // 
            // button_Close
            // 
            resources.ApplyResources(this.button_Close, "button_Close");
            this.button_Close.Name = "button_Close";
            this.button_Close.UseVisualStyleBackColor = true;
            this.button_Close.Click += new System.EventHandler(this.button_Close_Click);
            // 
            // button_Import
            // 
            resources.ApplyResources(this.button_Import, "button_Import");
            this.button_Import.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.importInQuestionnaire;
            this.button_Import.Name = "button_Import";
            this.button_Import.UseVisualStyleBackColor = true;
            this.button_Import.Click += new System.EventHandler(this.button_Import_Click);
            // 
            // textBox_Name
            // 
            resources.ApplyResources(this.textBox_Name, "textBox_Name");
            this.textBox_Name.Name = "textBox_Name";
            this.textBox_Name.ReadOnly = true;
            // 
            // textBox_Description
            // 
            resources.ApplyResources(this.textBox_Description, "textBox_Description");
            this.textBox_Description.Name = "textBox_Description";
            this.textBox_Description.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button_Search
            // 
            this.button_Search.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.find;
            resources.ApplyResources(this.button_Search, "button_Search");
            this.button_Search.Name = "button_Search";
            this.button_Search.UseVisualStyleBackColor = true;
            this.button_Search.Click += new System.EventHandler(this.button_Search_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.itemTreeView1);
            this.panel2.Controls.Add(this.panel_CompactInterface);
            this.panel2.Controls.Add(this.panel_Search);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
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
            this.itemTreeView1.Load += new System.EventHandler(this.itemTreeView1_Load);
            // 
            // panel_CompactInterface
            // 
            this.panel_CompactInterface.Controls.Add(this.button_Close2);
            this.panel_CompactInterface.Controls.Add(this.button_Select);
            resources.ApplyResources(this.panel_CompactInterface, "panel_CompactInterface");
            this.panel_CompactInterface.Name = "panel_CompactInterface";
            // 
            // button_Close2
            // 
            resources.ApplyResources(this.button_Close2, "button_Close2");
            this.button_Close2.Name = "button_Close2";
            this.button_Close2.UseVisualStyleBackColor = true;
            this.button_Close2.Click += new System.EventHandler(this.button_Close_Click);
            // 
            // button_Select
            // 
            resources.ApplyResources(this.button_Select, "button_Select");
            this.button_Select.Name = "button_Select";
            this.button_Select.UseVisualStyleBackColor = true;
            this.button_Select.Click += new System.EventHandler(this.button_Import_Click);
            // 
            // panel_Search
            // 
            this.panel_Search.Controls.Add(this.button_Search);
            resources.ApplyResources(this.panel_Search, "panel_Search");
            this.panel_Search.Name = "panel_Search";
            // 
            // QLibItemSelector
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel_Details);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QLibItemSelector";
            this.Load += new System.EventHandler(this.QLibItemSelector_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QLibItemSelector_FormClosing);
            this.Controls.SetChildIndex(this.panel2, 0);
            this.Controls.SetChildIndex(this.panel_Details, 0);
            this.panel_Details.ResumeLayout(false);
            this.panel_Details.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel_CompactInterface.ResumeLayout(false);
            this.panel_Search.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
