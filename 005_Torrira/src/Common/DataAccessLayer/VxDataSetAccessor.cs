/*
 * Every public getter funnels into one generic Get, which checks the row, the column and NULL
 * before calling the Convert method for the requested type. The overloads without _defaultOnError
 * pass false, so badly formatted text throws to the caller.
 */
using System;
using System.Data;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// Reads typed fields of a row. A missing row, missing column or NULL gives the default;
    /// with _defaultOnError set, a value that does not convert gives the default too.
    /// </summary>
    public static class VxDataSetAccessor
    {
        public static int GetFieldIntValue(DataRow _row, string _column, int _default)
        {
            return GetFieldIntValue(_row, _column, _default, false);
        }

        public static int GetFieldIntValue(DataRow _row, string _column, int _default, bool _defaultOnError)
        {
            return Get(_row, _column, _default, _defaultOnError, Convert.ToInt32);
        }

        public static uint GetFieldUIntValue(DataRow _row, string _column, uint _default)
        {
            return Get(_row, _column, _default, false, Convert.ToUInt32);
        }

        public static float GetFieldFloatValue(DataRow _row, string _column, float _default)
        {
            return Get(_row, _column, _default, false, Convert.ToSingle);
        }

        public static bool GetFieldBoolValue(DataRow _row, string _column, bool _default)
        {
            return Get(_row, _column, _default, false, Convert.ToBoolean);
        }

        public static string GetFieldStringValue(DataRow _row, string _column, string _default)
        {
            return GetFieldStringValue(_row, _column, _default, false);
        }

        public static string GetFieldStringValue(DataRow _row, string _column, string _default, bool _defaultOnError)
        {
            return Get(_row, _column, _default, _defaultOnError, Convert.ToString);
        }

        private static T Get<T>(DataRow _row, string _column, T _default, bool _defaultOnError, Func<object, T> _convert)
        {
            // The order matters: the row is checked before its Table, and the column before
            // indexing, because indexing an absent column throws. A null row, an absent column or
            // a NULL cell all return _default without converting it.
            if (_row == null || !_row.Table.Columns.Contains(_column) || _row[_column] == DBNull.Value)
                return _default;
            try
            {
                // Convert rules apply here; for example, "12" gives 12 as an int and "true" gives
                // true as a bool. A value whose type cannot convert at all, such as a DateTime
                // read as an int, throws InvalidCastException, which passes through.
                return _convert(_row[_column]);
            }
            catch (FormatException)
            {
                // Only FormatException is caught, so an OverflowException, for example
                // "5000000000" read as an int, reaches the caller even when _defaultOnError is
                // set.
                if (_defaultOnError)
                    return _default;
                throw;
            }
        }
    }
}
