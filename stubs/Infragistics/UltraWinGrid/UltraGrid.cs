// Stand-in of the WinForms control suite for this project (not the vendor's code): the grid, a
// WinForms DataGridView bound through DataSource / DataMember. The band of DisplayLayout takes the
// columns of the bound list (and adds its own unbound ones), its column and override settings are
// applied to the view, its rows and cells read and write the bound items, and it raises the suite's
// layout, row, cell, mouse-element and delete events.
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinProgressBar;

namespace Infragistics.Win.UltraWinGrid
{
    public class UltraGrid : DataGridView, ISupportInitialize
    {
        private bool m_initializing;
        private object m_pendingDataSource;
        private readonly UltraGridLayout m_layout;
        private readonly RowsCollection m_rows;
        private readonly SelectedItems m_selected;
        private readonly RowScrollRegion m_scrollRegion;
        private bool m_layoutInitialized;
        private IBindingList m_list;
        private bool m_userInput;
        private int m_keyDownRow = -2;
        private static readonly Bitmap s_noImage = new Bitmap(1, 1);

        public UltraGrid()
        {
            m_layout = new UltraGridLayout(this);
            m_rows = new RowsCollection(this);
            m_selected = new SelectedItems(this);
            m_scrollRegion = new RowScrollRegion(this);
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeRows = false;
        }

        public event InitializeLayoutEventHandler InitializeLayout;
        public event InitializeRowEventHandler InitializeRow;
        public event BeforeRowsDeletedEventHandler BeforeRowsDeleted;
        public event DoubleClickCellEventHandler DoubleClickCell;
        public event UIElementEventHandler MouseEnterElement;
        public event UIElementEventHandler MouseLeaveElement;

        /// <summary>
        /// Raised before the user moves the active row; cancelling keeps it.
        /// </summary>
        public event CancelEventHandler BeforeRowDeactivate;

