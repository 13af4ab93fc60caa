namespace Torrira.WebService.DataManager.Client.QLib
{
    partial class QuestionnaireTree
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuestionnaireTree));
            this.panel1 = new System.Windows.Forms.Panel();
            this.button_Close = new System.Windows.Forms.Button();
            this.button_Select = new System.Windows.Forms.Button();
            this.ultraTreeGroups = new Infragistics.Win.UltraWinTree.UltraTree();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTreeGroups)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button_Close);
            this.panel1.Controls.Add(this.button_Select);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // button_Close
            // 
            resources.ApplyResources(this.button_Close, "button_Close");
            this.button_Close.Name = "button_Close";
            this.button_Close.UseVisualStyleBackColor = true;
            this.button_Close.Click += new System.EventHandler(this.button_Close_Click);
            // 
            // button_Select
            // 
            resources.ApplyResources(this.button_Select, "button_Select");
            this.button_Select.Name = "button_Select";
            this.button_Select.UseVisualStyleBackColor = true;
            this.button_Select.Click += new System.EventHandler(this.button_Select_Click);
            // 
            // ultraTreeGroups
            // 
            this.ultraTreeGroups.AllowDrop = true;
            resources.ApplyResources(this.ultraTreeGroups, "ultraTreeGroups");
            this.ultraTreeGroups.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ultraTreeGroups.Name = "ultraTreeGroups";
            this.ultraTreeGroups.NodeConnectorColor = System.Drawing.SystemColors.ControlDark;
            this.ultraTreeGroups.ViewStyle = Infragistics.Win.UltraWinTree.ViewStyle.Standard;
            this.ultraTreeGroups.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.ultraTreeGroups_AfterSelect);
            // 
            // QuestionnaireTree
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraTreeGroups);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "QuestionnaireTree";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.ultraTreeGroups, 0);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraTreeGroups)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button_Close;
        private System.Windows.Forms.Button button_Select;
        private Infragistics.Win.UltraWinTree.UltraTree ultraTreeGroups;
    }
}
