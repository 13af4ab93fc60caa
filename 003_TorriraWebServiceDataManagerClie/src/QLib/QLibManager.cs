/*
 * Static entry points that show the library dialogs modally for a caller that may only have a raw
 * window handle. Each one builds a dialog, gives it the connection settings and optionally parents
 * it to that handle. It then waits for the dialog to close, logs out, and returns the chosen item
 * as a DataSet or, for folders, its ID.
 */
using System;
using Torrira.WebService.DataManager.Client.Dialog;
using System.Windows.Forms;
using System.Data;
using Torrira.QLib.DataModel;

namespace Torrira.WebService.DataManager.Client.QLib
{
    public class QLibManager
    {
        /// <summary>
        /// Carries everything the dialogs need to connect. The password is held as Base64 of its
        /// UTF-8 bytes and is turned back into the original string when read.
        /// </summary>
        public class QLibConnectionSettings 
        {
            private string m_serverURL;
            private string m_username;
            private string m_password;
            private string m_context;
            private string m_workingDirectory;
            private int m_ownerWndHandle;

            public QLibConnectionSettings(string _serverURL, string _username, string _password,
                                          string _context, string _workingDirectory, int _ownerWndHandle)
            {
                m_serverURL = _serverURL;
                m_username = _username;
                // Goes through the property so the password is stored encoded from the start.
                Password = _password;
                m_context = _context;
                m_workingDirectory = _workingDirectory;
                m_ownerWndHandle = _ownerWndHandle;
            }
            
            public string ServerURL
            {
                get
                {
                    return m_serverURL;
                }
                set
                {
                    m_serverURL = value;
                }
            }

            public string UserName
            {
                get
                {
                    return m_username;
                }
                set
                {
                    m_username = value;
                }
            }

            public string Password
            {
                get
                {
                    // For example, setting "abc" stores "YWJj" and reading returns "abc" again;
                    // setting null throws inside the setter.
                    return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(m_password));
                }
                set
                {
                    m_password = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));                    
                }
            }

            public string Context
            {
                get
                {
                    return m_context;
                }
                set
                {
                    m_context = value;
                }
            }

            public string WorkingDirectory
            {
                get
                {
                    return m_workingDirectory;
                }
                set
                {
                    m_workingDirectory = value;
                }
            }

            public int OwnerWndHandle
            {
                get
                {
                    return m_ownerWndHandle;
                }
                set
                {
                    m_ownerWndHandle = value;
                }
            }
        };

        /// <summary>
        /// Lets ShowDialog use a window known only by its handle as the dialog's owner.
        /// </summary>
        private class WindowWrapper : IWin32Window
        {
            public WindowWrapper(IntPtr handle)
            {
                _hwnd = handle;
            }

            public IntPtr Handle
            {
                get { return _hwnd; }
            }

            private IntPtr _hwnd;
        }

        public static DataSet DisplayEditor(QLibConnectionSettings _connection)
        {
            QLibManagement managementWindow = new QLibManagement();
            WindowWrapper owner = null;

            // A handle of zero or less means no owner is set.
            if (_connection.OwnerWndHandle > 0)
                owner = new WindowWrapper(new IntPtr(_connection.OwnerWndHandle));
            managementWindow.ConnectionSettings = _connection;
            managementWindow.ShowDialog(owner);

            // Logs out only after the modal dialog has closed, so the session lasts as long as the
            // window is open.
            managementWindow.Disconnect();

            // Null when nothing was chosen, and the caller then gets null instead of a DataSet.
            QLibItem item = managementWindow.SelectedItem;
            if (item != null)
                return item.ToDataSet();
            else
                return null;
        }

        public static DataSet DisplaySelection(QLibConnectionSettings _connection, int _itemType)
        {
            QLibItemSelector dialog = new QLibItemSelector();
            WindowWrapper owner = null;

            if (_connection.OwnerWndHandle > 0)
                owner = new WindowWrapper(new IntPtr(_connection.OwnerWndHandle));
            dialog.ConnectionSettings = _connection;

            // A value of -1 leaves the filter at QLibItemType.Unknown; any other value is cast
            // straight to the enum.
            if (_itemType != -1)
                dialog.ItemType = (QLibItemType)_itemType;
 
            dialog.ShowDialog(owner);

            dialog.Disconnect();

            QLibItem item = dialog.SelectedItem;
            if (item != null)
                return item.ToDataSet();
            else
                return null;
        }

        internal static int DisplayFolderSelection(QLibConnectionSettings _connection, int _itemType)
        {
            QLibItemSelector dialog = new QLibItemSelector();
            WindowWrapper owner = null;
            int returnValue = -1;

            if (_connection.OwnerWndHandle > 0)
                owner = new WindowWrapper(new IntPtr(_connection.OwnerWndHandle));
            dialog.ConnectionSettings = _connection;

            if (_itemType != -1)            
                dialog.ItemType = (QLibItemType)_itemType;
            // Switches the selector into folder mode, where the result is a node ID rather than an
            // item.
            dialog.GroupOnly = true;
            dialog.ShowDialog(owner);

            dialog.Disconnect();
            // This is -1 when the dialog was cancelled or no node was selected.
            returnValue = dialog.SelectedID;

            return returnValue;
        }

        public static void DisplayItemRenamedWarning(string _oldName, string _newName)
        {
            // The resource string is formatted with the old name as argument 0 and the new name as
            // argument 1.
            MessageBox.Show(string.Format(ResourceProvider.GetString("QLib_Message_ItemNameUnique"), _oldName, _newName),
                            "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }
}
