using System;


namespace Torrira.Data
{
    /// <summary>
    /// Plain property bag with no logic. The Nullable&lt;int&gt; and Nullable&lt;double&gt; members
    /// can be null where their plain counterparts cannot, so readers must check HasValue or use
    /// GetValueOrDefault before using them.
    /// </summary>
    public class StratumDTO
    {
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
        public int Id { get; set; }
        public int StratumId { get; set; }
        public string Criterion { get; set; }
        public string Label { get; set; }
        public double Quota { get; set; }
        /// <summary>
        /// Status is typed as QuotasDefinition.QuotaState, while StatusTemp beside it holds a bare
        /// Int32, and nothing here converts between the two.
        /// </summary>
        public QuotasDefinition.QuotaState Status { get; set; }
        public Int32 StatusTemp { get; set; }
        /// <summary>
        /// LastUpdate may be null, unlike ModifiedDate, which always holds a DateTime and is
        /// default(DateTime) if never set.
        /// </summary>
        public Nullable<DateTime> LastUpdate { get; set; }
        public string Schedule { get; set; }
        public int Group { get; set; }
        public double Weight { get; set; }
        public double Unused { get; set; }
        public int Online { get; set; }
        public double Frequence { get; set; }
        public double ToDo { get; set; }
        public double Percentage { get; set; }
        public int ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
        public Nullable<int> RoleId { get; set; }
        public string IncrementQuestion { get; set; }
        public int ValidityPeriod { get; set; }
        public Nullable<int> SurveyStartingMonth { get; set; }
        public int BreakdownTimeInterval { get; set; }
        public Nullable<int> SampleLoadDayOfWeek { get; set; }
        public Nullable<int> QuotaBuffer { get; set; }
        public Nullable<int> QuotaPeriod { get; set; }
        public Nullable<int> FrequencyPeriod { get; set; }
        public Nullable<int> ToDoPeriod { get; set; }
        public Nullable<double> PercentagePeriod { get; set; }
        public Nullable<int> DefaultStatus { get; set; }
    }

    /// <summary>
    /// Plain property bag that carries both an int WeekDay and seven separate Day1 to Day7 flags;
    /// nothing in the class keeps them consistent with each other.
    /// </summary>
    public class ScheduleDTO
    {
        public string Label { get; set; }
        public int Action { get; set; }
        public int WeekDay { get; set; }
        public bool Day1 { get; set; }
        public bool Day2 { get; set; }
        public bool Day3 { get; set; }
        public bool Day4 { get; set; }
        public bool Day5 { get; set; }
        public bool Day6 { get; set; }
        public bool Day7 { get; set; }
        /// <summary>
        /// Time is a full DateTime, and nothing here strips its date part.
        /// </summary>
        public DateTime Time { get; set; }
        public int ProjectId { get; set; }
        public int ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
        public int Id { get; set; }
    }
}
