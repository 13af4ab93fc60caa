namespace Torrira.WebService.DataManager.Client.QLib
{
    partial class QLibBaseWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panel_State;
        private System.Windows.Forms.Label label_ErrorDetails;
        private System.Windows.Forms.Label label_Error;
        private System.Windows.Forms.PictureBox pictureBox_Error;
        private System.Windows.Forms.Label label_Status;
        private System.Windows.Forms.PictureBox pictureBox_Progress;
        private System.Windows.Forms.Panel panel_Container;
        private System.Windows.Forms.TextBox textBox_ErrorDetails;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QLibBaseWindow));
            this.panel_State = new System.Windows.Forms.Panel();
            this.panel_Container = new System.Windows.Forms.Panel();
            this.textBox_ErrorDetails = new System.Windows.Forms.TextBox();
            this.pictureBox_Progress = new System.Windows.Forms.PictureBox();
            this.label_ErrorDetails = new System.Windows.Forms.Label();
            this.label_Status = new System.Windows.Forms.Label();
            this.label_Error = new System.Windows.Forms.Label();
            this.pictureBox_Error = new System.Windows.Forms.PictureBox();
            this.panel_State.SuspendLayout();
            this.panel_Container.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Progress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Error)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_State
            // 
            this.panel_State.AccessibleDescription = null;
            this.panel_State.AccessibleName = null;
            resources.ApplyResources(this.panel_State, "panel_State");
            this.panel_State.BackgroundImage = null;
            this.panel_State.Controls.Add(this.panel_Container);
            this.panel_State.Font = null;
            this.panel_State.Name = "panel_State";
            // 
            // panel_Container
            // 
            this.panel_Container.AccessibleDescription = null;
            this.panel_Container.AccessibleName = null;
            resources.ApplyResources(this.panel_Container, "panel_Container");
            this.panel_Container.BackgroundImage = null;
            this.panel_Container.Controls.Add(this.textBox_ErrorDetails);
            this.panel_Container.Controls.Add(this.pictureBox_Progress);
            this.panel_Container.Controls.Add(this.label_ErrorDetails);
            this.panel_Container.Controls.Add(this.label_Status);
            this.panel_Container.Controls.Add(this.label_Error);
            this.panel_Container.Controls.Add(this.pictureBox_Error);
            this.panel_Container.Font = null;
            this.panel_Container.Name = "panel_Container";
            // 
            // textBox_ErrorDetails
            // 
            this.textBox_ErrorDetails.AccessibleDescription = null;
            this.textBox_ErrorDetails.AccessibleName = null;
            resources.ApplyResources(this.textBox_ErrorDetails, "textBox_ErrorDetails");
            this.textBox_ErrorDetails.BackgroundImage = null;
            this.textBox_ErrorDetails.Font = null;
            this.textBox_ErrorDetails.Name = "textBox_ErrorDetails";
            this.textBox_ErrorDetails.ReadOnly = true;
            // 
            // pictureBox_Progress
            // 
            this.pictureBox_Progress.AccessibleDescription = null;
            this.pictureBox_Progress.AccessibleName = null;
            resources.ApplyResources(this.pictureBox_Progress, "pictureBox_Progress");
            this.pictureBox_Progress.BackgroundImage = null;
            this.pictureBox_Progress.Font = null;
            this.pictureBox_Progress.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.progress;
            this.pictureBox_Progress.ImageLocation = null;
            this.pictureBox_Progress.Name = "pictureBox_Progress";
            this.pictureBox_Progress.TabStop = false;
            // 
            // label_ErrorDetails
            // 
            this.label_ErrorDetails.AccessibleDescription = null;
            this.label_ErrorDetails.AccessibleName = null;
            resources.ApplyResources(this.label_ErrorDetails, "label_ErrorDetails");
            this.label_ErrorDetails.Font = null;
            this.label_ErrorDetails.Name = "label_ErrorDetails";
            // 
            // label_Status
            // 
            this.label_Status.AccessibleDescription = null;
            this.label_Status.AccessibleName = null;
            resources.ApplyResources(this.label_Status, "label_Status");
            this.label_Status.Name = "label_Status";
            // 
            // label_Error
            // 
            this.label_Error.AccessibleDescription = null;
            this.label_Error.AccessibleName = null;
            resources.ApplyResources(this.label_Error, "label_Error");
            this.label_Error.Name = "label_Error";
            // 
            // pictureBox_Error
            // 
            this.pictureBox_Error.AccessibleDescription = null;
            this.pictureBox_Error.AccessibleName = null;
            resources.ApplyResources(this.pictureBox_Error, "pictureBox_Error");
            this.pictureBox_Error.BackgroundImage = null;
            this.pictureBox_Error.Font = null;
            this.pictureBox_Error.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.error;
            this.pictureBox_Error.ImageLocation = null;
            this.pictureBox_Error.Name = "pictureBox_Error";
            this.pictureBox_Error.TabStop = false;
            // 
            // QLibBaseWindow
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.panel_State);
            this.Font = null;
            this.Name = "QLibBaseWindow";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QLibBaseWindow_FormClosing);
            this.Load += new System.EventHandler(this.QLibBaseWindow_Load);
            this.panel_State.ResumeLayout(false);
            this.panel_Container.ResumeLayout(false);
            this.panel_Container.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Progress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Error)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
