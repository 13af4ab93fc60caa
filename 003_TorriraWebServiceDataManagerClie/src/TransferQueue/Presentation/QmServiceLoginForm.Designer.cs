using Torrira.WebService.Tools.UI;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Presentation
{
    public class QmServiceLoginForm : LoginForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        ///<summary>
        /// Default Constructor
        ///</summary>
        public QmServiceLoginForm()
        {
            InitializeComponent();
        }

        ///<summary>
        /// Login method.
        /// This method is called when login comfirmed
        ///</summary>
        protected override bool Login(string _username, string _password)
        {
            QMService.Instance.ReConnectAsync(_username, _password);
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(257, 188);
            this.Name = "QmServiceLoginForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
