/*
 * Serves a DataTable through IVoxDataList, reading cells by row index and column name. The numeric
 * getters turn NULL into 0. Table and GetDataTable both return the held table itself.
 */
using System;
using System.Data;

namespace Torrira.Common.Collections
{
    /// <summary>
    /// A list of rows kept in a DataTable.
    /// </summary>
    [Serializable()]
    public class VoxDataList : IVoxDataList
    {
        private DataTable m_table;

        public VoxDataList(DataTable _table)
        {
            m_table = _table;
        }

        public DataTable Table
        {
            get { return m_table; }
        }

        public int RowCount()
        {
            // A null table gives zero rows, so loops bounded by RowCount never reach the getters.
            return m_table == null ? 0 : m_table.Rows.Count;
        }

        public string GetRowStringValue(int _row, string _column)
        {
            return Convert.ToString(m_table.Rows[_row][_column]);
        }

        public int GetRowIntValue(int _row, string _column)
        {
            object value = m_table.Rows[_row][_column];
            // NULL gives 0, so a stored 0 and a missing value read the same. Other values go
            // through Convert; for example, the text "12" gives 12.
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public uint GetRowUIntValue(int _row, string _column)
        {
            object value = m_table.Rows[_row][_column];
            return value == DBNull.Value ? 0 : Convert.ToUInt32(value);
        }

        public DataTable GetDataTable()
        {
            return m_table;
        }
    }
}
