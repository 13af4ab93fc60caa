using System;
using System.Data;

namespace Torrira.Common.DateAndTime
{
    /// <summary>
    /// Date helpers: DateTime.MinValue stands for "no date".
    /// </summary>
    public static class Tools
    {
        public static DateTime EmptyDateTime()
        {
            return DateTime.MinValue;
        }

        public static bool HasDateInfo(DateTime _value)
        {
            return _value.Date != EmptyDateTime().Date;
        }

        public static bool HasDateTimeInfo(DateTime _value)
        {
            return _value != EmptyDateTime();
        }

        /// <summary>
        /// Copies the rows of _source into _target, converting each value to the target
        /// column's type.
        /// </summary>
        public static void DuplicateDataTable(DataTable _source, DataTable _target)
        {
            foreach (DataRow row in _source.Rows)
            {
                _target.Rows.Add(row.ItemArray);
            }
        }
    }
}
