using System;
using System.Data;
using System.IO;
using System.Linq;

namespace Torrira.Common.Sql
{
    public static class CsvExtensions
    {
        /// <summary>
        /// Writes the rows as CSV (RFC 4180: commas, CRLF, a value with a comma, a quote or a line
        /// break in quotes, its quotes doubled), after a line of the column names when asked.
        /// </summary>
        public static void GenerateCSV(this DataTable _table, TextWriter _writer, bool _header)
        {
            Func<object, string> quote = v =>
            {
                string text = Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
            };
            if (_header)
            {
                _writer.Write(string.Join(",", _table.Columns.Cast<DataColumn>().Select(c => quote(c.ColumnName))) + "\r\n");
            }
            foreach (DataRow row in _table.Rows)
            {
                _writer.Write(string.Join(",", row.ItemArray.Select(quote)) + "\r\n");
            }
        }
    }
}
