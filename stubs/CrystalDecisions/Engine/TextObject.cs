// Stand-in of the report engine (CrystalDecisions): a text of a report.
using System.Xml;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class TextObject : ReportObject
    {
        internal TextObject(XmlElement _element)
            : base(_element, ReportObjectKind.TextObject)
        {
            Text = _element.InnerText;
        }

        public string Text { get; set; }
    }
}
