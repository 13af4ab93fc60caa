// Stand-in of the WinForms control suite for this project (not the vendor's code): the rows and
// cells of the grid over the DataGridView's. A cell of a bound column reads and writes the row's
// bound item (a DataRowView's column, an object's property); a cell of the band's own columns keeps
// its value in the grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly UltraGrid m_grid;

        internal RowsCollection(UltraGrid _grid)
        {
            m_grid = _grid;
        }

        public int Count
        {
            // This is the DataGridView's count, which includes its new-row placeholder while users
            // may add rows; Infragistics keeps its template add-row out of Rows.
            get { return ((DataGridView)m_grid).Rows.Count; }
        }

        public UltraGridRow this[int _index]
        {
            get
            {
                DataGridViewRow row = ((DataGridView)m_grid).Rows[_index];
                UltraGridRow ultraRow = row.Tag as UltraGridRow;
                if (ultraRow == null)
                {
                    ultraRow = new UltraGridRow(m_grid, row);
                    row.Tag = ultraRow;
                }
                return ultraRow;
            }
        }

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            for (int i = 0; i < this.Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class UltraGridRow
    {
        private readonly UltraGrid m_grid;
        private readonly DataGridViewRow m_row;
        private readonly CellsCollection m_cells;

        internal UltraGridRow(UltraGrid _grid, DataGridViewRow _row)
        {
            m_grid = _grid;
            m_row = _row;
            m_cells = new CellsCollection(this);
        }

        public int Index
        {
            get { return m_row.Index; }
        }

        /// <summary>
        /// The bound item: a DataRowView for a DataSet, DataTable or DataView.
        /// </summary>
        public object ListObject
        {
            get { return m_row.DataBoundItem; }
        }

        public CellsCollection Cells
        {
            get { return m_cells; }
        }

        public UltraGridBand Band
        {
            get { return m_grid.DisplayLayout.Bands[0]; }
        }

        public bool Selected
        {
            get { return m_row.Selected; }
            set { m_row.Selected = value; }
        }

        public bool Activated
        {
            get { return m_grid.CurrentCellAddress.Y == this.Index; }
            set
            {
                if (value)
                {
                    this.Activate();
                }
            }
        }

        public object GetCellValue(UltraGridColumn _column)
        {
            return m_cells[_column].Value;
        }

        public bool HasPrevSibling()
        {
            return this.Index > 0;
        }

        public bool HasNextSibling()
        {
            return this.Index < m_grid.Rows.Count - 1;
        }

        public UltraGridRow GetSibling(SiblingRow _sibling)
        {
            int index = _sibling == SiblingRow.Previous ? this.Index - 1 : this.Index + 1;
            return index >= 0 && index < m_grid.Rows.Count ? m_grid.Rows[index] : null;
        }

        public void Activate()
        {
            m_grid.ActiveRow = this;
        }

        internal bool Initialized { get; set; }

        internal UltraGrid Grid
        {
            get { return m_grid; }
        }

        internal DataGridViewRow GridRow
        {
            get { return m_row; }
        }

        internal UltraGridCell CellOf(DataGridViewColumn _gridColumn)
        {
            foreach (UltraGridColumn column in this.Band.Columns)
            {
                if (column.GridColumn == _gridColumn)
                {
                    return m_cells[column];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The cells of a row by column key or column.
    /// </summary>
    public class CellsCollection
    {
        private readonly UltraGridRow m_row;
        private readonly Dictionary<UltraGridColumn, UltraGridCell> m_cells = new Dictionary<UltraGridColumn, UltraGridCell>();

        internal CellsCollection(UltraGridRow _row)
        {
            m_row = _row;
        }

        public UltraGridCell this[string _key]
        {
            get { return this[m_row.Band.Columns[_key]]; }
        }

        public UltraGridCell this[UltraGridColumn _column]
        {
            get
            {
                UltraGridCell cell;
                if (!m_cells.TryGetValue(_column, out cell))
                {
                    cell = new UltraGridCell(m_row, _column);
                    m_cells[_column] = cell;
                }
                return cell;
            }
        }
    }

    public class UltraGridCell
    {
        private Control m_editorControl;

        internal UltraGridCell(UltraGridRow _row, UltraGridColumn _column)
        {
            this.Row = _row;
            this.Column = _column;
        }

        public UltraGridRow Row { get; private set; }
        public UltraGridColumn Column { get; private set; }

        public object Value
        {
            get
            {
                PropertyDescriptor property = this.BoundProperty;
                return property != null ? property.GetValue(this.Row.ListObject) : this.GridCell.Value;
            }
            set
            {
                PropertyDescriptor property = this.BoundProperty;
                if (property != null)
                {
                    property.SetValue(this.Row.ListObject, value);
                    this.Row.Grid.InvalidateRow(this.Row.Index);
                }
                else
                {
                    this.GridCell.Value = value;
                }
            }
        }

        public string Text
        {
            get { return Convert.ToString(this.Value); }
        }

        /// <summary>
        /// The control that draws the cell; the grid draws an UltraProgressBar with the cell's value.
        /// </summary>
        public Control EditorControl
        {
            get { return m_editorControl; }
            set
            {
                m_editorControl = value;
                this.Row.Grid.InvalidateRow(this.Row.Index);
            }
        }

        public Control EditorControlResolved
        {
            // Only the cell's own control is returned, with no fallback to the column's editor as
            // Infragistics resolves it when the cell sets none.
            get { return m_editorControl; }
        }

        public void Activate()
        {
            this.Row.Grid.CurrentCell = this.GridCell;
        }

        private DataGridViewCell GridCell
        {
            get { return this.Row.GridRow.Cells[this.Column.GridColumn.Index]; }
        }

        private PropertyDescriptor BoundProperty
        {
            get
            {
                object item = this.Row.ListObject;
                return item != null ? TypeDescriptor.GetProperties(item).Find(this.Column.Key, false) : null;
            }
        }
    }

    public class CellUIElement : UIElement
    {
        internal CellUIElement(UltraGridCell _cell)
            : base(_cell, _cell.Row, _cell.Column)
        {
        }
    }

    public class SelectedItems
    {
        private readonly SelectedRowsCollection m_rows;

        internal SelectedItems(UltraGrid _grid)
        {
            m_rows = new SelectedRowsCollection(_grid);
        }

        public SelectedRowsCollection Rows
        {
            get { return m_rows; }
        }
    }

    public class SelectedRowsCollection
    {
        private readonly UltraGrid m_grid;

        internal SelectedRowsCollection(UltraGrid _grid)
        {
            m_grid = _grid;
        }

        public void Clear()
        {
            m_grid.ClearSelection();
        }

        public void Add(UltraGridRow _row)
        {
            _row.Selected = true;
        }
    }

    public class RowScrollRegion
    {
        private readonly UltraGrid m_grid;

        internal RowScrollRegion(UltraGrid _grid)
        {
            m_grid = _grid;
        }

        public void Scroll(RowScrollAction _action)
        {
            // Every action other than LineUp scrolls one row down in this stub, whereas
            // Infragistics pages or jumps to the top or bottom for its other RowScrollAction
            // values.
            int first = m_grid.FirstDisplayedScrollingRowIndex + (_action == RowScrollAction.LineUp ? -1 : 1);
            if (first >= 0 && first < m_grid.Rows.Count)
            {
                m_grid.FirstDisplayedScrollingRowIndex = first;
            }
        }
    }
}
