using System;
using System.Data;

namespace Torrira.Data
{
    /// <summary>
    /// Saves which users hold the roles of a project, its RoleAssignment table.
    /// </summary>
    [Serializable]
    public class RoleAssignment : BaseBusinessClass
    {
        public int Update(uint _projectID, DataSet _dataset, string _tablename)
        {
            return CreateProjectDbClient((int)_projectID).UpdateFromSelectWithTable(_dataset, _tablename, "SELECT * FROM [RoleAssignment]");
        }
    }
}
