// Stand-in of the WinForms control suite for this project (not the vendor's code): the layout of
// the grid, its bands and their columns. Apply() fits the band to the bound columns and applies the
// column settings (caption, width, visibility, position, edit) and the override's grid-wide ones.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinScrollBar;

namespace Infragistics.Win.UltraWinGrid
{
    public class UltraGridLayout
    {
        private readonly UltraGrid m_grid;
        private readonly BandsCollection m_bands = new BandsCollection();
        private readonly UltraGridOverride m_override = new UltraGridOverride();
        private readonly GroupByBox m_groupByBox = new GroupByBox();
        private readonly UIElement m_element;

        internal UltraGridLayout(UltraGrid _grid)
        {
            m_grid = _grid;
            m_element = new UIElement(_grid.ElementFromPoint);
        }

        /// <summary>
        /// Apply reads none of the settings from here down to ViewStyleBand, so in this stub they
        /// are only stored; in Infragistics they take effect, for example AutoFitStyle, which can
        /// resize the columns to fill the grid's width.
        /// </summary>
        public Appearance Appearance { get; set; }
        public AutoFitStyle AutoFitStyle { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public DefaultableBoolean CaptionVisible { get; set; }
        public CellHottrackInvalidationStyle CellHottrackInvalidationStyle { get; set; }
        public DefaultableBoolean ColumnChooserEnabled { get; set; }
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public NewColumnLoadStyle NewColumnLoadStyle { get; set; }
        public ScrollBarLook ScrollBarLook { get; set; }
        public ScrollBounds ScrollBounds { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public ViewStyleBand ViewStyleBand { get; set; }

        public BandsCollection Bands
        {
            get { return m_bands; }
        }

        /// <summary>
        /// Where the designers add their bands.
        /// </summary>
        public BandsCollection BandsSerializer
        {
            get { return m_bands; }
        }

        public UltraGridOverride Override
        {
            get { return m_override; }
        }

        public GroupByBox GroupByBox
        {
            get { return m_groupByBox; }
        }

        /// <summary>
        /// The grid's element: ElementFromPoint gives the cell or row under a point.
        /// </summary>
        public UIElement UIElement
        {
            get { return m_element; }
        }

        public RowsCollection Rows
        {
            get { return m_grid.Rows; }
        }

        internal void Apply()
        {
            if (m_bands.Count == 0)
            {
                m_bands.Add(new UltraGridBand("", -1));
            }
            // Only the first band is fitted to the grid's columns, and a missing band is made on
            // the spot; in Infragistics each band of a hierarchical source gets its own columns
            // and child rows.
            UltraGridBand band = m_bands[0];
            band.Grid = m_grid;
            DataTable table = DataTableOf(ListBindingHelper.GetList(m_grid.DataSource, m_grid.DataMember));

            // the bound columns that the band lacks come in hidden or shown as NewColumnLoadStyle says
            foreach (DataGridViewColumn gridColumn in m_grid.Columns)
            {
                if (!band.Columns.Contains(gridColumn.Name))
                {
                    UltraGridColumn column = new UltraGridColumn(gridColumn.Name);
                    column.Hidden = this.NewColumnLoadStyle == NewColumnLoadStyle.Hide;
                    band.Columns.Add(column);
                }
            }
            List<UltraGridColumn> columns = new List<UltraGridColumn>(band.Columns);
            foreach (UltraGridColumn column in columns)
            {
                DataGridViewColumn gridColumn = m_grid.Columns.Contains(column.Key) ? m_grid.Columns[column.Key] : null;
                if (gridColumn == null && column.Unbound)
                {
                    // a column of the band's own, whose cells keep their values in the grid
                    gridColumn = column.Style == ColumnStyle.Image || typeof(Image).IsAssignableFrom(column.DataType ?? typeof(object))
                        ? (DataGridViewColumn)new DataGridViewImageColumn() : new DataGridViewTextBoxColumn();
                    gridColumn.Name = column.Key;
                    m_grid.Columns.Add(gridColumn);
                }
                DataColumn dataColumn = table != null && table.Columns.Contains(column.Key) ? table.Columns[column.Key] : null;
                column.Bind(gridColumn, dataColumn != null ? dataColumn.Caption : column.Key);
                if (gridColumn is DataGridViewImageColumn)
                {
                    gridColumn.DefaultCellStyle.NullValue = null;
                }
                if (gridColumn != null && this.Override.HeaderClickAction == HeaderClickAction.Select)
                {
                    gridColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            columns = columns.Where(column => column.GridColumn != null).OrderBy(column => column.Header.VisiblePosition).ToList();
            for (int i = 0; i < columns.Count; i++)
            {
                columns[i].GridColumn.DisplayIndex = i;
            }

            UltraGridOverride settings = this.Override;
            m_grid.ReadOnly = settings.AllowUpdate == DefaultableBoolean.False;
            m_grid.AllowUserToDeleteRows = settings.AllowDelete == DefaultableBoolean.True;
            m_grid.RowHeadersVisible = settings.RowSelectors != DefaultableBoolean.False;
            m_grid.MultiSelect = settings.SelectTypeRow != SelectType.Single;
            m_grid.SelectionMode = settings.CellClickAction == CellClickAction.RowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect;
            m_grid.EditMode = settings.CellClickAction == CellClickAction.EditAndSelectText ? DataGridViewEditMode.EditOnEnter : DataGridViewEditMode.EditOnKeystrokeOrF2;
            if (settings.DefaultRowHeight > 0)
            {
                m_grid.RowTemplate.Height = settings.DefaultRowHeight;
            }
        }

        private static DataTable DataTableOf(object _list)
        {
            DataView view = _list as DataView;
            return view != null ? view.Table : _list as DataTable;
        }
    }

    public class BandsCollection : Collection<UltraGridBand>
    {
    }

    public class UltraGridBand
    {
        private readonly ColumnsCollection m_columns;
        /// <summary>
        /// The band's own Override is stored but Apply uses only the layout's, unlike Infragistics,
        /// where a band's override settings take priority over the layout's.
        /// </summary>
        private readonly UltraGridOverride m_override = new UltraGridOverride();
        private readonly BandHeader m_header = new BandHeader();

        public UltraGridBand(string _key, int _parentIndex)
        {
            // The parent index is ignored, so no band is linked to a parent band as it is in
            // Infragistics.
            this.Key = _key;
            m_columns = new ColumnsCollection(this);
        }

        public string Key { get; private set; }
        public bool UseRowLayout { get; set; }

        public ColumnsCollection Columns
        {
            get { return m_columns; }
        }

        public UltraGridOverride Override
        {
            get { return m_override; }
        }

        public BandHeader Header
        {
            get { return m_header; }
        }

        internal UltraGrid Grid { get; set; }
    }

    public class BandHeader
    {
        public Appearance Appearance { get; set; }
    }

    /// <summary>
    /// The columns of a band by index or by Key (a missing key throws).
    /// </summary>
    public class ColumnsCollection : KeyedCollection<string, UltraGridColumn>
    {
        private readonly UltraGridBand m_band;

        internal ColumnsCollection(UltraGridBand _band)
        {
            m_band = _band;
        }

        public void AddRange(object[] _columns)
        {
            foreach (UltraGridColumn column in _columns)
            {
                this.Add(column);
            }
        }

        /// <summary>
        /// Adds an unbound column.
        /// </summary>
        public UltraGridColumn Add(string _key)
        {
            UltraGridColumn column = new UltraGridColumn(_key, this.Count);
            this.Add(column);
            if (m_band.Grid != null)
            {
                m_band.Grid.DisplayLayout.Apply();
            }
            return column;
        }

        protected override string GetKeyForItem(UltraGridColumn _item)
        {
            return _item.Key;
        }

        protected override void InsertItem(int _index, UltraGridColumn _item)
        {
            base.InsertItem(_index, _item);
            _item.Band = m_band;
        }
    }

    public class UltraGridColumn
    {
        private readonly UltraGridColumnHeader m_header;
        private readonly RowLayoutColumnInfo m_rowLayoutColumnInfo = new RowLayoutColumnInfo();
        private bool m_hidden;
        private int m_width;
        private int m_minWidth;
        private Activation m_cellActivation;
        private string m_defaultCaption;

        public UltraGridColumn(string _key)
        {
            this.Key = _key;
            m_header = new UltraGridColumnHeader(this);
            this.AutoEdit = true;
        }

        /// <summary>
        /// An index of 0 or more makes a column of the band's own, not bound to the list.
        /// </summary>
        public UltraGridColumn(string _key, int _index)
            : this(_key)
        {
            this.Unbound = _index >= 0;
        }

        public UltraGridColumn(string _key, int _index, object _valueList, int _sortIndex, SortIndicator _sortIndicator, bool _hidden)
            : this(_key, _index)
        {
            // The value list, sort index and sort indicator are dropped here and only the hidden
            // flag is kept, so sorting set at design time is not applied as in Infragistics.
            m_hidden = _hidden;
        }

        public string Key { get; private set; }
        public bool AutoEdit { get; set; }
        public ColumnAutoSizeMode AutoSizeMode { get; set; }
        public Appearance CellAppearance { get; set; }
        public Type DataType { get; set; }
        public ColumnStyle Style { get; set; }
        public DefaultableBoolean SupportDataErrorInfo { get; set; }
        public UltraGridBand Band { get; internal set; }

        public UltraGridColumnHeader Header
        {
            get { return m_header; }
        }

        public RowLayoutColumnInfo RowLayoutColumnInfo
        {
            get { return m_rowLayoutColumnInfo; }
        }

        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; this.Sync(); }
        }

        public int Width
        {
            get { return this.GridColumn != null ? this.GridColumn.Width : m_width; }
            set { m_width = value; this.Sync(); }
        }

        public int MinWidth
        {
            get { return m_minWidth; }
            set { m_minWidth = value; this.Sync(); }
        }

        /// <summary>
        /// AllowEdit lets the cells be edited; the other values make them read-only.
        /// </summary>
        public Activation CellActivation
        {
            get { return m_cellActivation; }
            set { m_cellActivation = value; this.Sync(); }
        }

        public void PerformAutoResize()
        {
            this.PerformAutoResize(PerformAutoSizeType.VisibleRows);
        }

        public void PerformAutoResize(PerformAutoSizeType _type)
        {
            if (this.GridColumn != null && this.GridColumn.Visible && this.GridColumn.DataGridView != null)
            {
                // The requested type is ignored and only displayed cells are measured, so
                // AllRowsInBand sizes like VisibleRows here, while Infragistics then measures
                // every row of the band.
                this.GridColumn.DataGridView.AutoResizeColumn(this.GridColumn.Index, DataGridViewAutoSizeColumnMode.DisplayedCells);
                m_width = this.GridColumn.Width;
            }
        }

        internal DataGridViewColumn GridColumn { get; private set; }
        internal bool Unbound { get; set; }

        internal void Bind(DataGridViewColumn _gridColumn, string _defaultCaption)
        {
            this.GridColumn = _gridColumn;
            m_defaultCaption = _defaultCaption;
            this.Sync();
        }

        internal void Sync()
        {
            DataGridViewColumn column = this.GridColumn;
            if (column == null)
            {
                return;
            }
            column.Visible = !m_hidden;
            column.HeaderText = m_header.Caption ?? m_defaultCaption;
            column.ToolTipText = m_header.ToolTipText ?? "";
            column.MinimumWidth = Math.Max(2, m_minWidth);
            if (m_width > 0)
            {
                column.Width = Math.Max(m_width, column.MinimumWidth);
            }
            column.ReadOnly = m_cellActivation != Activation.AllowEdit;
        }
    }

    public class UltraGridColumnHeader
    {
        private readonly UltraGridColumn m_column;
        private string m_caption;
        private string m_toolTipText;

        internal UltraGridColumnHeader(UltraGridColumn _column)
        {
            m_column = _column;
            this.VisiblePosition = int.MaxValue;
        }

        public Appearance Appearance { get; set; }
        public int VisiblePosition { get; set; }

        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; m_column.Sync(); }
        }

