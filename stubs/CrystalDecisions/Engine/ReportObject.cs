// Stand-in of the report engine (CrystalDecisions): an object of a report section.
using System.Xml;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// A layout element Text is a TextObject, Subreport a SubreportObject, Field a field object
    /// that shows the value of its Column.
    /// </summary>
    public class ReportObject
    {
        private readonly ObjectFormat m_objectFormat = new ObjectFormat();

        internal ReportObject(XmlElement _element, ReportObjectKind _kind)
        {
            Name = _element.GetAttribute("Name");
            Kind = _kind;
            Column = _element.GetAttribute("Column");
        }

        public string Name { get; private set; }

        public ReportObjectKind Kind { get; private set; }

        public ObjectFormat ObjectFormat
        {
            get { return m_objectFormat; }
        }

        internal string Column { get; private set; }

        internal static ReportObject Create(XmlElement _element)
        {
            switch (_element.Name)
            {
                case "Text":
                    return new TextObject(_element);
                case "Subreport":
                    return new SubreportObject(_element);
                default:
                    return new ReportObject(_element, ReportObjectKind.FieldObject);
            }
        }
    }
}
