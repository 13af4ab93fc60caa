/*
 * Reads a long table from an Access database file over OLE DB, first unpacking the file if it is a
 * zip archive. The column mapping dictionary pairs source column names (keys) with output names
 * (values). GetColumnMapping turns these pairs into the select list that both GetDataTable and
 * GetNextData use. GetNextData keeps one open reader across calls and returns one row per call.
 * CleanUp closes the reader and the client, then deletes the file that filePath points to at that
 * moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Business.Compression;

namespace Torrira.Business.LongTable.DataReader
{
    [Serializable]
    public class LongTableAccessReader : ILongTableReader
    {
        private string dataBaseName = null;
        private string tableName = null;
        private Dictionary<string, string> columnMapping = null;
        private string filePath = null;
        private VxDataReader sqlReader = null;
        private StringBuilder sqlQuery = null;
        private VxDbClient dbClient = null;

        /// <summary>
        /// The client is created lazily on first access, with a connection string built from the
        /// current filePath. PrepareSourceFile must therefore run before the first access, so that
        /// the connection targets the extracted file and not the zip. If construction throws, null
        /// is returned and the next access tries again.
        /// </summary>
        private VxDbClient DbClient
        {
            get
            {
                if (dbClient == null)
                {
                    try
                    {
                        dbClient = new VxDbClient(VxDbType.OleDb, string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};User Id=admin;Password=;", filePath));
                    }
                    catch (Exception)
                    {
                        dbClient = null;
                    }
                }
                return dbClient;
            }
        }

        /// <summary>
        /// Doubles every closing bracket so that a name can sit inside [ ]. For example, "a]b"
        /// becomes "a]]b", which gives [a]]b] in the query. Null passes through unchanged.
        /// </summary>
        private static string QuoteName(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        public LongTableAccessReader(string _filePath, string _databaseName, string _tableName, Dictionary<string, string> _columnMapping)
        {
            filePath = _filePath;
            dataBaseName = _databaseName;
            tableName = _tableName;
            columnMapping = _columnMapping;
        }

        /// <summary>
        /// Returns the output names (the mapping's values) in dictionary enumeration order, which
        /// is the same order GetColumnMapping emits them in.
        /// </summary>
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
        /// Runs the mapped select once and renames the first result table "LongTable". The client
        /// stays open in its field until CleanUp. On failure the dataset is disposed and the
        /// exception is logged and rethrown.
        /// </summary>
        public DataTable GetDataTable()
        {
            PrepareSourceFile();
            VxDbClient dbClient = this.DbClient;
            DataSet dataSet = null;

            StringBuilder sqlQuery = new StringBuilder();
            string sqlColumnMapping = string.Empty;

            try
            {
                sqlColumnMapping = GetColumnMapping();

                sqlQuery.AppendFormat("Select {0} from [{1}]",
                    sqlColumnMapping, QuoteName(tableName));

                dataSet = dbClient.ExecuteQuery(sqlQuery.ToString());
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
        }

        /// <summary>
        /// Every failure is logged and reported as 0, as is a null or DBNull scalar. A result of 0
        /// therefore cannot be told apart from an error.
        /// </summary>
        public int GetDataCount()
        {
            PrepareSourceFile();
            VxDbClient dbClient = this.DbClient;

            try
            {
                StringBuilder sqlQuery = new StringBuilder();
                int dataCount = 0;

                sqlQuery.AppendFormat("Select count(*) from [{0}] ; ", QuoteName(tableName));

                object o = dbClient.RetrieveScalar(sqlQuery.ToString());

                if (o != null && o != DBNull.Value)
                {
                    dataCount = Convert.ToInt32(o);
                }

                return dataCount;
            }
            catch (Exception exc)
            {
                VxLogger.Instance.LogError(exc);
                return 0;
            }
        }

        /// <summary>
        /// The first call unpacks the file, builds the query and opens the reader. Later calls only
        /// advance it. Each row comes back as a dictionary keyed by trimmed output column names,
        /// and null signals that no rows remain. The reader stays open until CleanUp.
        /// </summary>
        public Dictionary<string, string> GetNextData()
        {
            Dictionary<string, string> longTableData = new Dictionary<string, string>();
            string columnMapping = string.Empty;
            try
            {
                if (sqlReader == null)
                {
                    PrepareSourceFile();
                    columnMapping = GetColumnMapping();
                    sqlQuery = new StringBuilder();

                    sqlQuery.AppendFormat("Select {0} from [{1}];", columnMapping, QuoteName(tableName));

                    sqlReader = this.DbClient.ExecuteReader(sqlQuery.ToString());
                }

                if (sqlReader.Read())
                {
                    for (int i = 0; i < sqlReader.FieldCount; i++)
                    {
                        string columnName = sqlReader.GetName(i).Trim();
                        // Convert.ToString turns DBNull into an empty string. Values are trimmed,
                        // and a column named "Code" (any case) is cut to 20 characters while any
                        // other column is cut to 255, with a second trim after the cut.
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

                        // Add throws if two result columns share the same trimmed name.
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

        /// <summary>
        /// The reader is closed before the client it came from. After a successful unzip, filePath
        /// names the extracted file, so that file is deleted here. Otherwise the original source
        /// file itself is deleted. Clearing columnMapping makes later GetColumnNames or
        /// GetColumnMapping calls throw.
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

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// For example, {"Nom":"Label","Id":"Code"} yields "[Nom] as [Label],[Id] as [Code]". The
        /// comma is added only before the second and later pairs.
        /// </summary>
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
        /// The extension check ignores case. The archive is extracted into its own directory. Only
        /// when exactly one file comes out is the zip deleted and filePath switched to that file.
        /// Because the new path no longer ends in .zip, later calls skip extraction. Errors are
        /// logged and rethrown with the file name taken after the last backslash.
        /// </summary>
        private void PrepareSourceFile()
        {
            if (filePath.ToLower().EndsWith(".zip"))
            {
                try
                {
                    List<string> extractedFiles = FileCompression.ExtractArchive(filePath, Path.GetDirectoryName(filePath));
                    if (extractedFiles.Count == 1)
                    {
                        // Delete originalzip file
                        File.Delete(filePath);
                        filePath = extractedFiles[0];
                    }
                }
                catch (Exception exc)
                {
                    VxLogger.Instance.LogError("HasUserRightOnObject", exc);
                    string[] fileSplit = filePath.Split('\\');
                    throw new Exception("##LT_UnableToUnzipFile## " + fileSplit[fileSplit.Length - 1] + ". ##LT_PleaseCheckFile##.");
                }
            }
        }
    }
}
