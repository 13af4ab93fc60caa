// Stand-in of the report engine (CrystalDecisions): the format of a report object.
namespace CrystalDecisions.CrystalReports.Engine
{
    public class ObjectFormat
    {
        /// <summary>
        /// A suppressed object is left out of the export.
        /// </summary>
        public bool EnableSuppress { get; set; }
    }
}
