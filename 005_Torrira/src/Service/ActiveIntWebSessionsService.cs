using System;
using System.Collections.Generic;
using System.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Data;

namespace Torrira.Service
{
    /// <summary>
    /// The live web-interviewing sessions, as the web-interviewing servers record them in the
    /// system database's IntWeb_ActiveSessions table.
    /// </summary>
    public class ActiveIntWebSessionsService
    {
        private static readonly ActiveIntWebSessionsService m_instance = new ActiveIntWebSessionsService();

        public static ActiveIntWebSessionsService Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// One table of the sessions of the given projects, all projects when none is given. The
        /// user and context are those of the page asking.
        /// </summary>
        public DataSet GetActiveIntWebSessionsServiceDataSet(string _user, string _context, int[] _projectIds)
        {
            string sql = "SELECT * FROM IntWeb_ActiveSessions WITH(NOLOCK)";
            List<VxDbParameter> parameters = new List<VxDbParameter>();
            if (_projectIds != null && _projectIds.Length > 0)
            {
                List<string> names = new List<string>();
                for (int i = 0; i < _projectIds.Length; i++)
                {
                    names.Add("@p" + i);
                    parameters.Add(new VxDbParameter(VxDbType.Int, "@p" + i, _projectIds[i]));
                }
                sql += " WHERE ProjectId IN (" + string.Join(",", names) + ")";
            }
            using (VxDbClient client = BaseBusinessClass.CreateSystemDbClient())
            {
                return client.ExecuteQuery(sql, parameters.ToArray());
            }
        }
    }
}
