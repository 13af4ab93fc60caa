using System;
using System.Data;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// Stamps rows about to be saved with the project (projectId), the user (modifiedBy) and the
    /// UTC time (modified), in the columns the table has.
    /// </summary>
    public static class VxDataTools
    {
        public static void StampRow(uint _projectId, int _userId, DataRow _row)
        {
            StampRow((int)_projectId, _userId, _row, true, true);
        }

        public static void StampRow(uint _projectId, int _userId, DataRow _row, bool _stampModified)
        {
            StampRow((int)_projectId, _userId, _row, _stampModified, true);
        }

        /// <summary>
        /// _stampModified sets the modified time, _stampProject the project id.
        /// </summary>
        public static void StampRow(int _projectId, int _userId, DataRow _row, bool _stampModified, bool _stampProject)
        {
            DataColumnCollection columns = _row.Table.Columns;
            if (_stampProject && columns.Contains("projectId"))
                _row["projectId"] = _projectId;
            if (columns.Contains("modifiedBy"))
                _row["modifiedBy"] = _userId;
            if (_stampModified && columns.Contains("modified"))
                _row["modified"] = DateTime.UtcNow;
        }

        public static void StampInsertedAndModifiedRows(uint _projectId, int _userId, DataTable _table)
        {
            foreach (DataRow row in _table.Rows)
            {
                if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                    StampRow(_projectId, _userId, row);
            }
        }
    }
}
