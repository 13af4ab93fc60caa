// Stand-in of the report engine (CrystalDecisions): the format of a report section.
namespace CrystalDecisions.CrystalReports.Engine
{
    public class SectionFormat
    {
        /// <summary>
        /// A suppressed section is left out of the export.
        /// </summary>
        public bool EnableSuppress { get; set; }
    }
}
