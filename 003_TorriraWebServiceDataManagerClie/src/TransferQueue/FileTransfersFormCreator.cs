/*
 * Opens the transfer queue through a login form for a host program, and decides whether that host
 * may close while uploads or downloads are still queued. The class interface is exposed to COM,
 * and the static ShowTransfersForm builds an instance and forwards to ShowTransferQueueForm. That
 * method sets the UI language, fills the login form and shows it either as a dialog owned by the
 * host's window with automatic login, or as a modeless window. CanCloseDesignEvenIfTransferring
 * reads the shared FileTransfersManager. Before it allows closing, it disconnects and disposes the
 * shared QMService.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions;
using Torrira.WebService.DataManager.Client.TransferQueue.Presentation;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;

namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    /// <summary>
    /// AutoDual generates a dual class interface, so COM clients can call the public members both
    /// early and late bound.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class FileTransfersFormCreator : IFileTransfersFormCreator
    {
        static FileTransfersFormCreator ()
        {
        }

        /// <summary>
        /// Static entry point that needs no instance, so a caller holding only the class can open
        /// the queue with one call.
        /// </summary>
        public static void ShowTransfersForm (string _serverURL, string _username, string _password, string _context,
                                              string _workingDirectory, string _language, int _ownerWndHandle)
        {
            var objFileTransfersFormCreator = new FileTransfersFormCreator();
            objFileTransfersFormCreator.ShowTransferQueueForm(_serverURL, _username, _password, _context,
                                                              _workingDirectory, _language, _ownerWndHandle);
        }

        /// <summary>
        /// Returns true when closing may go ahead: either no manager exists or nothing is pending,
        /// or the user answered Yes and the queue was stopped and emptied. Any exception is logged
        /// and also yields true, so an error never blocks the host from closing.
        /// </summary>
        public bool CanCloseDesignEvenIfTransferring ()
        {
            try
            {
                // InstanceCreated is tested first, so Instance is read only when a manager already
                // exists.
                if (!FileTransfersManager.InstanceCreated || !FileTransfersManager.Instance.IsTransferringOrHavePendingTransfers())
                {
                    QMService.Disconnect(false);
                    QMService.Instance.Dispose();
                    return true;
                }
                else
                {
                    var _canClose = false;
                    // A TopMost owner form keeps the Yes/No question above other windows,
                    // including the host's.
                    var _parentForm = new Form { TopMost = true };
                    if (MessageBox.Show(_parentForm, ResourceProvider.GetString("TransferManager_StillHasPendingTransfers"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        FileTransfersManager.Instance.Stop();
                        ((Collection<FileTransfer>)FileTransfersManager.Instance).Clear();
                        _canClose = true;
                    }
                    // On No, the service stays connected so the queued transfers can carry on, and
                    // false is returned.
                    if (_canClose)
                    {
                        QMService.Disconnect(false);
                        QMService.Instance.Dispose();
                    }
                    _parentForm.Dispose();
                    return _canClose;
                }
            }
            catch (Exception ex)
            {
                NLog.LogManager.GetLogger("DataManagetClient").Error(ex);
                return true;
            }
        }

        public void ShowTransferQueueForm (string _serverURL, string _username, string _password, string _context,
                                           string _workingDirectory, string _language, int _ownerWndHandle)
        {
            // The culture is set before the login form is built, so its strings come out in the
            // requested language. This runs outside the try, so an unknown culture name reaches
            // the caller as an exception.
            ResourceProvider.CurrentCulture = new System.Globalization.CultureInfo(_language);
            System.Threading.Thread.CurrentThread.CurrentUICulture = ResourceProvider.CurrentCulture;

            var _loginForm = new LoginForm();
            _loginForm.txtServerAddress.Text = _serverURL;
            _loginForm.txtContext.Text = _context;
            _loginForm.txtPassword.Text = _password;
            _loginForm.txtUSerName.Text = _username;
            _loginForm.IsFileTransfer = true;
            IWin32Window _windowWrapper = null;
            try
            {
                // A positive handle means a host window owns the dialog. The login then runs
                // modally with AutoLogin, and the transfers form is raised once the dialog closes.
                // Zero or a negative value gives a modeless form that logs in at once only when
                // both remember-me settings are on.
                if (_ownerWndHandle > 0)
                {
                    _windowWrapper = new WindowWrapper(new IntPtr(_ownerWndHandle));

                    _loginForm.AutoLogin = true;
                    _loginForm.ShowDialog(_windowWrapper);
                    FilesTransfersForm.Instance.BringToFront();
                }
                else
                {
                    _loginForm.Show();
                    if (Properties.Settings.Default.AllowRememberMe && Properties.Settings.Default.RememberMe)
                    {
                        _loginForm.Login();
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.LogManager.GetLogger("DataManagetClient").Error(ex);
            }
        }

        /// <summary>
        /// Adapts a raw window handle to IWin32Window, so a window that WinForms did not create can
        /// own a dialog.
        /// </summary>
        class WindowWrapper : IWin32Window
        {
            private IntPtr _hwnd;

            public WindowWrapper (IntPtr _handle)
            {
                _hwnd = _handle;
            }

            public IntPtr Handle
            {
                get { return _hwnd; }
            }
        }
    }
}
