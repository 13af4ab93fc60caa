// Stand-in of the report engine (CrystalDecisions): the sections of a report.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class Sections : IEnumerable
    {
        private readonly List<Section> m_sections;

        internal Sections(List<Section> _sections)
        {
            m_sections = _sections;
        }

        public Section this[string _name]
        {
            get { return m_sections.Find(delegate(Section _section) { return _section.Name == _name; }) ?? throw new ArgumentException("No section " + _name); }
        }

        public IEnumerator GetEnumerator()
        {
            return m_sections.GetEnumerator();
        }
    }
}
