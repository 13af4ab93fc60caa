/*
 * Creates, fills, drops and renames long tables while keeping the CCLongTable register in step
 * with them. Create, delete and rename each run the table change and the register change in one
 * transaction on a client from GetVxDbClient, so both parts commit or roll back together. Table
 * and database names are written into the SQL text through QuoteName and FullName, and row values
 * travel as parameters. Errors inside these methods' try blocks are logged and turned into false.
 * AddTableRow instead works inside the caller's client and transaction and collects error
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Service;
using DirectoryServer;

namespace Torrira.Business.LongTable
{
    /// <summary>
    /// Long tables are tables of text columns in a database of the primary SQL server; each is
    /// listed, with its project, context and creator, in the system database's CCLongTable table,
    /// whose id is the long table's id.
    /// </summary>
    public static class LongTableManager
    {
        /// <summary>
        /// Doubles each closing bracket so the name can sit inside [ ]; for example, a]b becomes
        /// a]]b, which SQL Server reads back as a]b.
        /// </summary>
        private static string QuoteName(string name)
        {
            return name.Replace("]", "]]");
        }

        /// <summary>
        /// Gives a three-part name in the dbo schema; for example, table T and database D give
        /// [D].dbo.[T].
        /// </summary>
        private static string FullName(string _tableName, string _dbName)
        {
            return string.Format("[{0}].dbo.[{1}]", QuoteName(_dbName), QuoteName(_tableName));
        }

        /// <summary>
        /// Creates the table with one nvarchar column per name and lists it. With _replace an
        /// existing table of that name is dropped first; without it, an existing table fails the
        /// creation.
        /// </summary>
        public static bool CreateNewTable(string _tableName, string _dbName, int _projectId, List<string> _columns, string _ccUser, int _contextId, bool _replace)
        {
            // The client is declared before the try so that catch and finally can tell whether one
            // was obtained, since a failure in GetVxDbClient leaves it null.
            VxDbClient client = null;
            try
            {
                client = GetVxDbClient();
                string fullName = FullName(_tableName, _dbName);
                client.BeginTransaction();
                if (_replace)
                {
                    // OBJECT_ID takes the three-part name as a string, so the drop runs only when
                    // the table exists and a missing table causes no error.
                    client.ExecuteNonQuery("IF OBJECT_ID(@name) IS NOT NULL DROP TABLE " + fullName, new VxDbParameter(VxDbType.String, "@name", fullName));
                    // The old register row is matched by name and database because its id is not
                    // known here. Removing it keeps the insert below from leaving two rows for one
                    // table.
                    client.ExecuteNonQuery("DELETE FROM [dbo].[CCLongTable] WHERE [name] = @name AND [databaseName] = @db",
                        new VxDbParameter(VxDbType.String, "@name", _tableName), new VxDbParameter(VxDbType.String, "@db", _dbName));
                }
                // Each column is nvarchar(4000) and nullable; for example, columns A and B give
                // ([A] nvarchar(4000) NULL, [B] nvarchar(4000) NULL). An empty list produces "()",
                // which SQL Server rejects, so the call ends in the catch.
                client.ExecuteNonQuery("CREATE TABLE " + fullName + " (" + string.Join(", ", _columns.Select(c => "[" + QuoteName(c) + "] nvarchar(4000) NULL")) + ")");
                // The creation time comes from the server clock in UTC. The register row's id is
                // left to the database.
                client.ExecuteNonQuery("INSERT INTO [dbo].[CCLongTable] ([name], [databaseName], [projectId], [contextId], [createdBy], [creationDate]) VALUES (@name, @db, @projectId, @contextId, @user, GETUTCDATE())",
                    new VxDbParameter(VxDbType.String, "@name", _tableName), new VxDbParameter(VxDbType.String, "@db", _dbName),
                    new VxDbParameter(VxDbType.Int, "@projectId", _projectId), new VxDbParameter(VxDbType.Int, "@contextId", _contextId),
                    new VxDbParameter(VxDbType.String, "@user", _ccUser));
                client.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                // The rollback undoes the drop, the register delete and the creation together, so
                // a failed replacement keeps the old table and its row.
                if (client != null)
                    client.RollBackTransaction();
                VxLogger.Instance.LogError("LongTableManager.CreateNewTable", ex);
                return false;
            }
            finally
            {
                if (client != null)
                    client.Dispose();
            }
        }

        /// <summary>
        /// Inserts one row through the caller's client (and its transaction); a refused row adds
        /// its error to _errors and returns false.
        /// </summary>
        public static bool AddTableRow(string _tableName, string _dbName, Dictionary<string, string> _row, VxDbClient _client, ref List<string> _errors)
        {
            try
            {
                // The keys are taken once so the column list and the parameter numbers follow the
                // same order; for example, keys Name and City give ([Name], [City]) VALUES (@p0,
                // @p1), where @p0 holds the Name value.
                List<string> names = _row.Keys.ToList();
                string sql = "INSERT INTO " + FullName(_tableName, _dbName) + " (" + string.Join(", ", names.Select(c => "[" + QuoteName(c) + "]")) + ") VALUES (" + string.Join(", ", names.Select((c, i) => "@p" + i)) + ")";
                _client.ExecuteNonQuery(sql, names.Select((c, i) => new VxDbParameter(VxDbType.String, "@p" + i, _row[c])).ToArray());
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is kept here. Nothing is rolled back or logged, and the caller
                // decides what becomes of its transaction.
                _errors.Add(ex.Message);
                return false;
            }
        }

        public static bool DeleteLongTable(int _longTableId, string _dbName, string _tableName, string _ccUser)
        {
            // The client is made before the try, so an exception while getting it reaches the
            // caller instead of producing false.
            VxDbClient client = GetVxDbClient();
            try
            {
                string fullName = FullName(_tableName, _dbName);
                client.BeginTransaction();
                // The drop is skipped if the table is already gone, but the register row is still
                // removed by its id.
                client.ExecuteNonQuery("IF OBJECT_ID(@name) IS NOT NULL DROP TABLE " + fullName, new VxDbParameter(VxDbType.String, "@name", fullName));
                client.ExecuteNonQuery("DELETE FROM [dbo].[CCLongTable] WHERE [id] = @id", new VxDbParameter(VxDbType.Int, "@id", _longTableId));
                client.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                client.RollBackTransaction();
                VxLogger.Instance.LogError("LongTableManager.DeleteLongTable by " + _ccUser, ex);
                return false;
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// Refused (false) when a table of the new name already exists in the database.
        /// </summary>
        public static bool RenameLongTable(int _longTableId, string _newName, string _currentName, string _dbName, string _language, string _ccUser)
        {
            VxDbClient client = GetVxDbClient();
            try
            {
                // A missing name is expected back as DBNull.Value, so any other result means the
                // new name is already taken.
                if (client.RetrieveScalar("SELECT OBJECT_ID(@name)", new VxDbParameter(VxDbType.String, "@name", FullName(_newName, _dbName))) != DBNull.Value)
                    return false;
                client.BeginTransaction();
                // sp_rename runs in the table's own database and takes the current name as
                // dbo.[name] and the new name bare; for example, renaming Old to New sends
                // dbo.[Old] and New.
                client.ExecuteNonQuery("EXEC [" + QuoteName(_dbName) + "].dbo.sp_rename @current, @new", new VxDbParameter(VxDbType.String, "@current", "dbo.[" + QuoteName(_currentName) + "]"), new VxDbParameter(VxDbType.String, "@new", _newName));
                // The long table keeps its id, and only its registered name changes.
                client.ExecuteNonQuery("UPDATE [dbo].[CCLongTable] SET [name] = @new WHERE [id] = @id", new VxDbParameter(VxDbType.String, "@new", _newName), new VxDbParameter(VxDbType.Int, "@id", _longTableId));
                client.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                client.RollBackTransaction();
                VxLogger.Instance.LogError("LongTableManager.RenameLongTable by " + _ccUser, ex);
                return false;
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// A client on the system database of the primary SQL server.
        /// </summary>
        public static VxDbClient GetVxDbClient()
        {
            // Each call builds a new client, and the callers above dispose of it in their finally
            // blocks.
            VxSQLServer sqlSrv = (VxSQLServer)DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue).GetPrimarySqlServer();
            string connStr = sqlSrv.SqlServer.GetConnectionString(sqlSrv.SystemDatabase, true);
            return new VxDbClient(VxDbType.SqlServer, connStr);
        }
    }
}
