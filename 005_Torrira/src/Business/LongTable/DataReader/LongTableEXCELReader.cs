/*
 * Reads a long table from an Excel worksheet through the OLE DB provider factory. The HDR setting
 * in the connection string follows firstLineIsHeader and decides whether the first sheet row
 * supplies column names. GetDataCount and GetDataTable each open a short-lived connection of their
 * own. GetNextData instead keeps its factory, connection, command and reader in fields across
 * calls until CleanUp. All three return early when the path is empty, and all three call
 * PrepareSourceFile, which may replace a zip path with the path of the extracted workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.IO;
using Torrira.Common.Logging;
using Torrira.Business.Compression;

namespace Torrira.Business.LongTable.DataReader
{
    [Serializable]
    public class LongTableEXCELReader : ILongTableReader
    {
        private string excelNameWithPath = string.Empty;
        private string workSheetName = string.Empty;
        private Dictionary<string, string> columnMapping = null;
        private bool firstLineIsHeader = true;

        /// <summary>
        /// These four fields are used only by streaming reads in GetNextData. They are created on
        /// its first call and released by CleanUp.
        /// </summary>
        private DbProviderFactory excelFactory = null;
        private DbConnection excelConnection = null;
        private DbCommand excelCommand = null;
        private DbDataReader excelReader = null;

        public LongTableEXCELReader(
            string _excelNameWithPath,
            string _workSheetName,
            Dictionary<string, string> _columnMapping,
            bool _firstLineIsHeader)
        {
            excelNameWithPath = _excelNameWithPath;
            workSheetName = _workSheetName;
            columnMapping = _columnMapping;
            firstLineIsHeader = _firstLineIsHeader;
        }

        /// <summary>
        /// Doubles closing brackets so that sheet and column names stay inside their [ ] quoting.
        /// For example, "x]" becomes "x]]".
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
        /// An empty path gives 0 without touching any file, and any exception is logged and also
        /// gives 0. With HDR=Yes the header row is not counted.
        /// </summary>
        public int GetDataCount()
        {
            try
            {
                if (string.IsNullOrEmpty(excelNameWithPath))
                {
                    return 0;
                }

                int dataCount = 0;

                PrepareSourceFile();

                using (DbConnection c = DbProviderFactories.GetFactory("System.Data.OleDb").CreateConnection())
                {
                    string hdrValue = "No";
                    if (firstLineIsHeader)
                    {
                        hdrValue = "Yes";
                    }
                    // This connection string is built identically in all three read methods. When
                    // firstLineIsHeader is false, HDR=No and the provider names the columns
                    // itself.
                    string sqlConnection = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=\"Excel 8.0;HDR={1};\"",
                            excelNameWithPath, hdrValue);
                    c.ConnectionString = sqlConnection;

                    using (DbCommand cmd = c.CreateCommand())
                    {
                        cmd.CommandText = string.Format("SELECT count(*) FROM [{0}]", QuoteName(workSheetName));
                        c.Open();
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // The direct (int) cast requires the scalar to be boxed as Int32.
                                // Any other type throws, and the catch below turns that into 0.
                                dataCount = (int)reader[0];
                            }
                        }
                    }
                }
                return dataCount;
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError(ex);
                return 0;
            }
        }

        /// <summary>
        /// Fills a new DataSet through a data adapter and returns its first table. Unlike the
        /// Access and SQL readers, errors are logged and null is returned rather than rethrown. The
        /// finally block runs on every path, including the early return and the success path after
        /// the return value is taken, and disposes the DataSet, command and adapter.
        /// </summary>
        public DataTable GetDataTable()
        {
            string sqlColumnMapping = string.Empty;
            DataSet ds = new DataSet();
            DbProviderFactory dbProviderFactory = DbProviderFactories.GetFactory("System.Data.OleDb");

            DbDataAdapter dataAdapter = dbProviderFactory.CreateDataAdapter();
            DbCommand dbCommand = dbProviderFactory.CreateCommand();
            DbConnection conn = dbProviderFactory.CreateConnection();

            try
            {
                if (string.IsNullOrEmpty(excelNameWithPath))
                {
                    return null;
                }

                PrepareSourceFile();
                sqlColumnMapping = GetColumnMapping();

                string hdrValue = "No";
                if (firstLineIsHeader)
                {
                    hdrValue = "Yes";
                }

                string sconnection = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=\"Excel 8.0;HDR={1};\"",
                    excelNameWithPath, hdrValue);
                conn.ConnectionString = sconnection;

                dbCommand.CommandText = string.Format("SELECT {0} FROM [{1}]", sqlColumnMapping, QuoteName(workSheetName));
                dbCommand.Connection = conn;

                dataAdapter.SelectCommand = dbCommand;
                // Fill opens the closed connection itself and closes it again when finished.
                dataAdapter.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception exc)
            {
                VxLogger.Instance.LogError(exc);
                return null;
            }
            finally
            {
                #region clean up
                if (ds != null)
                {
                    ds.Dispose();
                    ds = null;
                }

                if (dbCommand != null)
                {
                    dbCommand.Dispose();
                    dbCommand = null;
                }

                if (dataAdapter != null)
                {
                    dataAdapter.Dispose();
                    dataAdapter = null;
                }

                if (dbProviderFactory != null)
                {
                    dbProviderFactory = null;
                }
                #endregion
            }
        }

        /// <summary>
        /// The first call prepares the file, opens the connection and executes the mapped select.
        /// Later calls only advance the reader. Each row is returned as a dictionary keyed by
        /// trimmed column names. When Read returns false, control falls through to the final return
        /// null.
        /// </summary>
        public Dictionary<string, string> GetNextData()
        {
            Dictionary<string, string> longTableData = new Dictionary<string, string>();
            string sqlColumnMapping = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(excelNameWithPath))
                {
                    return null;
                }

                if (excelReader == null)
                {
                    PrepareSourceFile();
                    sqlColumnMapping = GetColumnMapping();
                    excelFactory = DbProviderFactories.GetFactory("System.Data.OleDb");
                    excelConnection = excelFactory.CreateConnection();

                    string hdrValue = "No";
                    if (firstLineIsHeader)
                    {
                        hdrValue = "Yes";
                    }
                    string sqlConnection = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=\"Excel 8.0;HDR={1};\"",
                        excelNameWithPath, hdrValue);
                    excelConnection.ConnectionString = sqlConnection;
                    excelCommand = excelConnection.CreateCommand();
                    excelCommand.CommandText = string.Format("SELECT {0} FROM [{1}]", sqlColumnMapping, QuoteName(workSheetName));
                    excelConnection.Open();

                    excelReader = excelCommand.ExecuteReader();
                }

                if (excelReader.Read())
                {
                    for (int i = 0; i < excelReader.FieldCount; i++)
                    {
                        string columnName = excelReader.GetName(i).Trim();
                        // DBNull becomes an empty string. Values are trimmed, a "Code" column (any
                        // case) is cut to 20 characters, and any other column is cut to 255, each
                        // trimmed again after the cut.
                        string columnValue = Convert.ToString(excelReader.GetValue(i));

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

                        // Add throws if two columns have the same trimmed name.
                        longTableData.Add(columnName, columnValue);
                    }
                    return longTableData;
                }
            }
            catch (Exception exc)
            {
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
            return null;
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
        /// The archive is extracted beside itself. Only a single-file result replaces the path and
        /// deletes the zip, after which later calls see a non-zip path and skip extraction. Errors
        /// are logged and rethrown with the bare file name.
        /// </summary>
        private void PrepareSourceFile()
        {
            if (excelNameWithPath.ToLower().EndsWith(".zip"))
            {
                try
                {
                    List<string> extractedFiles = FileCompression.ExtractArchive(excelNameWithPath, Path.GetDirectoryName(excelNameWithPath));
                    if (extractedFiles.Count == 1)
                    {
                        // Delete originalzip file
                        File.Delete(excelNameWithPath);
                        excelNameWithPath = extractedFiles[0];
                    }
                }
                catch (Exception exc)
                {
                    VxLogger.Instance.LogError("HasUserRightOnObject", exc);
                    string[] fileSplit = excelNameWithPath.Split('\\');
                    throw new Exception("##LT_UnableToUnzipFile## " + fileSplit[fileSplit.Length - 1] + ". ##LT_PleaseCheckFile##.");
                }
            }
        }

        /// <summary>
        /// Releases the streaming objects in dependency order (reader, command, then connection)
        /// before deleting the workbook. That workbook is the extracted file if unzipping happened,
        /// otherwise the original file.
        /// </summary>
        public void CleanUp()
        {
            if (excelReader != null)
            {
                excelReader.Close();
                excelReader.Dispose();
                excelReader = null;
            }

            if (excelCommand != null)
            {
                excelCommand.Dispose();
                excelCommand = null;
            }

            if (excelConnection != null)
            {
                excelConnection.Close();
                excelConnection.Dispose();
                excelConnection = null;
            }

            if (excelFactory != null)
            {
                excelFactory = null;
            }

            if (columnMapping != null)
            {
                columnMapping = null;
            }

            // For an empty path File.Exists is false, so nothing is deleted.
            if (File.Exists(excelNameWithPath))
            {
                File.Delete(excelNameWithPath);
            }
        }
    }
}
