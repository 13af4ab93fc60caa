// Stand-in of the report engine (CrystalDecisions): the layout of a report.
using System.Collections.Generic;
using System.Xml;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDefinition
    {
        private readonly List<Section> m_sections = new List<Section>();

        /// <summary>
        /// Builds the layout from an XML element's Section children; the engine reads report files.
        /// </summary>
        internal ReportDefinition(XmlElement _report)
        {
            List<ReportObject> objects = new List<ReportObject>();
            foreach (XmlElement element in _report.SelectNodes("Section"))
            {
                Section section = new Section(element);
                m_sections.Add(section);
                objects.AddRange(section.Objects);
            }
            Sections = new Sections(m_sections);
            ReportObjects = new ReportObjects(objects);
        }

        public Sections Sections { get; private set; }

        /// <summary>
        /// The objects of every section.
        /// </summary>
        public ReportObjects ReportObjects { get; private set; }

        internal List<Section> SectionList
        {
            get { return m_sections; }
        }
    }
}
