// Stand-in of the report engine (CrystalDecisions): a report, its layout and its data. It
// renders no page: the export writes the report's lines as text.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// The layout file is XML: a Report element of Section elements (Name, and Table for a section
    /// repeated per row), holding Text (Name, the text), Field (Name, Column) and Subreport (Name,
    /// SubreportName, a Report inside) elements.
    /// </summary>
    public class ReportDocument : IDisposable
    {
        private DataSet m_dataSource;

        public ReportDefinition ReportDefinition { get; private set; }

        public void Load(string _fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(_fileName);
            Load(document.DocumentElement);
        }

        internal void Load(XmlElement _report)
        {
            ReportDefinition = new ReportDefinition(_report);
        }

        public void SetDataSource(DataSet _dataSet)
        {
            m_dataSource = _dataSet;
        }

        /// <summary>
        /// Writes the sections that are not suppressed, in order: a line of their texts, a line
        /// per row of their table with the values of their fields, then their subreports.
        /// </summary>
        public void ExportToDisk(ExportFormatType _formatType, string _fileName)
        {
            List<string> lines = new List<string>();
            Render(lines, _formatType == ExportFormatType.CharacterSeparatedValues);
            File.WriteAllLines(_fileName, lines);
        }

        public void Close()
        {
            m_dataSource = null;
        }

        public void Dispose()
        {
            Close();
        }

        private void Render(List<string> _lines, bool _csv)
        {
            foreach (Section section in ReportDefinition.SectionList)
            {
                if (section.SectionFormat.EnableSuppress)
                    continue;
                List<string> texts = new List<string>();
                List<string> columns = new List<string>();
                List<ReportDocument> subreports = new List<ReportDocument>();
                foreach (ReportObject reportObject in section.Objects)
                {
                    if (reportObject.ObjectFormat.EnableSuppress)
                        continue;
                    if (reportObject is TextObject)
                        texts.Add(((TextObject)reportObject).Text);
                    else if (reportObject is SubreportObject)
                        subreports.Add(((SubreportObject)reportObject).Subreport);
                    else
                        columns.Add(reportObject.Column);
                }
                if (texts.Count > 0)
                    _lines.Add(Join(texts, _csv));
                if (section.Table != "" && m_dataSource != null && m_dataSource.Tables.Contains(section.Table))
                {
                    foreach (DataRow row in m_dataSource.Tables[section.Table].Rows)
                        _lines.Add(Join(columns.ConvertAll(delegate(string _column) { return Convert.ToString(row[_column]); }), _csv));
                }
                foreach (ReportDocument subreport in subreports)
                    subreport.Render(_lines, _csv);
            }
        }

        private static string Join(List<string> _values, bool _csv)
        {
            if (!_csv)
                return string.Join("\t", _values);
            return string.Join(",", _values.ConvertAll(delegate(string _value) { return "\"" + _value.Replace("\"", "\"\"") + "\""; }));
        }
    }
}
