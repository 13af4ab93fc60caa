using System;
using System.Data;

namespace Torrira.Common.Collections
{
    /// <summary>
    /// A list of rows read by row index and column name.
    /// </summary>
    public interface IVoxDataList
    {
        int RowCount();
        string GetRowStringValue(int _row, string _column);
        int GetRowIntValue(int _row, string _column);
        uint GetRowUIntValue(int _row, string _column);
        DataTable GetDataTable();
    }
}
