/*
 * Shows a dialog that lists appearance schemes from a web service and lets the user save one
 * scheme's data to a local file. Execute fills the connection fields and shows the form modally;
 * its Load handler starts a worker thread running Connect, which builds the service proxy, logs in
 * and loads the list. Because controls belong to the UI thread, Connect routes status text,
 * enabled state and list loading through Invoke. The proxy field is shared between that thread and
 * the UI handlers. Closing is refused while the thread runs, and Execute logs out once ShowDialog
 * returns.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using System.Threading;
using System.Data;

using VxNetString;

using Torrira.WebService.DataManager.Client.Properties;

namespace Torrira.WebService.DataManager.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class AppearanceSchemeManagementForm : Form
    {
        /// <summary>
        /// Null until Connect succeeds, and null again after a failed connect or Disconnect;
        /// buttonSaveAs_Click uses it, so Save As only works once Connect has set it.
        /// </summary>
        private AppearanceSchemeManager.AppearanceSchemeService schemeManagerProxy;
        /// <summary>
        /// Connect parses this with Uri and appends the service page to it.
        /// </summary>
        private string serverURL;
        private string password;
        private string context;
        /// <summary>
        /// Only shown in the "Connected to ... as" status text; Execute replaces the default with
        /// Settings.Default.UserName.
        /// </summary>
        private string userName = "Administrator";
        private string workingDirectory;
        /// <summary>
        /// FormClosing checks this thread's state to decide whether the dialog may close.
        /// </summary>
        private Thread connectThread;
        
        #region nested classes
        /// <summary>
        /// Adapts a raw window handle to IWin32Window so ShowDialog can use the host window as
        /// owner.
        /// </summary>
        private class WindowWrapper : IWin32Window
        {
            private IntPtr _hwnd;
            
            public WindowWrapper(IntPtr handle)
            {
                _hwnd = handle;
            }
            public IntPtr Handle
            {
                get
                {
                    return _hwnd;
                }
            }
        }
        #endregion

        #region private methods

        #region loading scheme data
        private delegate void LoadDataDelegate();
        /// <summary>
        /// Runs on the UI thread through Invoke from Connect. If the result check fails, the old
        /// items stay. Otherwise each row of the first table becomes one item with Name as text and
        /// Id as Tag. Exceptions are shown here, so they do not reach Connect's catch.
        /// </summary>
        private void LoadData()
        {
            try
            {
                AppearanceSchemeManager.MethodResult methodResult;
                DataSet schemeList = schemeManagerProxy.GetSchemeList(out methodResult);
                if (!ErrorHandler.HandleWebServiceResult(methodResult))
                    return;

                listViewSchemeList.Items.Clear();
                foreach (DataRow schemeRow in schemeList.Tables[0].Rows)
                {
                    string schemeName = schemeRow["Name"].ToString();
                    ListViewItem item = listViewSchemeList.Items.Add(schemeName);
                    item.Tag = schemeRow["Id"];
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region UI thread updates

        private delegate void UpdateConnectionStatusTextDelegate(string _text);
        private void UpdateConnectionStatusText(string _text)
        {
            toolStripStatusLabelConnectionStatus.Text = _text;
        }

        private delegate void SetEnabledStateDelegate(bool _enabled);
        /// <summary>
        /// The Save As line below overrides the earlier assignment, so Save As is enabled only when
        /// controls are enabled and a row is selected.
        /// </summary>
        private void SetEnabledState(bool _enabled)
        {
            listViewSchemeList.Enabled = _enabled;
            buttonSaveAs.Enabled = _enabled;
            buttonClose.Enabled = _enabled;

            // toggle buttons that depend on selection
            buttonSaveAs.Enabled = _enabled && listViewSchemeList.SelectedItems.Count > 0;
        }
        #endregion

        /// <summary>
        /// The null check makes repeated calls, and calls after a failed connect, do nothing.
        /// </summary>
        private void Disconnect()
        {
            if (schemeManagerProxy != null)
            {
                schemeManagerProxy.Logout();
                schemeManagerProxy = null;
            }
        }

        /// <summary>
        /// If any step throws before the final SetEnabledState(true), the controls stay disabled
        /// and an error box is shown.
        /// </summary>
        private void Connect()
        {
            Invoke(new SetEnabledStateDelegate(SetEnabledState), false);
            try
            {
                // A relative or malformed address throws here and goes to the outer catch before
                // any proxy exists.
                Uri serverURI = new Uri(serverURL);
                Invoke(new UpdateConnectionStatusTextDelegate(UpdateConnectionStatusText), "Connecting to " + serverURI.Host);

                schemeManagerProxy = new Torrira.WebService.DataManager.Client.AppearanceSchemeManager.AppearanceSchemeService();
                // Keeps cookies set at login so later GetSchemeList, GetScheme and Logout calls
                // send them back.
                schemeManagerProxy.CookieContainer = new CookieContainer();
                // A slash is added here, so serverURL should have no trailing slash.
                schemeManagerProxy.Url = serverURL + @"/AppearanceSchemeService.asmx";
                schemeManagerProxy.Initialize();

                Settings defaultSettings = Settings.Default;
                // Login reads Settings.Default, not the fields, and passes the stored password
                // through VxNetString.Util.Method_3 first.
                schemeManagerProxy.LoginEx(defaultSettings.UserName, VxNetString.Util.Method_3(defaultSettings.Password), defaultSettings.Context);

                Invoke(new UpdateConnectionStatusTextDelegate(UpdateConnectionStatusText), "Loading data...");
                try
                {
                    // Invoke blocks this thread until LoadData has finished on the UI thread.
                    Invoke(new LoadDataDelegate(LoadData));
                }
                catch (Exception ex1)
                {
                    MessageBox.Show(ex1.Message, "Load Data Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Invoke(new UpdateConnectionStatusTextDelegate(UpdateConnectionStatusText), "Connected to " + serverURI.Host + " as " + userName);
                Invoke(new SetEnabledStateDelegate(SetEnabledState), true);

            }
            catch (Exception ex)
            {
                // Clearing the proxy keeps Disconnect from calling Logout on a session that never
                // logged in.
                schemeManagerProxy = null;
                MessageBox.Show(ex.Message, "Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Fills the list the same way LoadData does, but from a DataSet the caller supplies;
        /// Tables[0] needs Name and Id columns.
        /// </summary>
        protected void LoadSchemeList(DataSet _schemeList)
        {
            listViewSchemeList.Items.Clear();
            foreach (DataRow schemeRow in _schemeList.Tables[0].Rows)
            {
                string schemeName = schemeRow["Name"].ToString();
                ListViewItem item = listViewSchemeList.Items.Add(schemeName);
                item.Tag = schemeRow["Id"];
            }
        }

        public int GetSelectedSchemeId()
        {
            // 0 stands for no selection, and buttonSaveAs_Click treats any id of 0 or less as
            // nothing to save.
            if (listViewSchemeList.SelectedItems.Count == 0)
                return 0;

            // Unboxes Tag, so this only works when the Id column holds Int32 values.
            return (int)listViewSchemeList.SelectedItems[0].Tag;
        }

        public string GetSelectedSchemeName()
        {
            if (listViewSchemeList.SelectedItems.Count == 0)
                return "";

            return listViewSchemeList.SelectedItems[0].Text;
        }
        #endregion

        #region public methods
        public AppearanceSchemeManagementForm()
        {
            InitializeComponent();
        }
        #endregion

        #region public static functions
        /// <summary>
        /// Blocks until the dialog closes and then logs out. With _ownerWndHandle 0 or negative,
        /// the owner is null and the dialog has no owner.
        /// </summary>
        public static void Execute(string _serverURL, string _username, string _password, string _context, string _workingDirectory, int _ownerWndHandle)
        {
            AppearanceSchemeManagementForm appearanceSchemeManagementForm = new AppearanceSchemeManagementForm();
            AppearanceSchemeManagementForm.WindowWrapper ownerWindow = null;
            if (_ownerWndHandle > 0)
                ownerWindow = new AppearanceSchemeManagementForm.WindowWrapper(new IntPtr(_ownerWndHandle));

            appearanceSchemeManagementForm.workingDirectory = _workingDirectory;

            // The connection values come from Settings.Default.
            appearanceSchemeManagementForm.userName = Settings.Default.UserName;
            appearanceSchemeManagementForm.serverURL = Settings.Default.ServerAddress;
            appearanceSchemeManagementForm.password = Settings.Default.Password;
            appearanceSchemeManagementForm.context = Settings.Default.Context;
            
            appearanceSchemeManagementForm.ShowDialog(ownerWindow);
            appearanceSchemeManagementForm.Disconnect();
        }

        #endregion

        #region public properties
        public string WorkingDirectory
        {
            get
            {
                return workingDirectory;
            }
            set
            {
                workingDirectory = value;
            }
        }
        #endregion

        #region UI Events
        private void AppearanceSchemeManagement_Load(object sender, EventArgs e)
        {
            connectThread = new Thread(new ThreadStart(Connect));
            connectThread.Start();
        }

        private void AppearanceSchemeManagement_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A thread is only Stopped once Connect has returned, so closing is refused while a
            // connect or load is still running.
            if (connectThread != null && connectThread.ThreadState != ThreadState.Stopped)
                e.Cancel = true;
        }

        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            int schemeId = GetSelectedSchemeId();
            if (schemeId > 0)
            {
                string schemeName = GetSelectedSchemeName();
                saveFileDialogSCH.InitialDirectory = WorkingDirectory;
                // For example, "Dark.sch" becomes "Dark". The dialog's DefaultExt "que" is added
                // if the user types no extension.
                saveFileDialogSCH.FileName = Path.GetFileNameWithoutExtension(schemeName);
                if (saveFileDialogSCH.ShowDialog() == DialogResult.OK)
                {
                    AppearanceSchemeManager.MethodResult methodResult;
                    // Scheme data is fetched only after the user confirms the dialog. On failure,
                    // ErrorHandler shows the message and no file is written.
                    string schemeData = schemeManagerProxy.GetScheme(schemeId, out methodResult);
                    if (ErrorHandler.HandleWebServiceResult(methodResult))
                    {
                        File.WriteAllText(saveFileDialogSCH.FileName, schemeData);
                    }
                }
            }
        }

        private void listViewSchemeList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            buttonSaveAs.Enabled = listViewSchemeList.SelectedItems.Count > 0;
        }
        #endregion
    }
}
