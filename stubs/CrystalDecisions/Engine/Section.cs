// Stand-in of the report engine (CrystalDecisions): a section of a report.
using System.Collections.Generic;
using System.Xml;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// A section with a Table shows its fields once per row of that table of the data source;
    /// its texts head them.
    /// </summary>
    public class Section
    {
        private readonly SectionFormat m_sectionFormat = new SectionFormat();
        private readonly List<ReportObject> m_objects = new List<ReportObject>();

        internal Section(XmlElement _element)
        {
            Name = _element.GetAttribute("Name");
            Table = _element.GetAttribute("Table");
            foreach (XmlElement child in _element.SelectNodes("*"))
                m_objects.Add(ReportObject.Create(child));
            ReportObjects = new ReportObjects(m_objects);
        }

        public string Name { get; private set; }

        public SectionFormat SectionFormat
        {
            get { return m_sectionFormat; }
        }

        public ReportObjects ReportObjects { get; private set; }

        internal string Table { get; private set; }

        internal List<ReportObject> Objects
        {
            get { return m_objects; }
        }
    }
}
