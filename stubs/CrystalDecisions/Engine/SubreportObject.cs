// Stand-in of the report engine (CrystalDecisions): a report inside a report.
using System;
using System.Xml;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// Its layout is the Report element inside it.
    /// </summary>
    public class SubreportObject : ReportObject
    {
        private readonly ReportDocument m_subreport = new ReportDocument();

        internal SubreportObject(XmlElement _element)
            : base(_element, ReportObjectKind.SubreportObject)
        {
            SubreportName = _element.GetAttribute("SubreportName");
            m_subreport.Load((XmlElement)_element.SelectSingleNode("Report"));
        }

        public string SubreportName { get; private set; }

        internal ReportDocument Subreport
        {
            get { return m_subreport; }
        }

        public ReportDocument OpenSubreport(string _subreportName)
        {
            if (_subreportName != SubreportName)
                throw new ArgumentException("No subreport " + _subreportName + " in " + Name);
            return m_subreport;
        }
    }
}
