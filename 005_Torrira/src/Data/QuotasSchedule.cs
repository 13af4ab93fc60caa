using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    /// <summary>
    /// Saves the scheduled quota actions of a project, its QuotasSchedule table.
    /// </summary>
    [Serializable]
    public class QuotasSchedule : BaseBusinessClass
    {
        /// <summary>
        /// Stamps the added and modified rows with the project and user, then saves the changes.
        /// As with the call-back shifts, the times are saved as the user entered them.
        /// </summary>
        public int Update(uint _projectID, int _userID, DataSet _dataset, string _tablename, int _userTimeZone)
        {
            VxDbClient dbClient = CreateProjectDbClient((int)_projectID);
            VxDataTools.StampInsertedAndModifiedRows(_projectID, _userID, _dataset.Tables[_tablename]);
            return dbClient.UpdateFromSelectWithTable(_dataset, _tablename, "SELECT * FROM QuotasSchedule");
        }
    }
}
