/*
 * Source kinds plus a reader interface returning column names, a DataTable, a count, or one row
 * per call as a dictionary.
 */
using System.Collections.Generic;
using System.Data;

namespace Torrira.Business.LongTable
{
    public enum LTSourceType
    {
        TXT,
        EXCEL,
        ACCESS,
        SQL
    }

    public interface ILongTableReader
    {
        List<string> GetColumnNames();
        DataTable GetDataTable();
        int GetDataCount();
        Dictionary<string, string> GetNextData();
        void CleanUp();
    }
}
