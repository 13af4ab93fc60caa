/*
 * Reads and rewrites a project's call-back calendar, which is stored as key/value rows in the
 * project database's installation table. The rows come in two sections: 'CALENDAR' holds the
 * from/to range, the time zone and seven day values, and 'DISABLED DATES' holds one row per
 * disabled date. Fill loads both sections into named tables of a caller-supplied DataSet, and
 * Update writes an edited CALENDAR row back. Update and InsertInitialValue each build one SQL
 * batch that deletes a section before re-inserting it, so a section is always replaced whole and
 * never merged.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Data.SqlClient;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    [Serializable]
    public class CallBackCalendar : BaseBusinessClass
    {

        /// <summary>
        /// Pivots the CALENDAR section into a single row with one column per setting, so callers
        /// edit one DataRow rather than ten. A key that has no stored row comes back as DBNull in
        /// its column.
        /// </summary>
        private const string SqlCalendar =
                                 "select " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'CALENDAR FROM' ) as CALENDARFROM, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'CALENDAR TO' ) as CALENDARTO, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'CALENDAR TIMEZONE' ) as CALENDARTIMEZONE, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'DAY1' )  as DAY1, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'DAY2' )  as DAY2, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'DAY3' )  as DAY3, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'DAY4' )  as DAY4, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'DAY5' )  as DAY5, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'DAY6' )  as DAY6, " +
                                     "(select insvalue from installation where inssection='CALENDAR' and insident = 'DAY7' )  as DAY7 ";
        /// <summary>
        /// Returns only the time-zone row, in the plain insvalue column rather than the pivoted
        /// CALENDARTIMEZONE column.
        /// </summary>
        private const string SqlCalendarTimeZone = @"select insvalue from installation where inssection='CALENDAR' and insident = 'CALENDAR TIMEZONE'";

        /// <summary>
        /// Both Fill and GetCalendarTimeZone add a table under this name, and
        /// DataTableCollection.Add throws if the DataSet already has one, so pass each call a
        /// DataSet that lacks it.
        /// </summary>
        private const string _tableCalendar = "Calendar";
        /// <summary>
        /// Each disabled date is stored as its own row, with the date text held in insident.
        /// </summary>
        private const string _sqlDisabledDates = "select inssection, insident, insvalue from Installation where inssection = 'DISABLED DATES'";
        private const string _tableDisabledDates = "DisabledDates";
        private const string _insertCALENDAR = "INSERT INSTALLATION VALUES ('CALENDAR', '";
        private const string _insertDisabledDates = "INSERT INSTALLATION VALUES ('DISABLED DATES', '";

        #region constructor

        public CallBackCalendar()
        {
        }

        #endregion

        /// <summary>
        /// Connects to the project's database, fills a new table with the single time-zone value,
        /// and disposes the client even if the query throws.
        /// </summary>
        public void GetCalendarTimeZone(uint _projectId, DataSet _dataset)
        {
            VxDbClient client = CreateProjectDbClient((int)_projectId);
            try
            {
                client.ExecuteQuery(SqlCalendarTimeZone, _dataset.Tables.Add(_tableCalendar));
            }
            finally
            {
                client.Dispose();
            }
        }


        /// <summary>
        /// Adds the pivoted calendar row and the disabled-date rows to the DataSet as two separate
        /// tables, using one database client for both queries.
        /// </summary>
        public void Fill(uint _projectID, DataSet _dataset)
        {
            VxDbClient client = CreateProjectDbClient((int)_projectID);
            try
            {
                client.ExecuteQuery(SqlCalendar, _dataset.Tables.Add(_tableCalendar));
                client.ExecuteQuery(_sqlDisabledDates, _dataset.Tables.Add(_tableDisabledDates));
            }
            finally
            {
                client.Dispose();
            }
        }


        /// <summary>
        /// Expects the DataSet to hold a CALENDAR table with at least one row in the shape of
        /// SqlCalendar's output; only row 0 is read. Any element of _array is written as a disabled
        /// date, and a null _array clears them all.
        /// </summary>
        public bool Update(uint _projectID, int _userID, DataSet _dataset, ArrayList _array)
        {
            string sqlInsert;
            VxDbClient client = null;
            object tempObject = null;
            DateTime tempDateTime, tempDateTime1;
            // Appended to every inserted row, it fills the trailing columns with the project id,
            // the user id, the current UTC time and null.
            string tmpPostfix = "," + _projectID.ToString() + "," + _userID.ToString() + ",GETUTCDATE(), null";

            client = CreateProjectDbClient((int)_projectID);

            // Removing the whole section first means a FROM, TO or time-zone value that is now
            // DBNull is dropped rather than kept from before.
            sqlInsert = "DELETE FROM INSTALLATION WHERE INSSECTION = 'CALENDAR';";

            tempObject = _dataset.Tables["CALENDAR"].Rows[0]["CALENDARFROM"];
            if (tempObject != DBNull.Value)
            {
                // Parses with the current culture first and falls back to en-US parsing if that
                // fails.
                try { tempDateTime = Convert.ToDateTime(tempObject); }
                catch (Exception) { tempDateTime = Convert.ToDateTime(tempObject, new CultureInfo("en-US")); }
                // Truncates the start of the range to midnight, so a value with a 14:30 time is
                // written as that day at 00:00:00 in the sortable "s" format.
                tempDateTime1 = new DateTime(tempDateTime.Year, tempDateTime.Month, tempDateTime.Day, 0, 0, 0);
                sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'CALENDAR FROM', '" +
                             tempDateTime1.ToString("s") + "'" + tmpPostfix + ");";
            }

            tempObject = _dataset.Tables["CALENDAR"].Rows[0]["CALENDARTO"];
            if (tempObject != DBNull.Value)
            {
                try { tempDateTime = Convert.ToDateTime(tempObject); }
                catch (FormatException) { tempDateTime = Convert.ToDateTime(tempObject, new CultureInfo("en-US")); }
                // Extends the end of the range to the last second of its day, so a value with a
                // 14:30 time becomes that day at 23:59:59 and the whole day stays inside the
                // range.
                tempDateTime1 = new DateTime(tempDateTime.Year, tempDateTime.Month, tempDateTime.Day, 23, 59, 59);
                sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'CALENDAR TO', '" +
                             tempDateTime1.ToString("s") + "'" + tmpPostfix + ");";
            }

            tempObject = _dataset.Tables["CALENDAR"].Rows[0]["CALENDARTIMEZONE"];
            if (tempObject != DBNull.Value)
            {
                // Quotes are doubled before embedding, so a value of a'b is written as a''b.
                sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'CALENDAR TIMEZONE', '" + EscapeSqlValue(Convert.ToString(tempObject)) + "'" + tmpPostfix + ");";
            }

            // The day values are written even when they are DBNull, because DBNull.ToString()
            // gives an empty string.
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY1', '" + EscapeSqlValue(_dataset.Tables["CALENDAR"].Rows[0]["DAY1"].ToString()) + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY2', '" + EscapeSqlValue(_dataset.Tables["CALENDAR"].Rows[0]["DAY2"].ToString()) + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY3', '" + EscapeSqlValue(_dataset.Tables["CALENDAR"].Rows[0]["DAY3"].ToString()) + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY4', '" + EscapeSqlValue(_dataset.Tables["CALENDAR"].Rows[0]["DAY4"].ToString()) + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY5', '" + EscapeSqlValue(_dataset.Tables["CALENDAR"].Rows[0]["DAY5"].ToString()) + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY6', '" + EscapeSqlValue(_dataset.Tables["CALENDAR"].Rows[0]["DAY6"].ToString()) + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY7', '" + EscapeSqlValue(_dataset.Tables["CALENDAR"].Rows[0]["DAY7"].ToString()) + "'" + tmpPostfix + ");";

            // The disabled dates are rebuilt from _array alone, so any date left out of _array is
            // removed.
            sqlInsert += "DELETE FROM INSTALLATION WHERE INSSECTION ='DISABLED DATES';";
            if (_array != null)
            {
                for (int i = 0; i < _array.Count; i++)
                {
                    // DateTime elements are written as yyyy-MM-dd, and all other elements are
                    // written as their escaped ToString() text; each row gets the value '1'.
                    if (_array[i].GetType() == typeof(DateTime))
                    {
                        sqlInsert += _insertDisabledDates + Convert.ToDateTime(_array[i]).ToString("yyyy-MM-dd") + "', '1'" + tmpPostfix + ");";
                    }
                    else
                    {
                        sqlInsert += _insertDisabledDates + EscapeSqlValue(_array[i].ToString()) + "', '1'" + tmpPostfix + ");";
                    }
                }
            }
            // Every delete and insert built above goes to the database as one batch in a single
            // call.
            client.ExecuteNonQuery(sqlInsert);
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Resets the calendar so that every weekday holds the given value and no date is disabled.
        /// </summary>
        public bool InsertInitialValue(uint _projectID, int _userID, string _initialDayValue = "1")
        {
            string sqlInsert;
            VxDbClient client = null;
            // Unlike Update, the last trailing column here is set to the current UTC time instead
            // of null.
            string tmpPostfix = "," + _projectID.ToString() + "," + _userID.ToString() + ",GETUTCDATE(),GETUTCDATE()";
            client = CreateProjectDbClient((int)_projectID);

            string dayValue = EscapeSqlValue(_initialDayValue);

            // The FROM, TO and time-zone rows are deleted here and not re-inserted, so after a
            // reset Fill returns DBNull for those three columns.
            sqlInsert = "DELETE FROM INSTALLATION WHERE INSSECTION = 'CALENDAR';";

            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY1', '" + dayValue + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY2', '" + dayValue + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY3', '" + dayValue + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY4', '" + dayValue + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY5', '" + dayValue + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY6', '" + dayValue + "'" + tmpPostfix + ");";
            sqlInsert += "INSERT INSTALLATION VALUES ('CALENDAR', 'DAY7', '" + dayValue + "'" + tmpPostfix + ");";

            sqlInsert += "DELETE FROM INSTALLATION WHERE INSSECTION ='DISABLED DATES';";
            try
            {
                client.ExecuteNonQuery(sqlInsert);
            }
            finally
            {
                client.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, and returns
        /// null for null input.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
