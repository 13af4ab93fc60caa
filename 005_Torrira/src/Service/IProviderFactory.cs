/*
 * Declares the data access that ProviderFactory implements for SQL Server: connections to the
 * system database and to the database of each project, commands and parameters built on them, and
 * helpers that run a command. In ProviderFactory, GetProjectConnection throws unless
 * SetProjectContext has registered a server for that project first.
 */
using System;
using System.Data;
using DirectoryServer;

namespace Torrira.Service
{
    /// <summary>
    /// Connections to the system and project databases, and the commands, parameters and
    /// readers that run on them.
    /// </summary>
    public interface IProviderFactory
    {
        IDbConnection GetSystemDBConnection();
        IDbConnection GetSystemDBConnection(string _userName, string _context, string _password);
        IDbConnection GetConnection();
        void SetProjectContext(int _projectId, IVxSQLServer _sqlServer);
        void SetProjectContext(int _projectId, Func<IVxSQLServer> _sqlServerGetter);
        IDbConnection GetProjectConnection(int _projectId);
        IDbConnection GetProjectConnection(int _projectId, bool _open);
        IDbCommand GetSqlCommand(IDbConnection _connection, string _sql);
        IDbCommand GetStoredProcCommand(string _procedure, IDbConnection _connection);
        object GetParameterValue(string _name, DbType _type, object _value);
        object GetParameterSource(string _name, DbType _type);
        IDataReader GetReader(IDbCommand _command);
        int ExecuteNonQuery(IDbCommand _command);
        object ExecuteScalar(IDbCommand _command);
    }
}
