/*
 * Shows the shared file transfer queue in an Infragistics grid and keeps the toolbar, context
 * menu, tooltips and status bar in step with the selected transfer and with the service
 * connection. The host form calls InitializeUserComponentOnFormShow to subscribe to the transfer
 * list, the grid and the connection service and to bind the grid, then
 * FinalizeUserComponentOnFormClose to detach them; Dispose repeats the unsubscriptions. Grid row
 * indexes are used directly as indexes into the transfer list, so both must keep the same order. A
 * one-shot flag lets only a click on a cell or SelectTransfer move the active row, and selection
 * changes lead back to RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer.
 */
namespace Torrira.WebService.DataManager.Client.TransferQueue.Presentation {
  using Infragistics.Win;
  using Infragistics.Win.UltraWinGrid;
  using Infragistics.Win.UltraWinProgressBar;
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Drawing;
  using System.IO;
  using System.Reflection;
  using System.Threading;
  using System.Windows.Forms;
  using Torrira.WebService.Tools.UI;
  using Torrira.WebService.Tools.Common.Log;
  using Torrira.WebService.Tools.Bindings;

  public partial class FileTransferManagerUserControl : UserControl {
    /// <summary>
    /// One-shot permission read by DontActivateRowIfNotSelected (wired to BeforeRowDeactivate). It
    /// is set true just before code moves the active row and is reset to false on the next
    /// deactivation, so any other attempt to leave the active row is cancelled.
    /// </summary>
    private bool dontCancelOnActiveRowChanged;

    public FileTransferManagerUserControl() {
      InitializeComponent();
      // Stores the constructing thread's synchronization context in a static member shared by
      // every user of NotifyPropertyChanged, so a later instance overwrites the value set by an
      // earlier one.
      NotifyPropertyChanged.Ctx = SynchronizationContext.Current;
      gridFileTransfers.DrawFilter = new NoFocusRect();
    }

