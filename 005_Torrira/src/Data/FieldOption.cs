using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    /// <summary>
    /// Reads and saves the field options of a project: the OPTIONS section of its Installation
    /// table.
    /// </summary>
    [Serializable]
    public class FieldOption : BaseBusinessClass
    {
        private const string _sql = "SELECT INSSECTION, INSIDENT, INSVALUE, projectId, modifiedBy, modified FROM Installation WHERE INSSECTION = 'OPTIONS'";

        public void Fill(uint _projectID, int _userID, DataSet _dataset, string _tablename)
        {
            VxDbClient dbClient = CreateProjectDbClient((int)_projectID);
            dbClient.ExecuteQuery(_sql, _dataset.Tables.Add(_tablename), true);
        }

        /// <summary>
        /// Stamps the added and modified rows with the project and user, then saves the changes.
        /// </summary>
        public int Update(uint _projectID, int _userID, DataSet _dataset, string _tablename)
        {
            VxDbClient dbClient = CreateProjectDbClient((int)_projectID);
            VxDataTools.StampInsertedAndModifiedRows(_projectID, _userID, _dataset.Tables[_tablename]);
            return dbClient.UpdateFromSelectWithTable(_dataset, _tablename, _sql);
        }
    }
}
