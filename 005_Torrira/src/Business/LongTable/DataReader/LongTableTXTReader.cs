/*
 * Reads a two-column long table (Code and Label) from a delimited text file, splitting each
 * trimmed line at the first occurrence of the delimiter string. GetDataCount counts qualifying
 * lines. GetDataTable loads all lines at once into a table with a unique Code column. GetNextData
 * returns one line per call through a StreamReader kept in a field. CleanUp closes that stream and
 * deletes the file, which after an unzip is the extracted file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Business.Compression;

namespace Torrira.Business.LongTable.DataReader
{
    /// <summary>
    /// Delimiter strings intended for the LongTableTXTReader constructor. Each is matched as plain
    /// text, not as a pattern.
    /// </summary>
    public class LT_TXT_DELIMITOR
    {
        public const string COLON = ":";

        public const string COMMA = ",";

        public const string DOT = ".";

        public const string SEMICOLON = ";";

        public const string TAB = "\t";

        public const string SPACE = " ";
    }

    [Serializable]
    public class LongTableTXTReader : ILongTableReader
    {
        private string filePath = string.Empty;
        private string delimitor = LT_TXT_DELIMITOR.COMMA;
        private StreamReader sourceStream = null;

        public LongTableTXTReader(string _filePath, string _delimitor)
        {
            filePath = _filePath;
            delimitor = _delimitor;
        }

        /// <summary>
        /// If the path ends in .zip (any case), the archive is extracted beside itself. Only a
        /// single extracted file replaces the path and causes the zip to be deleted. Errors are
        /// logged and rethrown with the bare file name.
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

        /// <summary>
        /// The names are fixed and independent of the file's content, matching the two keys
        /// GetNextData produces.
        /// </summary>
        public List<string> GetColumnNames()
        {
            return (new List<string>(new string[] { "Code", "Label" }));
        }

        /// <summary>
        /// Counts lines whose trimmed text contains the delimiter anywhere. For example, with a
        /// comma, "A,Apple" counts, while a blank line or "header" does not. Errors are logged and
        /// rethrown, and the reader is closed in finally.
        /// </summary>
        public int GetDataCount()
        {
            StreamReader sourceFile = null;
            try
            {
                PrepareSourceFile();
                sourceFile = new StreamReader(filePath);
                string line = null;
                int count = 0;
                do
                {
                    line = sourceFile.ReadLine();
                    if (line != null && line.Trim().IndexOf(delimitor) != -1)
                    {
                        count++;
                    }
                }
                while (line != null);

                return count;
            }
            catch (Exception exc)
            {
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
            finally
            {
                if (sourceFile != null)
                {
                    sourceFile.Close();
                    sourceFile = null;
                }
            }
        }

        public DataTable GetDataTable()
        {
            DataTable longTableData = null;
            StreamReader sourceFile = null;
            try
            {
                longTableData = new DataTable("LongTable");
                longTableData.Columns.Add("Code");
                longTableData.Columns.Add("Label");

                // Makes Rows.Add throw on a repeated Code. That exception reaches the catch, which
                // empties the table, logs and rethrows.
                longTableData.Constraints.Add(new UniqueConstraint(longTableData.Columns["Code"]));

                PrepareSourceFile();
                sourceFile = new StreamReader(filePath);
                string line = null;

                do
                {
                    if (!sourceFile.EndOfStream)
                    {
                        line = sourceFile.ReadLine();
                        if (line != null)
                        {
                            // The index is taken on the trimmed line, and both substrings use the
                            // trimmed line too. For example, "  12;Foo " with ";" gives Code "12"
                            // and Label "Foo". The line "12;" has length 3, which equals index+1,
                            // so Label becomes DBNull.
                            int index = line.Trim().IndexOf(delimitor);
                            if (index != -1)
                            {
                                DataRow longTableRow = longTableData.NewRow();
                                // Unlike GetNextData, this path neither strips surrounding quotes
                                // nor truncates values.
                                longTableRow["Code"] = line.Trim().Substring(0, index);
                                if (line.Trim().Length > index + 1)
                                {
                                    longTableRow["Label"] = line.Trim().Substring(index + 1);
                                }
                                else
                                {
                                    longTableRow["Label"] = DBNull.Value;
                                }
                                longTableData.Rows.Add(longTableRow);
                            }
                        }
                    }
                } while ((line != null) && !sourceFile.EndOfStream);
                return longTableData;
            }
            catch (Exception exc)
            {
                if (longTableData != null)
                {
                    longTableData.Rows.Clear();
                    longTableData.Columns.Clear();
                    longTableData = null;
                }
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
            finally
            {
                if (sourceFile != null)
                {
                    sourceFile.Close();
                    sourceFile = null;
                }
            }
        }

        /// <summary>
        /// Opens the file lazily on the first call, then reads forward, skipping blank lines. At
        /// end of stream the stream is closed and null is returned, and a later call reopens the
        /// file from the start. A line without the delimiter also yields null, but the stream stays
        /// open, so the next call continues after that line.
        /// </summary>
        public Dictionary<string, string> GetNextData()
        {
            try
            {
                if (sourceStream == null)
                {
                    PrepareSourceFile();
                    sourceStream = new StreamReader(filePath);
                }
                string sourceFile = null;
                if (!sourceStream.EndOfStream)
                {
                    do
                    {
                        sourceFile = sourceStream.ReadLine();
                    }
                    while (!sourceStream.EndOfStream && (sourceFile == null || sourceFile.Trim() == ""));

                    int index = sourceFile.Trim().IndexOf(delimitor);
                    if (index != -1)
                    {
                        Dictionary<string, string> longTableData = new Dictionary<string, string>();
                        // Surrounding double quotes are removed from the code and the label, and
                        // then Code is cut to 20 characters and Label to 255. For example,
                        // "\"7\",\"Seven\"" with a comma delimiter gives Code 7 and Label Seven.
                        string code = sourceFile.Trim().Substring(0, index).Trim();
                        if (code.StartsWith("\"") && code.EndsWith("\""))
                            code = code.Substring(1, code.Length - 2);
                        if (code.Length > 20)
                            code = code.Substring(0, 20);
                        longTableData.Add("Code", code);

                        if (sourceFile.Trim().Length > index + 1)
                        {
                            string label = sourceFile.Trim().Substring(index + 1).Trim();
                            if (label.StartsWith("\"") && label.EndsWith("\""))
                                label = label.Substring(1, label.Length - 2);
                            if (label.Length > 255)
                                label = label.Substring(0, 255);

                            longTableData.Add("Label", label);
                        }
                        else
                        {
                            // A line that ends right after the delimiter gets an empty Label here,
                            // whereas GetDataTable stores DBNull.
                            longTableData.Add("Label", string.Empty);
                        }
                        return longTableData;
                    }
                }
                else
                {
                    sourceStream.Close();
                    sourceStream = null;
                }
            }
            catch (Exception exc)
            {
                // The stream is closed on failure, so the next call reopens the file from the
                // beginning.
                if (sourceStream != null)
                {
                    sourceStream.Close();
                    sourceStream = null;
                }
                VxLogger.Instance.LogError(exc);
                throw exc;
            }
            return null;
        }

        /// <summary>
        /// Deletes whatever file filePath names now: the extracted file after a successful unzip,
        /// otherwise the original.
        /// </summary>
        public void CleanUp()
        {
            if (sourceStream != null)
            {
                sourceStream.Close();
                sourceStream = null;
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }
}
