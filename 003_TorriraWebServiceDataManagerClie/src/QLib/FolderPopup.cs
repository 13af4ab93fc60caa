/*
 * Modal dialog that collects a folder name: the caller may preset FolderName, shows the form, and
 * on an OK result reads the name back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace Torrira.WebService.DataManager.Client.QLib
{
	/// <summary>
	/// Dialog asking the user for a folder name
	/// </summary>
	public class FolderPopup : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label_name;
        private System.Windows.Forms.TextBox textBox_FolderName;
		private System.Windows.Forms.Button button_Ok;
		private System.Windows.Forms.Button button_Cancel;
		
		public FolderPopup()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// Reads and writes the text box directly, so the value is exactly what the user typed,
        /// untrimmed and possibly empty.
        /// </summary>
        public string FolderName
        {
            get { return this.textBox_FolderName.Text; }
            set { this.textBox_FolderName.Text = value; }
        }
		
		/// <summary>
		/// Sets OK before closing. Cancel needs no handler because the designer gives that button a
		/// Cancel DialogResult and makes it the CancelButton.
		/// </summary>
		private void button_Ok_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			Close();
		} 
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderPopup));
			this.label_name = new System.Windows.Forms.Label();
			this.textBox_FolderName = new System.Windows.Forms.TextBox();
			this.button_Ok = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_name
			// 
			this.label_name.AccessibleDescription = null;
			this.label_name.AccessibleName = null;
			resources.ApplyResources(this.label_name, "label_name");
			this.label_name.Font = null;
			this.label_name.Name = "label_name";
			// 
			// textBox_FolderName
			// 
			this.textBox_FolderName.AccessibleDescription = null;
			this.textBox_FolderName.AccessibleName = null;
			resources.ApplyResources(this.textBox_FolderName, "textBox_FolderName");
			this.textBox_FolderName.BackgroundImage = null;
			this.textBox_FolderName.Font = null;
			this.textBox_FolderName.Name = "textBox_FolderName";
			// 
			// button_Ok
			// 
			this.button_Ok.AccessibleDescription = null;
			this.button_Ok.AccessibleName = null;
			resources.ApplyResources(this.button_Ok, "button_Ok");
			this.button_Ok.BackgroundImage = null;
			this.button_Ok.Font = null;
			this.button_Ok.Name = "button_Ok";
			this.button_Ok.UseVisualStyleBackColor = true;
			this.button_Ok.Click += new System.EventHandler(this.button_Ok_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.AccessibleDescription = null;
			this.button_Cancel.AccessibleName = null;
			resources.ApplyResources(this.button_Cancel, "button_Cancel");
			this.button_Cancel.BackgroundImage = null;
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Font = null;
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			// 
			// FolderPopup
			// 
			this.AcceptButton = this.button_Ok;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.CancelButton = this.button_Cancel;
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_Ok);
			this.Controls.Add(this.textBox_FolderName);
			this.Controls.Add(this.label_name);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FolderPopup";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
