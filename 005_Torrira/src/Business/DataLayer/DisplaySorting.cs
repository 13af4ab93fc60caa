using System;
using System.Data;
using Torrira.Common;
using Torrira.Common.Collections;
using Torrira.Service;

namespace Torrira.Business.DataLayer
{
    /// <summary>
    /// Sorts data tables and data lists by a column.
    /// </summary>
    public static class DisplaySorting
    {

        #region Sorting
        //===================================================================
        /// <summary>
        /// Sort the TorriraDataList by the given column name
        /// </summary>
        /// <param name="_iList">The Torrira data list to sort </param>
        /// <param name="_columName">Colum name used as the sort key</param>
        public static void SortTorriraDataList(VoxDataList _iList, string _columName)
        {

            // Sorting de la DataTable
            string strSort = _iList.Table.DefaultView.Sort = "[" + _columName + "] asc";
            // Sets DefaultView.Sort and also reorders the table's own rows, so row indexes follow
            // the sort.
            SortDataTable(_iList.Table, strSort);
        }

        //===================================================================
        /// <summary>
        /// Sort the given data table by the given column name
        /// </summary>
        /// <param name="_dtTable">The data table to sort</param>
        /// <param name="_columName">The column name used as the sort key</param>
        public static void SortTorriraDataList(DataTable _dtTable, string _columName)
        {

            // Sorting de la DataTable
            string strSort = _dtTable.DefaultView.Sort = "[" + _columName + "] asc";
            SortDataTable(_dtTable, strSort);
        }

        //===================================================================
        private static void SortDataTable(DataTable _dt, string _sort)
        {
            // Clone copies the schema only. The sorted rows are copied into it, and then the
            // original is cleared and refilled from it.
            DataTable dtSorted = _dt.Clone();
            // The DataRows returned by Select still belong to _dt, so their values are copied out
            // before Rows.Clear removes them.
            DataRow[] dtRows = _dt.Select(null, _sort);
            for (int Row = 0; Row < dtRows.Length; Row++)
            {
                object[] temp = new Object[_dt.Columns.Count];
                for (int col = 0; col < _dt.Columns.Count; col++)
                {
                    temp[col] = dtRows[Row][col];
                }
                DataRow newRow = dtSorted.NewRow();
                newRow.ItemArray = temp;
                dtSorted.Rows.Add(newRow);
            }
            // Rows added back after this point get the Added row state, and their original values
            // are lost.
            _dt.Rows.Clear();

            for (int Row = 0; Row < dtSorted.Rows.Count; Row++)
            {
                object[] temp = new Object[_dt.Columns.Count];
                for (int col = 0; col < _dt.Columns.Count; col++)
                {
                    temp[col] = dtSorted.Rows[Row][col];
                }
                DataRow newRow = _dt.NewRow();
                newRow.ItemArray = temp;
                _dt.Rows.Add(newRow);

            }
        }

        #endregion

    }
}
