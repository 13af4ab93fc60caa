// Stand-in of the report engine (CrystalDecisions): the objects of a section or of a report.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportObjects : IEnumerable
    {
        private readonly List<ReportObject> m_objects;

        internal ReportObjects(List<ReportObject> _objects)
        {
            m_objects = _objects;
        }

        public ReportObject this[string _name]
        {
            get { return m_objects.Find(delegate(ReportObject _object) { return _object.Name == _name; }) ?? throw new ArgumentException("No report object " + _name); }
        }

        public IEnumerator GetEnumerator()
        {
            return m_objects.GetEnumerator();
        }
    }
}
