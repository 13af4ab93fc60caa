/*
 * Applies a set of column-to-value assignments to every row picked by a select query, inside one
 * SQL Server transaction. Execute wraps the configured query as a derived table that selects the
 * id column plus each changed column and fills a DataSet. Then, one column at a time, it writes
 * the new value into every row and sends it back through a batched SqlDataAdapter update keyed on
 * the id column. Either every column commits or the transaction rolls back and Execute returns
 * false. TableName, IDColumnName, SqlSelect and at least one NewChanges entry must be set first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Torrira.Data;

namespace Torrira.Business.Respondents.BatchChange
{
    [Serializable]
    public class BatchChange
    {
        /// <summary>
        /// The table whose rows are updated
        /// </summary>
        private string tableName;

        /// <summary>
        /// With empty table, id column and query, Execute returns false until the three properties
        /// are assigned.
        /// </summary>
        public BatchChange(int _projectId, int _userId) : this(_projectId, _userId, "", "", "") { }

        /// <summary>
        /// The select query used to load the rows to update
        /// </summary>
        private string sqlSelect;

        /// <summary>
        /// The name of the column in the table/query which holds unique id for each row
        /// </summary>
        private string idColumnName;


        /// <summary>
        /// Maps a column name to the value written into that column on every selected row.
        /// </summary>
        private readonly Dictionary<string, object> newChanges = new Dictionary<string, object>();

        private readonly int projectId;
        private readonly int userId;
        private readonly DateTime changeDateTime = DateTime.MinValue;

        public BatchChange(int _projectId, int _userId, string _tableName, string _idColumnName, string _sqlSelect)
        {
            projectId = _projectId;
            userId = _userId;
            SqlSelect = _sqlSelect;
            IDColumnName = _idColumnName;
            TableName = _tableName;
        }

        public Dictionary<string, object> NewChanges => newChanges;

        public string SqlSelect
        {
            get
            {
                return sqlSelect;
            }
            set
            {
                sqlSelect = value;
            }
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
            }
        }


        public string IDColumnName
        {
            get
            {
                return idColumnName;
            }
            set
            {
                idColumnName = value;
            }
        }

        #region Execute

        /// <summary>
        /// Call this method to kick start the process
        /// </summary>
        public bool Execute()
        {
            // An empty string in any setting or no changes means nothing to do, so no connection
            // is opened.
            if (NewChanges.Count == 0 || sqlSelect == "" || TableName == "" || idColumnName == "")
            {
                return false;
            }

            using (SqlConnection oConnection = BaseBusinessClass.GetProjectDBConnection(projectId) as SqlConnection)
            {
                // The as-cast yields null when the connection is not a SqlConnection.
                if (oConnection == null)
                {
                    return false;
                }

                oConnection.Open();
                SqlTransaction oTransaction = oConnection.BeginTransaction();

                try
                {
                    DataSet dataSet;
                    string sqlUpdate = BuildUpdateQuery();
                    // Both commands are enlisted in the transaction, since SqlClient rejects a
                    // command on a connection with an open transaction that lacks it.
                    SqlDataAdapter dataAdapter = BuildSqlDataAdapterAndFillDataSet(oConnection, oTransaction, out dataSet);

                    //loop over changes
                    foreach (KeyValuePair<string, object> entry in NewChanges)
                    {
                        //apply change in memory
                        foreach (DataRow rowToUpdate in dataSet.Tables[0].Rows)
                        {
                            // Assigning the value marks each row modified, which is what makes the
                            // adapter issue an update for it.
                            rowToUpdate[entry.Key] = entry.Value;
                        }

                        // Example: key "Status" and id "ResRespondent" give "UPDATE Respondent SET
                        // [Status]=@newValue WHERE [ResRespondent]=@id;".
                        dataAdapter.UpdateCommand.CommandText = string.Format(sqlUpdate, EscapeIdentifier(entry.Key), EscapeIdentifier(IDColumnName));

                        //set update parameters for this change
                        SetBatchUpdateParametersForThisChange(dataAdapter.UpdateCommand,
                                                              dataSet.Tables[0].Columns[IDColumnName], dataSet.Tables[0].Columns[entry.Key]);

                        dataAdapter.Update(dataSet);
                        // Cleared so the next column's @id and @newValue are not added a second
                        // time.
                        dataAdapter.UpdateCommand.Parameters.Clear();
                    }
                    oTransaction.Commit();
                    return true;
                }
                catch (Exception)
                {
                    // Any failure undoes the columns already written in earlier iterations as
                    // well.
                    oTransaction.Rollback();
                    return false;
                }
                finally
                {
                    oConnection.Close();
                }
            }
        }
        #endregion Execute

        #region Helpers

        /// <summary>
        /// Doubles closing brackets so a name can sit inside [ ]; "a]b" becomes "a]]b". Callers add
        /// the brackets.
        /// </summary>
        private static string EscapeIdentifier(string _name)
        {
            return (_name ?? string.Empty).Replace("]", "]]");
        }

        protected string BuildBatchSelect()
        {
            string[] columns = new string[NewChanges.Count + 1];
            columns[0] = IDColumnName;
            NewChanges.Keys.CopyTo(columns, 1);

            for (int i = 0; i < columns.Length; i++)
            {
                columns[i] = "[" + EscapeIdentifier(columns[i]) + "]";
            }

            // Example: id "ResRespondent" and changes Status, Region give "SELECT
            // [ResRespondent],[Status],[Region] FROM (SELECT * FROM Respondent) SS", so SqlSelect
            // must be valid as a derived table.
            return
                "SELECT " + string.Join(",", columns) +
                " FROM (" + sqlSelect + ") SS";
        }

        /// <summary>
        /// The placeholders are filled per column in Execute.
        /// </summary>
        private string BuildUpdateQuery()
        {
            return
                "UPDATE " + TableName +
                " SET [{0}]=@newValue" +
                " WHERE [{1}]=@id;";
        }

        public SqlDataAdapter BuildSqlDataAdapterAndFillDataSet(SqlConnection _connection, SqlTransaction _transaction, out DataSet _dataSet)
        {
            SqlCommand selectCommand = new SqlCommand(BuildBatchSelect(), _connection, _transaction);
            SqlCommand updateCmd = new SqlCommand("", _connection, _transaction);
            // Batched adapter updates require that no results flow back into the rows.
            updateCmd.UpdatedRowSource = UpdateRowSource.None;

            SqlDataAdapter result = new SqlDataAdapter
            {
                SelectCommand = selectCommand,
                UpdateCommand = updateCmd
            };

            _dataSet = new DataSet();
            result.Fill(_dataSet);

            //This allows us to execute the same query multiple times, 
            //so we can use it for multiple updates against the database
            result.UpdateBatchSize = _dataSet.Tables[0].Rows.Count;

            return result;
        }

        /// <summary>
        /// SourceColumn makes the adapter take each row's current id and new value when it runs the
        /// update.
        /// </summary>
        protected void SetBatchUpdateParametersForThisChange(SqlCommand _updateCmd, DataColumn _idColumn, DataColumn _columnToChange)
        {
            SqlParameter id = _updateCmd.Parameters.Add(new SqlParameter("@id", _idColumn.DataType));
            id.SourceColumn = _idColumn.ColumnName;

            SqlParameter newValue = _updateCmd.Parameters.Add(new SqlParameter("@newValue", _columnToChange.DataType));
            newValue.SourceColumn = _columnToChange.ColumnName;
        }
        #endregion
    }
}
