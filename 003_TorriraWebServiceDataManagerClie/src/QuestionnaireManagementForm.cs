using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;
using Microsoft.Win32;
using Torrira.WebService.DataManager.Client.Properties;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Torrira.WebService.DataManager.Client.TransferQueue;
using Torrira.WebService.DataManager.Client.TransferQueue.Presentation;
using Torrira.WebService.Tools.UI;

namespace Torrira.WebService.DataManager.Client
{
	using Resources = Torrira.WebService.DataManager.Client.Properties.Resources;  // 005 has a namespace Torrira.Resources
	[ComVisible(false)]
	public class QuestionnaireManagementForm : Form
	{
		#region Construction

		protected QuestionnaireManagementForm()
		{

			this.InitializeComponent();

			this.grdQuestionnaires.DragDrop += this.grdQuestionnaires_DragDrop;
			this.grdQuestionnaires.DragEnter += this.grdQuestionnaires_DragEnter;
			this.grdQuestionnaires.DragOver += this.grdQuestionnaires_DragOver;

			this.overwriteMsgBox.SetIcon(Resources.question_and_answer);

			// refresh the grid after a publish action
			FileTransfersManager.Instance.QueUploadCompleted += this.OnNewQueUploadedRefreshUI;
		}

		#endregion

		#region Properties

		//	the data context that currently has the focus
		private DataContext CurrentDataContext
		{
			get { return this.currentDataContext; }
			set { this.currentDataContext = value; }
		}

		//	the selected group - setting it reloads the questionnaires of the group
		private int CurrentGroupId
		{
			get { return this.currentGroupId; }
			set
			{
				// Assigning the id always rebinds the grid, even when the value is unchanged.
				// Selecting the same folder again therefore re-filters the questionnaire list.
				this.currentGroupId = value;
				this.LoadQuestionnaireForGroup(this.currentGroupId);
			}
		}

		//	the default start-up folder for all operations
		public static string WorkingDirectory
		{
			get { return workingDirectory; }
			set { workingDirectory = value; }
		}

		#endregion

		#region Menu and control handlers

		//	click event for the close button on the UI
		private void ultraButtonClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		//	event for when the questionnaire grid gets focus
		private void grdQuestionnaires_Enter(object sender, EventArgs e)
		{
			CurrentDataContext = DataContext.Questionnaire;
		}

		//	rows are never deleted from the grid directly
		private void grdQuestionnaires_BeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
		{
			e.Cancel = true;
		}

		//	called from the MainForm menu strip to create a new questionnaire
		private void toolStripMenuItemNewQuestionnaire_Click_1(object sender, EventArgs e)
		{
			//	calls for a new questionnaire so just create a new one
			this.CreateNewQuestionnaire("");
		}

		//	called from the MainForm menu strip to edit the selected questionnaire
		private void toolStripMenuItemEditQuestionnaire_Click(object sender, EventArgs e)
		{
			this.RenameSelectedQuestionnaire();
		}

		//	called from the MainForm menu strip to edit the selected group
		private void toolStripMenuItemEditGroup_Click(object sender, EventArgs e)
		{
			this.RenameSelectedGroup();
		}

		//	called from the MainForm menu strip to create a new questionnaire
		private void toolStripMenuItemNewQuestionnaire_Click(object sender, EventArgs e)
		{
			// create a new questionnaire
			this.CreateNewQuestionnaire("");
		}

		//	called from the MainForm menu strip to create a new group in the 'root' folder
		private void toolStripMenuItemNewTopLeveGroup_Click(object sender, EventArgs e)
		{
			// create a new top level group
			this.CreateNewGroup(0);
		}

		//	event generated when the context menu for questionnaires is called
		private void contextMenuStripQuestionnaire_Opening(object sender, CancelEventArgs e)
		{
			// disable the edit menu item if there is not a questionnaire selected
			this.toolStripMenuItemEditQuestionnaire.Enabled = this.grdQuestionnaires.ActiveRow != null;
		}

		//	event generated when the context menu is called for the tree view
		private void contextMenuStripGroups_Opening(object sender, CancelEventArgs e)
		{
			// The toolbar manager is disabled whenever the connection is down (see
			// SetEnabledState), so no menu opens then.
			if (this.dataManagerProxy == null || !this.ultraToolbarsManagerMain.Enabled)
			{
				e.Cancel = true;
				return;
			}

			// disable the edit menu item if there is not a group selected
			this.toolStripMenuItemEditGroup.Enabled = this.ultraTreeGroups.ActiveNode != null;
		}

		//	event for when the tree view gets focus
		private void ultraTreeGroups_Enter(object sender, EventArgs e)
		{
			CurrentDataContext = DataContext.QuestionnaireGroup;
		}

		//	function to handle the ultratoolbarsmanager tool click function
		private void ultraToolbarsManagerMain_ToolClick(object sender, ToolClickEventArgs e)
		{
			//	each of these has to do with questionnaire management (no sub menus in this toolbar)
			switch (e.Tool.Key.ToUpper())
			{
				case "NEWQUESTIONNAIRE":
					// create a new questionnaire
					this.CreateNewQuestionnaire("");
					break;

				case "NEWGROUP":
					// create a new group
					this.CreateNewGroup(this.CurrentGroupId);
					break;

				case "DOWNLOADQUESTIONNAIRE":
					this.DownloadSelectedQuestionnaire();
					break;

				case "PUBLISHQUESTIONNAIRE":
					this.UpdateSelectedQuestionnaire();
					break;

				case "REFRESH":
					this.LoadData();
					break;
			}
		}

		//	function to handle generating the tree column set
		//	it sets the column to use as the text for the node
		private void ultraTreeGroups_ColumnSetGenerated(object sender, ColumnSetGeneratedEventArgs e)
		{
			e.ColumnSet.NodeTextColumn = e.ColumnSet.Columns["Name"];
		}

		//	event for when the user makes a selection in the left panel
		private void ultraTreeGroups_AfterSelect(object sender, SelectEventArgs e)
		{

			UltraTreeNode selectedNode = this.ultraTreeGroups.ActiveNode;
			if (selectedNode == null)
			{
				//If the selected Node == null. We are on the 'Root' node
				this.CurrentGroupId = 0;
				return;
			}


			if (selectedNode.Cells.Count > 0)
			{
				// A node without cells has no Id to read, so it is treated like the root and gets
				// id 0.
				this.CurrentGroupId = (int)selectedNode.Cells["Id"].Value;
			}
			else
			{
				this.CurrentGroupId = 0;
			}
		}

		//	called from the menu strip to create a new group in the current active folder
		private void toolStripMenuItemNewGroup_Click(object sender, EventArgs e)
		{
			// create a new group under the selected group
			this.CreateNewGroup(this.CurrentGroupId);
		}

		//	this works around a bug where the lock status icons do not show in the grid
		private void grdQuestionnaires_InitializeRow(object sender, InitializeRowEventArgs e)
		{
			// Only the first initialisation sets the icon. Later re-initialisations, for example
			// after the lock handler writes the Locked cell, leave the LockStatus image already
			// set on the row alone.
			if (!e.ReInitialize)
			{
				try
				{
					if ((bool)e.Row.Cells["Locked"].Value)
					{
						// Index 0 of imageListQuestionnaires holds "lock.png", according to the
						// designer's key names.
						e.Row.Cells["LockStatus"].Value = imageListQuestionnaires.Images[0];
					}
					else
					{
						e.Row.Cells["LockStatus"].Value = null;
					}

				}
				catch
				{
					// A missing or DBNull Locked value makes the cast throw, and the row then
					// simply shows no icon.
					e.Row.Cells["LockStatus"].Value = null;
				}
			}
		}

		//	downloads (sort of exports) the selected questionnaire
		private void downloadSelectedQuestionnaireToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.DownloadSelectedQuestionnaire();
		}

