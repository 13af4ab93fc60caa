// Stand-in for the directory server's client library (the server can't be had here): a SQL server
// from the fields HostName, UserName, Password, SystemDatabase and ConnectTimeout (seconds) of its SQL page.
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using Torrira.Common.Sql;

namespace DirectoryServer
{
    [Serializable]
    public class VxSQLServer : IVxSQLServer, ISqlServer
    {
        private string m_hostName;
        private string m_userName;
        private string m_password;
        private string m_systemDatabase;
        private string m_connectTimeout;

        internal VxSQLServer(XElement _page)
        {
            Func<string, string> field = n => _page.Elements("Field").Where(f => (string)f.Attribute("Name") == n).Select(f => f.Value).FirstOrDefault() ?? "";
            m_hostName = field("HostName");
            m_userName = field("UserName");
            m_password = field("Password");
            m_systemDatabase = field("SystemDatabase");
            m_connectTimeout = field("ConnectTimeout");
        }

        public string HostName
        {
            get { return m_hostName; }
        }

        public string UserName
        {
            get { return m_userName; }
        }

        public string Password
        {
            get { return m_password; }
        }

        public string SystemDatabase
        {
            get { return m_systemDatabase; }
        }

        public ISqlServer SqlServer
        {
            get { return this; }
        }

        string ISqlServer.SystemDatabase()
        {
            return m_systemDatabase;
        }

        public string GetConnectionString(string _database, bool _integratedSecurity)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = m_hostName;
            builder.InitialCatalog = _database;
            builder.IntegratedSecurity = _integratedSecurity;
            if (m_connectTimeout != "")
            {
                builder.ConnectTimeout = int.Parse(m_connectTimeout);
            }
            if (!_integratedSecurity)
            {
                builder.UserID = m_userName;
                builder.Password = m_password;
            }
            return builder.ConnectionString;
        }
    }
}
