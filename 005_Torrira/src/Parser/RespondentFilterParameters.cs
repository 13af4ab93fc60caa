using System;
using System.Collections.Generic;
using Torrira.Common.Sql;

namespace Torrira.Parser
{
    /// <summary>
    /// The criteria of a respondent filter besides its equation. RespondentFilterGenerator turns
    /// each criterion that differs from its neutral value into one condition of the WHERE clause,
    /// so IsEmpty is true exactly when the generated query has no WHERE. IsNotRecoded,
    /// CyclePhoneNumber, LastDialingMode and ViewAdditionalColumns are only carried for the
    /// callers (call-back tasks, views) and give no condition.
    /// </summary>
    [Serializable]
    public class RespondentFilterParameters
    {
        /// <summary>Which respondents by completion (ResCompleted).</summary>
        public enum CaseEnumeration { All = 1, Completed = 2, NotCompleted = 3 }
        /// <summary>Which respondents by activity (ResActive).</summary>
        public enum RespondentStateEnum { All = 1, Active = 2, Inactive = 3 }
        public enum CyclePhoneNumberEnum { All = 0 }
        /// <summary>-1 is any mode; another value is the mode number stored in Respondent.DialingMode.</summary>
        public enum DialingModeEnum { All = -1 }
        public enum HistoryDialingModeEnum { All = -1 }
        /// <summary>-1 ignores the time-slot criterion; any other value applies it.</summary>
        public enum TimeSlotModeEnum { All = -1 }
        /// <summary>Respondents linked to the survey platform (IS_RespondentSync) or not.</summary>
        public enum LinkedToA4SEnum { All = 0, Exclude = 1, Only = 2 }

        private readonly DateTimeRange m_lastCallDateTime = new DateTimeRange();
        private readonly DateTimeRange m_callBackDateTime = new DateTimeRange();
        private readonly WhereConditionStringCollection m_interviewerIds = new WhereConditionStringCollection();
        private readonly WhereConditionStringCollection m_resultCodes = new WhereConditionStringCollection();
        private readonly WhereConditionStringCollection m_lastCallResultCodes = new WhereConditionStringCollection();
        private readonly WhereConditionStringCollection m_languages = new WhereConditionStringCollection();
        private readonly WhereConditionStringCollection m_viewAdditionalColumns = new WhereConditionStringCollection();

        /// <summary>Words looked for in the open ends (of QuestionHasOpenEnd when it is set).</summary>
        public List<string> keywordFilter = new List<string>();

        public RespondentFilterParameters()
        {
            Reset();
        }

        public CaseEnumeration RespondentCase { get; set; }
        public DateTimeRange LastCallDateTime { get { return m_lastCallDateTime; } }
        public DateTimeRange CallBackDateTime { get { return m_callBackDateTime; } }
        public bool IsCallBack { get; set; }
        public bool IsNotRecoded { get; set; }
        public bool IsNotInClosedStrata { get; set; }
        /// <summary>Dates bound the day and times bound the time of each day, instead of one span from start date and time to end date and time.</summary>
        public bool IsLastCallDateTimeTreadtedSeperatly { get; set; }
        public bool IsCallbackDateTimeTreatedSeperatly { get; set; }
        public CyclePhoneNumberEnum CyclePhoneNumber { get; set; }
        public string QuestionHasOpenEnd { get; set; }
        public string Location { get; set; }
        public string TimeSlotId { get; set; }
        public string TimeSlotHitCount { get; set; }
        /// <summary>The comparison of the hit count: =, &lt;, &gt;, &lt;=, &gt;= or &lt;&gt;.</summary>
        public string TimeSlotOperator { get; set; }
        public DialingModeEnum DialingMode { get; set; }
        public HistoryDialingModeEnum LastDialingMode { get; set; }
        public TimeSlotModeEnum TimeSlotMode { get; set; }
        public RespondentStateEnum RespondentState { get; set; }
        public LinkedToA4SEnum LinkedToA4S { get; set; }
        public WhereConditionStringCollection InterviewerIds { get { return m_interviewerIds; } }
        public WhereConditionStringCollection ResultCodes { get { return m_resultCodes; } }
        public WhereConditionStringCollection LastCallResultCodes { get { return m_lastCallResultCodes; } }
        public WhereConditionStringCollection Languages { get { return m_languages; } }
        public WhereConditionStringCollection ViewAdditionalColumns { get { return m_viewAdditionalColumns; } }
        /// <summary>Hours from GMT of the user's zone; the date criteria are given in the user's time.</summary>
        public double UserGMTHourBias { get; set; }
        public int UserTimeZone { get; set; }

        public virtual bool IsEmpty
        {
            get
            {
                return RespondentCase == CaseEnumeration.All && RespondentState == RespondentStateEnum.All
                    && LastCallDateTime.IsEmpty && CallBackDateTime.IsEmpty && !IsCallBack && !IsNotInClosedStrata
                    && string.IsNullOrEmpty(QuestionHasOpenEnd) && keywordFilter.Count == 0 && string.IsNullOrEmpty(Location)
                    && DialingMode == DialingModeEnum.All && (TimeSlotMode == TimeSlotModeEnum.All || string.IsNullOrEmpty(TimeSlotId))
                    && LinkedToA4S == LinkedToA4SEnum.All && InterviewerIds.Count() == 0 && ResultCodes.Count() == 0
                    && LastCallResultCodes.Count() == 0 && Languages.Count() == 0;
            }
        }

        /// <summary>
        /// Back to the neutral value of every criterion.
        /// </summary>
        public void Reset()
        {
            RespondentCase = CaseEnumeration.All;
            RespondentState = RespondentStateEnum.All;
            foreach (DateTimeRange range in new DateTimeRange[] { m_lastCallDateTime, m_callBackDateTime })
            {
                range.SetStartDate(DateTime.MinValue);
                range.SetEndDate(DateTime.MinValue);
                range.SetStartTime(DateTime.MinValue);
                range.SetEndTime(DateTime.MinValue);
            }
            IsCallBack = IsNotRecoded = IsNotInClosedStrata = IsLastCallDateTimeTreadtedSeperatly = IsCallbackDateTimeTreatedSeperatly = false;
            CyclePhoneNumber = CyclePhoneNumberEnum.All;
            QuestionHasOpenEnd = Location = TimeSlotId = TimeSlotHitCount = TimeSlotOperator = "";
            DialingMode = DialingModeEnum.All;
            LastDialingMode = HistoryDialingModeEnum.All;
            TimeSlotMode = TimeSlotModeEnum.All;
            LinkedToA4S = LinkedToA4SEnum.All;
            m_interviewerIds.Clear();
            m_resultCodes.Clear();
            m_lastCallResultCodes.Clear();
            m_languages.Clear();
            m_viewAdditionalColumns.Clear();
            keywordFilter.Clear();
        }
    }
}