        public ImageList ImageList { get; set; }
        public IUIElementDrawFilter DrawFilter { get; set; }
        public DefaultableBoolean UseFlatMode { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>
        /// A data source set between BeginInit and EndInit is bound once the handle is made (the
        /// designer sets it before its DataSet has its tables).
        /// </summary>
        public new object DataSource
        {
            get { return m_pendingDataSource ?? base.DataSource; }
            set
            {
                m_pendingDataSource = m_initializing ? value : null;
                if (!m_initializing)
                {
                    base.DataSource = value;
                }
            }
        }

        void ISupportInitialize.BeginInit()
        {
            m_initializing = true;
        }

        void ISupportInitialize.EndInit()
        {
            m_initializing = false;
            if (this.IsHandleCreated)
            {
                this.BindPendingDataSource();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.BindPendingDataSource();
        }

        private void BindPendingDataSource()
        {
            if (m_pendingDataSource != null && !m_initializing)
            {
                object dataSource = m_pendingDataSource;
                m_pendingDataSource = null;
                this.BindTo(dataSource);
            }
        }

        /// <summary>
        /// Binds to the data source with the DataMember set before, which the view forgets when its
        /// DataSource changes.
        /// </summary>
        private void BindTo(object _dataSource)
        {
            string dataMember = this.DataMember;
            base.DataSource = _dataSource;
            this.DataMember = dataMember;
        }

        public UltraGridLayout DisplayLayout
        {
            get { return m_layout; }
        }

        public new RowsCollection Rows
        {
            get { return m_rows; }
        }

        public SelectedItems Selected
        {
            get { return m_selected; }
        }

        public RowScrollRegion ActiveRowScrollRegion
        {
            get { return m_scrollRegion; }
        }

        public UltraGridRow ActiveRow
        {
            // the current cell can still name a row of the list just removed
            get { return this.CurrentCellAddress.Y >= 0 && this.CurrentCellAddress.Y < base.Rows.Count ? m_rows[this.CurrentCellAddress.Y] : null; }
            set
            {
                if (value == null)
                {
                    this.CurrentCell = null;
                    return;
                }
                foreach (DataGridViewCell cell in base.Rows[value.Index].Cells)
                {
                    if (cell.Visible)
                    {
                        this.CurrentCell = cell;
                        break;
                    }
                }
            }
        }

        public UltraGridCell ActiveCell
        {
            get
            {
                DataGridViewCell cell = this.CurrentCell;
                return cell != null ? m_rows[cell.RowIndex].CellOf(this.Columns[cell.ColumnIndex]) : null;
            }
        }

        public void SetDataBinding(object _dataSource, string _dataMember)
        {
            this.DataSource = null;
            this.DataMember = _dataMember;
            this.DataSource = _dataSource;
        }

        /// <summary>
        /// Binds again to the DataSource, which shows its rows as they are now.
        /// </summary>
        public void DataBind()
        {
            object dataSource = this.DataSource;
            this.DataSource = null;
            this.BindTo(dataSource);
        }

        /// <summary>
        /// Only layout is suspended here, so the grid keeps painting between BeginUpdate and
        /// EndUpdate, unlike the suite, where painting stops until EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            this.SuspendLayout();
        }

        public void EndUpdate()
        {
            this.ResumeLayout();
        }

        public bool HasVertScrollBar()
        {
            return this.VerticalScrollBar.Visible;
        }

        /// <summary>
        /// The action is not read, so every call only ends the current edit, whereas the suite
        /// carries out whichever action is passed.
        /// </summary>
        public void PerformAction(UltraGridAction _action)
        {
            // Update: the edit of the active cell and row is written to the bound item
            this.EndEdit();
            if (this.DataSource != null && this.BindingContext != null)
            {
                this.BindingContext[this.DataSource, this.DataMember].EndCurrentEdit();
            }
        }

        internal UIElement ElementFromPoint(Point _point)
        {
            HitTestInfo hit = this.HitTest(_point.X, _point.Y);
            if (hit.RowIndex < 0)
            {
                return new UIElement();
            }
            UltraGridCell cell = hit.ColumnIndex >= 0 ? m_rows[hit.RowIndex].CellOf(this.Columns[hit.ColumnIndex]) : null;
            return cell != null ? new CellUIElement(cell) : new UIElement(m_rows[hit.RowIndex]);
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            m_layoutInitialized = false;
            base.OnDataSourceChanged(e);
        }

        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            m_layout.Apply();
            if (!m_layoutInitialized)
            {
                m_layoutInitialized = true;
                if (this.InitializeLayout != null)
                {
                    this.InitializeLayout(this, new InitializeLayoutEventArgs(m_layout));
                }
            }
            this.InitializeRows();

            // rows that the list gets later are initialized too (not every DataGridView raises
            // RowsAdded for them)
            IBindingList list = ListBindingHelper.GetList(this.DataSource, this.DataMember) as IBindingList;
            if (list != m_list)
            {
                if (m_list != null)
                {
                    m_list.ListChanged -= this.OnListChanged;
                }
                m_list = list;
                if (m_list != null)
                {
                    m_list.ListChanged += this.OnListChanged;
                }
            }
        }

        private void OnListChanged(object _sender, ListChangedEventArgs _e)
        {
            if (m_layoutInitialized && this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(this.InitializeRows));
            }
        }

        protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
        {
            base.OnRowsAdded(e);
            if (m_layoutInitialized)
            {
                this.InitializeRows();
            }
        }

        /// <summary>
        /// Raises InitializeRow for each row not yet initialized.
        /// </summary>
        private void InitializeRows()
        {
            if (this.IsDisposed)
            {
                return;
            }
            for (int i = 0; i < base.Rows.Count; i++)
            {
                UltraGridRow row = m_rows[i];
                if (!row.Initialized)
                {
                    // Each row gets InitializeRow only once, always with ReInitialize false, so a
                    // later change to a row's values does not raise it again, unlike the suite,
                    // which raises it again with ReInitialize true.
                    row.Initialized = true;
                    if (this.InitializeRow != null)
                    {
                        this.InitializeRow(this, new InitializeRowEventArgs(row, false));
                    }
                }
            }
        }

        /// <summary>
        /// The view raises this once for each row the user deletes, so BeforeRowsDeleted comes once
        /// per row and no confirmation is shown, whereas the suite raises it once for all the rows
        /// being deleted and shows its own prompt unless the handler turns it off.
        /// </summary>
        protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
        {
            base.OnUserDeletingRow(e);
            BeforeRowsDeletedEventArgs args = new BeforeRowsDeletedEventArgs();
            if (this.BeforeRowsDeleted != null)
            {
                this.BeforeRowsDeleted(this, args);
            }
            e.Cancel = e.Cancel || args.Cancel;
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            UltraGridCell cell = e.RowIndex >= 0 && e.ColumnIndex >= 0 ? m_rows[e.RowIndex].CellOf(this.Columns[e.ColumnIndex]) : null;
            if (cell != null && this.DoubleClickCell != null)
            {
                this.DoubleClickCell(this, new DoubleClickCellEventArgs(cell));
            }
        }