		//	publishes (uploads) the selected questionnaire
		private void publishSelectedQuestionnaireToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.UpdateSelectedQuestionnaire();
		}

		//	deletes the selected group
		private void deleteGroupToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.DeleteSelectedGroup();
		}

		//	deletes the selected questionnaire
		private void deleteQuestionnaireToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.DeleteSelectedQuestionnaire();
		}

		//	locks the selected questionnaire
		private void toolStripMenuItemLock_Click(object sender, EventArgs e)
		{
			this.ChangeSelectedQuestionnaireLockStatus(true, false);
		}

		//	unlocks the selected questionnaire
		private void toolStripMenuItemUnlock_Click(object sender, EventArgs e)
		{
			this.ChangeSelectedQuestionnaireLockStatus(false, false);
		}

		//	downloads all the files from the selected questionnaire
		private void toolStripMenuItem6_Click(object sender, EventArgs e)
		{
			this.DownloadIncludeFiles();
		}

		//	called to publish an overwrite of existing include files
		private void toolStripMenuItem7_Click(object sender, EventArgs e)
		{
			this.UploadIncludeFiles();
		}

		//	called to delete the selected include file
		private void toolStripMenuItem8_Click(object sender, EventArgs e)
		{
			this.DeleteIncludeFiles();
		}

		//	unused
		private void saveFileDialogInclude_FileOk(object sender, CancelEventArgs e)
		{

		}

		//	event raised when the questionnaire context menu is generated
		//	used for modal control (ony enable the appropriate menu items
		private void contextMenuStripQuestionnaire_Opening_1(object sender, CancelEventArgs e)
		{
			// disable the context menu if we are waiting
			if (this.dataManagerProxy == null || !this.ultraToolbarsManagerMain.Enabled)
			{
				// Opening is cancelled here, but the item states below are still updated.
				e.Cancel = true;
			}

			// grab the active group
			bool activeGroup = this.dataManagerProxy != null && this.grdQuestionnaires.ActiveRow != null;

			// disable menu items for the context menu based on the presence of a valid active group
			this.toolStripMenuItemEditQuestionnaire.Enabled = activeGroup;
			this.downloadSelectedQuestionnaireToolStripMenuItem.Enabled = activeGroup;
			this.publishSelectedQuestionnaireToolStripMenuItem.Enabled = activeGroup;
			this.toolStripMenuItem6.Enabled = activeGroup;
			this.toolStripMenuItem7.Enabled = activeGroup;
			this.toolStripMenuItem8.Enabled = activeGroup;
			this.toolStripMenuItemEditErrorMessages.Enabled = activeGroup;
			this.toolStripMenuItemLock.Enabled = activeGroup;
			this.toolStripMenuItemUnlock.Enabled = activeGroup;
			this.toolStripMenuItem9.Enabled = activeGroup;
			this.deleteQuestionnaireToolStripMenuItem.Enabled = activeGroup;
		}

		//	allows the user to edit the error messages as an immediate publish operation for the
		//	selected questionnaire
		private void toolStripMenuItemEditErrorMessages_Click(object sender, EventArgs e)
		{
			if (this.grdQuestionnaires.ActiveRow == null)
			{
				return;
			}
			// check the modal flag for the questionnaire
			int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;
			// if the questionnaire is locked, notify the user and kill the operation
			if (QMService.QuestionnaireIsLocked(questionnaireId))
			{
				QMService.ShowIsLockedMessageBox();
				return;
			}

			if (QMService.IsConnected)
			{
				try
				{
					ErrorMessagesDialog.Execute(this.dataManagerProxy, questionnaireId);
				}
				catch (NullReferenceException)
				{
					//	this doesn't cause a problem
				}
			}
		}

		//	closes the form
		private void closeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		//	allows the user to edit the system error messages from the 'File' menu item
		private void toolStripMenuItem9_Click(object sender, EventArgs e)
		{
			if (QMService.IsConnected)
			{
				try
				{
					ErrorMessagesDialog.Execute(this.dataManagerProxy, 0);
				}
				catch (NullReferenceException)
				{
					//	No Big Deal
				}
			}
		}

		private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{

		}

		private void toolStripMenuItemNewGroup1_Click(object sender, EventArgs e)
		{
			// create a new group under the selected parent group
			this.CreateNewGroup(this.CurrentGroupId);
		}

		private void toolStripMenuItemNewQuestionnaire1_Click(object sender, EventArgs e)
		{
			this.CreateNewQuestionnaire("");
		}

		private void toolStripMenuItemDownload1_Click(object sender, EventArgs e)
		{
			this.DownloadSelectedQuestionnaire();
		}

		private void toolStripMenuItemPublish1_Click(object sender, EventArgs e)
		{
			this.UpdateSelectedQuestionnaire();
		}

		//	handlers for view refresh
		private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			RefreshData();
		}

		/// <summary>
		/// Every call to Refresh reloads the whole list from the service, including the call
		/// CreateNewQuestionnaire makes when it has no file to upload.
		/// </summary>
		public override void Refresh()
		{
			// Mono's Form calls Refresh itself when it is hidden, enabled or disabled (a dialog
			// opens over it): only the form's own calls reload the list.
			if (!this.frameworkRefresh)
				this.RefreshData();
			base.Refresh();
		}

		private bool frameworkRefresh;

		protected override void SetVisibleCore(bool value)
		{
			this.frameworkRefresh = true;
			try { base.SetVisibleCore(value); }
			finally { this.frameworkRefresh = false; }
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			this.frameworkRefresh = true;
			try { base.OnEnabledChanged(e); }
			finally { this.frameworkRefresh = false; }
		}

		protected void RefreshData()
		{
			this.SuspendLayout();
			// The order matters. SavePosition must run before LoadData, because LoadData rebinds
			// the tree and activates the first root node. LoadLastPosition then moves the
			// selection back to the saved folder and questionnaire.
			this.SavePosition();
			this.LoadData();
			this.LoadLastPosition();

			this.ResumeLayout();
		}

		private void fileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// set the grey out status based on the presence/validity of the data connection
			//	enable based on connection alone
			this.toolStripMenuItemNewGroup1.Enabled = this.dataManagerProxy != null && this.ultraTreeGroups.Nodes.Count > 0;
			this.toolStripMenuItemNewQuestionnaire1.Enabled = this.dataManagerProxy != null && this.ultraTreeGroups.Nodes.Count > 0;

			// all of the other tasks require a valid selected questionnaire
			this.toolStripMenuItemDownload1.Enabled = this.dataManagerProxy != null && this.grdQuestionnaires.ActiveRow != null;
			this.toolStripMenuItemPublish1.Enabled = this.dataManagerProxy != null && this.grdQuestionnaires.ActiveRow != null;
			this.toolStripMenuItemEditSystemErrorMsg.Enabled = this.dataManagerProxy != null;
		}

		private void viewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ToolStripMenuItemRefresh.Enabled = this.dataManagerProxy != null;
		}

		//	disconnects from the service when the window is closed
		private void QuestionnaireManagementForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (QMService.IsConnected)
			{
				QMService.Disconnect(true);
			}
		}

		#endregion

		private void toolStripMenuItem9_Click_1(object sender, EventArgs e)
		{
			// check to see an active row exists
			if (this.grdQuestionnaires.ActiveRow == null)
			{
				return;
			}

			// get the id out of the item
			int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;

			//	report status to the user
			this.BeginWait(ResourceProvider.GetString("QuestionnaireManager_RetrieveProjectStatus"), ResourceProvider.GetString("Global_Questionnaire") + " " + this.grdQuestionnaires.ActiveRow.Cells["Name"].Value);
			try
			{
				MethodResult webResult = null;
				DataSet projectList = this.dataManagerProxy.GetProjectsUsingQuestionnaire(questionnaireId, out webResult);
				// call the result handler to (optionally) throw an error
				if (webResult.HandleWebServiceResult())
				{
					//	display the list of projects
					DirectoryItemListResultDialog.Execute(projectList, ResourceProvider.GetString("QuestionnaireManager_AssociatedProjects"));
				}
			}
			// catch and handle a web exception
			catch (WebException webEx)
			{
				//	restore user flow by regaining
				this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
				this.EndWait();

				//	display the error to the user and attempt to kill the connection (if this is a 'real' WebException the connection
				//	isn't actually at fault but if it is just a problem with the web site the connection is lost and we can't do anything with it			
				this.DisplayWebGlobalException(webEx);
				if (QMService.IsConnected)
				{
					QMService.Disconnect(true);
				}
			}
			// catch anything else
			catch (Exception ex)
			{
				//	restore user flow by regaining
				this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
				this.EndWait();

				this.DisplayGlobalException(ex);
			}
			finally
			{
				// restore user flow
				this.EndWait();
			}
		}

		//	shows the current auto-lock option in the tools menu
		private void toolStripMenuItemTools_Click(object sender, EventArgs e)
		{
			this.toolStripMenuItemAutoLock.Checked = this.autoLockOnDownload;
		}

		//	toggles locking the questionnaire automatically on download
		private void toolStripMenuItemAutoLock_Click(object sender, EventArgs e)
		{
			this.autoLockOnDownload = !this.autoLockOnDownload;
			this.toolStripMenuItemAutoLock.Checked = this.autoLockOnDownload;
		}

		//	unused
		private void openFileDialogInclude_FileOk(object sender, CancelEventArgs e)
		{

		}

		#region Event handlers

		//	bugfix: Load event is required because trying to create the forms prior to its being loaded requires initial focus workarounds. Load delays form initialization until required
		private void QuestionnaireManagementForm_Load_1(object sender, EventArgs e)
		{
			//	load the initial values for the options
			this.LoadOptions();

			// The UI culture is set before any resource strings are fetched for the status bar.
			Thread.CurrentThread.CurrentUICulture = ResourceProvider.CurrentCulture;
			// On the UI thread Invoke runs the delegate synchronously, so the status text is set
			// before the event subscription below.
			this.Invoke(new UpdateConnectionStatusTextDelegate(this.UpdateConnectionStatusText), new object[] { QMService.ConnectionStatusText });
			QMService.Instance.ConnectionStatusChanged += new EventHandler<Torrira.WebService.Tools.Common.EventArgs<ConnectionState>>(this.OnConnectionStatusChanged);

			this.LoadDialogPreferences();

			// NoFocusRect is set as the grid's draw filter.
			this.grdQuestionnaires.DrawFilter = new NoFocusRect();

			// Initial setup runs here only when the service was connected before the form loaded.
			// Otherwise it starts when the ConnectionStatusChanged event reports Connected.
			if (QMService.IsConnected && this.firstLoadDone == false)
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(() => this.SetupUIBaseOnConnectionStatus(QMService.Instance.ConnectionStatus)));
				}
				else
				{
					this.SetupUIBaseOnConnectionStatus(QMService.Instance.ConnectionStatus);
				}
			}
		}

		#endregion

		#region Instance singleton mgmt
		/// <summary>
		/// Returns a reference to the Instance.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public static QuestionnaireManagementForm Instance { get { return SingletonInternal.instance; } }

		/// <summary>
		/// Show overload {notice "new" keyword} override base.Show, works like Form.Show except that it brings current instance to front. Intended for Modeless use
		/// </summary>
		public new void Show()
		{
			//if minimized, return focus from the taskbar
			if (this.WindowState == FormWindowState.Minimized)
				this.WindowState = FormWindowState.Normal;

			//bring the form to front (the form doesn't get focus without this!)
			this.TopMost = true;

			//If the form is not visible we show it and focus it
			if (!Instance.Visible)
			{
				// The owner comes from an earlier Show(IWin32Window) call. It is null if that
				// overload was never used.
				if (this.owner != null)
					base.Show(this.owner);		//Pass the windows owner if it's not null
				else
					base.Show();				//Otherwise show it normally

				this.BringToFront();	            //reset focus
			}
			else
			{
				this.BringToFront();				//bring it to the front
			}

			this.TopMost = false;		//we don't need it always on top... just while being brought up.
		}

		/// <summary>
		/// Show overload {notice "new" keyword} override base.Show, works like Form.Show except that it brings current instance to front. Intended for Modeless use
		/// </summary>
		public new void Show(IWin32Window _owner)
		{
			// The owner is stored so that a later parameterless Show keeps the same owner.
			this.owner = _owner;

			//if minimized, return focus from the taskbar
			if (this.WindowState == FormWindowState.Minimized)
				this.WindowState = FormWindowState.Normal;

			//bring the form to front (the form doesn't get focus without this!)
			this.TopMost = true;

			//If the form is not visible we show it and focus it
			if (!Instance.Visible)
			{
				if (_owner != null)
					base.Show(_owner);		//Pass the windows owner if it's not null
				else
					base.Show();			//Otherwise simply show it normally

				this.BringToFront();	//reset focus
			}
			else
			{
				this.BringToFront();		//bring it to the front
			}

			this.TopMost = false;		//we don't need it always on top... just while being brought up.
		}

		/// <summary>
		/// Opens the login form where the user sets up the connection properties
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void loginToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Torrira.WebService.DataManager.Client.QuestionnaireManager.LoginForm loginForm = new Torrira.WebService.DataManager.Client.QuestionnaireManager.LoginForm();
			loginForm.ShowDialog();
		}

		#endregion

		#region Dispose [Important - override base Dispose !]

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (FileTransfersManager.Instance != null)
			{
				// The handler is removed only if the transfer manager still exists. Otherwise the
				// singleton manager would keep this form reachable.
				FileTransfersManager.Instance.QueUploadCompleted -= this.OnNewQueUploadedRefreshUI;
			}

			if (QMService.IsConnected)
			{
				// The connection handler is removed only while the service reports connected.
				QMService.Instance.ConnectionStatusChanged -= new EventHandler<Torrira.WebService.Tools.Common.EventArgs<ConnectionState>>(this.OnConnectionStatusChanged);
			}

			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);

			// The shared service instance is disposed after the form's own controls.
			if (QMService.Instance != null)
			{
				QMService.Instance.Dispose();
			}
		}

		#endregion

		#region Singleton private fields and ctor
		/// <summary>
		/// SingletonInternal holds Instance instance, and initializes on first reference to the SingletonInternal type.
		/// </summary>
		private class SingletonInternal
		{
			private static QuestionnaireManagementForm Create()
			{
				//	create the form
				QuestionnaireManagementForm loadForm = new QuestionnaireManagementForm();

				//	register a handler to intercept closing - shunt the close, and ensure it is merely hidden, because any further
				//	references will not create another instance
				loadForm.FormClosing += new System.Windows.Forms.FormClosingEventHandler(FormClosingHandler);
				// Return the form to the caller.
				return loadForm;
			}

			// This is the singleton form reference, created on first use of this type
			internal static readonly QuestionnaireManagementForm instance = Create();

			private static void FormClosingHandler(object _sender, FormClosingEventArgs _e)
			{
				//	save the form settings when closing so that the most recent actual settings are kept 
				Instance.SaveOptions();

				//	an exit or shutdown closes the form for good
				if (_e.CloseReason != CloseReason.UserClosing)
				{
					isShown = false;
					return;
				}
				// Shunt the close...
				_e.Cancel = true;
				// ...and hide the form instead.
				isShown = false;
				QuestionnaireManagementForm.Instance.Hide();
			}
		}
		#endregion

		#region Private types

		private class WindowWrapper : IWin32Window
		{
			public WindowWrapper(IntPtr handle)
			{
				this._hwnd = handle;
			}

			public IntPtr Handle { get { return this._hwnd; } }

			private readonly IntPtr _hwnd;
		}

		private enum DataContext
		{
			QuestionnaireGroup = 0,
			Questionnaire = 1,
		}

		private delegate void LoadDataDelegate();
		private delegate void UpdateConnectionStatusTextDelegate(string _text);
		private delegate void SetEnabledStateDelegate(bool _enabled);



		#endregion

		#region Private fields

		//	used for user comfort in displaying accumulative live errors
		private readonly TorriraMessageBox overwriteMsgBox = new TorriraMessageBox();

		//	the default start-up folder for all operations
		private static string workingDirectory;

		/// <summary>
		/// This setting is loaded in LoadOptions and persisted in SaveOptions under the "Options"
		/// key.
		/// </summary>
		private bool autoLockOnDownload = false;
		//	data storage for tracking and refreshing the 'current' data context
		private DataContext currentDataContext;

		//	data storage for managing the current group selection
		private int currentGroupId;

		//	data access interface to the web service
		private QuestionnaireManagerService dataManagerProxy;

		//	bugfix for the form code not initializing when context menu is called first
		private bool firstLoadDone = false;

		private IWin32Window owner;

		//	store for the questionnaire and group data loaded from the service
		private DataSet questionnaireDataSet;

		//	used for saving position on refresh
		private string savedLastPath = "";
		/// <summary>
		/// -1 means no questionnaire has been saved yet.
		/// </summary>
		private int savedSelectedQuestion = -1;
		private string storedStatus = "";
		#endregion
		/// <summary>
		/// Tracks whether the singleton form is shown; it is hidden rather than closed
		/// </summary>
		/// 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private static bool isShown = false;

		// called when a new que is uploaded, so you can refresh the ui
		public void OnNewQueUploadedRefreshUI(object sender, EventArgs e)
		{
			this.RefreshData();
		}

		protected void SavePosition()
		{
			// remember the last selected state
			UltraTreeNode selectedNode = this.ultraTreeGroups.ActiveNode;
			// The position is saved only when a real folder with cells is active. Otherwise the
			// previous savedLastPath and savedSelectedQuestion stay in place.
			if (selectedNode != null && selectedNode.Cells.Count > 0)
			{
				// FullPath is built from the node texts, so the same folder is found again after a
				// reload, provided its name and its parents' names have not changed.
				this.savedLastPath = selectedNode.FullPath;
				if (this.grdQuestionnaires.ActiveRow != null)
				{
					this.savedSelectedQuestion = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;
				}
			}
		}

		/// <summary>
		/// The search is depth-first over the tree and stops at the first node whose FullPath
		/// matches exactly. Returns null when nothing matches.
		/// </summary>
		protected UltraTreeNode FindInNodes(string _fullPathToFind, TreeNodesCollection _nodes)
		{
			UltraTreeNode foundNode = null;
			foreach (UltraTreeNode node in _nodes)
			{
				if (node.FullPath == _fullPathToFind)
				{
					foundNode = node;
					break;
				}
				else
				{
					foundNode = this.FindInNodes(_fullPathToFind, node.Nodes);
					if (foundNode != null)
					{
						break;
					}
				}
			}
			return foundNode;
		}

		protected void LoadLastPosition()
		{
			UltraTreeNode selectedNode = this.FindInNodes(this.savedLastPath, this.ultraTreeGroups.Nodes);
			if (selectedNode != null)
			{
				this.ultraTreeGroups.ActiveNode = selectedNode;
				this.ultraTreeGroups.ActiveNode.Selected = true;
				this.ultraTreeGroups.ActiveNode.Expanded = true;
				foreach (UltraGridRow row in this.grdQuestionnaires.Rows)
				{
					// The rows searched here are the ones bound by the folder activation just
					// above. The questionnaire is found only if it is still in that folder.
					if (this.savedSelectedQuestion == (int)row.Cells["Id"].Value)
					{
						this.grdQuestionnaires.ActiveRow = row;
						row.Selected = true;
						break;
					}
				}
			}
			else
			{
				// This fallback reads Nodes[0], so it assumes the tree has at least one node.
				this.ultraTreeGroups.ActiveNode = this.ultraTreeGroups.Nodes[0];
				this.ultraTreeGroups.Nodes[0].Selected = true;
				this.ultraTreeGroups.ActiveNode.Expanded = true;
			}
		}

		private void LoadOptions()
		{
			// the options are stored in the registry
			const string CDsgnKeyString = "Software\\TORRIRA\\Design\\7\\Options";

			// The key is opened writable and created if missing, so the first run works on an
			// empty registry.
			RegistryKey rkOptions = Registry.CurrentUser.OpenSubKey(CDsgnKeyString, true);
			if (rkOptions == null)
			{
				rkOptions = Registry.CurrentUser.CreateSubKey(CDsgnKeyString, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}

			// The bool is stored as the string "True" or "False", so it is parsed back from its
			// text. A missing value gives false, and so does text that cannot be parsed.
			bool.TryParse(rkOptions.GetValue("AutoLockQuestionnaireOnDownload", false).ToString(), out this.autoLockOnDownload);

			rkOptions.Close();
		}

		//	restores the form state from the last time it was opened, if any
		private void LoadDialogPreferences()
		{
			// the window state is stored in the registry
			const string CDsgnKeyString = @"Software\TORRIRA\Design\7\QuestionnaireManagerWindow";

			RegistryKey rkOptions = Registry.CurrentUser.OpenSubKey(CDsgnKeyString, true);
			if (rkOptions == null)
			{
				rkOptions = Registry.CurrentUser.CreateSubKey(CDsgnKeyString, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}

			// These values are written as ints by SaveOptions, so the cast assumes a numeric
			// registry value.
			int w = (int)rkOptions.GetValue("Width", this.Width);
			int h = (int)rkOptions.GetValue("Height", this.Height);
			// Saved sizes at or below 500 wide or 250 high are ignored, and the designer size is
			// kept.
			if (w > 500)
			{
				this.Width = w;
			}
			if (h > 250)
			{
				this.Height = (int)rkOptions.GetValue("Height", this.Height);
			}

			// Convert.ToBoolean accepts the stored "True"/"False" text and returns false when the
			// value is missing.
			if (Convert.ToBoolean(rkOptions.GetValue("IsMaximized")))
			{
				this.WindowState = FormWindowState.Maximized;
			}
			else
			{
				int x = (int)rkOptions.GetValue("PositionX", 0);
				int y = (int)rkOptions.GetValue("PositionY", 0);
				// Positions at or below 0 on either axis are not restored. For example, a window
				// saved at x = -8 opens at its default location.
				if (x > 0 && y > 0)
				{
					this.SetDesktopLocation(x, y);
				}
			}

			rkOptions.Close();
		}

		//	saves the form state for reload at next user login
		private void SaveOptions()
		{
			// the options are stored in the registry
			const string CDsgnKeyString = @"Software\TORRIRA\Design\7\Options";

			RegistryKey rkOptions = Registry.CurrentUser.OpenSubKey(CDsgnKeyString, true);
			if (rkOptions == null)
			{
				rkOptions = Registry.CurrentUser.CreateSubKey(CDsgnKeyString, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}

			// This is written as text, and LoadOptions parses it back with bool.TryParse.
			rkOptions.SetValue("AutoLockQuestionnaireOnDownload", this.autoLockOnDownload);

			rkOptions.Close();

			const string CDsgnKeyString2 = @"Software\TORRIRA\Design\7\QuestionnaireManagerWindow";

			rkOptions = Registry.CurrentUser.OpenSubKey(CDsgnKeyString2, true);
			if (rkOptions == null)
			{
				rkOptions = Registry.CurrentUser.CreateSubKey(CDsgnKeyString2, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}

			// Back up last questionnaire manager window position
			rkOptions.SetValue("PositionX", this.DesktopLocation.X);
			rkOptions.SetValue("PositionY", this.DesktopLocation.Y);
			rkOptions.SetValue("IsMaximized", this.WindowState == FormWindowState.Maximized);
			rkOptions.SetValue("Width", this.Width);
			rkOptions.SetValue("Height", this.Height);

			rkOptions.Close();
		}

		//	loads the questionnaires from the table into the grid object, sorting by the title
		//	and filtering by the parent id, which is the id of the grouping rather than the
		//	questionnaire itself
		private void LoadQuestionnaireForGroup(int _groupId)
		{
			// The filter keeps the rows of one folder, for example "parentId=12" for folder 12,
			// sorted by Name. DataViewRowState.CurrentRows drops rows already marked deleted.
			DataView view = new DataView(this.questionnaireDataSet.Tables["Questionnaires"], "parentId=" + this.CurrentGroupId.ToString(), "Name", DataViewRowState.CurrentRows);
			this.grdQuestionnaires.SetDataBinding(view, "");
		}

		//	Function to reset the two panes and the static store (effectively log the user off of the server).
		public void ClearData()
		{
			if (this.questionnaireDataSet != null)
			{
				// Clear empties every table but leaves the schema. The relations are then removed
				// so a later load can add them by name again.
				this.questionnaireDataSet.Clear();
				this.questionnaireDataSet.Relations.Clear();
				this.grdQuestionnaires.Refresh();
				this.ultraTreeGroups.Refresh();
			}
			this.ultraTreeGroups.ActiveNode = null;
			this.ultraTreeGroups.ActiveCell = null;
		}

		//	loads the data into the forms from the web service
		private void LoadData()
		{
			try
			{
				//	apply a message to the UI so the user knows something is happening
				this.storedStatus = this.toolStripStatusLabelConnectionStatus.Text;
				this.Invoke(new UpdateConnectionStatusTextDelegate(this.UpdateConnectionStatusText), new object[] { ResourceProvider.GetString("QuestionnaireManager_LoadingData") });

				// load the web data
				MethodResult webResult;
				DataSet newDataSet = this.dataManagerProxy.GetQuestionnaireList(out webResult);

				if (!webResult.HandleWebServiceResult() || newDataSet == null)
				{
					return;
				}

				// work out the top level groups as a collection to bootstrap our dataset
				DataRow[] recursiveNodeRootSet = newDataSet.Tables[0].Select("ParentId is null", "");
				// Clone copies only the schema. The root rows are added below by value through
				// ItemArray, so the new table holds copies and not the original rows.
				DataTable topLevelGroups = newDataSet.Tables[0].Clone();
				{
					topLevelGroups.TableName = "TopLevelGroups";
					foreach (DataRow row in recursiveNodeRootSet)
					{
						topLevelGroups.Rows.Add(row.ItemArray);
					}
				}

				this.grdQuestionnaires.BeginUpdate();
				{
					// add in the new table
					newDataSet.Tables.Add(topLevelGroups);

					// add the relationships to enable deep recursion from the virtual root node
					newDataSet.Relations.Add("TopGroupGroup", topLevelGroups.Columns["Id"], newDataSet.Tables[0].Columns["ParentId"], false);
					// Both relations are created with constraints off. With them on, the first
					// relation would require every non-null ParentId in the full table to exist
					// among the top-level rows, and deeper folders would break that rule.
					newDataSet.Relations.Add("GroupGroup", newDataSet.Tables[0].Columns["Id"], newDataSet.Tables[0].Columns["ParentId"], false);

					this.questionnaireDataSet = newDataSet;

				}
				this.grdQuestionnaires.EndUpdate();

				// suspend drawing on the tree while it is updated
				this.ultraTreeGroups.BeginUpdate();
				{
					// The tree is bound to "TopLevelGroups" so that only root folders appear at
					// the first level. Deeper levels appear through the TopGroupGroup and
					// GroupGroup relations.
					this.ultraTreeGroups.DataMember = "TopLevelGroups";
					this.ultraTreeGroups.ColumnSettings.ShowBandNodes = ShowBandNodes.Default;
					this.ultraTreeGroups.Override.NodeAppearance.Image = 0;
					this.ultraTreeGroups.DataSource = this.questionnaireDataSet;

					// The first root node is activated after each load. This replaces any earlier
					// selection, which is why RefreshData saves the position before the load and
					// restores it after.
					if (this.ultraTreeGroups.Nodes.Count > 0)
					{
						this.ultraTreeGroups.Select();
						this.ultraTreeGroups.ActiveNode = this.ultraTreeGroups.Nodes[0];
						this.ultraTreeGroups.Nodes[0].Selected = true;
						this.ultraTreeGroups.ActiveNode.Expanded = true;
					}
				}
				this.ultraTreeGroups.EndUpdate(true);

				// restore the status text
				this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;

			}
			// this could bring down the connection
			catch (WebException webEx)
			{
				this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
				// Every WebException is reported with the same generic connection message and then
				// ends the session, which disables the UI through the status event.
				this.DisplayWebGlobalException(webEx);
				if (QMService.IsConnected)
				{
					QMService.Disconnect(true);
				}
			}
			catch (Exception ex)
			{
				this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
				this.DisplayGlobalException(ex);
			}
		}

		//	this handles display exceptions that come from the web service when a questionnaire is selected
		private void DisplayWebGlobalException(WebException _exception)
		{
			MessageBox.Show(ResourceProvider.GetString("TransferManager_ConnectionFailedException"), ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		//	this handles display exceptions that come from the web service when a questionnaire is selected
		public void DisplayGlobalException(Exception _e)
		{
			MessageBox.Show(_e.Message, ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		//	catches and displays global web service errors like connectivity, web host, and
		//	configuration errors that are not handled by the web service result objects
		//	this is just to make sure that no errors go unhandled, but note that if an error
		//	gets handled here it has not been disposed properly when it hits this level and
		//	needs to be wrapped (it still could be thrown from deeper within the NET tiers)
		private void ExceptionHandler(object sender, UnhandledExceptionEventArgs e)
		{
			//	handle the different types of exceptions
			if (e.ExceptionObject is SoapException)
			{
				MessageBox.Show(((SoapException)e.ExceptionObject).Message, ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		//	updates the text on the form bottom left bar by calling the appropriate method from the invoker
		private void UpdateConnectionStatusText(string _text)
		{
			this.toolStripStatusLabelConnectionStatus.Text = _text;
		}

		//	handles turning the ui form on or off (so that the user cannot perform functions,
		//	ideally, when not connected
		private void SetEnabledState(bool _enabled)
		{
			this.ultraToolbarsManagerMain.Enabled = _enabled;
		}

		//	updates the activated state of the ui based on the current connection status
		//	this is utilized from the form's status change event and to set the status the
		//	first time the form is opened
		private void SetupUIBaseOnConnectionStatus()
		{
			this.SetupUIBaseOnConnectionStatus(QMService.Instance.ConnectionStatus);
		}

		//	handles connection status changes
		//	when the connection status goes to connected display data and activate ui
		//	when it goes to attempting to connect say so
		//	when it goes to login failed or disconnected de-activate the ui and clear the data
		private void OnConnectionStatusChanged(object _sender, Torrira.WebService.Tools.Common.EventArgs<ConnectionState> _connectionStateEventsArgs)
		{
			this.SetupUIBaseOnConnectionStatus(_connectionStateEventsArgs.Value);
		}

		//	updates the activated state of the ui based on the input connection status
		//	this is utilized from the form's status change event and to set the status the
		//	first time the form is opened
		private void SetupUIBaseOnConnectionStatus(ConnectionState _state)
		{
			switch (_state)
			{
				case ConnectionState.Connected:
					// remember that the first load has been done
					if (!this.firstLoadDone) this.firstLoadDone = true;

					// refresh the web access class proxy
					this.Invoke(new MethodInvoker(() => this.dataManagerProxy = QMService.Proxy));
					// load the master questionnaire list
					this.Invoke(new LoadDataDelegate(this.LoadData), null);
					// set the status text
					this.Invoke(new UpdateConnectionStatusTextDelegate(this.UpdateConnectionStatusText), new object[] { QMService.ConnectionStatusText });
					// activate the ui
					this.Invoke(new SetEnabledStateDelegate(this.SetEnabledState), new object[] { true });
					break;

				case ConnectionState.Connecting:
					// set the status text
					this.Invoke(new UpdateConnectionStatusTextDelegate(this.UpdateConnectionStatusText), new object[] { QMService.ConnectionStatusText });
					break;

				case ConnectionState.LoginFailed:
					// set the status text
					this.Invoke(new UpdateConnectionStatusTextDelegate(this.UpdateConnectionStatusText), new object[] { QMService.ConnectionStatusText });
					// de-activate the ui
					this.Invoke(new SetEnabledStateDelegate(this.SetEnabledState), new object[] { false });
					// de-initialize web service access
					this.Invoke(new MethodInvoker(() =>
					{
						// The proxy is cleared before the data. Handlers that test
						// dataManagerProxy for null then treat the form as offline at once.
						this.dataManagerProxy = null;
						this.ClearData();
					}));
					break;

				case ConnectionState.Disconnected:
					// de-activate the ui
					this.Invoke(new SetEnabledStateDelegate(this.SetEnabledState), new object[] { false });
					// set the status text
					this.Invoke(new UpdateConnectionStatusTextDelegate(this.UpdateConnectionStatusText), new object[] { QMService.ConnectionStatusText });
					// de-initialize web service access
					this.Invoke(new MethodInvoker(() =>
					{
						this.dataManagerProxy = null;
						this.ClearData();
					}));

					break;

				default:
					break;
			}
		}

		//	handles instantly disconnecting from the web service
		private void Disconnect()
		{
			// clear the proxy reference
			if (this.dataManagerProxy != null)
			{
				// The field is cleared before Disconnect is called. If the status event fires
				// during the call, the form is already marked offline.
				this.dataManagerProxy = null;

				// attempt to immediately disconnect data connection - an additional update will happen
				// via the event handler as well, but if it happens here it shuts the ui off immediately
				QMService.Disconnect(false);

			}
		}

		//	handles creating a new, empty questionnaire
		private void CreateNewQuestionnaire(string _localQueFileName)
		{
			if (QMService.IsConnected)
			{
				try
				{
					// Questionnaires can only be created inside a folder, not at the root (id 0).
					if (this.CurrentGroupId == 0)
					{
						throw new Exception(ResourceProvider.GetString("QuestionnaireManager_NotInFolderError"));
					}

					string questionnaireName = "";
					string queFileName = "";


					// pass in the _localQueFileName to let the new questionnaire dialog set options based on the file
					if (NewQuestionnaireDialog.Execute(_localQueFileName, out questionnaireName, out queFileName) == true)
					{
						// create a new questionnaire - the result is the id in the db of the questionnaire
						MethodResult webResult;
						// The service returns the new database id, and it is used as the upload
						// target below.
						int questionnaireId = this.dataManagerProxy.CreateQuestionnaire(this.CurrentGroupId, questionnaireName, out webResult);

						if (!webResult.HandleWebServiceResult())
						{
							// some error flow - should not be possible
							return;
						}

						// now we need to upload the file, but we will upload it in a Non-Destructive matter
						if (File.Exists(queFileName))
						{
							//	show the transfers form in case it hasn't been shown yet
							this.ShowFileTransferIfNotVisibleButKeepFocus();
							// The final true argument differs from the plain publish in
							// UpdateQuestionnaire, which omits it.
							FileTransfersManager.Instance.Add(new QueFileUpload(questionnaireId, questionnaireName, queFileName, true));
						}
						else
						{
							this.Refresh();
						}
					}
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}

		//	handles creating a new, empty questionnaire group
		private void CreateNewGroup(int _parentGroupId)
		{
			if (QMService.IsConnected)
			{
				try
				{
					string groupName = string.Empty;
					// An empty name is the dialog's starting value. A cancelled dialog creates
					// nothing.
					if (EditNameDialog.Execute(ResourceProvider.GetString("QuestionnaireManager_NewFolderPrompt"), ref groupName) == true)
					{

						this.BeginWait(ResourceProvider.GetString("QuestionnaireManager_CreatingFolderStatus"), groupName);
						try
						{
							MethodResult webResult;
							this.dataManagerProxy.CreateQuestionnaireGroup(_parentGroupId, groupName, out webResult);
							if (!webResult.HandleWebServiceResult())
							{
								return;
							}
						}
						finally
						{
							this.EndWait();
						}

						// update the display
						this.RefreshData();
					}
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					this.DisplayGlobalException(ex);
				}
			}
		}

		//	handles renaming the selected group
		private void RenameSelectedGroup()
		{
			if (QMService.IsConnected)
			{
				try
				{
					//	if there is no selected group, kick back
					if (this.CurrentGroupId == 0)
					{
						return;
					}

					//	get the current group name from the node
					string groupName = (string)this.ultraTreeGroups.ActiveNode.Cells["Name"].Value;
					if (EditNameDialog.Execute(ResourceProvider.GetString("QuestionnaireManager_EditFolderPrompt"), ref groupName) == true)
					{
						this.BeginWait(ResourceProvider.GetString("QuestionnaireManager_RenamingFolderStatus"), groupName);

						try
						{
							MethodResult webResult = this.dataManagerProxy.RenameQuestionnaireGroup(this.CurrentGroupId, groupName);
							if (!webResult.HandleWebServiceResult())
							{
								return;
							}
						}
						finally
						{
							this.EndWait();
						}

						// The node text is updated and the new path saved before the refresh, so
						// that LoadLastPosition can find the folder under its new name.
						this.ultraTreeGroups.ActiveNode.Cells["Name"].Value = groupName;
						this.ultraTreeGroups.ActiveNode.Text = groupName;
						this.savedLastPath = this.ultraTreeGroups.ActiveNode.FullPath;

						this.RefreshData();
					}
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					this.DisplayGlobalException(ex);
				}
			}
		}

		//	deletes the selected group, but only if the group is empty
		private void DeleteSelectedGroup()
		{
			if (QMService.IsConnected)
			{
				try
				{
					// you can't delete the root of the tree...
					if (this.CurrentGroupId == 0)
					{
						MessageBox.Show(ResourceProvider.GetString("QuestionnaireManager_CantDeleteFolderError"), ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// you can't delete a group that has a 'null' parent id
					if (this.ultraTreeGroups.ActiveNode.Cells["ParentId"].Value == null || this.ultraTreeGroups.ActiveNode.Cells["ParentId"].Value == System.DBNull.Value)
					{
						MessageBox.Show(ResourceProvider.GetString("QuestionnaireManager_CantDeleteMainFolderError"), ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// The grid shows only the questionnaires of the current folder, so a non-empty
					// grid means the folder still holds questionnaires.
					if (this.grdQuestionnaires.Rows.Count > 0)
					{
						MessageBox.Show(ResourceProvider.GetString("QuestionnaireManager_FolderNotEmptyError"), ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// you can't delete a group if we don't mean ot so ask...
					if (MessageBox.Show(ResourceProvider.GetString("QuestionnaireManager_DeleteFolderPrompt"), this.ultraTreeGroups.ActiveNode.Cells["Name"].Value.ToString(), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
					{
						return;
					}

					if (!this.dataManagerProxy.DeleteQuestionnaireGroup(this.CurrentGroupId).HandleWebServiceResult())
					{
						return;
					}

					// remove the row from the data source
					((DataRowView)this.ultraTreeGroups.ActiveNode.ListObject).Row.Delete();
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}

		//	handles deleting the selected questionnaire
		private void DeleteSelectedQuestionnaire()
		{
			if (QMService.IsConnected)
			{
				try
				{
					if (this.grdQuestionnaires.ActiveRow == null)
					{
						return;
					}

					int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;

					// check the modal flag for the questionnaire
					if (QMService.QuestionnaireIsLocked(questionnaireId))
					{
						QMService.ShowIsLockedMessageBox();
						return;
					}

					if (MessageBox.Show(ResourceProvider.GetString("QuestionnaireManager_DeleteQuestionnairePrompt"), this.grdQuestionnaires.ActiveRow.Cells["Name"].Value.ToString(), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
					{
						return;
					}

					if (!this.dataManagerProxy.DeleteQuestionnaire(questionnaireId).HandleWebServiceResult())
					{
						return;
					}

					// mark the row deleted
					((DataRowView)this.grdQuestionnaires.ActiveRow.ListObject).Row.Delete();
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}

		//	handles renaming the selected questionnaire
		private void RenameSelectedQuestionnaire()
		{
			if (QMService.IsConnected)
			{
				try
				{
					//	if there is no active questionnaire

					if (this.grdQuestionnaires.ActiveRow == null)
					{
						return;
					}

					int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;
					string questionnaireName = (string)this.grdQuestionnaires.ActiveRow.Cells["Name"].Value;

					// ask for the new name
					if (EditNameDialog.Execute(ResourceProvider.GetString("QuestionnaireManager_EditQuestionnairePrompt"), ref questionnaireName) == true)
					{
						// indicate to the user that there is a process running which will take some time
						this.BeginWait(ResourceProvider.GetString("QuestionnaireManager_RenamingQuestionnaireStatus"), questionnaireName);
						try
						{
							try
							{
								MethodResult rsltErrorResult = this.dataManagerProxy.RenameQuestionnaire(questionnaireId, questionnaireName);
								// on failure the exception message is a resource key that is translated before it is shown
								if (!rsltErrorResult.Success)
								{
									rsltErrorResult.ExceptionMessage = ResourceProvider.GetString(rsltErrorResult.ExceptionMessage);
									if (!rsltErrorResult.HandleWebServiceResult())
									{
										return;
									}
								}
							}
							catch (Exception)
							{
								throw;

							}
						}
						finally
						{
							this.EndWait();
						}

						// update the grid
						this.grdQuestionnaires.ActiveRow.Cells["Name"].Value = questionnaireName;
					}
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					this.DisplayGlobalException(ex);
				}
			}
		}

		//	locates the linked grouping in the tree given the parameters set
		private UltraTreeNode findNode(TreeNodesCollection nodes, int groupId)
		{
			foreach (UltraTreeNode node in nodes)
			{
				if (groupId == (int)node.Cells["Id"].Value)
				{
					return node;
				}
				else
				{
					UltraTreeNode foundNode = this.findNode(node.Nodes, groupId);
					if (foundNode != null)
					{
						return foundNode;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// This method should be used when we download/upload/publish any questionnaire or group
		/// 
		/// Shows a wait cursor and the action in the status bar
		/// </summary>
		private void BeginWait(string _actionLabel, string _actionToolTip)
		{
			this.Cursor = Cursors.WaitCursor;

			this.toolStripStatusLabelConnectionStatus.Text = _actionLabel;

			// update the ui so the user knows something is happening and yield to process trying to 'get to' the page...
			Application.DoEvents();
		}

		/// <summary>
		/// This method should be used when a webservice call has completed and re-enables the ui for the user
		/// 
		/// Reset the cursor to default and restore the connection status text
		/// </summary>
		private void EndWait()
		{
			this.Cursor = Cursors.Default;

			//	reset the status label to reflect reality - the same as in the 'BeginWait' function
			this.Invoke(new MethodInvoker(() =>
											{
												// restore the status text
												this.toolStripStatusLabelConnectionStatus.Text = QMService.ConnectionStatusText;
											}));
		}

		//	this function encapsulates getting the active que from the grid
		//	but has been expanded to intelligently produce a good que file name
		//	based on the active row
		private string GetActiveQueName()
		{
			if (this.grdQuestionnaires.ActiveRow == null)
			{
				return "";
			}

			string queFileName = string.Empty;

			// see if the questionnaire has been published and we have that file
			string lastPublished = (this.grdQuestionnaires.ActiveRow.Cells["LastPublicationQUEFile"].Value).ToString().Trim();
			// it is not default - use the published que if it exists
			if (lastPublished.Length > 0)
			{
				queFileName = lastPublished;
			}
			else
			{
				// well, if we don't have a .que, we have to create one
				queFileName = (string)this.grdQuestionnaires.ActiveRow.Cells["Name"].Value + ".que";
			}

			// just return the full path to a name we believe to be correct - we assume it exists in
			// the working directory - this only supports .que files
			return Path.Combine(WorkingDirectory, queFileName);
		}

		//	publishes the selected questionnaire to the web service, called from menu-'Publish Selected'
		private void UpdateSelectedQuestionnaire()
		{
			if (QMService.IsConnected)
			{
				try
				{
					//	if there is no active questionnaire
					if (this.grdQuestionnaires.ActiveRow == null)
					{
						return;
					}

					int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;
					string questionnaireName = this.grdQuestionnaires.ActiveRow.Cells["Name"].Value.ToString();

					// check the modal flag for the questionnaire and override if needed
					if (QMService.QuestionnaireIsLocked(questionnaireId))
					{
						QMService.ShowIsLockedMessageBox();
						return;
					}

					// try to get the filename to open
					string queFileName = this.GetActiveQueName();

					// configure the open dialog 
					openFileDialogQUE.InitialDirectory = Path.GetDirectoryName(queFileName);
					openFileDialogQUE.FileName = Path.GetFileName(queFileName);

					// ask the user for a file name
					if (openFileDialogQUE.ShowDialog() == DialogResult.OK)
					{
						// upload the data using the common function
						this.UpdateQuestionnaire(questionnaireId, questionnaireName, openFileDialogQUE.FileName, queFileName);
					}
				}
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					//check the connection
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}

		//	publishes a questionnaire file to the server
		private void UpdateQuestionnaire(int _questionnaireId, string _questionnaireName, string _localQueFileName, string _serverQueFileName)
		{
			if (QMService.IsConnected)
			{
				try
				{
					string globalName = Path.GetFileName(_localQueFileName);
					string localName = Path.GetFileName(_serverQueFileName);

					// ask if the user wants to overwrite the selected file, warning if the names don't match
					if (globalName == localName)
					{
						// The form is brought forward so the MessageBox appears above the transfer
						// window that may have been shown.
						BringToFront();
						if (MessageBox.Show(string.Format(ResourceProvider.GetString("QuestionnaireManager_UpdateQuestionnairePrompt"), _localQueFileName, _questionnaireName), _questionnaireName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						{
							return;
						}
					}
					else
					{
						BringToFront();
						if (MessageBox.Show(ResourceProvider.GetString("QuestionnaireManager_QUEDoNotMatchError") + Environment.NewLine + string.Format(ResourceProvider.GetString("QuestionnaireManager_UpdateQuestionnairePrompt"), _localQueFileName, _questionnaireName), _questionnaireName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
						{
							return;
						}
					}

					//	show the transfers form in case it hasn't been shown yet
					this.ShowFileTransferIfNotVisibleButKeepFocus();
					FileTransfersManager.Instance.Add(new QueFileUpload(_questionnaireId, _questionnaireName, _localQueFileName));
				}
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}

		//	downloads the selected questionnaire from the server, called from menu-'Download Selected'
		//	presents a save as dialog for the file name and location and queues the download
		private void DownloadSelectedQuestionnaire()
		{

			if (QMService.IsConnected)
			{
				try
				{
					// check to make sure there is an active row - leave if not
					if (this.grdQuestionnaires.ActiveRow == null)
					{
						return;
					}

					// get the id and name out of the row
					int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;
					string questionnaireName = (string)this.grdQuestionnaires.ActiveRow.Cells["Name"].Value;

					//	figure out a good, default, file name
					string queFileName = this.GetActiveQueName();
					this.saveFileDialogQUE.FileName = Path.GetFileNameWithoutExtension(queFileName);

					// figure out a good, default, save location, which is the most recent
					// 'save as' / download location the user selected or the working directory
					if (Settings.Default.Questionnaire_Manager_LastQueSavingFolder == "")
					{
						this.saveFileDialogQUE.InitialDirectory = WorkingDirectory;
					}
					else
					{
						this.saveFileDialogQUE.InitialDirectory = Settings.Default.Questionnaire_Manager_LastQueSavingFolder;
					}

					if (this.saveFileDialogQUE.ShowDialog() == DialogResult.OK)
					{
						// get the names of the file if it is different to the name of the questionnaire
						// and the directory name in which the questionnaire will be saved
						string fileName = Path.GetFileName(this.saveFileDialogQUE.FileName);
						string directoryName = Path.GetDirectoryName(this.saveFileDialogQUE.FileName);

						// update the storage for the last save location
						Settings.Default.Questionnaire_Manager_LastQueSavingFolder = directoryName;

						// if the names of the files match, ask if the user would like to overwrite the file
						if (queFileName == fileName && MessageBox.Show(string.Format(ResourceProvider.GetString("QuestionnaireManager_OverWriteQueOnDownload"), this.saveFileDialogQUE.FileName, directoryName), fileName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						{
							return;
						}

						// update the external file name to the selected filename in all cases
						queFileName = this.saveFileDialogQUE.FileName;

						// With auto-lock on, the lock request runs without a confirmation prompt
						// before the download is queued.
						if (autoLockOnDownload)
							ChangeSelectedQuestionnaireLockStatus(true, false);

						//	show the transfers form in case it hasn't been shown yet
						this.ShowFileTransferIfNotVisibleButKeepFocus();
						FileTransfersManager.Instance.Add(new QueFileDownload(questionnaireId, questionnaireName, queFileName));

					}

				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					//check the connection
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}

		//	sets the selected questionnaire to locked, which prevents it from being
		//	edited and/or published by anyone other than who has locked it
		private void ChangeSelectedQuestionnaireLockStatus(bool _lock, bool _silent)
		{
			//	no selected questionnaire
			object o = this.grdQuestionnaires.ActiveRow.Cells["Locked"].Value;
			if (o == null)
				return;

			if (this.grdQuestionnaires.ActiveRow == null || (_lock && (bool)o))
			{
				return;
			}

			int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;

			// process a success of some kind and check the results for further ops
			MethodResult webResult;

			if (!_silent)
			{
				string promptTitle;
				if (_lock)
				{
					promptTitle = ResourceProvider.GetString("QuestionnaireManager_LockQuestionnairePrompt");
				}
				else
				{
					promptTitle = ResourceProvider.GetString("QuestionnaireManager_UnlockQuestionnairePrompt");
				}

				// confirm the operation
				if (MessageBox.Show(promptTitle, this.grdQuestionnaires.ActiveRow.Cells["Name"].Value.ToString(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return;
				}
			}
			if (QMService.IsConnected)
			{
				try
				{
					if (_lock)
					{
						webResult = this.dataManagerProxy.LockQuestionnaire(questionnaireId);
						// The grid is changed only on success. A failure is reported through
						// HandleWebServiceResult below.
						if (webResult.Success)
						{
							this.grdQuestionnaires.ActiveRow.Cells["Locked"].Value = true;
							this.grdQuestionnaires.ActiveRow.Cells["LockStatus"].Value = this.imageListQuestionnaires.Images[0];
						}
					}
					else
					{
						webResult = this.dataManagerProxy.UnlockQuestionnaire(questionnaireId);
						if (webResult.Success)
						{
							this.grdQuestionnaires.ActiveRow.Cells["Locked"].Value = false;
							// Clearing the image matches what InitializeRow shows for an unlocked
							// row.
							this.grdQuestionnaires.ActiveRow.Cells["LockStatus"].Value = null;
						}
					}

					if (!webResult.HandleWebServiceResult())
					{
						return;
					}

				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}





		//	called to download all the existing include files (pulls from server to local)
		private void DownloadIncludeFiles()
		{
			//	check to make sure there is an active questionnaire selected - no questionnaire, no files,
			//	but nothing else is wrong if there isn't (so just go away)
			if (this.grdQuestionnaires.ActiveRow == null)
			{
				return;
			}

			// get the current questionnaire id and name (used for display mainly
			int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;
			string questionnaireName = (string)this.grdQuestionnaires.ActiveRow.Cells["Name"].Value;
			this.BeginWait(ResourceProvider.GetString("QuestionnaireManager_RetrievingIncludeFileList"), questionnaireName);

			if (QMService.IsConnected)
			{
				try
				{
					// ask the user, using the include manager form, which files
					MethodResult webResult;
					DataSet includeFileList = this.dataManagerProxy.GetIncludeFileList(questionnaireId, out webResult);
					// The wait ends as soon as the list has arrived, before the selection dialog
					// opens.
					this.EndWait();
					if (!webResult.HandleWebServiceResult())
					{
						return;
					}

					//	the we will accumulate the items we want to download (if the user chooses them)
					IList<string> selectedItems;

					// launch the user dialog which will allow the user to select which files
					if (IncludeFilesManager.Execute(includeFileList, ResourceProvider.GetString("QuestionnaireManager_SelectFileToDownloadPrompt"), out selectedItems) == false)
					{
						// cancel was selected
						return;
					}

					// ask for the save location using the internal folder browser dialog
					string basePath;

					if (Settings.Default.Questionnaire_Manager_LastSavingFolder == "")
					{
						this.saveFolderDialogInclude.SelectedPath = WorkingDirectory;
					}
					else
					{
						this.saveFolderDialogInclude.SelectedPath = Settings.Default.Questionnaire_Manager_LastSavingFolder;
					}

					if (this.saveFolderDialogInclude.ShowDialog() == DialogResult.OK)
					{
						basePath = this.saveFolderDialogInclude.SelectedPath;
					}
					else
					{
						// cancel was selected
						return;
					}

					// make sure the folder we pointed at exists, before doing any more work
					if (Directory.Exists(basePath))
					{
						// start at the base path
						this.overwriteMsgBox.Reset();

						// for each selected item, download it, if it exists locally, ask to overwrite
						foreach (string selectedFile in selectedItems)
						{
							// set the full path and determine if the file exists
							string fileName = Path.Combine(basePath, selectedFile);

							// only write files that stay inside the chosen folder
							if (!IsInsideFolder(basePath, fileName))
							{
								// A name from the server such as "..\x.inc" resolves outside the
								// chosen folder, so it is skipped without any prompt and nothing
								// is queued for it.
								continue;
							}

							// if the file exists ask to over-write
							if (File.Exists(fileName))
							{

								//	tell the user what folder the file is already in
								string baseFolder = basePath.Replace(Path.GetDirectoryName(basePath) + Path.DirectorySeparatorChar, "");
								// Only the last folder name is shown. For example,
								// "C:\Work\Includes" shows "Includes".
								if (this.overwriteMsgBox.ShowBox(string.Format(ResourceProvider.GetString("QuestionnaireManager_OverWriteIncludeOnDownload"), selectedFile, baseFolder), selectedFile) == TorriraMsgBoxResult.Yes)
								{
									this.saveFileDialogInclude.InitialDirectory = basePath;
									this.saveFileDialogInclude.FileName = selectedFile;
									// When the user confirms, a save dialog offers a different
									// target name. Cancelling that dialog skips this file only.
									if (this.saveFileDialogInclude.ShowDialog() != DialogResult.OK)
									{
										continue;
									}
									fileName = this.saveFileDialogInclude.FileName;
								}
							}

							this.BeginWait(string.Format(ResourceProvider.GetString("QuestionnaireManager_CompressingFile"), selectedFile), "");
							FileTransfersManager.Instance.Add(new IncludeFileDownload(questionnaireId, questionnaireName,
								fileName, selectedFile));
							this.EndWait();

							// The folder is remembered only once at least one file has been
							// queued.
							Settings.Default.Questionnaire_Manager_LastSavingFolder = basePath;

							//	show the transfers form in case it hasn't been shown yet
							this.ShowFileTransferIfNotVisibleButKeepFocus();
						}
					}
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					//check the connection
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					this.DisplayGlobalException(ex);
				}
			}
		}

		//	uploads include files to the existing questionnaire on the server - overwriting, as needed, those
		//	that already exist
		private void UploadIncludeFiles()
		{
			if (QMService.IsConnected)
			{
				try
				{
					// check for an active questionnaire and break if not
					if (this.grdQuestionnaires.ActiveRow == null)
					{
						return;
					}
					int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;

					// check the modal flag for the questionnaire and override if needed
					if (QMService.QuestionnaireIsLocked(questionnaireId))
					{
						QMService.ShowIsLockedMessageBox();
						return;
					}

					string questionnaireName = (string)this.grdQuestionnaires.ActiveRow.Cells["Name"].Value;

					// determine the base path for any included files
					string queFileName = this.GetActiveQueName();

					this.openFileDialogInclude.InitialDirectory = Path.GetDirectoryName(queFileName);
					this.openFileDialogInclude.Multiselect = true;
					if (this.openFileDialogInclude.ShowDialog() == DialogResult.OK)
					{
						//	upload the files
						this.UploadIncludeFiles(questionnaireId, questionnaireName, this.openFileDialogInclude.FileNames);
					}
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					//check the connection
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}

		private void ShowFileTransferIfNotVisibleButKeepFocus()
		{
			// Show the Files Transfers
			FilesTransfersForm.Instance.Show();
		}

		//	checks that the resolved path lies within the given base folder
		private static bool IsInsideFolder(string _basePath, string _path)
		{
			// The base is normalised to exactly one trailing separator, so "C:\Work" and
			// "C:\Work\" both become "C:\Work\". This also keeps a sibling such as
			// "C:\Work2\a.inc" from matching the prefix "C:\Work".
			string baseFull = Path.GetFullPath(_basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(_path);
			// Windows paths are case-insensitive, so "c:\work\A.INC" counts as inside "C:\Work\".
			// GetFullPath has already resolved any "..", so "C:\Work\..\x.inc" becomes "C:\x.inc"
			// and fails this test.
			return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
		}

		//	called to handle deleting include files from a questionnaire on the server
		private void DeleteIncludeFiles()
		{
			if (QMService.IsConnected)
			{
				try
				{
					// check for an active questionnaire - break out if there is not one
					if (this.grdQuestionnaires.ActiveRow == null)
					{
						return;
					}

					// get the id and name from the active questionnaire
					int questionnaireId = (int)this.grdQuestionnaires.ActiveRow.Cells["Id"].Value;
					string questionnaireName = (string)this.grdQuestionnaires.ActiveRow.Cells["Name"].Value;

					this.BeginWait(ResourceProvider.GetString("QuestionnaireManager_RetrievingIncludeFileList"), questionnaireName);
					// ask the user, using the include manager form, which files
					MethodResult webResult;
					DataSet includeFileList = this.dataManagerProxy.GetIncludeFileList(questionnaireId, out webResult);
					this.EndWait();

					if (!webResult.HandleWebServiceResult())
					{
						return;
					}

					// the we will accumulate the items we want to delete (if the user chooses them)
					IList<string> selectedItems;

					// launch the user dialog which will allow the user to select which files
					if (IncludeFilesManager.Execute(includeFileList, ResourceProvider.GetString("QuestionnaireManager_DeleteFilePrompt"), out selectedItems) == false)
					{
						// cancel was selected
						return;
					}

					// delete all the selected files through the web service
					if (QMService.IsConnected && selectedItems.Count > 0)
					{
						// This cast assumes IncludeFilesManager returns a List<string>.
						string[] files = (selectedItems as List<string>).ToArray();
						this.storedStatus = this.toolStripStatusLabelConnectionStatus.Text;
						this.Invoke(new UpdateConnectionStatusTextDelegate(this.UpdateConnectionStatusText), new object[] { ResourceProvider.GetString("QuestionnaireManager_DeletingIncludeFiles") });
						// The handler is attached before the async call starts and is detached in
						// the completion handler, so it runs once per deletion.
						QMService.Proxy.DeleteIncludeFilesCompleted += new DeleteIncludeFilesCompletedEventHandler(this.QMServiceDeleteIncludesFilesCompleted);
						QMService.Proxy.DeleteIncludeFilesAsync(questionnaireId, files);

					}
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					//check the connection
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.EndWait();

					this.DisplayGlobalException(ex);
				}
			}
		}

		private void QMServiceDeleteIncludesFilesCompleted(object sender, DeleteIncludeFilesCompletedEventArgs e)
		{
			//	restore the status text (on the ui thread)
			this.Invoke(new UpdateConnectionStatusTextDelegate(this.UpdateConnectionStatusText), new object[] { this.storedStatus });

			if (QMService.IsConnected)
			{
				try
				{
					QMService.Proxy.DeleteIncludeFilesCompleted -= new DeleteIncludeFilesCompletedEventHandler(this.QMServiceDeleteIncludesFilesCompleted);
					e.Result.HandleWebServiceResult();
				}
				catch (Exception) { }

			}
		}

		//	event called when the user clicks on a row - selects the row under the mouse so that
		//	the context menu acts on it
		private void OnRowClickSelectTheRow(object _sender, MouseEventArgs _e)
		{
			Point mousePoint = new Point(_e.X, _e.Y);
			// The mouse point is hit-tested down to a cell. Clicks on headers or on empty space
			// leave the current selection unchanged.
			UltraGridCell cell = ((UltraGrid)_sender).DisplayLayout.UIElement.ElementFromPoint(mousePoint).GetContext(typeof(UltraGridCell)) as UltraGridCell;
			if (cell != null)
			{
				//	set the cell active
				this.grdQuestionnaires.ActiveRow = cell.Row;
				cell.Row.Selected = true;
			}
		}

		private void filesTransfersToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Show the Files Transfers
			FilesTransfersForm.Instance.Show();
		}
		#region Drag-and-Drop methods
		//	sets the status icon based on the drag information and makes sure no errors
		//	are generated
		private void grdQuestionnaires_DragOver(object sender, DragEventArgs e)
		{
			// make sure we don't allow 'inserting' into the root node
			if (this.CurrentGroupId == 0)
			{
				return;
			}

			// check to see if the data is a file drop and supported - the effect is
			// decided from what is dragged and where - in this case copy, move or none
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				// continue to say no by default
				e.Effect = DragDropEffects.None;

				UltraGrid grid = sender as UltraGrid;

				// check for over-scroll and initiate scrollbar movement if requested
				Point clientHitLoc = grid.PointToClient(new Point(e.X, e.Y));
				// Hovering within 20 pixels of the top or bottom edge scrolls one line per
				// DragOver event.
				if (this.grdQuestionnaires.HasVertScrollBar())
					if (clientHitLoc.Y < 20)
					{
						this.grdQuestionnaires.ActiveRowScrollRegion.Scroll(RowScrollAction.LineUp);
					}
					else
					{
						if (clientHitLoc.Y > grid.Height - 20)
							this.grdQuestionnaires.ActiveRowScrollRegion.Scroll(RowScrollAction.LineDown);
					}

				// the element we are hovering over
				UIElement element = this.grdQuestionnaires.DisplayLayout.UIElement.ElementFromPoint(this.grdQuestionnaires.PointToClient(new Point(e.X, e.Y)));
				if (element != null)
				{
					// get the files we are dragging - this shouldn't be null
					string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

					//	switch drag-over cursor
					if (files.Length != 0)
					{
						// figure out if the element is a row

						if (element.GetContext(typeof(UltraGridRow), true) is UltraGridRow)
						{
							//	a single .que file over a row publishes it to that questionnaire
							if (files.Length == 1 && Path.GetExtension(files[0]).ToLower() == ".que")
							{
								// Move means publish over an existing questionnaire. Copy means
								// include files over a row, or a new questionnaire when the file
								// is not over a row. The effect shown must match the branches in
								// grdQuestionnaires_DragDrop.
								e.Effect = DragDropEffects.Move;
							}
							else
							{
								//	determine whether the operation should be done as an add - copy
								foreach (string file in files)
								{
									// if we find at least one file, see if there are any
									if (File.Exists(file))
									{
										// only set the effect if the file exists and we are sure, because
										// we don't want to change the effect every itereation
										e.Effect = DragDropEffects.Copy;
										break;
									}
								}
							}
						}
						else
							// if we are not over a row, add to the list (dragging a new questionnaire)
							if (files.Length == 1 && Path.GetExtension(files[0]).ToLower() == ".que")
							{
								e.Effect = DragDropEffects.Copy;
							}
					}
				}
			}
		}

		//	accepts any file drop when entering the grid
		private void grdQuestionnaires_DragEnter(object sender, DragEventArgs e)
		{
			// make sure we don't allow 'inserting' into the root node
			if (this.CurrentGroupId == 0)
			{
				return;
			}

			// check to see if the data is a file drop
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
			{
				// all operations are possible - the drag over handler narrows the effect down
				e.Effect = DragDropEffects.All;
				// This brings the form forward while a file is being dragged over it.
				this.Show();
			}
		}

		//	this is where the questionnaire under the drop point is checked to see if we dropped a file on it
		//	this will perform the 'set file as include', 'publish questionnaire' or 'upload new questionnaire' operations
		//	based on whatever we dropped onto the UI
		private void grdQuestionnaires_DragDrop(object sender, DragEventArgs e)
		{
			// make sure we don't allow 'inserting' into the root node
			if (this.CurrentGroupId == 0)
			{
				return;
			}

			// get the element we hit with the drop operation
			UltraGridRow row = this.grdQuestionnaires.DisplayLayout.UIElement.ElementFromPoint(this.grdQuestionnaires.PointToClient(new Point(e.X, e.Y))).GetContext(typeof(UltraGridRow), true) as UltraGridRow;

			// get the files from the drop operation as a string array
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

			// if we are on an active row, then indicate that we want to import files
			// rather than indicate that we want to 'create' a new questionnaire
			if (row != null && files.Length != 0)
			{
				int questionnaireId = (int)row.Cells["Id"].Value;
				string questionnaireName = (string)row.Cells["Name"].Value;

				string queFileName = row.Cells["LastPublicationQUEFile"].Value.ToString().Trim();

				// check for a valid que file, and set our default to it. if it doesn't exist recalculate based on name
				if (queFileName.Length <= 0)
				{
					queFileName = questionnaireName + ".que";
				}

				// check the modal flag for the questionnaire and bail out with a message
				if (QMService.QuestionnaireIsLocked(questionnaireId))
				{
					QMService.ShowIsLockedMessageBox();
					return;
				}

				// check to see if the dragged in file is a 'que' file and import it for an update
				if (files.Length == 1 && Path.GetExtension(files[0]).ToLower() == ".que")
				{
					this.UpdateQuestionnaire(questionnaireId, questionnaireName, files[0], queFileName);
					// The return here means a single .que dropped on a row never reaches the
					// create step below.
					return;
				}
				else
				{
					// the files to upload as includes
					List<string> mergeList = new List<string>();

					// accumulate all of the dropped files, skipping directories
					foreach (string file in files)
					{
						// Dropped folders are skipped, and only plain existing files are uploaded
						// as includes.
						if (!Directory.Exists(file) && File.Exists(file))
						{
							mergeList.Add(file);
						}
					}

					// upload all the included files
					this.UploadIncludeFiles(questionnaireId, questionnaireName, mergeList.ToArray());
				}
			}

			// a single .que file dropped on the grid creates a new questionnaire
			if (files.Length == 1 && Path.GetExtension(files[0]).ToLower() == ".que")
			{
				this.CreateNewQuestionnaire(files[0]);
			}
		}

		//	this is a common subroutine for uploading multiple files (as multi-select or drag-n-drop), asking
		//	before overwriting files that already exist on the server
		private void UploadIncludeFiles(int _questionnaireId, string _questionnaireName, IEnumerable<string> _files)
		{
			if (QMService.IsConnected)
			{
				try
				{
					this.BeginWait(ResourceProvider.GetString("QuestionnaireManager_RetrievingIncludeFileList"), _questionnaireName);
					MethodResult webResult;
					// determine the files that exist on the server already - and use this to check off
					// which files are being overwritten - allows us to ask for the overwrite one-by-one
					DataSet result = this.dataManagerProxy.GetIncludeFileList(_questionnaireId, out webResult);
					// The key on FileName makes Rows.Contains a lookup by name. A list with
					// duplicate names would throw here.
					result.Tables[0].PrimaryKey = new DataColumn[] { result.Tables[0].Columns["FileName"] };
					this.EndWait();
					if (!webResult.HandleWebServiceResult())
					{
						return;
					}

					// reset the message box
					this.overwriteMsgBox.Reset();

					foreach (string file in _files)
					{
						// Only the bare name is matched against the server list. "C:\a\x.inc" and
						// "D:\b\x.inc" both count as "x.inc".
						string fileName = Path.GetFileName(file);
						// see if the file already exists
						if (result.Tables[0].Rows.Contains(fileName))
						{
							// ask whether to overwrite the existing file
							if (this.overwriteMsgBox.ShowBox(string.Format(ResourceProvider.GetString("QuestionnaireManager_OverWriteIncludeOnUpload"), fileName, _questionnaireName), fileName) != TorriraMsgBoxResult.Yes)
							{
								// do nothing, actually
								continue;
							}
						}
						// by making it here we are 'allowing' this file to be uploaded

						//	show the transfers form in case it hasn't been shown yet
						this.ShowFileTransferIfNotVisibleButKeepFocus();
						// Each approved file becomes its own queued upload. Files the user
						// declined are not sent.
						FileTransfersManager.Instance.Add(new IncludeFileUpload(_questionnaireId, _questionnaireName, file));
					}
				}
				// this could bring down the connection
				catch (WebException webEx)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					//check the connection
					this.DisplayWebGlobalException(webEx);
					if (QMService.IsConnected)
					{
						QMService.Disconnect(true);
					}
				}
				catch (Exception ex)
				{
					this.toolStripStatusLabelConnectionStatus.Text = this.storedStatus;
					this.DisplayGlobalException(ex);
				}
			}
		}



		#endregion

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private Infragistics.Win.UltraWinTree.UltraTree ultraTreeGroups;
		private Infragistics.Win.UltraWinGrid.UltraGrid grdQuestionnaires;
		private System.Data.DataSet designerDataSet;
		private System.Data.DataTable dataTableQuestionnaire;
		private System.Data.DataColumn dataColumn1;
		private System.Data.DataColumn dataColumn2;
		private System.Data.DataColumn dataColumn3;
		private System.Data.DataColumn dataColumn7;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripGroups;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNewGroup;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEditGroup;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripQuestionnaire;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNewQuestionnaire2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEditQuestionnaire;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNewQuestionnaire;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ImageList imageListQuestionnaires;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem downloadSelectedQuestionnaireToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem publishSelectedQuestionnaireToolStripMenuItem;
		private System.Data.DataColumn dataColumn4;
		private System.Windows.Forms.OpenFileDialog openFileDialogQUE;
		private System.Windows.Forms.ToolStripMenuItem deleteGroupToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem deleteQuestionnaireToolStripMenuItem;
		private System.Windows.Forms.SaveFileDialog saveFileDialogQUE;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemLock;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemUnlock;
		private System.Data.DataColumn dataColumn5;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
		private System.Windows.Forms.SaveFileDialog saveFileDialogInclude;
		private System.Windows.Forms.OpenFileDialog openFileDialogInclude;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEditErrorMessages;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEditSystemErrorMsg;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemClose;
		private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelConnectionStatus;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNewGroup1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNewQuestionnaire1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDownload1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemPublish1;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemRefresh;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManagerMain;
		private System.Data.DataColumn dataColumn6;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem9;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTools;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAutoLock;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel1_Fill_Panel;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _panel1_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _panel1_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _panel1_Toolbars_Dock_Area_Top;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _panel1_Toolbars_Dock_Area_Bottom;
		private System.Windows.Forms.ToolStripMenuItem filesTransfersToolStripMenuItem;
		private System.Windows.Forms.FolderBrowserDialog saveFolderDialogInclude;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemConnect;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuestionnaireManagementForm));
			Infragistics.Win.UltraWinTree.Override override1 = new Infragistics.Win.UltraWinTree.Override();
			Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook1 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
			Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Questionnaire", -1);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ParentId");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Id");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Name");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LastPublicationDate");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LastPublicationByUserName");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Locked");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LastPublicationQUEFile");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LockStatus", 0);
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook2 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
			Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("UltraToolbarMain");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("DownloadQuestionnaire");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PublishQuestionnaire");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete");
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("PublishQuestionnaire");
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("DownloadQuestionnaire");
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.ultraTreeGroups = new Infragistics.Win.UltraWinTree.UltraTree();
			this.contextMenuStripGroups = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemNewGroup = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemEditGroup = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemNewQuestionnaire = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.grdQuestionnaires = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.contextMenuStripQuestionnaire = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemNewQuestionnaire2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemEditQuestionnaire = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.downloadSelectedQuestionnaireToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.publishSelectedQuestionnaireToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemEditErrorMessages = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemLock = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemUnlock = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteQuestionnaireToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.designerDataSet = new System.Data.DataSet();
			this.dataTableQuestionnaire = new System.Data.DataTable();
			this.dataColumn1 = new System.Data.DataColumn();
			this.dataColumn2 = new System.Data.DataColumn();
			this.dataColumn3 = new System.Data.DataColumn();
			this.dataColumn7 = new System.Data.DataColumn();
			this.dataColumn4 = new System.Data.DataColumn();
			this.dataColumn5 = new System.Data.DataColumn();
			this.dataColumn6 = new System.Data.DataColumn();
			this.imageListQuestionnaires = new System.Windows.Forms.ImageList(this.components);
			this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabelConnectionStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.openFileDialogQUE = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialogQUE = new System.Windows.Forms.SaveFileDialog();
			this.saveFileDialogInclude = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialogInclude = new System.Windows.Forms.OpenFileDialog();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemNewGroup1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemNewQuestionnaire1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemDownload1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemPublish1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemEditSystemErrorMsg = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.ToolStripMenuItemClose = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.filesTransfersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemTools = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemAutoLock = new System.Windows.Forms.ToolStripMenuItem();
			this.ultraToolbarsManagerMain = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this._panel1_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._panel1_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._panel1_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._panel1_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.panel1_Fill_Panel = new System.Windows.Forms.Panel();
			this.saveFolderDialogInclude = new System.Windows.Forms.FolderBrowserDialog();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemConnect = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraTreeGroups)).BeginInit();
			this.contextMenuStripGroups.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdQuestionnaires)).BeginInit();
			this.contextMenuStripQuestionnaire.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.designerDataSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTableQuestionnaire)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
			this.ultraGroupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).BeginInit();
			this.ultraGroupBox2.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManagerMain)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.BackColor = System.Drawing.Color.White;
			this.splitContainer1.Panel1.Controls.Add(this.ultraTreeGroups);
			this.splitContainer1.Panel1.ForeColor = System.Drawing.Color.White;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.grdQuestionnaires);
			// 
			// ultraTreeGroups
			// 
			this.ultraTreeGroups.AllowDrop = true;
			this.ultraTreeGroups.ContextMenuStrip = this.contextMenuStripGroups;
			resources.ApplyResources(this.ultraTreeGroups, "ultraTreeGroups");
			this.ultraTreeGroups.DrawsFocusRect = Infragistics.Win.DefaultableBoolean.False;
			this.ultraTreeGroups.FullRowSelect = true;
			this.ultraTreeGroups.ImageList = this.imageList1;
			this.ultraTreeGroups.ImagePadding = 2;
			this.ultraTreeGroups.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.ultraTreeGroups.Name = "ultraTreeGroups";
			this.ultraTreeGroups.NodeConnectorColor = System.Drawing.SystemColors.ControlDark;
			this.ultraTreeGroups.NodeConnectorStyle = Infragistics.Win.UltraWinTree.NodeConnectorStyle.None;
			resources.ApplyResources(appearance38.FontData, "appearance38.FontData");
			resources.ApplyResources(appearance38, "appearance38");
			appearance38.ForceApplyResources = "FontData|";
			override1.ActiveNodeAppearance = appearance38;
			resources.ApplyResources(appearance14.FontData, "appearance14.FontData");
			appearance14.Image = "folder_closed.png";
			resources.ApplyResources(appearance14, "appearance14");
			appearance14.ForceApplyResources = "FontData|";
			override1.NodeAppearance = appearance14;
			resources.ApplyResources(appearance15.FontData, "appearance15.FontData");
			appearance15.ForeColor = System.Drawing.Color.White;
			appearance15.Image = "folder.png";
			resources.ApplyResources(appearance15, "appearance15");
			appearance15.ForceApplyResources = "FontData|";
			override1.SelectedNodeAppearance = appearance15;
			override1.ShowExpansionIndicator = Infragistics.Win.UltraWinTree.ShowExpansionIndicator.CheckOnExpand;
			this.ultraTreeGroups.Override = override1;
			appearance37.BackColor = System.Drawing.SystemColors.Control;
			appearance37.BorderColor = System.Drawing.Color.Gray;
			resources.ApplyResources(appearance37.FontData, "appearance37.FontData");
			resources.ApplyResources(appearance37, "appearance37");
			appearance37.ForceApplyResources = "FontData|";
			scrollBarLook1.Appearance = appearance37;
			this.ultraTreeGroups.ScrollBarLook = scrollBarLook1;
			this.ultraTreeGroups.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
			this.ultraTreeGroups.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
			this.ultraTreeGroups.ViewStyle = Infragistics.Win.UltraWinTree.ViewStyle.Standard;
			this.ultraTreeGroups.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.ultraTreeGroups_AfterSelect);
			this.ultraTreeGroups.ColumnSetGenerated += new Infragistics.Win.UltraWinTree.ColumnSetGeneratedEventHandler(this.ultraTreeGroups_ColumnSetGenerated);
			this.ultraTreeGroups.Enter += new System.EventHandler(this.ultraTreeGroups_Enter);
			// 
			// contextMenuStripGroups
			// 
			this.contextMenuStripGroups.BackColor = System.Drawing.Color.WhiteSmoke;
			this.contextMenuStripGroups.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.contextMenuStripGroups.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemNewGroup,
			this.toolStripSeparator1,
			this.toolStripMenuItemEditGroup,
			this.toolStripSeparator3,
			this.toolStripMenuItemNewQuestionnaire,
			this.toolStripMenuItem1,
			this.deleteGroupToolStripMenuItem});
			this.contextMenuStripGroups.Name = "contextMenuStripGroups";
			this.contextMenuStripGroups.ShowImageMargin = false;
			resources.ApplyResources(this.contextMenuStripGroups, "contextMenuStripGroups");
			this.contextMenuStripGroups.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripGroups_Opening);
			// 
			// toolStripMenuItemNewGroup
			// 
			this.toolStripMenuItemNewGroup.Name = "toolStripMenuItemNewGroup";
			resources.ApplyResources(this.toolStripMenuItemNewGroup, "toolStripMenuItemNewGroup");
			this.toolStripMenuItemNewGroup.Click += new System.EventHandler(this.toolStripMenuItemNewGroup_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// toolStripMenuItemEditGroup
			// 
			this.toolStripMenuItemEditGroup.Name = "toolStripMenuItemEditGroup";
			resources.ApplyResources(this.toolStripMenuItemEditGroup, "toolStripMenuItemEditGroup");
			this.toolStripMenuItemEditGroup.Click += new System.EventHandler(this.toolStripMenuItemEditGroup_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// toolStripMenuItemNewQuestionnaire
			// 
			this.toolStripMenuItemNewQuestionnaire.Name = "toolStripMenuItemNewQuestionnaire";
			resources.ApplyResources(this.toolStripMenuItemNewQuestionnaire, "toolStripMenuItemNewQuestionnaire");
			this.toolStripMenuItemNewQuestionnaire.Click += new System.EventHandler(this.toolStripMenuItemNewQuestionnaire_Click_1);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// deleteGroupToolStripMenuItem
			// 
			this.deleteGroupToolStripMenuItem.Name = "deleteGroupToolStripMenuItem";
			resources.ApplyResources(this.deleteGroupToolStripMenuItem, "deleteGroupToolStripMenuItem");
			this.deleteGroupToolStripMenuItem.Click += new System.EventHandler(this.deleteGroupToolStripMenuItem_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "folder_closed.png");
			this.imageList1.Images.SetKeyName(1, "folder.png");
			this.imageList1.Images.SetKeyName(2, "ico16_Questionnaire.gif");
			// 
			// grdQuestionnaires
			// 
			this.grdQuestionnaires.AllowDrop = true;
			this.grdQuestionnaires.ContextMenuStrip = this.contextMenuStripQuestionnaire;
			this.grdQuestionnaires.DataMember = "Questionnaire";
			this.grdQuestionnaires.DataSource = this.designerDataSet;
			appearance8.BackColor = System.Drawing.Color.White;
			appearance8.BorderColor = System.Drawing.Color.Black;
			resources.ApplyResources(appearance8.FontData, "appearance8.FontData");
			appearance8.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(appearance8, "appearance8");
			appearance8.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Appearance = appearance8;
			this.grdQuestionnaires.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			ultraGridColumn1.Header.VisiblePosition = 0;
			ultraGridColumn1.Hidden = true;
			ultraGridColumn2.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
			ultraGridColumn2.Header.VisiblePosition = 2;
			ultraGridColumn2.RowLayoutColumnInfo.OriginX = 2;
			ultraGridColumn2.RowLayoutColumnInfo.OriginY = 0;
			ultraGridColumn2.RowLayoutColumnInfo.PreferredCellSize = new System.Drawing.Size(42, 0);
			ultraGridColumn2.RowLayoutColumnInfo.SpanX = 2;
			ultraGridColumn2.RowLayoutColumnInfo.SpanY = 2;
			ultraGridColumn2.Width = 61;
			ultraGridColumn3.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
			ultraGridColumn3.Header.Caption = resources.GetString("resource.Caption");
			ultraGridColumn3.Header.VisiblePosition = 3;
			ultraGridColumn3.RowLayoutColumnInfo.OriginX = 4;
			ultraGridColumn3.RowLayoutColumnInfo.OriginY = 0;
			ultraGridColumn3.RowLayoutColumnInfo.PreferredCellSize = new System.Drawing.Size(145, 0);
			ultraGridColumn3.RowLayoutColumnInfo.SpanX = 2;
			ultraGridColumn3.RowLayoutColumnInfo.SpanY = 2;
			ultraGridColumn4.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
			resources.ApplyResources(ultraGridColumn4, "ultraGridColumn4");
			ultraGridColumn4.Header.Caption = resources.GetString("resource.Caption1");
			ultraGridColumn4.Header.VisiblePosition = 5;
			ultraGridColumn4.RowLayoutColumnInfo.OriginX = 8;
			ultraGridColumn4.RowLayoutColumnInfo.OriginY = 0;
			ultraGridColumn4.RowLayoutColumnInfo.PreferredCellSize = new System.Drawing.Size(105, 0);
			ultraGridColumn4.RowLayoutColumnInfo.SpanX = 2;
			ultraGridColumn4.RowLayoutColumnInfo.SpanY = 2;
			ultraGridColumn5.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
			ultraGridColumn5.Header.Caption = resources.GetString("resource.Caption2");
			ultraGridColumn5.Header.VisiblePosition = 6;
			ultraGridColumn5.RowLayoutColumnInfo.OriginX = 10;
			ultraGridColumn5.RowLayoutColumnInfo.OriginY = 0;
			ultraGridColumn5.RowLayoutColumnInfo.SpanX = 2;
			ultraGridColumn5.RowLayoutColumnInfo.SpanY = 2;
			ultraGridColumn6.Header.VisiblePosition = 7;
			ultraGridColumn6.Hidden = true;
			ultraGridColumn6.Width = 16;
			ultraGridColumn7.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
			ultraGridColumn7.Header.Caption = resources.GetString("resource.Caption3");
			ultraGridColumn7.Header.VisiblePosition = 4;
			ultraGridColumn7.RowLayoutColumnInfo.OriginX = 6;
			ultraGridColumn7.RowLayoutColumnInfo.OriginY = 0;
			ultraGridColumn7.RowLayoutColumnInfo.PreferredCellSize = new System.Drawing.Size(119, 0);
			ultraGridColumn7.RowLayoutColumnInfo.SpanX = 2;
			ultraGridColumn7.RowLayoutColumnInfo.SpanY = 2;
			ultraGridColumn8.AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.None;
			appearance9.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance9.ImageVAlign = Infragistics.Win.VAlign.Middle;
			ultraGridColumn8.CellAppearance = appearance9;
			ultraGridColumn8.DataType = typeof(System.Drawing.Bitmap);
			ultraGridColumn8.Header.Caption = resources.GetString("resource.Caption4");
			ultraGridColumn8.Header.VisiblePosition = 1;
			ultraGridColumn8.RowLayoutColumnInfo.OriginX = 0;
			ultraGridColumn8.RowLayoutColumnInfo.OriginY = 0;
			ultraGridColumn8.RowLayoutColumnInfo.SpanX = 2;
			ultraGridColumn8.RowLayoutColumnInfo.SpanY = 2;
			ultraGridColumn8.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Image;
			ultraGridColumn8.Width = 22;
			ultraGridBand1.Columns.AddRange(new object[] {
			ultraGridColumn1,
			ultraGridColumn2,
			ultraGridColumn3,
			ultraGridColumn4,
			ultraGridColumn5,
			ultraGridColumn6,
			ultraGridColumn7,
			ultraGridColumn8});
			appearance10.ImageHAlign = Infragistics.Win.HAlign.Center;
			ultraGridBand1.Override.ActiveCellAppearance = appearance10;
			ultraGridBand1.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
			ultraGridBand1.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
			ultraGridBand1.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.Horizontal;
			ultraGridBand1.Override.AllowRowLayoutCellSpanSizing = Infragistics.Win.Layout.GridBagLayoutAllowSpanSizing.None;
			ultraGridBand1.Override.AllowRowLayoutLabelSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.Horizontal;
			ultraGridBand1.Override.AllowRowLayoutLabelSpanSizing = Infragistics.Win.Layout.GridBagLayoutAllowSpanSizing.None;
			ultraGridBand1.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
			appearance11.ImageHAlign = Infragistics.Win.HAlign.Center;
			ultraGridBand1.Override.HotTrackCellAppearance = appearance11;
			appearance12.ImageHAlign = Infragistics.Win.HAlign.Center;
			ultraGridBand1.Override.SelectedCellAppearance = appearance12;
			ultraGridBand1.UseRowLayout = true;
			this.grdQuestionnaires.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
			this.grdQuestionnaires.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			this.grdQuestionnaires.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
			this.grdQuestionnaires.DisplayLayout.CellHottrackInvalidationStyle = Infragistics.Win.UltraWinGrid.CellHottrackInvalidationStyle.Always;
			this.grdQuestionnaires.DisplayLayout.GroupByBox.Hidden = true;
			this.grdQuestionnaires.DisplayLayout.MaxColScrollRegions = 1;
			this.grdQuestionnaires.DisplayLayout.MaxRowScrollRegions = 1;
			this.grdQuestionnaires.DisplayLayout.NewColumnLoadStyle = Infragistics.Win.UltraWinGrid.NewColumnLoadStyle.Hide;
			appearance16.BackColor = System.Drawing.SystemColors.Window;
			appearance16.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(appearance16.FontData, "appearance16.FontData");
			resources.ApplyResources(appearance16, "appearance16");
			appearance16.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Override.ActiveCellAppearance = appearance16;
			appearance17.BackColor = System.Drawing.SystemColors.ActiveCaption;
			appearance17.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(appearance17.FontData, "appearance17.FontData");
			resources.ApplyResources(appearance17, "appearance17");
			appearance17.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Override.ActiveRowAppearance = appearance17;
			this.grdQuestionnaires.DisplayLayout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
			this.grdQuestionnaires.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
			this.grdQuestionnaires.DisplayLayout.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.Vertical;
			this.grdQuestionnaires.DisplayLayout.Override.AllowRowLayoutCellSpanSizing = Infragistics.Win.Layout.GridBagLayoutAllowSpanSizing.AllowAll;
			this.grdQuestionnaires.DisplayLayout.Override.AllowRowLayoutLabelSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.Horizontal;
			this.grdQuestionnaires.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
			this.grdQuestionnaires.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Solid;
			this.grdQuestionnaires.DisplayLayout.Override.BorderStyleHeader = Infragistics.Win.UIElementBorderStyle.RaisedSoft;
			this.grdQuestionnaires.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Solid;
			appearance18.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(appearance18.FontData, "appearance18.FontData");
			resources.ApplyResources(appearance18, "appearance18");
			appearance18.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Override.CardAreaAppearance = appearance18;
			appearance19.BorderColor = System.Drawing.Color.Black;
			appearance19.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance19.ImageVAlign = Infragistics.Win.VAlign.Middle;
			resources.ApplyResources(appearance19, "appearance19");
			resources.ApplyResources(appearance19.FontData, "appearance19.FontData");
			appearance19.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Override.CellAppearance = appearance19;
			this.grdQuestionnaires.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
			this.grdQuestionnaires.DisplayLayout.Override.ColumnSizingArea = Infragistics.Win.UltraWinGrid.ColumnSizingArea.EntireColumn;
			this.grdQuestionnaires.DisplayLayout.Override.DefaultRowHeight = 21;
			appearance20.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
			appearance20.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(111)))), ((int)(((byte)(145)))));
			appearance20.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance20.BorderColor = System.Drawing.Color.Black;
			resources.ApplyResources(appearance20.FontData, "appearance20.FontData");
			appearance20.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(appearance20, "appearance20");
			appearance20.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
			appearance20.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Override.HeaderAppearance = appearance20;
			this.grdQuestionnaires.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			appearance21.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
			appearance21.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(111)))), ((int)(((byte)(145)))));
			appearance21.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			resources.ApplyResources(appearance21.FontData, "appearance21.FontData");
			resources.ApplyResources(appearance21, "appearance21");
			appearance21.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Override.RowSelectorAppearance = appearance21;
			this.grdQuestionnaires.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			appearance22.BackColor = System.Drawing.Color.White;
			appearance22.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(appearance22.FontData, "appearance22.FontData");
			resources.ApplyResources(appearance22, "appearance22");
			appearance22.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Override.SelectedCellAppearance = appearance22;
			appearance23.BackColor = System.Drawing.Color.White;
			appearance23.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(appearance23.FontData, "appearance23.FontData");
			resources.ApplyResources(appearance23, "appearance23");
			appearance23.ForceApplyResources = "FontData|";
			this.grdQuestionnaires.DisplayLayout.Override.SelectedRowAppearance = appearance23;
			this.grdQuestionnaires.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.grdQuestionnaires.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.grdQuestionnaires.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
			appearance24.BackColor = System.Drawing.SystemColors.Control;
			appearance24.BorderColor = System.Drawing.Color.Gray;
			resources.ApplyResources(appearance24.FontData, "appearance24.FontData");
			resources.ApplyResources(appearance24, "appearance24");
			appearance24.ForceApplyResources = "FontData|";
			scrollBarLook2.Appearance = appearance24;
			this.grdQuestionnaires.DisplayLayout.ScrollBarLook = scrollBarLook2;
			this.grdQuestionnaires.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			this.grdQuestionnaires.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
			resources.ApplyResources(this.grdQuestionnaires, "grdQuestionnaires");
			this.grdQuestionnaires.ImageList = this.imageListQuestionnaires;
			this.grdQuestionnaires.Name = "grdQuestionnaires";
			this.grdQuestionnaires.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.grdQuestionnaires_InitializeRow);
			this.grdQuestionnaires.BeforeRowsDeleted += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(this.grdQuestionnaires_BeforeRowsDeleted);
			this.grdQuestionnaires.Enter += new System.EventHandler(this.grdQuestionnaires_Enter);
			this.grdQuestionnaires.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnRowClickSelectTheRow);
			// 
			// contextMenuStripQuestionnaire
			// 
			this.contextMenuStripQuestionnaire.BackColor = System.Drawing.Color.WhiteSmoke;
			this.contextMenuStripQuestionnaire.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.contextMenuStripQuestionnaire.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemNewQuestionnaire2,
			this.toolStripSeparator2,
			this.toolStripMenuItemEditQuestionnaire,
			this.toolStripMenuItem3,
			this.downloadSelectedQuestionnaireToolStripMenuItem,
			this.publishSelectedQuestionnaireToolStripMenuItem,
			this.toolStripMenuItem5,
			this.toolStripMenuItem6,
			this.toolStripMenuItem7,
			this.toolStripMenuItem8,
			this.toolStripSeparator4,
			this.toolStripMenuItemEditErrorMessages,
			this.toolStripMenuItem4,
			this.toolStripMenuItemLock,
			this.toolStripMenuItemUnlock,
			this.toolStripMenuItem2,
			this.toolStripMenuItem9,
			this.toolStripSeparator8,
			this.deleteQuestionnaireToolStripMenuItem});
			this.contextMenuStripQuestionnaire.Name = "contextMenuStripGroups";
			this.contextMenuStripQuestionnaire.ShowImageMargin = false;
			resources.ApplyResources(this.contextMenuStripQuestionnaire, "contextMenuStripQuestionnaire");
			this.contextMenuStripQuestionnaire.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripQuestionnaire_Opening_1);
			// 
			// toolStripMenuItemNewQuestionnaire2
			// 
			this.toolStripMenuItemNewQuestionnaire2.Name = "toolStripMenuItemNewQuestionnaire2";
			resources.ApplyResources(this.toolStripMenuItemNewQuestionnaire2, "toolStripMenuItemNewQuestionnaire2");
			this.toolStripMenuItemNewQuestionnaire2.Click += new System.EventHandler(this.toolStripMenuItemNewQuestionnaire_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// toolStripMenuItemEditQuestionnaire
			// 
			this.toolStripMenuItemEditQuestionnaire.Name = "toolStripMenuItemEditQuestionnaire";
			resources.ApplyResources(this.toolStripMenuItemEditQuestionnaire, "toolStripMenuItemEditQuestionnaire");
			this.toolStripMenuItemEditQuestionnaire.Click += new System.EventHandler(this.toolStripMenuItemEditQuestionnaire_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			// 
			// downloadSelectedQuestionnaireToolStripMenuItem
			// 
			this.downloadSelectedQuestionnaireToolStripMenuItem.Name = "downloadSelectedQuestionnaireToolStripMenuItem";
			resources.ApplyResources(this.downloadSelectedQuestionnaireToolStripMenuItem, "downloadSelectedQuestionnaireToolStripMenuItem");
			this.downloadSelectedQuestionnaireToolStripMenuItem.Click += new System.EventHandler(this.downloadSelectedQuestionnaireToolStripMenuItem_Click);
			// 
			// publishSelectedQuestionnaireToolStripMenuItem
			// 
			this.publishSelectedQuestionnaireToolStripMenuItem.Name = "publishSelectedQuestionnaireToolStripMenuItem";
			resources.ApplyResources(this.publishSelectedQuestionnaireToolStripMenuItem, "publishSelectedQuestionnaireToolStripMenuItem");
			this.publishSelectedQuestionnaireToolStripMenuItem.Click += new System.EventHandler(this.publishSelectedQuestionnaireToolStripMenuItem_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
			this.toolStripMenuItem6.Click += new System.EventHandler(this.toolStripMenuItem6_Click);
			// 
			// toolStripMenuItem7
			// 
			this.toolStripMenuItem7.Name = "toolStripMenuItem7";
			resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
			this.toolStripMenuItem7.Click += new System.EventHandler(this.toolStripMenuItem7_Click);
			// 
			// toolStripMenuItem8
			// 
			this.toolStripMenuItem8.Name = "toolStripMenuItem8";
			resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
			this.toolStripMenuItem8.Click += new System.EventHandler(this.toolStripMenuItem8_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// toolStripMenuItemEditErrorMessages
			// 
			this.toolStripMenuItemEditErrorMessages.Name = "toolStripMenuItemEditErrorMessages";
			resources.ApplyResources(this.toolStripMenuItemEditErrorMessages, "toolStripMenuItemEditErrorMessages");
			this.toolStripMenuItemEditErrorMessages.Click += new System.EventHandler(this.toolStripMenuItemEditErrorMessages_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			// 
			// toolStripMenuItemLock
			// 
			this.toolStripMenuItemLock.Name = "toolStripMenuItemLock";
			resources.ApplyResources(this.toolStripMenuItemLock, "toolStripMenuItemLock");
			this.toolStripMenuItemLock.Click += new System.EventHandler(this.toolStripMenuItemLock_Click);
			// 
			// toolStripMenuItemUnlock
			// 
			this.toolStripMenuItemUnlock.Name = "toolStripMenuItemUnlock";
			resources.ApplyResources(this.toolStripMenuItemUnlock, "toolStripMenuItemUnlock");
			this.toolStripMenuItemUnlock.Click += new System.EventHandler(this.toolStripMenuItemUnlock_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// toolStripMenuItem9
			// 
			this.toolStripMenuItem9.Name = "toolStripMenuItem9";
			resources.ApplyResources(this.toolStripMenuItem9, "toolStripMenuItem9");
			this.toolStripMenuItem9.Click += new System.EventHandler(this.toolStripMenuItem9_Click_1);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
			// 
			// deleteQuestionnaireToolStripMenuItem
			// 
			this.deleteQuestionnaireToolStripMenuItem.Name = "deleteQuestionnaireToolStripMenuItem";
			resources.ApplyResources(this.deleteQuestionnaireToolStripMenuItem, "deleteQuestionnaireToolStripMenuItem");
			this.deleteQuestionnaireToolStripMenuItem.Click += new System.EventHandler(this.deleteQuestionnaireToolStripMenuItem_Click);
			// 
			// designerDataSet
			// 
			this.designerDataSet.DataSetName = "designerDataSet";
			this.designerDataSet.Tables.AddRange(new System.Data.DataTable[] {
			this.dataTableQuestionnaire});
			// 
			// dataTableQuestionnaire
			// 
			this.dataTableQuestionnaire.Columns.AddRange(new System.Data.DataColumn[] {
			this.dataColumn1,
			this.dataColumn2,
			this.dataColumn3,
			this.dataColumn7,
			this.dataColumn4,
			this.dataColumn5,
			this.dataColumn6});
			this.dataTableQuestionnaire.TableName = "Questionnaire";
			// 
			// dataColumn1
			// 
			this.dataColumn1.ColumnName = "ParentId";
			this.dataColumn1.DataType = typeof(int);
			// 
			// dataColumn2
			// 
			this.dataColumn2.ColumnName = "Id";
			this.dataColumn2.DataType = typeof(int);
			// 
			// dataColumn3
			// 
			this.dataColumn3.ColumnName = "Name";
			this.dataColumn3.ReadOnly = true;
			// 
			// dataColumn7
			// 
			this.dataColumn7.ColumnName = "LastPublicationDate";
			this.dataColumn7.DataType = typeof(System.DateTime);
			this.dataColumn7.ReadOnly = true;
			// 
			// dataColumn4
			// 
			this.dataColumn4.ColumnName = "LastPublicationByUserName";
			this.dataColumn4.ReadOnly = true;
			// 
			// dataColumn5
			// 
			this.dataColumn5.ColumnName = "Locked";
			this.dataColumn5.DataType = typeof(bool);
			// 
			// dataColumn6
			// 
			this.dataColumn6.ColumnName = "LastPublicationQUEFile";
			// 
			// imageListQuestionnaires
			// 
			this.imageListQuestionnaires.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListQuestionnaires.ImageStream")));
			this.imageListQuestionnaires.TransparentColor = System.Drawing.Color.Black;
			this.imageListQuestionnaires.Images.SetKeyName(0, "lock.png");
			this.imageListQuestionnaires.Images.SetKeyName(1, "lock_open.png");
			this.imageListQuestionnaires.Images.SetKeyName(2, "bullet_ball_glass_green.png");
			// 
			// ultraGroupBox1
			// 
			appearance31.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			resources.ApplyResources(appearance31.FontData, "appearance31.FontData");
			resources.ApplyResources(appearance31, "appearance31");
			appearance31.ForceApplyResources = "FontData|";
			this.ultraGroupBox1.Appearance = appearance31;
			this.ultraGroupBox1.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.None;
			this.ultraGroupBox1.Controls.Add(this.splitContainer1);
			this.ultraGroupBox1.Controls.Add(this.ultraGroupBox2);
			resources.ApplyResources(this.ultraGroupBox1, "ultraGroupBox1");
			this.ultraGroupBox1.ForeColor = System.Drawing.Color.White;
			this.ultraGroupBox1.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			this.ultraGroupBox1.Name = "ultraGroupBox1";
			// 
			// ultraGroupBox2
			// 
			appearance35.BackColor = System.Drawing.Color.Transparent;
			appearance35.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			resources.ApplyResources(appearance35.FontData, "appearance35.FontData");
			resources.ApplyResources(appearance35, "appearance35");
			appearance35.ForceApplyResources = "FontData|";
			this.ultraGroupBox2.Appearance = appearance35;
			this.ultraGroupBox2.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.None;
			this.ultraGroupBox2.Controls.Add(this.statusStrip1);
			resources.ApplyResources(this.ultraGroupBox2, "ultraGroupBox2");
			this.ultraGroupBox2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ultraGroupBox2.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			this.ultraGroupBox2.Name = "ultraGroupBox2";
			// 
			// statusStrip1
			// 
			this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
			this.statusStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
			this.statusStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabelConnectionStatus});
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
			// 
			// toolStripStatusLabelConnectionStatus
			// 
			resources.ApplyResources(this.toolStripStatusLabelConnectionStatus, "toolStripStatusLabelConnectionStatus");
			this.toolStripStatusLabelConnectionStatus.BackColor = System.Drawing.Color.WhiteSmoke;
			this.toolStripStatusLabelConnectionStatus.Name = "toolStripStatusLabelConnectionStatus";
			this.toolStripStatusLabelConnectionStatus.Spring = true;
			// 
			// openFileDialogQUE
			// 
			this.openFileDialogQUE.DefaultExt = "que";
			resources.ApplyResources(this.openFileDialogQUE, "openFileDialogQUE");
			// 
			// saveFileDialogQUE
			// 
			this.saveFileDialogQUE.DefaultExt = "que";
			resources.ApplyResources(this.saveFileDialogQUE, "saveFileDialogQUE");
			// 
			// saveFileDialogInclude
			// 
			this.saveFileDialogInclude.DefaultExt = "que";
			resources.ApplyResources(this.saveFileDialogInclude, "saveFileDialogInclude");
			this.saveFileDialogInclude.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialogInclude_FileOk);
			// 
			// openFileDialogInclude
			// 
			this.openFileDialogInclude.DefaultExt = "que";
			resources.ApplyResources(this.openFileDialogInclude, "openFileDialogInclude");
			this.openFileDialogInclude.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialogInclude_FileOk);
			// 
			// menuStrip1
			// 
			this.menuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.viewToolStripMenuItem,
			this.toolStripMenuItemTools});
			this.menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.TabStop = true;
			this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemNewGroup1,
			this.toolStripMenuItemNewQuestionnaire1,
			this.toolStripSeparator6,
			this.toolStripMenuItemDownload1,
			this.toolStripMenuItemPublish1,
			this.toolStripSeparator7,
			this.toolStripMenuItemEditSystemErrorMsg,
			this.toolStripSeparator5,
			this.toolStripMenuItemConnect,
			this.toolStripSeparator10,
			this.ToolStripMenuItemClose});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
			this.fileToolStripMenuItem.Click += new System.EventHandler(this.fileToolStripMenuItem_Click);
			// 
			// toolStripMenuItemNewGroup1
			// 
			this.toolStripMenuItemNewGroup1.Name = "toolStripMenuItemNewGroup1";
			resources.ApplyResources(this.toolStripMenuItemNewGroup1, "toolStripMenuItemNewGroup1");
			this.toolStripMenuItemNewGroup1.Click += new System.EventHandler(this.toolStripMenuItemNewGroup1_Click);
			// 
			// toolStripMenuItemNewQuestionnaire1
			// 
			this.toolStripMenuItemNewQuestionnaire1.Name = "toolStripMenuItemNewQuestionnaire1";
			resources.ApplyResources(this.toolStripMenuItemNewQuestionnaire1, "toolStripMenuItemNewQuestionnaire1");
			this.toolStripMenuItemNewQuestionnaire1.Click += new System.EventHandler(this.toolStripMenuItemNewQuestionnaire1_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
			// 
			// toolStripMenuItemDownload1
			// 
			this.toolStripMenuItemDownload1.Name = "toolStripMenuItemDownload1";
			resources.ApplyResources(this.toolStripMenuItemDownload1, "toolStripMenuItemDownload1");
			this.toolStripMenuItemDownload1.Click += new System.EventHandler(this.toolStripMenuItemDownload1_Click);
			// 
			// toolStripMenuItemPublish1
			// 
			this.toolStripMenuItemPublish1.Name = "toolStripMenuItemPublish1";
			resources.ApplyResources(this.toolStripMenuItemPublish1, "toolStripMenuItemPublish1");
			this.toolStripMenuItemPublish1.Click += new System.EventHandler(this.toolStripMenuItemPublish1_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
			// 
			// toolStripMenuItemEditSystemErrorMsg
			// 
			this.toolStripMenuItemEditSystemErrorMsg.Name = "toolStripMenuItemEditSystemErrorMsg";
			resources.ApplyResources(this.toolStripMenuItemEditSystemErrorMsg, "toolStripMenuItemEditSystemErrorMsg");
			this.toolStripMenuItemEditSystemErrorMsg.Click += new System.EventHandler(this.toolStripMenuItem9_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// ToolStripMenuItemClose
			// 
			this.ToolStripMenuItemClose.Name = "ToolStripMenuItemClose";
			resources.ApplyResources(this.ToolStripMenuItemClose, "ToolStripMenuItemClose");
			this.ToolStripMenuItemClose.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ToolStripMenuItemRefresh,
			this.filesTransfersToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
			this.viewToolStripMenuItem.Click += new System.EventHandler(this.viewToolStripMenuItem_Click);
			// 
			// ToolStripMenuItemRefresh
			// 
			this.ToolStripMenuItemRefresh.Name = "ToolStripMenuItemRefresh";
			resources.ApplyResources(this.ToolStripMenuItemRefresh, "ToolStripMenuItemRefresh");
			this.ToolStripMenuItemRefresh.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
			// 
			// filesTransfersToolStripMenuItem
			// 
			this.filesTransfersToolStripMenuItem.Name = "filesTransfersToolStripMenuItem";
			resources.ApplyResources(this.filesTransfersToolStripMenuItem, "filesTransfersToolStripMenuItem");
			this.filesTransfersToolStripMenuItem.Click += new System.EventHandler(this.filesTransfersToolStripMenuItem_Click);
			// 
			// toolStripMenuItemTools
			// 
			this.toolStripMenuItemTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemAutoLock});
			this.toolStripMenuItemTools.Name = "toolStripMenuItemTools";
			resources.ApplyResources(this.toolStripMenuItemTools, "toolStripMenuItemTools");
			this.toolStripMenuItemTools.Click += new System.EventHandler(this.toolStripMenuItemTools_Click);
			// 
			// toolStripMenuItemAutoLock
			// 
			this.toolStripMenuItemAutoLock.Name = "toolStripMenuItemAutoLock";
			resources.ApplyResources(this.toolStripMenuItemAutoLock, "toolStripMenuItemAutoLock");
			this.toolStripMenuItemAutoLock.Click += new System.EventHandler(this.toolStripMenuItemAutoLock_Click);
			// 
			// ultraToolbarsManagerMain
			// 
			this.ultraToolbarsManagerMain.DesignerFlags = 1;
			this.ultraToolbarsManagerMain.DockWithinContainer = this.panel1;
			this.ultraToolbarsManagerMain.LockToolbars = true;
			this.ultraToolbarsManagerMain.MenuAnimationStyle = Infragistics.Win.UltraWinToolbars.MenuAnimationStyle.None;
			this.ultraToolbarsManagerMain.ShowFullMenusDelay = 500;
			this.ultraToolbarsManagerMain.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
			ultraToolbar1.DockedColumn = 0;
			ultraToolbar1.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			ultraToolbar1.DockedRow = 0;
			resources.ApplyResources(buttonTool6.SharedProps, "buttonTool6.SharedProps");
			buttonTool6.ForceApplyResources = "SharedProps";
			resources.ApplyResources(buttonTool7.SharedProps, "buttonTool7.SharedProps");
			buttonTool7.ForceApplyResources = "SharedProps";
			ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
			buttonTool6,
			buttonTool7});
			ultraToolbar1.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbar1.Settings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbar1.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbar1.Settings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
			ultraToolbar1.ShowInToolbarList = false;
			this.ultraToolbarsManagerMain.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
			ultraToolbar1});
			this.ultraToolbarsManagerMain.ToolbarSettings.ToolDisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
			appearance3.Image = resources.GetObject("appearance3.Image");
			resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
			resources.ApplyResources(appearance3, "appearance3");
			appearance3.ForceApplyResources = "FontData|";
			buttonTool8.SharedProps.AppearancesSmall.Appearance = appearance3;
			resources.ApplyResources(buttonTool8.SharedProps, "buttonTool8.SharedProps");
			buttonTool8.SharedProps.Enabled = false;
			buttonTool8.ForceApplyResources = "SharedProps";
			appearance4.Image = resources.GetObject("appearance4.Image");
			resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
			resources.ApplyResources(appearance4, "appearance4");
			appearance4.ForceApplyResources = "FontData|";
			buttonTool9.SharedProps.AppearancesSmall.Appearance = appearance4;
			resources.ApplyResources(buttonTool9.SharedProps, "buttonTool9.SharedProps");
			buttonTool9.ForceApplyResources = "SharedProps";
			appearance5.Image = resources.GetObject("appearance5.Image");
			resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
			resources.ApplyResources(appearance5, "appearance5");
			appearance5.ForceApplyResources = "FontData|";
			buttonTool10.SharedProps.AppearancesSmall.Appearance = appearance5;
			resources.ApplyResources(buttonTool10.SharedProps, "buttonTool10.SharedProps");
			buttonTool10.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
			buttonTool10.ForceApplyResources = "SharedProps";
			this.ultraToolbarsManagerMain.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
			buttonTool8,
			buttonTool9,
			buttonTool10});
			this.ultraToolbarsManagerMain.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManagerMain_ToolClick);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this._panel1_Toolbars_Dock_Area_Left);
			this.panel1.Controls.Add(this._panel1_Toolbars_Dock_Area_Right);
			this.panel1.Controls.Add(this._panel1_Toolbars_Dock_Area_Top);
			this.panel1.Controls.Add(this._panel1_Toolbars_Dock_Area_Bottom);
			this.panel1.Name = "panel1";
			// 
			// _panel1_Toolbars_Dock_Area_Left
			// 
			this._panel1_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._panel1_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
			this._panel1_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			this._panel1_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this._panel1_Toolbars_Dock_Area_Left, "_panel1_Toolbars_Dock_Area_Left");
			this._panel1_Toolbars_Dock_Area_Left.Name = "_panel1_Toolbars_Dock_Area_Left";
			this._panel1_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManagerMain;
			// 
			// _panel1_Toolbars_Dock_Area_Right
			// 
			this._panel1_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._panel1_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
			this._panel1_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			this._panel1_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this._panel1_Toolbars_Dock_Area_Right, "_panel1_Toolbars_Dock_Area_Right");
			this._panel1_Toolbars_Dock_Area_Right.Name = "_panel1_Toolbars_Dock_Area_Right";
			this._panel1_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManagerMain;
			// 
			// _panel1_Toolbars_Dock_Area_Top
			// 
			this._panel1_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._panel1_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
			this._panel1_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this._panel1_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this._panel1_Toolbars_Dock_Area_Top, "_panel1_Toolbars_Dock_Area_Top");
			this._panel1_Toolbars_Dock_Area_Top.Name = "_panel1_Toolbars_Dock_Area_Top";
			this._panel1_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManagerMain;
			// 
			// _panel1_Toolbars_Dock_Area_Bottom
			// 
			this._panel1_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._panel1_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
			this._panel1_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			this._panel1_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this._panel1_Toolbars_Dock_Area_Bottom, "_panel1_Toolbars_Dock_Area_Bottom");
			this._panel1_Toolbars_Dock_Area_Bottom.Name = "_panel1_Toolbars_Dock_Area_Bottom";
			this._panel1_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManagerMain;
			// 
			// panel1_Fill_Panel
			// 
			resources.ApplyResources(this.panel1_Fill_Panel, "panel1_Fill_Panel");
			this.panel1_Fill_Panel.Name = "panel1_Fill_Panel";
			// 
			// toolStripSeparator10
			// 
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
			// 
			// toolStripMenuItemConnect
			// 
			this.toolStripMenuItemConnect.Name = "toolStripMenuItemConnect";
			resources.ApplyResources(this.toolStripMenuItemConnect, "toolStripMenuItemConnect");
			this.toolStripMenuItemConnect.Click += new System.EventHandler(this.loginToolStripMenuItem_Click);
			// 
			// QuestionnaireManagementForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ultraGroupBox1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.menuStrip1);
			this.DoubleBuffered = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "QuestionnaireManagementForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QuestionnaireManagementForm_FormClosing);
			this.Load += new System.EventHandler(this.QuestionnaireManagementForm_Load_1);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraTreeGroups)).EndInit();
			this.contextMenuStripGroups.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdQuestionnaires)).EndInit();
			this.contextMenuStripQuestionnaire.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.designerDataSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTableQuestionnaire)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
			this.ultraGroupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).EndInit();
			this.ultraGroupBox2.ResumeLayout(false);
			this.ultraGroupBox2.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManagerMain)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
