using System.ComponentModel;
using System.Windows.Forms;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Presentation
{
    /// <summary>
    /// A single reusable window showing FileTransfersManager; a close by the user hides it instead
    /// of disposing it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FilesTransfersForm : 
        System.Windows.Forms.Form      
    {
        #region Class SingletonCreator
        private class SingletonInternal
        {
            internal static readonly FilesTransfersForm instance;

            static SingletonInternal()
            {
                instance = Create();
            }

            private static FilesTransfersForm Create()
            {
                FilesTransfersForm returnObj = new FilesTransfersForm();
                // handle the form closing
                returnObj.FormClosing += FormClosingHandler;

                return returnObj;
            }

            /// <summary>
            /// A close by the user is cancelled because a disposed form cannot be shown again. The control is
            /// finalized after hiding, so its teardown happens on a hidden window.
            /// </summary>
            private static void FormClosingHandler(object _sender, System.Windows.Forms.FormClosingEventArgs _e)
            {
                if (_e.CloseReason != CloseReason.UserClosing)
                {
                    if (Instance.Visible)
                        Instance.fileTransferManagerUserControl1.FinalizeUserComponentOnFormClose();
                    isShown = false;
                    return;
                }
                _e.Cancel = true;
                isShown = false;

                Instance.Hide();
                Instance.fileTransferManagerUserControl1.FinalizeUserComponentOnFormClose();
            }
        }
        #endregion

        #region Private Members2
        /// <summary>
        /// Set by Show(owner) and reused by the parameterless Show.
        /// </summary>
        private IWin32Window owner;
        #endregion

        #region Private instance Fields
        /// <summary>
        /// Reset to false whenever the window is closed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        static private bool isShown = false;
        #endregion
        #region Constructors 
        /// <summary>
        /// Prevents a default instance of the <see cref="FilesTransfersForm"/> class from being created.
        /// </summary>
        protected FilesTransfersForm()
        {
            InitializeComponent();
        } 
        #endregion
        #region Public Methods

        /// <summary>
        /// Shows the form.
        /// </summary>
        public void Show()
        {
            // Restored first, because bringing a minimized window to front leaves it minimized.
            if (this.WindowState == FormWindowState.Minimized)
                this.WindowState = FormWindowState.Normal;
            // TopMost is raised briefly to put the window above others once, then cleared so that
            // it keeps the normal z-order afterwards.
            this.TopMost = true;
            // The user control is initialized only when the window goes from hidden to shown. This
            // pairs with FinalizeUserComponentOnFormClose on close.
            if (!Instance.Visible)
            {
                Instance.fileTransferManagerUserControl1.InitializeUserComponentOnFormShow();
                if (owner != null)
                {
                    base.Show(owner);
                }
                else
                {
                    base.Show();
                }
                this.BringToFront();
            }
            else
            {
                this.BringToFront();
            }
            this.TopMost = false;
        }

        /// <summary>
        /// Shows the form with a IWin32Window owner.
        /// </summary>
        /// <param name="_owner">The owner.</param>
        public void Show(IWin32Window _owner)
        {
            // Stored even when null, which makes later parameterless calls show the window without
            // an owner.
            owner = _owner;
            if (this.WindowState == FormWindowState.Minimized)
                this.WindowState = FormWindowState.Normal;
            this.TopMost = true;
            if (!Instance.Visible)
            {
                Instance.fileTransferManagerUserControl1.InitializeUserComponentOnFormShow();
                if (_owner != null)
                {
                    base.Show(_owner);
                }
                else
                {
                    base.Show();
                }

                this.BringToFront();
            }
            else
            {
                this.BringToFront();
            }
            this.TopMost = false;
        }
        #endregion

        /// <summary>
        /// Gets the singleton instance of the form.
        /// </summary>
        /// <value>The singleton instance.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        static public FilesTransfersForm Instance
        {
            get
            {
                return SingletonInternal.instance;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilesTransfersForm));
            this.fileTransferManagerUserControl1 = new FileTransferManagerUserControl();
            this.SuspendLayout();
            resources.ApplyResources(this.fileTransferManagerUserControl1, "fileTransferManagerUserControl1");
            this.fileTransferManagerUserControl1.Name = "fileTransferManagerUserControl1";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CausesValidation = false;
            this.Controls.Add(this.fileTransferManagerUserControl1);
            this.DoubleBuffered = true;
            this.Name = "FilesTransfersForm";
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        protected FileTransferManagerUserControl fileTransferManagerUserControl1;
    }
}
