/*
 * Wraps one ADO.NET connection, whose provider is chosen by the constructor, and runs text
 * commands, stored procedures, readers and data-adapter updates on it. Almost every call goes
 * through Run. Run opens the connection if it is closed and builds a command that carries the
 * current timeout and transaction. It then runs a delegate on that command and copies output
 * parameter values back. It closes the connection only when this call opened it, the client is not
 * persistable and no transaction is running. BeginTransaction keeps the connection open until
 * CommitTransaction or RollBackTransaction ends the transaction, so every call in between shares
 * one connection and one transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// Runs queries, stored procedures and adapter updates on one connection (SQL Server, or
    /// OLE DB for VxDbType.OleDb). A call opens the connection when it is closed and closes it
    /// again afterwards, unless the connection is persistable or a transaction is running.
    /// </summary>
    public class VxDbClient : IDisposable
    {
        /// <summary>
        /// Chosen once by the constructor; it creates the connection, the adapters and the command
        /// builders, so all of them belong to one provider.
        /// </summary>
        private DbProviderFactory m_factory;
        private DbConnection m_connection;
        /// <summary>
        /// Non-null only between BeginTransaction and EndTransaction; CreateCommand puts it on each
        /// command, and while it is set neither Run nor CloseConnection closes the connection.
        /// </summary>
        private DbTransaction m_transaction;
        /// <summary>
        /// When true, Run, ExecuteReader and EndTransaction leave the connection open after use;
        /// only the bool constructor sets it.
        /// </summary>
        private bool m_persistableConnection;
        /// <summary>
        /// Read each time a command is built, so a change applies only to commands built
        /// afterwards.
        /// </summary>
        private int m_commandTimeout = 30;

        public VxDbClient()
            : this(VxDbType.SqlServer, null)
        {
        }

        public VxDbClient(bool _persistableConnection)
            : this(VxDbType.SqlServer, null)
        {
            m_persistableConnection = _persistableConnection;
        }

        public VxDbClient(VxDbType _type, string _connectionString)
        {
            // Every type but OleDb selects the SQL Server provider, e.g. VxDbType.Live or
            // VxDbType.Int both give SqlClientFactory.
            m_factory = _type == VxDbType.OleDb ? (DbProviderFactory)OleDbFactory.Instance : SqlClientFactory.Instance;
            m_connection = m_factory.CreateConnection();
            // With no string here, ConnectionString must be set before the first call opens the
            // connection.
            if (_connectionString != null)
                m_connection.ConnectionString = _connectionString;
        }

        #region Properties
        public string ConnectionString
        {
            get { return m_connection.ConnectionString; }
            set { m_connection.ConnectionString = value; }
        }

        /// <summary>
        /// Seconds a command may run.
        /// </summary>
        public int CommandTimeout
        {
            get { return m_commandTimeout; }
            set { m_commandTimeout = value; }
        }

        public IDbConnection Connection
        {
            get { return m_connection; }
        }
        #endregion

        #region Connection and transaction
        public void OpenConnection()
        {
            if (m_connection.State != ConnectionState.Open)
                m_connection.Open();
        }

        public void CloseConnection()
        {
            // While a transaction runs, the connection stays open so that the transaction's later
            // commands still have it.
            if (m_transaction == null)
                m_connection.Close();
        }

        public void BeginTransaction()
        {
            // The transaction needs an open connection; if Open throws, m_transaction stays null
            // and RollBackTransaction does nothing.
            OpenConnection();
            m_transaction = m_connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            // Must follow BeginTransaction; with no transaction running, m_transaction is null and
            // this line throws NullReferenceException.
            m_transaction.Commit();
            EndTransaction();
        }

        /// <summary>
        /// Does nothing when no transaction is running (e.g. BeginTransaction failed to connect).
        /// </summary>
        public void RollBackTransaction()
        {
            if (m_transaction == null)
                return;
            m_transaction.Rollback();
            EndTransaction();
        }

        private void EndTransaction()
        {
            m_transaction.Dispose();
            // Clearing the field lets Run and CloseConnection close the connection again.
            m_transaction = null;
            if (!m_persistableConnection)
                m_connection.Close();
        }

        public void Dispose()
        {
            // A pending transaction is disposed without a Commit call, then the connection is
            // disposed.
            if (m_transaction != null)
                m_transaction.Dispose();
            m_transaction = null;
            m_connection.Dispose();
        }
        #endregion

        #region Queries
        public DataSet ExecuteQuery(string _sql, params VxParameter[] _parameters)
        {
            return Fill(_sql, CommandType.Text, _parameters);
        }

        /// <summary>
        /// Fills the caller's table; true when at least one row was read.
        /// </summary>
        public bool ExecuteQuery(string _sql, DataTable _table)
        {
            return ExecuteQuery(_sql, _table, false);
        }

        /// <summary>
        /// Fills the caller's table, with the primary key of the source when _withKeyInfo is set.
        /// </summary>
        public bool ExecuteQuery(string _sql, DataTable _table, bool _withKeyInfo)
        {
            return Run(_sql, CommandType.Text, null, delegate(DbCommand _command)
            {
                DbDataAdapter adapter = CreateAdapter(_command);
                if (_withKeyInfo)
                    adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // Fill returns the number of rows added or refreshed, so an empty result gives
                // false; with AddWithKey the table also gets the source's primary key, and rows
                // matching an existing key are refreshed instead of appended.
                return adapter.Fill(_table) > 0;
            });
        }

        public DataSet ExecuteStoredProc(string _procedure, params VxParameter[] _parameters)
        {
            return Fill(_procedure, CommandType.StoredProcedure, _parameters);
        }

        public VxDataReader ExecuteReader(string _sql)
        {
            // The reader outlives this call, so nothing here can close the connection afterwards;
            // when this call is the one opening it and nothing else must keep it open,
            // CommandBehavior.CloseConnection closes it as the reader is closed.
            bool closeAfter = m_connection.State != ConnectionState.Open && !m_persistableConnection && m_transaction == null;
            OpenConnection();
            DbCommand command = CreateCommand(_sql, CommandType.Text, null);
            return new VxDataReader(command.ExecuteReader(closeAfter ? CommandBehavior.CloseConnection : CommandBehavior.Default));
        }

        /// <summary>
        /// Runs a statement; true once it has run (errors are thrown).
        /// </summary>
        public bool ExecuteNonQuery(string _sql)
        {
            // The null reaches Run as no parameters; the row count is dropped.
            ExecuteNonQuery(_sql, null);
            return true;
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed.
        /// </summary>
        public int ExecuteNonQuery(string _sql, params VxParameter[] _parameters)
        {
            return Run(_sql, CommandType.Text, _parameters, delegate(DbCommand _command) { return _command.ExecuteNonQuery(); });
        }

        public int ExecuteNonQueryStoredProc(string _procedure, params VxParameter[] _parameters)
        {
            return Run(_procedure, CommandType.StoredProcedure, _parameters, delegate(DbCommand _command) { return _command.ExecuteNonQuery(); });
        }

        public object RetrieveScalar(string _sql, params VxParameter[] _parameters)
        {
            return Run(_sql, CommandType.Text, _parameters, delegate(DbCommand _command) { return _command.ExecuteScalar(); });
        }

        public object RetrieveScalarStoredProc(string _procedure, params VxParameter[] _parameters)
        {
            return Run(_procedure, CommandType.StoredProcedure, _parameters, delegate(DbCommand _command) { return _command.ExecuteScalar(); });
        }
        #endregion

        #region Updates
        /// <summary>
        /// Writes the table's changes back with commands built from the select.
        /// </summary>
        public int Update(DataTable _table, string _selectSql)
        {
            return Run(_selectSql, CommandType.Text, null, delegate(DbCommand _command)
            {
                DbDataAdapter adapter = CreateAdapter(_command);
                // The builder attached to the adapter generates the insert, update and delete
                // commands from the select when Update needs them, which requires the select to
                // return the table's key columns; the count of written rows is returned.
                DbCommandBuilder builder = m_factory.CreateCommandBuilder();
                builder.DataAdapter = adapter;
                return adapter.Update(_table);
            });
        }

        public int UpdateFromSelectWithTable(DataSet _dataset, string _tablename, string _selectSql)
        {
            return UpdateFromSelectWithTable(_dataset, _tablename, _selectSql, null, null, null);
        }

        /// <summary>
        /// Writes a table of the dataset back; commands not given are built from the select.
        /// </summary>
        public int UpdateFromSelectWithTable(DataSet _dataset, string _tablename, string _selectSql, VxDbCommand _update, VxDbCommand _delete, VxDbCommand _insert)
        {
            return Run(_selectSql, CommandType.Text, null, delegate(DbCommand _command)
            {
                DbDataAdapter adapter = CreateAdapter(_command);
                DbCommandBuilder builder = m_factory.CreateCommandBuilder();
                builder.DataAdapter = adapter;
                // A given command replaces the one the builder would generate for that kind of
                // change; kinds not given still come from the select.
                if (_update != null)
                    adapter.UpdateCommand = Attach(_update);
                if (_delete != null)
                    adapter.DeleteCommand = Attach(_delete);
                if (_insert != null)
                    adapter.InsertCommand = Attach(_insert);
                return adapter.Update(_dataset, _tablename);
            });
        }

        private DbCommand Attach(VxDbCommand _command)
        {
            // The given commands are SqlCommands, so these casts require a SQL Server client; with
            // OLE DB they throw InvalidCastException. A null m_transaction casts to null and
            // leaves the command outside any transaction.
            SqlCommand command = _command.Command;
            command.Connection = (SqlConnection)m_connection;
            command.Transaction = (SqlTransaction)m_transaction;
            command.CommandTimeout = m_commandTimeout;
            return command;
        }
        #endregion

        #region Helpers
        private DataSet Fill(string _sql, CommandType _type, VxParameter[] _parameters)
        {
            return Run(_sql, _type, _parameters, delegate(DbCommand _command)
            {
                DataSet ds = new DataSet();
                // Fill adds one table per result set, so a procedure returning two selects gives a
                // DataSet with two tables.
                CreateAdapter(_command).Fill(ds);
                return ds;
            });
        }

        private DbDataAdapter CreateAdapter(DbCommand _command)
        {
            DbDataAdapter adapter = m_factory.CreateDataAdapter();
            adapter.SelectCommand = _command;
            return adapter;
        }

        private DbCommand CreateCommand(string _sql, CommandType _type, VxParameter[] _parameters)
        {
            DbCommand command = m_connection.CreateCommand();
            command.CommandText = _sql;
            command.CommandType = _type;
            command.CommandTimeout = m_commandTimeout;
            // Assigned even when null, because a command on a connection with a running
            // transaction must carry that transaction.
            command.Transaction = m_transaction;
            if (_parameters != null)
            {
                foreach (VxParameter p in _parameters)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = p.Name;
                    // A null value becomes DBNull.Value, so callers pass null for SQL NULL.
                    parameter.Value = p.Value ?? DBNull.Value;
                    parameter.Direction = p.Direction;
                    // A size of 0 leaves the provider's default size.
                    if (p.Size > 0)
                        parameter.Size = p.Size;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        /// <summary>
        /// Runs one command, copies output values back to the parameters and closes the
        /// connection again when this call opened it.
        /// </summary>
        private T Run<T>(string _sql, CommandType _type, VxParameter[] _parameters, Func<DbCommand, T> _execute)
        {
            // Read before opening: only a call that finds the connection closed may close it, so a
            // connection opened by OpenConnection or BeginTransaction stays open.
            bool closeAfter = m_connection.State != ConnectionState.Open;
            OpenConnection();
            try
            {
                using (DbCommand command = CreateCommand(_sql, _type, _parameters))
                {
                    T result = _execute(command);
                    // Parameters were added in array order, so index i matches; output,
                    // input-output and return-value parameters get their values back, e.g. the id
                    // an insert procedure returns. Nothing is copied when _execute throws.
                    for (int i = 0; _parameters != null && i < _parameters.Length; i++)
                    {
                        if (_parameters[i].Direction != ParameterDirection.Input)
                            _parameters[i].Value = command.Parameters[i].Value;
                    }
                    return result;
                }
            }
            finally
            {
                if (closeAfter && !m_persistableConnection && m_transaction == null)
                    m_connection.Close();
            }
        }
        #endregion
    }
}