    /// <summary>
    /// Looks up the currency manager for the singleton transfer list on every access. If none is
    /// found it shows an error box but still returns the lookup result, so callers get no guard
    /// against null.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    private BindingManagerBase BindingListManager {
      get {
        if (BindingContext[this.FileTransfers] == null) {
          MessageBox.Show("error", "BindingContext of FileTransfers not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        return this.BindingContext[this.FileTransfers];
      }
    }

    /// <summary>
    /// Every instance of this control shows the same singleton list, so removals made here are seen
    /// by all other users of FileTransfersManager.Instance.
    /// </summary>
    protected FileTransfersManager FileTransfers {
      get { return FileTransfersManager.Instance; }
    }
    /// <summary>
    /// True whenever the grid has an active row; it does not check that the row index is still
    /// inside the list.
    /// </summary>
    protected bool IsOneTransferSelected {
      get { return GetSelectedIndex() != -1; }
    }

    /// <summary>
    /// Maps the active grid row to the list item with the same index; the Count check returns null
    /// when the grid still shows a row the list no longer holds.
    /// </summary>
    protected FileTransfer GetSelectedFileTransfer() {
      UltraGridRow row = gridFileTransfers.ActiveRow;
      if (row != null && row.Index < FileTransfers.Count) {
        return FileTransfers[row.Index];
      }
      return null;
    }

    /// <summary>
    /// Must run once per show and be paired with FinalizeUserComponentOnFormClose, since a second
    /// call would add each handler twice.
    /// </summary>
    public void InitializeUserComponentOnFormShow() {
      SuspendLayout();

      #region UI Data Binding
      // Initialize the status bar
      sbFileTransfersStatus.Panels[0].Text = QMService.ConnectionStatusText;
      // The handler may be called from any thread; SetupUIBaseOnConnectionStatus marshals its work
      // with Invoke.
      QMService.Instance.ConnectionStatusChanged += OnConnectionStatusChanged;

      // Object Data Binding
      FileTransfers.ListChanged += OnCurrentTransferStatusChangedResetButtonsStates;
      FileTransfers.PropertyChanged += OnTransferCountChanged;

      // InitializeRow is attached before DataSource is set so the rows created by binding already
      // receive their progress bar editor.
      gridFileTransfers.InitializeRow += OnRowInitInsertProgressBar;
      // Binding creates the band columns, which is why InitializeGrid has to run after this line.
      gridFileTransfers.DataSource = FileTransfers;
      // Graphic Representation
      InitializeGrid();
      #endregion

      // Update Grid Status On the FileTransferManager Collection
      FileTransfers.ListChanged += OnAnyTransferStatusChangedUpdateStatusColumn;

      // General UI
      BindingListManager.PositionChanged += OnCurrentItemChangedResetButtonStates;
      // Sets the initial enabled state, which PositionChanged alone would not do before the first
      // move.
      RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer();
      UpdateStatusTransferCounter();
      this.ResumeLayout(true);
    }

    /// <summary>
    /// Undoes InitializeUserComponentOnFormShow; clearing DataSource stops the grid from reacting
    /// to later list changes after the form has closed.
    /// </summary>
    public void FinalizeUserComponentOnFormClose() {
      BindingListManager.PositionChanged -= OnCurrentItemChangedResetButtonStates;
      QMService.Instance.ConnectionStatusChanged -= OnConnectionStatusChanged;
      FileTransfers.ListChanged -= OnCurrentTransferStatusChangedResetButtonsStates;
      FileTransfers.PropertyChanged -= OnTransferCountChanged;
      FileTransfers.ListChanged -= OnAnyTransferStatusChangedUpdateStatusColumn;
      gridFileTransfers.InitializeRow -= OnRowInitInsertProgressBar;
      gridFileTransfers.DataSource = null;
    }

    /// <summary>
    /// Returns the active grid row index, or -1 when no row is active; this index is used as a list
    /// index elsewhere.
    /// </summary>
    protected int GetSelectedIndex() {
      UltraGridRow row = gridFileTransfers.ActiveRow;
      if (row != null) {
        return row.Index;
      }
      return -1;
    }
    #region Grid Events

    /// <summary>
    /// Example: an arrow key tries to move to another row while the flag is false, so Cancel is
    /// true and the active row stays. After a cell click the flag is true, the change is allowed,
    /// and the flag drops back to false for the next attempt.
    /// </summary>
    private void DontActivateRowIfNotSelected(object _sender, CancelEventArgs _e) {
      _e.Cancel = !dontCancelOnActiveRowChanged;
      dontCancelOnActiveRowChanged = false;
    }

    /// <summary>
    /// Hit-tests the mouse position to find the cell under it. Clicks on headers or on empty space
    /// give no cell and change nothing.
    /// </summary>
    private void OnRowClickSelectTheRow(object _sender, MouseEventArgs _e) {
      Point point = new Point(_e.X, _e.Y);
      UltraGridCell cell = ((UltraGrid)_sender).DisplayLayout.UIElement.ElementFromPoint(point).GetContext(typeof(UltraGridCell)) as UltraGridCell;

      if (cell != null) {
        // Must be set before ActiveRow changes so the BeforeRowDeactivate handler lets this move
        // through.
        dontCancelOnActiveRowChanged = true;
        this.gridFileTransfers.ActiveRow = cell.Row;
        cell.Row.Selected = true;
          
          // The menu opens only after the clicked row is active, so the menu items act on the row
          // that was right-clicked.
          if(_e.Button == MouseButtons.Right)
            cmTransfer.Show(gridFileTransfers, point);
        
      }
    }
    #endregion
    #region Graphic Representation
    /// <summary>
    /// The keys must match property names of the bound items. The designer sets
    /// NewColumnLoadStyle.Hide, so only the columns switched back on here are shown.
    /// </summary>
    private void InitializeGrid() {
      // Fix column ordering and setup
      SetupVisibleCol("RelativeFolder", ResourceProvider.GetString("TransferManager_colFolder"), 200);
      SetupVisibleCol("QuestionnaireName", ResourceProvider.GetString("TransferManager_colQuestionnaire"), 110);
      SetupVisibleCol("FileName", ResourceProvider.GetString("TransferManager_colFileName"), 160);
      SetupVisibleCol("TransfertTypeIcon", "", 30);
      SetupVisibleCol("FileSizeAsString", ResourceProvider.GetString("TransferManager_colFileSize"), 45);
      SetupVisibleCol("ProgressInPourcentage", ResourceProvider.GetString("TransferManager_colProgress"), 40);
      // The layout-wide SupportDataErrorInfo is None in the designer; this column is the only one
      // opted back in to show data error info.
      UltraGridColumn error = gridFileTransfers.DisplayLayout.Bands[0].Columns["ProgressInPourcentage"];
      if (error != null) {
        error.SupportDataErrorInfo = DefaultableBoolean.True;
      }

      foreach (UltraGridColumn col in gridFileTransfers.DisplayLayout.Bands[0].Columns) {
        col.PerformAutoResize();
      }
    }

    /// <summary>
    /// Gives every initialized row its own progress bar as the editor of the progress cell and sets
    /// the starting status text. The list item is fetched by the grid row index.
    /// </summary>
    private void OnRowInitInsertProgressBar(object _sender, InitializeRowEventArgs _e) {
      UltraProgressBar progressBar = new UltraProgressBar();
      // Progress bar
      _e.Row.Cells["ProgressInPourcentage"].EditorControl = progressBar;
      // Resizes every column for each initialized row, so binding n rows costs n passes over all
      // columns.
      foreach (UltraGridColumn col in _e.Row.Band.Columns) {
        col.PerformAutoResize();
      }
      FileTransfer file = FileTransfers[_e.Row.Index];
      if (file != null) {
        SetProgressTextFromTransferStatus(file, progressBar);
      }
    }

    /// <summary>
    /// Only ItemChanged is handled here; added rows get their text through InitializeRow, and
    /// removals need no update. NewIndex is used for both the list and the grid rows, which relies
    /// on their order being the same.
    /// </summary>
    private void OnAnyTransferStatusChangedUpdateStatusColumn(object _sender, ListChangedEventArgs _e) {
      if (_e.ListChangedType == ListChangedType.ItemChanged) {
        FileTransfer transfer = FileTransfers[_e.NewIndex];
        if (transfer != null) {
          UltraGridRow gridRow = gridFileTransfers.DisplayLayout.Rows[_e.NewIndex];
          if (gridRow != null) {
            UltraProgressBar cell = gridRow.Cells["ProgressInPourcentage"].EditorControlResolved as UltraProgressBar;
            if (cell != null) {
              SetProgressTextFromTransferStatus(transfer, cell);
            }
          }
        }
      }
    }

    /// <summary>
    /// Chooses the text shown over the progress bar from the transfer state; any state not listed
    /// gets an empty string.
    /// </summary>
    protected void SetProgressTextFromTransferStatus(FileTransfer _transfer, UltraProgressBar _progress) {
      switch(_transfer.Status) {
        case TransferState.Transferring:
          // The [Percent] token is filled in by the progress bar with its current percentage, so
          // only Transferring shows a number.
          _progress.Text = ResourceProvider.GetString("TransferManager_StatusTransferring") + " [Percent]%";
          break;
        case TransferState.Pending:
          _progress.Text = ResourceProvider.GetString("TransferManager_StatusPending");
          break;
        case TransferState.Cancelled:
          _progress.Text = ResourceProvider.GetString("TransferManager_StatusCancelled");
          break;
        case TransferState.Error:
          _progress.Text = ResourceProvider.GetString("TransferManager_StatusError");
          break;
        case TransferState.Publishing:
          _progress.Text = ResourceProvider.GetString("TransferManager_StatusPublishing");
          break;
        case TransferState.Completed:
          _progress.Text = ResourceProvider.GetString("TransferManager_StatusCompleted");
          break;
        default:
          _progress.Text = "";
          break;
      }
    }

    /// <summary>
    /// Reacts only to Count changes. When the list reaches exactly one item, whether growing from 0
    /// or shrinking from 2, row 0 is selected so the buttons have a transfer to act on.
    /// </summary>
    private void OnTransferCountChanged(object _sender, PropertyChangedEventArgs _e) {
      if (_e.PropertyName == "Count") {
        UpdateStatusTransferCounter();
        if (BindingListManager.Count == 1) {
          SelectTransfer(0);
        }
        RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer();
      }
    }


    private void questionnaireManagerToolStripMenuItem_Click(object _sender, EventArgs _e) => QuestionnaireManagementForm.Instance.Show();

    private void FileTransferManagerUserControl_Load(object sender, EventArgs e) {

    }

    /// <summary>
    /// Uses the active transfer rather than e.Cell.Row; the MouseDown handler has already activated
    /// the clicked row before the double click is raised.
    /// </summary>
    private void gridFileTransfers_DoubleClickCell(object sender, DoubleClickCellEventArgs e) {
      if (e.Cell.Column.Key == "ProgressInPourcentage") {
        FileTransfer file = GetSelectedFileTransfer();
        if (file != null && file.Status == TransferState.Error) {
          MessageBox.Show(file.ErrorMessage, file.FileName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Both helpers are called for every cell; each returns at once unless the cell's column key is
    /// the one it handles.
    /// </summary>
    private void OnMouseEnterCell(object _sender, UIElementEventArgs _e) {
      if (!(_e.Element is CellUIElement)) {
        return;
      }
      UltraGridCell cell = _e.Element.GetContext(typeof(UltraGridCell)) as UltraGridCell;
      IfCellIsStatusIconThenSetToolTipAccordingly(cell);
      IfCellIsRelativePathThenSetToolTipAccordingly(cell);
    }

    /// <summary>
    /// Any cell leave clears both tooltips, so a tooltip never carries over to another cell.
    /// </summary>
    private void OnMouveLeaveCell(object _sender, UIElementEventArgs _e) {
      if (!(_e.Element is CellUIElement)) {
        return;
      }
      ResetOnEnterCellToolTipsToEmptyString();
    }

    /// <summary>
    /// The tooltip text comes from the LocalPath cell of the same row. That column is bound but
    /// stays hidden, since InitializeGrid does not show it.
    /// </summary>
    private void IfCellIsRelativePathThenSetToolTipAccordingly(UltraGridCell _cell) {
      if (_cell != null && _cell.Column.Key == "RelativeFolder") {
        UltraGridCell cell = _cell.Row.Cells["LocalPath"];
        if (cell != null) {
          toolTipLocalPath.SetToolTip(gridFileTransfers, cell.Text);
        }
      }
    }

    /// <summary>
    /// The Status cell value is cast straight to TransferState, so it must hold that enum type.
    /// </summary>
    private void IfCellIsStatusIconThenSetToolTipAccordingly(UltraGridCell _cell) {
      if (_cell != null && _cell.Column.Key == "StatusIcon") {
        UltraGridCell gridCell = _cell.Row.Cells["Status"];
        if (gridCell != null) {
          SetStatusToolTipTo((TransferState)gridCell.Value);
        }
      }
    }
    /// <summary>
    /// Unlike SetProgressTextFromTransferStatus, Publishing is not listed here and leaves the
    /// tooltip empty, and Transferring shows no percentage.
    /// </summary>
    private void SetStatusToolTipTo(TransferState _state) {
      string statusToDisplay = string.Empty;
      switch (_state) {
        case TransferState.Pending:
          statusToDisplay = ResourceProvider.GetString("TransferManager_StatusPending");
          break;
        case TransferState.Cancelled:
          statusToDisplay = ResourceProvider.GetString("TransferManager_StatusCancelled");
          break;
        case TransferState.Completed:
          statusToDisplay = ResourceProvider.GetString("TransferManager_StatusCompleted");
          break;
        case TransferState.Error:
          statusToDisplay = ResourceProvider.GetString("TransferManager_StatusError");
          break;
        case TransferState.Transferring:
          statusToDisplay = ResourceProvider.GetString("TransferManager_StatusTransferring");
          break;
      }
      tooltipStatus.SetToolTip(gridFileTransfers, statusToDisplay);
    }

    private void ResetOnEnterCellToolTipsToEmptyString() {
      tooltipStatus.SetToolTip(gridFileTransfers, string.Empty);
      toolTipLocalPath.SetToolTip(gridFileTransfers, string.Empty);
    }

    private void HideAllColumns() {
      foreach (UltraGridColumn col in gridFileTransfers.DisplayLayout.Bands[0].Columns) {
        col.Hidden = true;
      }
    }

    /// <summary>
    /// Adds a column with the given key to the first band of the given grid.
    /// </summary>
    protected static void AddNewColumn(UltraGrid _grid, string _columnKey) {
      _grid.DisplayLayout.Bands[0].Columns.Add(_columnKey);
    }

    /// <summary>
    /// A missing key or a lookup error leaves col null, and the column then stays hidden with no
    /// error raised. MinWidth is set before the auto-resize runs.
    /// </summary>
    protected void SetupVisibleCol(string _columnKey, string _caption, int _minWidth) {
      UltraGridColumn col = null;
      try {
        col = this.gridFileTransfers.DisplayLayout.Bands[0].Columns[_columnKey];
      } catch (Exception) { }

      if (col != null) {
        col.Hidden = false;
        col.Header.Caption = _caption;
        col.MinWidth = _minWidth;
        col.PerformAutoResize(PerformAutoSizeType.VisibleRows);
      }
    }

    /// <summary>
    /// Uses a minimum width of 40.
    /// </summary>
    protected void SetupVisibleCol(string _columnKey, string _caption) {
      SetupVisibleCol(_columnKey, _caption, 40);
    }

    #endregion

    /// <summary>
    /// Refreshes only when the changed item is the current one, so updates to other rows do not
    /// change the buttons.
    /// </summary>
    private void OnCurrentTransferStatusChangedResetButtonsStates(object _sender, ListChangedEventArgs _e) {
      if (_e.ListChangedType == ListChangedType.ItemChanged && _e.NewIndex == this.BindingListManager.Position) {
        RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer();
      }
    }

    private void OnCurrentItemChangedResetButtonStates(object _sender, EventArgs _e) {
      RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer();
    }

    /// <summary>
    /// Runs in two phases. It first enables or disables the general commands by list size alone,
    /// then lets the selected transfer's state override the context menu items. miRestart is set
    /// only in the second phase.
    /// </summary>
    private void RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer() {

      if (BindingListManager.Count == 0) {
        btnExploreLocalFolder.Enabled = false;
        btnClearCompleted.Enabled = false;
        miExploreLocalFolder.Enabled = false;
        miCancel.Enabled = false;
        miRemove.Enabled = false;
      } else {
        btnExploreLocalFolder.Enabled = true;
        btnClearCompleted.Enabled = true;
        miExploreLocalFolder.Enabled = true;
        miCancel.Enabled = true;
        miRemove.Enabled = true;
      }

      // Example: with one Transferring row selected, phase one enables Remove and Cancel, and
      // phase two then turns off Remove and Restart and keeps Cancel on.
      if (IsOneTransferSelected && BindingListManager.Count > 0) {
        // Update Button Bar UI State
        FileTransfer transfer = GetSelectedFileTransfer();
        if (transfer != null) {
          SetUIButtonsAndMenuBaseOnTransferStatus(transfer);
        }
      }
    }

    /// <summary>
    /// The count is joined to the localized suffix by string concatenation, for example 3 followed
    /// by the resource text.
    /// </summary>
    protected void UpdateStatusTransferCounter() {
      sbFileTransfersStatus.Panels["Counter"].Text = BindingListManager.Count + ResourceProvider.GetString("TransferManager_NbsOfTransfers");
    }

    /// <summary>
    /// Each state is tested on its own; a state not listed here, and any item the state does not
    /// touch (Remove for Completed, say), keeps the value from phase one.
    /// </summary>
    private void SetUIButtonsAndMenuBaseOnTransferStatus(FileTransfer _selected) {
      if (_selected.Status == TransferState.Pending)
      {
        miRestart.Enabled = false;
        miCancel.Enabled = true;
      }
      if (_selected.Status == TransferState.Cancelled)
      {
        miRestart.Enabled = true;
        miCancel.Enabled = false;
      }
      if (_selected.Status == TransferState.Error)
      {
        miRestart.Enabled = true;
        miCancel.Enabled = false;
      }
      if (_selected.Status == TransferState.Transferring)
      {
        miRemove.Enabled = false;
        miRestart.Enabled = false;
        miCancel.Enabled = true;
      }
      if (_selected.Status == TransferState.Publishing)
      {
        miRemove.Enabled = false;
        miRestart.Enabled = false;
        miCancel.Enabled = false;
      }
      if (_selected.Status == TransferState.Completed)
      {
        miRestart.Enabled = false;
        miCancel.Enabled = false;
      }
    }

    /// <summary>
    /// DoEvents processes pending messages so the wait cursor paints at once; that can also run
    /// other queued handlers at this point.
    /// </summary>
    private void BeginWait() {
      this.Cursor = Cursors.WaitCursor;
      Application.DoEvents();
    }

    private void EndWait() {
      this.Cursor = Cursors.Default;
    }

    private void SetupUIBaseOnConnectionStatus() {
      SetupUIBaseOnConnectionStatus(QMService.Instance.ConnectionStatus);
    }

    private void OnConnectionStatusChanged(object _sender, Torrira.WebService.Tools.Common.EventArgs<ConnectionState> _connectionStateEventsArgs) {
      SetupUIBaseOnConnectionStatus(_connectionStateEventsArgs.Value);
    }

    /// <summary>
    /// Invoke runs the delegate on the control's thread and blocks the raising thread until it is
    /// done; it needs the control's window handle to exist. The panel text always comes from the
    /// static QMService.ConnectionStatusText, not from _state.
    /// </summary>
    private void SetupUIBaseOnConnectionStatus(ConnectionState _state) {
      this.Invoke((MethodInvoker)delegate {
        NLog.LogManager.GetLogger("DataManagetClient").Debug("FileTransfers received connection state: "+_state.ToString());
        switch (_state) {
          // Only Connected and Disconnected also refresh the command states; Connecting and
          // LoginFailed update the text alone.
          case ConnectionState.Connected:
            this.sbFileTransfersStatus.Panels[0].Text = QMService.ConnectionStatusText;
            RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer();
            break;
          case ConnectionState.Connecting:
            this.sbFileTransfersStatus.Panels[0].Text = QMService.ConnectionStatusText;
            break;
          case ConnectionState.LoginFailed:
            this.sbFileTransfersStatus.Panels[0].Text = QMService.ConnectionStatusText;
            break;
          case ConnectionState.Disconnected:
            this.sbFileTransfersStatus.Panels[0].Text = QMService.ConnectionStatusText;
            RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer();
            break;
        }
      });
    }

    /// <summary>
    /// Closes the host only when the direct parent is a FilesTransfersForm; any other parent is
    /// ignored.
    /// </summary>
    private void closeToolStripMenuItem_Click(object _sender, EventArgs _e) {
      FilesTransfersForm form = this.Parent as FilesTransfersForm;
      if (form != null) {
        form.Close();
      }
    }

    private void setToPendingToolStripMenuItem_Click(object _sender, EventArgs _e) {
      RestartCancelledTransfer();
    }

    private void miCancel_Click(object _sender, EventArgs _e) {
      CancelSelectedTransfer();
    }

    private void miRemove_Click(object _sender, EventArgs _e) {
      RemoveSelectedTransfer();
    }

    private void miExploreLocalFolder_Click(object _sender, EventArgs _e) {
      ExploreLocalFolderOfSelectedTransfer();
    }

    /// <summary>
    /// Example: removing row 3 selects row 2, and removing row 0 selects the new row 0. If the list
    /// is now empty, SelectTransfer's range check (0 &lt;= -1 fails) selects nothing.
    /// </summary>
    private void RemoveSelectedTransfer() {
      if (IsOneTransferSelected && BindingListManager.Count > 0) {
        // Get the selected transfer index right before the transfer is removed from the list. the removal will reset the current index
        int selectedIndex = GetSelectedIndex();
        // Now we can remove it
        FileTransfers.RemoveAt(selectedIndex);
        // Now select the previous one or the first to re-initilalize the current selection
        if (selectedIndex > 0)
          this.SelectTransfer(selectedIndex - 1);
        if (selectedIndex == 0)
          this.SelectTransfer(selectedIndex);
      }
    }

    /// <summary>
    /// Clears the old selection, marks the target row selected and active, and moves the currency
    /// manager to the same index so both stay in step. The flag lets BeforeRowDeactivate accept the
    /// move.
    /// </summary>
    protected void SelectTransfer(int _rowIndex) {
      // Make Sure the the selected row is in range
      if (_rowIndex <= gridFileTransfers.Rows.Count - 1) {
        // Get the row to return pointed by the index
        UltraGridRow selected = gridFileTransfers.Rows[_rowIndex];
        // Make sure the row is not null
        if (selected != null) {
          // This will make sure the selected row is NOT canceled by row deactivation events
          dontCancelOnActiveRowChanged = true;
          // Clear all selected rows in the in the grid
          this.gridFileTransfers.Selected.Rows.Clear();
          // Add the selected row in the grid
          this.gridFileTransfers.Selected.Rows.Add(selected);
          // Set this row as the active row for proper highlighting
          this.gridFileTransfers.ActiveRow = selected;
          // Update the current cursor on the data manager
          this.BindingListManager.Position = _rowIndex;
          // Selects the row
          selected.Selected = true;
          // Actives the row
          selected.Activated = true;
          // Update buttons UI
          this.RefreshButtonsAndContextMenuUIStateBasedOnSelectedTransfer();
        }
      }
    }

    /// <summary>
    /// After a Yes answer, clears every transfer that is Completed, Cancelled or in Error.
    /// </summary>
    private void btnClearCompleted_Click(object _sender, EventArgs _e) {
      if (MessageBox.Show(ResourceProvider.GetString("TransferManager_ClearWarning"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
        FileTransfers.RemoveAllCompletedTransfers();
        FileTransfers.RemoveAllCancelledTransfers();
        FileTransfers.RemoveAllErrorTransfers();
      }
    }

    /// <summary>
    /// Reached from the Restart menu item, which the status rules enable only for Cancelled and
    /// Error transfers.
    /// </summary>
    protected void RestartCancelledTransfer() {
      if (IsOneTransferSelected) {
        GetSelectedFileTransfer().RestartCancelled();
      }
    }

    /// <summary>
    /// Asks for confirmation only while the transfer is running, and a No answer stops it. After
    /// that, only Pending or Transferring transfers are cancelled; other states are left as they
    /// are.
    /// </summary>
    private void CancelSelectedTransfer() {
      if (IsOneTransferSelected) {
        // Get the selected transfer
        FileTransfer toCancel = GetSelectedFileTransfer();
        if (toCancel != null) {
          // Confirm status else the use wants to cancel a transfer that is running. Ask for confirmation
          if (toCancel.IsTransferring && MessageBox.Show(ResourceProvider.GetString("TransferManager_CancelWarning"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
            return;
          }
          // Cancel it
          if (toCancel.Status == TransferState.Pending || toCancel.Status == TransferState.Transferring) {
            toCancel.CancelTransfer();
          }
        }
      }
    }

    private void btnOpenContainingFolder_Click(object _sender, EventArgs _e) {
      ExploreLocalFolderOfSelectedTransfer();
    }

    /// <summary>
    /// With the file present, explorer opens its folder with the file highlighted; otherwise it
    /// opens the directory part of the path.
    /// </summary>
    private void ExploreLocalFolderOfSelectedTransfer() {
      if (IsOneTransferSelected) {
        FileTransfer toCancel = GetSelectedFileTransfer();
        if (File.Exists(toCancel.LocalFullFileName)) {
          Process.Start("explorer.exe", "/select,\"" + toCancel.LocalFullFileName + "\"");
        } else {
          Process.Start("explorer.exe", Path.GetDirectoryName(toCancel.LocalFullFileName));
        }
      }
    }

    /// <summary>
    /// Detaches the same handlers as FinalizeUserComponentOnFormClose. Delegates with the same
    /// target and method compare equal, so the new instances remove the registered ones, and
    /// removing a handler that is not attached does nothing, so running both is harmless.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (QMService.Instance != null) {
        QMService.Instance.ConnectionStatusChanged -= new EventHandler<Torrira.WebService.Tools.Common.EventArgs<ConnectionState>>(OnConnectionStatusChanged);
      }
      BindingListManager.PositionChanged -= new EventHandler(OnCurrentItemChangedResetButtonStates);
      FileTransfers.ListChanged -= new ListChangedEventHandler(OnCurrentTransferStatusChangedResetButtonsStates);
      FileTransfers.PropertyChanged -= new PropertyChangedEventHandler(OnTransferCountChanged);
      FileTransfers.ListChanged -= new ListChangedEventHandler(OnAnyTransferStatusChangedUpdateStatusColumn);

      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
