using System;
using System.Data;
using Torrira.Data;
using Torrira.Resources.ResourceManager;

namespace Torrira.Service
{
    /// <summary>
    /// Converts between UTC and a user's time zone, in .NET and as T-SQL fragments spliced into
    /// queries. The offsets come from the system database's TimeZones table (id, gmtbias and
    /// dstbias in hours, dstactive), read again after an hour.
    /// </summary>
    public class InternationalService
    {
        private static readonly InternationalService m_instance = new InternationalService();
        private readonly object m_sync = new object();
        private DataTable m_timeZones;
        private DateTime m_timeZonesRead;
        private ResourceManager m_resourceManager;

        public static InternationalService Instance
        {
            get { return m_instance; }
        }

        public ResourceManager RessourceManagerInstance
        {
            get
            {
                if (m_resourceManager == null)
                    m_resourceManager = new ResourceManager(null);
                return m_resourceManager;
            }
        }

        #region SQL
        /// <summary>
        /// A T-SQL expression of the UTC date column in the user's time; _daylightSaving adds
        /// the zone's daylight bias when daylight saving is active.
        /// </summary>
        public string ConvertSqlUTCDateTimeToUserDateTime(string _column, bool _daylightSaving, int _userTimeZone)
        {
            return string.Format("DATEADD(minute, {0}, {1})", GetBiasMinutes(_userTimeZone, _daylightSaving), _column);
        }

        /// <summary>
        /// The same expression followed by "AS _alias".
        /// </summary>
        public string ConvertSqlUTCDateTimeToUserDateTime(string _column, string _alias, bool _daylightSaving, int _userTimeZone)
        {
            return ConvertSqlUTCDateTimeToUserDateTime(_column, _daylightSaving, _userTimeZone) + " AS " + _alias;
        }

        public string ConvertSqlUserDateTimeToUTCDateTime(string _expression, int _userTimeZone)
        {
            return string.Format("DATEADD(minute, {0}, {1})", -GetBiasMinutes(_userTimeZone, true), _expression);
        }
        #endregion

        #region .NET
        public DateTime UTCDateTimeToUserDateTime(DateTime _utc, int _userTimeZone)
        {
            return _utc.AddMinutes(GetBiasMinutes(_userTimeZone, true));
        }

        public DateTime UserDateTimeToUTCDateTime(DateTime _userDateTime, int _userTimeZone)
        {
            return _userDateTime.AddMinutes(-GetBiasMinutes(_userTimeZone, true));
        }

        /// <summary>
        /// Hours from GMT of the zone without daylight saving; 0 for an unknown zone.
        /// </summary>
        public double GetTimeZoneGMTBias(int _userTimeZone)
        {
            DataRow row = FindTimeZone(_userTimeZone);
            return row == null ? 0 : Convert.ToDouble(row["gmtbias"]);
        }
        #endregion

        private int GetBiasMinutes(int _userTimeZone, bool _daylightSaving)
        {
            DataRow row = FindTimeZone(_userTimeZone);
            if (row == null)
                return 0;
            double hours = Convert.ToDouble(row["gmtbias"]);
            if (_daylightSaving && Convert.ToInt32(row["dstactive"]) != 0)
                hours += Convert.ToDouble(row["dstbias"]);
            return (int)Math.Round(hours * 60);
        }

        private DataRow FindTimeZone(int _userTimeZone)
        {
            lock (m_sync)
            {
                if (m_timeZones == null || DateTime.UtcNow - m_timeZonesRead > TimeSpan.FromHours(1))
                {
                    using (var client = BaseBusinessClass.CreateSystemDbClient())
                    {
                        m_timeZones = client.ExecuteQuery("SELECT id, gmtbias, dstbias, dstactive FROM TimeZones").Tables[0];
                    }
                    m_timeZonesRead = DateTime.UtcNow;
                }
                DataRow[] rows = m_timeZones.Select("id = " + _userTimeZone);
                return rows.Length > 0 ? rows[0] : null;
            }
        }
    }
}
