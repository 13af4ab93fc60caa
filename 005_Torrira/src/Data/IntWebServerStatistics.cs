/*
 * Pulls project statistics, session logs and error logs from the system database through three
 * stored procedures. All three take the same server, web space, project and date-range arguments,
 * and the two log queries also take the viewer's time zone and paging values. Each date first
 * passes through GetDateTimeParameterValue, so a date without information is sent as DBNull and
 * any other date is sent in universal time. Each call creates its own system database client and
 * returns the procedure's whole DataSet.
 */
using System;
using System.Data;

using Torrira.Common.DataAccessLayer;
using Torrira.Common.DateAndTime;

namespace Torrira.Data
{
    public class IntWebServerStatistics : BaseBusinessClass
    {
        public IntWebServerStatistics()
        {
        }

        /// <summary>
        /// If the date has no information return DBNull value,
        /// else return the date converted to universal time.
        /// </summary>
        /// <param name="_value"></param>
        /// <returns>object</returns>
        protected static object GetDateTimeParameterValue(DateTime _value)
        {
            // ToUniversalTime converts Local and Unspecified values from the machine's local zone
            // and leaves Utc values unchanged, so the result depends on the Kind of the incoming
            // value.
            if (Tools.HasDateInfo(_value))
                return _value.ToUniversalTime();
            else
                return DBNull.Value;
        }

        /// <summary>
        /// Either date bound may reach the procedure as DBNull, and sp_GetIntWebProjectStatsLog
        /// decides how an open range is treated.
        /// </summary>
        public static DataSet GetProjectStatistics(int _serverId, int _webSpaceId, int _projectId, DateTime _fromDate, DateTime _toDate)
        {
            VxDbClient oDatabase = BaseBusinessClass.CreateSystemDbClient();

            object oFromDate = GetDateTimeParameterValue(_fromDate);
            object oToDate = GetDateTimeParameterValue(_toDate);

            VxDbParameter[] oParameters = new VxDbParameter[]
            {
                new VxDbParameter(VxDbType.Int,"@ServerId", _serverId)
                , new VxDbParameter(VxDbType.Int,"@webSpaceId", _webSpaceId)
                , new VxDbParameter(VxDbType.Int,"@ProjectId", _projectId)
                , new VxDbParameter(VxDbType.DateTime,"@fromDate", oFromDate)
                , new VxDbParameter(VxDbType.DateTime,"@toDate", oToDate)
            };

            return oDatabase.ExecuteStoredProc("sp_GetIntWebProjectStatsLog", oParameters);
        }

        /// <summary>
        /// The page size and current page are passed straight through, so their numbering base is
        /// whatever sp_GetCAWISessionLog expects. The time zone is sent as an int alongside the
        /// UTC-converted range.
        /// </summary>
        public static DataSet GetCAWISessionLog(int _serverId, int _webSpaceId, int _projectId, DateTime _fromDate, DateTime _toDate, int _userTimeZone, int _pageSize, int _currentPage)
        {
            VxDbClient oDatabase = BaseBusinessClass.CreateSystemDbClient();

            object oFromDate = GetDateTimeParameterValue(_fromDate);
            object oToDate = GetDateTimeParameterValue(_toDate);

            VxDbParameter[] oParameters = new VxDbParameter[]
            {
                new VxDbParameter(VxDbType.Int,"@ServerId", _serverId)
                , new VxDbParameter(VxDbType.Int,"@webSpaceId", _webSpaceId)
                , new VxDbParameter(VxDbType.Int,"@ProjectId", _projectId)
                , new VxDbParameter(VxDbType.DateTime,"@fromDate", oFromDate)
                , new VxDbParameter(VxDbType.DateTime,"@toDate", oToDate)
                , new VxDbParameter(VxDbType.Int,"@userTimeZone", _userTimeZone)
                , new VxDbParameter(VxDbType.Int,"@pageSize", _pageSize)
                , new VxDbParameter(VxDbType.Int,"@currentPage", _currentPage)
            };

            return oDatabase.ExecuteStoredProc("sp_GetCAWISessionLog", oParameters);
        }

        /// <summary>
        /// Mirrors GetCAWISessionLog parameter for parameter, and only the procedure name differs.
        /// A change to the shared argument list therefore applies to both methods.
        /// </summary>
        public static DataSet GetErrorLog(int _serverId, int _webSpaceId, int _projectId, DateTime _fromDate, DateTime _toDate, int _userTimeZone, int _pageSize, int _currentPage)
        {
            VxDbClient oDatabase = BaseBusinessClass.CreateSystemDbClient();

            object oFromDate = GetDateTimeParameterValue(_fromDate);
            object oToDate = GetDateTimeParameterValue(_toDate);

            VxDbParameter[] oParameters = new VxDbParameter[]
            {
                new VxDbParameter(VxDbType.Int,"@ServerId", _serverId)
                , new VxDbParameter(VxDbType.Int,"@webSpaceId", _webSpaceId)
                , new VxDbParameter(VxDbType.Int,"@ProjectId", _projectId)
                , new VxDbParameter(VxDbType.DateTime,"@fromDate", oFromDate)
                , new VxDbParameter(VxDbType.DateTime,"@toDate", oToDate)
                , new VxDbParameter(VxDbType.Int,"@userTimeZone", _userTimeZone)
                , new VxDbParameter(VxDbType.Int,"@pageSize", _pageSize)
                , new VxDbParameter(VxDbType.Int,"@currentPage", _currentPage)
            };

            return oDatabase.ExecuteStoredProc("sp_GetIntWebErrorLog", oParameters);
        }
    }
}
