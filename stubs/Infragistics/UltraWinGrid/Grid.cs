// Stand-in of the WinForms control suite for this project (not the vendor's code): the enums,
// event arguments and delegates of the grid.
using System;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Activation lacks the suite's Disabled member, and other enums here hold only part of the
    /// suite's members (SortIndicator has no Descending, SelectType has no Extended).
    /// </summary>
    public enum Activation { AllowEdit, ActivateOnly, NoEdit }

    public enum AllowAddNew { Default, No, Yes }

    public enum AllowColMoving { Default, NotAllowed }

    public enum AllowColSizing { Default, Free }

    public enum AllowColSwapping { Default, NotAllowed }

    public enum AllowMultiCellOperation { Default, None }

    public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }

    public enum CellClickAction { Default, RowSelect, EditAndSelectText }

    public enum CellHottrackInvalidationStyle { Default, Always, NoEditorsOrRowSelectorsOrBands }

    public enum ColumnAutoSizeMode { Default, None, VisibleRows }

    public enum ColumnSizingArea { Default, EntireColumn }

    public enum ColumnStyle { Default, Image }

    public enum HeaderClickAction { Default, Select, SortMulti }

    public enum NewColumnLoadStyle { Show, Hide }

    public enum PerformAutoSizeType { VisibleRows }

    public enum RowLayoutSizing { Default, Horizontal, Vertical }

    public enum RowScrollAction { LineUp, LineDown }

    public enum RowSizingArea { Default, EntireRow }

    public enum ScrollBounds { ScrollToLastItem, ScrollToFill }

    public enum ScrollStyle { Deferred, Immediate }

    public enum SelectType { Default, None, Single }

    public enum SiblingRow { Previous, Next }

    public enum SortIndicator { None, Ascending }

    public enum SupportDataErrorInfo { Default, None }

    public enum TipStyle { Default, Hide }

    public enum UltraGridAction { Update }

    public enum ViewStyle { MultiBand, SingleBand }

    public enum ViewStyleBand { Vertical, OutlookGroupBy }

    public class InitializeLayoutEventArgs : EventArgs
    {
        public InitializeLayoutEventArgs(UltraGridLayout _layout)
        {
            this.Layout = _layout;
        }

        public UltraGridLayout Layout { get; private set; }
    }

    public class InitializeRowEventArgs : EventArgs
    {
        public InitializeRowEventArgs(UltraGridRow _row, bool _reInitialize)
        {
            this.Row = _row;
            this.ReInitialize = _reInitialize;
        }

        public UltraGridRow Row { get; private set; }
        public bool ReInitialize { get; private set; }
    }

    /// <summary>
    /// Only Cancel is here, while the suite's arguments also carry the Rows being deleted and
    /// DisplayPromptMsg.
    /// </summary>
    public class BeforeRowsDeletedEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class DoubleClickCellEventArgs : EventArgs
    {
        public DoubleClickCellEventArgs(UltraGridCell _cell)
        {
            this.Cell = _cell;
        }

        public UltraGridCell Cell { get; private set; }
    }

    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);

    public delegate void BeforeRowsDeletedEventHandler(object sender, BeforeRowsDeletedEventArgs e);

    public delegate void DoubleClickCellEventHandler(object sender, DoubleClickCellEventArgs e);
}