        public string ToolTipText
        {
            get { return m_toolTipText; }
            set { m_toolTipText = value; m_column.Sync(); }
        }
    }

    public class RowLayoutColumnInfo
    {
        public int OriginX { get; set; }
        public int OriginY { get; set; }
        public Size PreferredCellSize { get; set; }
        public int SpanX { get; set; }
        public int SpanY { get; set; }
    }

    public class GroupByBox
    {
        public bool Hidden { get; set; }
        public Appearance Appearance { get; set; }
        public Appearance BandLabelAppearance { get; set; }
        public Appearance PromptAppearance { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
    }

    /// <summary>
    /// Settings of the layout or a band. The grid applies AllowUpdate, AllowDelete, RowSelectors,
    /// SelectTypeRow, CellClickAction, HeaderClickAction and DefaultRowHeight of the layout's;
    /// the rest is plain data.
    /// </summary>
    public class UltraGridOverride
    {
        public Appearance ActiveCellAppearance { get; set; }
        public Appearance ActiveRowAppearance { get; set; }
        public Appearance CardAreaAppearance { get; set; }
        public Appearance CellAppearance { get; set; }
        public Appearance DataErrorRowAppearance { get; set; }
        public Appearance GroupByRowAppearance { get; set; }
        public Appearance HeaderAppearance { get; set; }
        public Appearance HotTrackCellAppearance { get; set; }
        public Appearance RowAppearance { get; set; }
        public Appearance RowSelectorAppearance { get; set; }
        public Appearance SelectedCellAppearance { get; set; }
        public Appearance SelectedRowAppearance { get; set; }
        public Appearance TemplateAddRowAppearance { get; set; }
        public AllowAddNew AllowAddNew { get; set; }
        public AllowColMoving AllowColMoving { get; set; }
        public AllowColSizing AllowColSizing { get; set; }
        public AllowColSwapping AllowColSwapping { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean AllowGroupBy { get; set; }
        public AllowMultiCellOperation AllowMultiCellOperations { get; set; }
        public DefaultableBoolean AllowRowFiltering { get; set; }
        public RowLayoutSizing AllowRowLayoutCellSizing { get; set; }
        public Layout.GridBagLayoutAllowSpanSizing AllowRowLayoutCellSpanSizing { get; set; }
        public RowLayoutSizing AllowRowLayoutLabelSizing { get; set; }
        public Layout.GridBagLayoutAllowSpanSizing AllowRowLayoutLabelSpanSizing { get; set; }
        public DefaultableBoolean AllowUpdate { get; set; }
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleHeader { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public UIElementBorderStyle BorderStyleRowSelector { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public int CellPadding { get; set; }
        public ColumnAutoSizeMode ColumnAutoSizeMode { get; set; }
        public ColumnSizingArea ColumnSizingArea { get; set; }
        public int DefaultRowHeight { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public int MaxSelectedRows { get; set; }
        public DefaultableBoolean RowSelectors { get; set; }
        public int RowSelectorWidth { get; set; }
        public RowSizingArea RowSizingArea { get; set; }
        public SelectType SelectTypeCell { get; set; }
        public SelectType SelectTypeCol { get; set; }
        public SelectType SelectTypeGroupByRow { get; set; }
        public SelectType SelectTypeRow { get; set; }
        public ShowInkButton ShowInkButton { get; set; }
        public SupportDataErrorInfo SupportDataErrorInfo { get; set; }
        public TipStyle TipStyleCell { get; set; }
        public TipStyle TipStyleHeader { get; set; }
    }
}
