using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Torrira.Installer
{
    /// <summary>
    /// Creates a project database and runs the project database scripts in it.
    /// </summary>
    public class CCDatabaseUpdater
    {
        /// <summary>
        /// Creates Torrira_Project_{id} on the server of _serverConnectionString when it does not
        /// exist, then runs every *.sql file of the scripts folder in name order, batch by batch
        /// (batches are split on GO lines). $(SystemDatabase), $(ProjectId) and $(ContextId) in a
        /// script stand for the given values. The version is the name of the last script run.
        /// </summary>
        public void CreateNewProjectDatabase(string _systemDbName, string _systemConnectionString, string _serverConnectionString, int _projectId, int _contextId, string _scriptsFolder, out string _version)
        {
            string dbName = "Torrira_Project_" + _projectId;
            _version = "";
            using (SqlConnection connection = new SqlConnection(_serverConnectionString))
            {
                connection.Open();
                SqlCommand create = new SqlCommand("IF DB_ID(@name) IS NULL BEGIN DECLARE @sql nvarchar(300) = N'CREATE DATABASE ' + QUOTENAME(@name); EXEC(@sql) END", connection);
                create.Parameters.AddWithValue("@name", dbName);
                create.ExecuteNonQuery();
                connection.ChangeDatabase(dbName);

                foreach (string script in Directory.GetFiles(_scriptsFolder, "*.sql").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    string text = File.ReadAllText(script).Replace("$(SystemDatabase)", _systemDbName).Replace("$(ProjectId)", _projectId.ToString()).Replace("$(ContextId)", _contextId.ToString());
                    foreach (string batch in Regex.Split(text, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        if (batch.Trim().Length > 0)
                        {
                            new SqlCommand(batch, connection) { CommandTimeout = 0 }.ExecuteNonQuery();
                        }
                    }
                    _version = Path.GetFileNameWithoutExtension(script);
                }
            }
        }
    }
}
