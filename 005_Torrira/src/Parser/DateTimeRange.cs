using System;

namespace Torrira.Parser
{
    /// <summary>
    /// A range of dates and of times of day, in the user's time zone. An unset bound holds
    /// DateTime.MinValue and limits nothing.
    /// </summary>
    [Serializable]
    public class DateTimeRange
    {
        private DateTime m_startDate = DateTime.MinValue;
        private DateTime m_endDate = DateTime.MinValue;
        private DateTime m_startTime = DateTime.MinValue;
        private DateTime m_endTime = DateTime.MinValue;

        public void SetStartDate(DateTime _value) { m_startDate = _value; }
        public void SetEndDate(DateTime _value) { m_endDate = _value; }
        public void SetStartTime(DateTime _value) { m_startTime = _value; }
        public void SetEndTime(DateTime _value) { m_endTime = _value; }
        public DateTime StartDate() { return m_startDate; }
        public DateTime EndDate() { return m_endDate; }
        public DateTime StartTime() { return m_startTime; }
        public DateTime EndTime() { return m_endTime; }

        public bool IsEmpty
        {
            get { return m_startDate == DateTime.MinValue && m_endDate == DateTime.MinValue && m_startTime == DateTime.MinValue && m_endTime == DateTime.MinValue; }
        }
    }
}
