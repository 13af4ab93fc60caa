using System;
using System.Data;

namespace Torrira.Data
{
    /// <summary>
    /// Saves the roles of a project, its Role table.
    /// </summary>
    [Serializable]
    public class Role : BaseBusinessClass
    {
        public int Update(uint _projectID, DataSet _dataset, string _tablename)
        {
            return CreateProjectDbClient((int)_projectID).UpdateFromSelectWithTable(_dataset, _tablename, "SELECT * FROM [Role]");
        }
    }
}
