/*
 * Reads time zone labels in a chosen language and maintains the area-code-to-time-zone table in
 * the system database. The label column is chosen by appending a filtered language code to
 * display_. Text values placed into insert statements have their single quotes doubled. The bulk
 * save deletes every row and re-inserts the supplied ones inside one transaction.
 */
using Torrira.Common.DataAccessLayer;
using System;
using System.Data;
using System.Text;

namespace Torrira.Data
{
    [Serializable()]
    public class TimeZones : BaseBusinessClass
    {
        /// <summary>
        /// Code and exchange fill the quoted slots {0} and {1}. The time zone id in {2} is
        /// unquoted, so it must be numeric.
        /// </summary>
        private static string SQL_TIMEZONESAREACODES_INSERT = "insert into AreaCodeTz (code,exchange,timezone) values('{0}','{1}',{2});";
        private static string SQL_TIMEZONESAREACODES_DELETEALL = "delete from AreaCodeTz;";

        public TimeZones()
        { }

        /// <summary>
        /// Keeps letters, digits and underscores, so "en-US" yields display_enUS as the label
        /// column name.
        /// </summary>
        private static string SanitizeLanguage(string _language)
        {
            if (_language == null)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach (char ch in _language)
            {
                if (char.IsLetterOrDigit(ch) || ch == '_')
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Doubles single quotes so that it's is written as it''s inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSqlString(object _value)
        {
            return Convert.ToString(_value).Replace("'", "''");
        }

        public static DataSet GetTimeZonesIdAndLabel(int _projectId, string _language)
        {
            String sLabel = "display_" + SanitizeLanguage(_language);
            return BaseBusinessClass.CreateSystemDbClient().ExecuteQuery("select id," + sLabel + " as label from TimeZones order by id");
        }
        public static string GetTimeZoneLabel(int _projectId, int _timezoneId, string _language)
        {
            String sLabel = "display_" + SanitizeLanguage(_language);
            // A null scalar result is returned as an empty string rather than cast.
            object oObject = BaseBusinessClass.CreateSystemDbClient().RetrieveScalar("select " + sLabel + " as label from TimeZones where id=" + _timezoneId.ToString() + " order by id");
            if (oObject == null)
                return "";
            else
                return (string)oObject;
        }

        public static DataSet GetTimeZonesInfoForDisplay(string _language)
        {
            String sLabel = "display_" + SanitizeLanguage(_language);
            return BaseBusinessClass.CreateSystemDbClient().ExecuteQuery("select id," + sLabel + " as label,gmtbias,dstbias,dstactive from TimeZones order by id");
        }

        public static DataSet GetTimeZonesAreaCode(string _language)
        {
            return BaseBusinessClass.CreateSystemDbClient().ExecuteQuery("select * from AreaCodeTZ order by Code asc");
        }

        public static DataSet GetTimeZonesAreaCodeById(int areaCodeId, string language)
        {
            return BaseBusinessClass.CreateSystemDbClient().ExecuteQuery("SELECT ac.*, display_" + SanitizeLanguage(language) + " as label FROM AreaCodeTZ ac JOIN TimeZones tz ON  ac.TimeZone = tz.id  WHERE ac.id = " + areaCodeId.ToString());
        }

        /// <summary>
        /// Replaces the whole AreaCodeTz table. One batch holds the delete followed by one insert
        /// per row, reading code, exchange and time zone from columns 0, 1 and 2, so an empty table
        /// clears every area code. Any exception, including a failed Convert.ToInt32, rolls the
        /// transaction back and is rethrown.
        /// </summary>
        public static void SaveTimeZonesAreaCode(int _projectId, DataTable _values)
        {
            VxDbClient dbClient = BaseBusinessClass.CreateSystemDbClient();
            StringBuilder SQL = new StringBuilder();
            dbClient.BeginTransaction();
            try
            {
                SQL.Append(SQL_TIMEZONESAREACODES_DELETEALL);
                for (int i = 0; i < _values.Rows.Count; i++)
                {
                    DataRow row = _values.Rows[i];
                    SQL.Append(String.Format(SQL_TIMEZONESAREACODES_INSERT, EscapeSqlString(row[0]), EscapeSqlString(row[1]), Convert.ToInt32(row[2])));
                }
                dbClient.ExecuteQuery(SQL.ToString());
                dbClient.CommitTransaction();
            }
            catch
            {
                dbClient.RollBackTransaction();
                throw;
            }
        }

        public static void AddTimeZonesAreaCode(string code, string exchange, int timeZoneId, string language)
        {
            BaseBusinessClass.CreateSystemDbClient().ExecuteQuery(String.Format(SQL_TIMEZONESAREACODES_INSERT, EscapeSqlString(code), EscapeSqlString(exchange), timeZoneId));
        }

        /// <summary>
        /// Replaces the row by deleting it and then adding a new one. The two statements run on
        /// separate clients outside any transaction.
        /// </summary>
        public static void UpdateTimeZonesAreaCode(int id, string code, string exchange, int timeZoneId, string language)
        {
            DeleteTimeZonesAreaCode(id);
            AddTimeZonesAreaCode(code, exchange, timeZoneId, language);
        }
        public static void DeleteTimeZonesAreaCode(int id)
        {
            BaseBusinessClass.CreateSystemDbClient().ExecuteQuery("DELETE FROM AreaCodeTZ WHERE id = " + id.ToString());
        }
    }
}