        /// <summary>
        /// Enter and leave are raised here only from cell events, with a blank element outside a
        /// cell, while the suite raises them for each element the mouse crosses, such as headers
        /// and row selectors.
        /// </summary>
        protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
        {
            base.OnCellMouseEnter(e);
            if (this.MouseEnterElement != null)
            {
                this.MouseEnterElement(this, new UIElementEventArgs(this.ElementOf(e)));
            }
        }

        protected override void OnCellMouseLeave(DataGridViewCellEventArgs e)
        {
            base.OnCellMouseLeave(e);
            if (this.MouseLeaveElement != null)
            {
                this.MouseLeaveElement(this, new UIElementEventArgs(this.ElementOf(e)));
            }
        }

        private UIElement ElementOf(DataGridViewCellEventArgs e)
        {
            UltraGridCell cell = e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.RowIndex < base.Rows.Count ? m_rows[e.RowIndex].CellOf(this.Columns[e.ColumnIndex]) : null;
            return cell != null ? new CellUIElement(cell) : new UIElement();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_userInput = true;
            try
            {
                base.OnMouseDown(e);
            }
            finally
            {
                m_userInput = false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            m_userInput = true;
            m_keyDownRow = this.CurrentCellAddress.Y;
            try
            {
                base.OnKeyDown(e);
            }
            finally
            {
                m_userInput = false;
                m_keyDownRow = -2;
            }
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            // a KeyDown handler that moved the active row has done the arrow key's work
            if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && m_keyDownRow != -2 && m_keyDownRow != this.CurrentCellAddress.Y)
            {
                return true;
            }
            return base.ProcessDataGridViewKey(e);
        }

        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            if (m_userInput && rowIndex != this.CurrentCellAddress.Y && this.CurrentCellAddress.Y >= 0 && this.BeforeRowDeactivate != null)
            {
                CancelEventArgs args = new CancelEventArgs();
                this.BeforeRowDeactivate(this, args);
                if (args.Cancel)
                {
                    return false;
                }
            }
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
        }

        /// <summary>
        /// A bound cell shows its item's property of the column's name: Mono reads it by position in
        /// the list's property list, which a derived item's overridden property puts out of step.
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            UltraGridCell cell = e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.RowIndex < base.Rows.Count ? m_rows[e.RowIndex].CellOf(this.Columns[e.ColumnIndex]) : null;
            if (cell != null)
            {
                e.Value = cell.Value;
            }
            // no image shows nothing (Mono draws a red cross)
            if ((e.Value == null || e.Value is DBNull) && e.ColumnIndex >= 0 && this.Columns[e.ColumnIndex] is DataGridViewImageColumn)
            {
                e.Value = s_noImage;
                e.FormattingApplied = true;
            }
            base.OnCellFormatting(e);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.Handled || e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            // Only the BeforeDrawFocus phase of cells without a progress bar editor reaches the
            // draw filter here, while the suite hands the filter every phase it asks for, on all
            // kinds of element.
            UltraGridCell cell = m_rows[e.RowIndex].CellOf(this.Columns[e.ColumnIndex]);
            UltraProgressBar bar = cell != null ? cell.EditorControlResolved as UltraProgressBar : null;
            if (bar != null)
            {
                e.PaintBackground(e.ClipBounds, (e.State & DataGridViewElementStates.Selected) != 0);
                bar.Font = this.Font;
                int value = cell.Value == null || cell.Value is DBNull ? 0 : Convert.ToInt32(cell.Value);
                bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value));
                bar.Draw(e.Graphics, e.CellBounds);
                e.Handled = true;
            }
            else if (this.DrawFilter != null && cell != null
                && this.DrawFilter.DrawElement(DrawPhase.BeforeDrawFocus, new UIElementDrawParams(e.Graphics, e.CellBounds, new CellUIElement(cell))))
            {
                e.Paint(e.ClipBounds, e.PaintParts & ~DataGridViewPaintParts.Focus);
                e.Handled = true;
            }
        }
    }
}
