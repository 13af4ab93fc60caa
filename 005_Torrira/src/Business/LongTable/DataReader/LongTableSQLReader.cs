/*
 * Reads a long table from a table in a named SQL Server database, addressed as
 * [database].dbo.[table], using clients supplied by LongTableManager.GetVxDbClient. GetDataCount
 * and GetDataTable each take a temporary client and dispose it in finally. GetNextData keeps a
 * client and reader in fields across calls until CleanUp. There is no file handling, so CleanUp
 * only releases those objects and clears the mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;

namespace Torrira.Business.LongTable.DataReader
{
    [Serializable]
    public class LongTableSQLReader : ILongTableReader
    {
        private string dataBaseName = string.Empty;
        private string tableName = string.Empty;
        private Dictionary<string, string> columnMapping = null;

        /// <summary>
        /// Streaming state for GetNextData. It is set on the first call and cleared by CleanUp.
        /// </summary>
        private VxDataReader sqlReader = null;
        private StringBuilder sqlQuery = null;
        private VxDbClient dbClient = null;

        public LongTableSQLReader(string _dataBaseName, string _tableName, Dictionary<string, string> _columnMapping)
        {
            dataBaseName = _dataBaseName;
            tableName = _tableName;
            columnMapping = _columnMapping;
        }

        /// <summary>
        /// Doubles closing brackets so that database, table and column names stay inside [ ]. For
        /// example, "t]1" becomes [t]]1].
        /// </summary>
        private static string QuoteName(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        public List<string> GetColumnNames()
        {
            List<string> columnNames = new List<string>();

            foreach (KeyValuePair<string, string> k in columnMapping)
            {
                columnNames.Add(k.Value.ToString());
            }

            return columnNames;
        }

        /// <summary>
        /// Reads the single count(*) row through a reader, keeping the last value seen. The reader
        /// and the temporary client are released in finally whether the query succeeds or fails,
        /// and any exception is logged and reported as 0.
        /// </summary>
        public int GetDataCount()
        {
            VxDbClient dbClientTemp = null;
            VxDataReader reader = null;
            try
            {
                StringBuilder sqlQuery = new StringBuilder();
                int dataCount = 0;

                // For example, database "Proj" and table "LT_1" produce "Select count(*) from
                // [Proj].dbo.[LT_1] ; ".
                sqlQuery.AppendFormat("Select count(*) from [{0}].dbo.[{1}] ; ", QuoteName(dataBaseName), QuoteName(tableName));

                dbClientTemp = LongTableManager.GetVxDbClient();
                reader = dbClientTemp.ExecuteReader(sqlQuery.ToString());
                while (reader.Read())
                {
                    dataCount = reader.GetInt32(0);
                }
                return dataCount;
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError(ex);
                return 0;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }

                if (dbClientTemp != null)
                {
                    dbClientTemp.Dispose();
                    dbClientTemp = null;
                }
            }
        }

        /// <summary>
        /// Runs the mapped select once, renames the first table "LongTable" and returns it. Errors
        /// are logged and rethrown, and the temporary client is disposed in finally on both paths.
        /// </summary>
        public DataTable GetDataTable()
        {
            VxDbClient dbClientTemp = null;
            DataSet dataSet = null;

            StringBuilder sqlQuery = new StringBuilder();
            string sqlColumnMapping = string.Empty;

            try
            {
                sqlColumnMapping = GetColumnMapping();

                sqlQuery.AppendFormat("Select {0} from [{1}].dbo.[{2}] ",
                    sqlColumnMapping, QuoteName(dataBaseName), QuoteName(tableName));

                dbClientTemp = LongTableManager.GetVxDbClient();
                dataSet = dbClientTemp.ExecuteQuery(sqlQuery.ToString());
                dataSet.Tables[0].TableName = "LongTable";
                return dataSet.Tables[0];
            }
            catch (Exception exc)
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                    dataSet = null;
                }
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
            finally
            {
                if (dbClientTemp != null)
                {
                    dbClientTemp.Dispose();
                    dbClientTemp = null;
                }
            }
        }

        /// <summary>
        /// The first call builds the query and opens the reader on a client kept in a field. Later
        /// calls advance that reader. Null is returned once no rows remain, but the reader and
        /// client stay open until CleanUp.
        /// </summary>
        public Dictionary<string, string> GetNextData()
        {
            Dictionary<string, string> longTableData = new Dictionary<string, string>();
            string columnMapping = string.Empty;
            try
            {
                if (sqlReader == null)
                {
                    columnMapping = GetColumnMapping();
                    sqlQuery = new StringBuilder();

                    sqlQuery.AppendFormat("Select {0} from [{1}].dbo.[{2}] ; ", columnMapping, QuoteName(dataBaseName), QuoteName(tableName));

                    dbClient = LongTableManager.GetVxDbClient();
                    sqlReader = dbClient.ExecuteReader(sqlQuery.ToString());
                }

                if (sqlReader.Read())
                {
                    for (int i = 0; i < sqlReader.FieldCount; i++)
                    {
                        string columnName = sqlReader.GetName(i).Trim();
                        // DBNull becomes an empty string. Values are trimmed, the "Code" column
                        // (any case) is cut to 20 characters and the others to 255, with a trim
                        // after each cut.
                        string columnValue = Convert.ToString(sqlReader.GetValue(i));

                        if (columnValue != null)
                        {
                            columnValue = columnValue.Trim();
                            if (string.Compare(columnName, "Code", ignoreCase: true) == 0 && columnValue.Length > 20)
                            {
                                columnValue = columnValue.Substring(0, 20).Trim();
                            }
                            else if (columnValue.Length > 255)
                            {
                                columnValue = columnValue.Substring(0, 255).Trim();
                            }
                        }

                        // Add throws if two result columns share a trimmed name.
                        longTableData.Add(columnName, columnValue);
                    }
                    return longTableData;
                }
                return null;
            }
            catch (Exception exc)
            {
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
        }

        public string GetColumnMapping()
        {
            StringBuilder columnMappingText = new StringBuilder();
            foreach (KeyValuePair<string, string> c in columnMapping)
            {
                if (columnMappingText.Length > 0)
                    columnMappingText.Append(",");
                columnMappingText.AppendFormat("[{0}] as [{1}]", QuoteName(c.Key), QuoteName(c.Value));
            }
            return columnMappingText.ToString();
        }

        /// <summary>
        /// The reader is closed before its client is disposed. Clearing columnMapping makes later
        /// GetColumnNames or GetColumnMapping calls throw.
        /// </summary>
        public void CleanUp()
        {
            if (sqlReader != null)
            {
                sqlReader.Close();
                sqlReader.Dispose();
                sqlReader = null;
            }

            if (dbClient != null)
            {
                dbClient.Dispose();
                dbClient = null;
            }

            if (sqlQuery != null)
            {
                sqlQuery = null;
            }

            if (columnMapping != null)
            {
                columnMapping = null;
            }
        }
    }
}
