using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    /// <summary>
    /// The quota definition of a project, in its database: the strata (Quota rows with a
    /// stratum), the global quotas (Quota rows of stratum 0) and the quota settings (Installation
    /// rows of section QUOTAS). Each is filled into and saved from a table of the caller's DataSet,
    /// in the way of CallBackShift.
    /// </summary>
    [Serializable]
    public class QuotasDefinition : BaseBusinessClass
    {
        /// <summary>
        /// The state of a stratum, as stored in Quota.QtStatus; the quota procedures treat 2 as
        /// closed.
        /// </summary>
        public enum QuotaState
        {
            Open = 0,
            Closed = 2
        }

        private const string _sqlStratum = "SELECT * FROM Quota WHERE QtStratum > 0";
        private const string _sqlGlobalQuotas = "SELECT * FROM Quota WHERE QtStratum = 0";
        private const string _sqlQuotasSettings = "SELECT * FROM Installation WHERE INSSECTION = 'QUOTAS'";

        public QuotasDefinition()
        {
        }

        public void FillStratum(uint _projectID, DataSet _dataset, string _tablename)
        {
            VxDbClient dbClient = CreateProjectDbClient((int)_projectID);
            dbClient.ExecuteQuery(_sqlStratum, _dataset.Tables.Add(_tablename), true);
        }

        public int UpdateStratum(uint _projectID, int _userID, DataSet _dataset, string _tablename)
        {
            return Update(_projectID, _userID, _dataset, _tablename, _sqlStratum);
        }

        public int UpdateGlobalQuotas(uint _projectID, DataSet _dataset, string _tablename)
        {
            return Update(_projectID, -1, _dataset, _tablename, _sqlGlobalQuotas);
        }

        public int UpdateQuotasSettings(uint _projectID, int _userID, DataSet _dataset, string _tablename)
        {
            return Update(_projectID, _userID, _dataset, _tablename, _sqlQuotasSettings);
        }

        /// <summary>
        /// A table the DataSet lacks is left alone; a user id of -1 leaves modifiedBy as it is.
        /// </summary>
        private int Update(uint _projectID, int _userID, DataSet _dataset, string _tablename, string _sql)
        {
            if (!_dataset.Tables.Contains(_tablename))
                return 0;
            if (_userID != -1)
                VxDataTools.StampInsertedAndModifiedRows(_projectID, _userID, _dataset.Tables[_tablename]);
            return CreateProjectDbClient((int)_projectID).UpdateFromSelectWithTable(_dataset, _tablename, _sql);
        }
    }
}
