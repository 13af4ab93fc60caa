// Stand-in of the report engine (CrystalDecisions): the kinds of the objects of a report.
namespace CrystalDecisions.Shared
{
    public enum ReportObjectKind
    {
        TextObject,
        FieldObject,
        SubreportObject
    }
}
