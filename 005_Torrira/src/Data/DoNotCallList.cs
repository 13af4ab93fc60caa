using System;
using System.Data;
using System.Text;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    /// <summary>
    /// Access to the do-not-call list stored in the system database.
    /// </summary>
    [Serializable()]
    public class DoNotCallList : BaseBusinessClass
    {
        public DoNotCallList()
        { }

        /// <summary>
        /// Retrieves the do-not-call list of a context
        /// </summary>
        /// <returns>A data set containing the phone numbers with their dates converted to the user's time zone</returns>
        public static DataSet GetDoNotCallListByTimeZone(int _userTimeZone, int ContextId)
        {
            VxDbClient _dbClient = BaseBusinessClass.CreateSystemDbClient();
            // Context 0 returns an empty result set instead of every context's entries.
            if (ContextId == 0)
            {
                return _dbClient.ExecuteQuery("SELECT 1 WHERE 1=0"); 
            }

            StringBuilder _sbSql = new StringBuilder();
            _sbSql.Append("SELECT [Phone], ");
            _sbSql.Append(Torrira.Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("[CreatedOn]", "'CreatedOn',", true, _userTimeZone));
            _sbSql.Append(Torrira.Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("[RegistrationDate]", "'RegistrationDate'", true, _userTimeZone));
            // The last date expression ends without a separator, so this FROM relies on the
            // returned SQL ending in whitespace.
            _sbSql.Append("FROM [DoNotCallList]");
            _sbSql.Append(" WHERE ContextId=" + ContextId);
            return _dbClient.ExecuteQuery(_sbSql.ToString());
        }

        /// <summary>
        /// Deletes entries of the do-not-call list of a context
        /// </summary>
        /// <returns>True if the deletion succeeded</returns>
        public static bool DeleteDoNotCallList(int _olderThan, int _userTimeZone, int ContextId = 0)
        {
            // Context 0 deletes nothing and reports failure, which stops a default call from
            // clearing any list.
            if (ContextId == 0)
            {
                return false;
            }

            VxDbClient _dbClient = BaseBusinessClass.CreateSystemDbClient();
            StringBuilder _sbSql = new StringBuilder();
            // Zero months clears the whole context. Otherwise it deletes entries registered before
            // midnight UTC N months ago; for example, N=3 on 15 May gives 15 February at 00:00.
            // Rows with RegistrationDate 0 are kept.
            if (_olderThan == 0)
            {
                _sbSql.Append("DELETE FROM DoNotCallList ");
                _sbSql.Append(String.Format("WHERE ContextId={0} ", ContextId));
            }
            else
            {
                _sbSql.Append("DECLARE @ClearThreshold datetime ");
                _sbSql.Append(String.Format("SET @ClearThreshold = CAST(DATEADD(MM, -({0}), getutcdate()) AS Date) ", _olderThan));
                _sbSql.Append("DELETE FROM [DoNotCallList]");
                _sbSql.Append(String.Format(" WHERE ContextId={0} and RegistrationDate <> 0 and RegistrationDate < @ClearThreshold ", ContextId));
            }
            return _dbClient.ExecuteNonQuery(_sbSql.ToString());
        }
    }
}
