// Stand-in for the directory server's client library (the server can't be had here): the SQL
// servers of a project's database, ID being the item that holds them.
using System;

namespace DirectoryServer
{
    [Serializable]
    public class VxInterviewerField : IVxInterviewerField
    {
        private uint m_id;
        private IVxSQLServer m_sqlServer;
        private bool m_replicationEnabled;
        private IVxSQLServer m_replicationSqlServer;

        internal VxInterviewerField(uint _id, IVxSQLServer _sqlServer, bool _replicationEnabled, IVxSQLServer _replicationSqlServer)
        {
            m_id = _id;
            m_sqlServer = _sqlServer;
            m_replicationEnabled = _replicationEnabled;
            m_replicationSqlServer = _replicationSqlServer;
        }

        public uint ID
        {
            get { return m_id; }
        }

        public IVxSQLServer SQLServer
        {
            get { return m_sqlServer; }
        }

        public bool ReplicationEnabled
        {
            get { return m_replicationEnabled; }
        }

        public IVxSQLServer ReplicationSQLServer
        {
            get { return m_replicationSqlServer; }
        }
    }
}
