using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DirectoryServer;

namespace Torrira.Service
{
    /// <summary>
    /// SQL Server connections: the system database of the directory server's primary SQL
    /// server, and the database Torrira_Project_{id} of each project on the SQL server set for it
    /// by SetProjectContext. A command run on a closed connection opens it and closes it again.
    /// </summary>
    public class ProviderFactory : IProviderFactory
    {
        private static readonly ProviderFactory m_instance = new ProviderFactory();
        private readonly Dictionary<int, Func<IVxSQLServer>> m_projectServers = new Dictionary<int, Func<IVxSQLServer>>();

        public static IProviderFactory Instance
        {
            get { return m_instance; }
        }

        #region Connections
        public IDbConnection GetSystemDBConnection()
        {
            return SystemConnection(DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue));
        }

        /// <summary>
        /// The system database as seen by that user's directory session.
        /// </summary>
        public IDbConnection GetSystemDBConnection(string _userName, string _context, string _password)
        {
            return SystemConnection(DirectoryServerService.Instance.GetSystemDirectoryServer(_userName, _context, _password));
        }

        public IDbConnection GetConnection()
        {
            return GetSystemDBConnection();
        }

        private static IDbConnection SystemConnection(DirectoryServerClient _client)
        {
            return new SqlConnection(_client.SqlConnectionString);
        }

        public void SetProjectContext(int _projectId, IVxSQLServer _sqlServer)
        {
            SetProjectContext(_projectId, delegate() { return _sqlServer; });
        }

        /// <summary>
        /// The server is asked for when a connection to the project is made.
        /// </summary>
        public void SetProjectContext(int _projectId, Func<IVxSQLServer> _sqlServerGetter)
        {
            lock (m_projectServers)
            {
                m_projectServers[_projectId] = _sqlServerGetter;
            }
        }

        public IDbConnection GetProjectConnection(int _projectId)
        {
            return GetProjectConnection(_projectId, false);
        }

        public IDbConnection GetProjectConnection(int _projectId, bool _open)
        {
            Func<IVxSQLServer> server;
            lock (m_projectServers)
            {
                if (!m_projectServers.TryGetValue(_projectId, out server))
                    throw new InvalidOperationException("No SQL server is set for project " + _projectId);
            }
            SqlConnection connection = new SqlConnection(server().SqlServer.GetConnectionString("Torrira_Project_" + _projectId, true));
            if (_open)
                connection.Open();
            return connection;
        }
        #endregion

        #region Commands
        public IDbCommand GetSqlCommand(IDbConnection _connection, string _sql)
        {
            return new SqlCommand(_sql, (SqlConnection)_connection);
        }

        public IDbCommand GetStoredProcCommand(string _procedure, IDbConnection _connection)
        {
            SqlCommand command = new SqlCommand(_procedure, (SqlConnection)_connection);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        /// <summary>
        /// A parameter @_name with its value (null is sent as NULL).
        /// </summary>
        public object GetParameterValue(string _name, DbType _type, object _value)
        {
            SqlParameter parameter = new SqlParameter("@" + _name, _value ?? DBNull.Value);
            parameter.DbType = _type;
            return parameter;
        }

        /// <summary>
        /// A parameter @_name bound to the column _name of the table an adapter updates.
        /// </summary>
        public object GetParameterSource(string _name, DbType _type)
        {
            SqlParameter parameter = new SqlParameter("@" + _name, null);
            parameter.DbType = _type;
            parameter.SourceColumn = _name;
            return parameter;
        }

        /// <summary>
        /// When the connection was closed, closing the reader closes it again.
        /// </summary>
        public IDataReader GetReader(IDbCommand _command)
        {
            if (_command.Connection.State == ConnectionState.Open)
                return _command.ExecuteReader();
            _command.Connection.Open();
            return _command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public int ExecuteNonQuery(IDbCommand _command)
        {
            return Run(_command, delegate() { return _command.ExecuteNonQuery(); });
        }

        public object ExecuteScalar(IDbCommand _command)
        {
            return Run(_command, delegate() { return _command.ExecuteScalar(); });
        }

        private static T Run<T>(IDbCommand _command, Func<T> _execute)
        {
            bool closeAfter = _command.Connection.State != ConnectionState.Open;
            if (closeAfter)
                _command.Connection.Open();
            try
            {
                return _execute();
            }
            finally
            {
                if (closeAfter)
                    _command.Connection.Close();
            }
        }
        #endregion
    }
}
