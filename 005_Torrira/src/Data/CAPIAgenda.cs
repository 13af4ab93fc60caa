/*
 * Queries and maintains the agenda of CAPI agents in the system database, where each agent is a
 * resource linked to activities through ActivityResource. The two counters convert their dates to
 * UTC before sending them, because stored start times are compared in UTC. End times are derived
 * by adding the activity duration in seconds. The range counter tests for overlap with a window
 * around an appointment, while the day counter looks only at start times. The extension methods
 * add or remove the CAPI-specific record tied to an activity through stored procedures and return
 * nothing.
 */
using System;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Common.Sql;
using DirectoryServer;

namespace Torrira.Data
{
    [Serializable]
    public class CAPIAgenda : BaseBusinessClass
    {
        /// <summary>
        /// Counts activities for the agent that overlap the open window around the appointment.
        /// With an interval of 30 the bounds are RVDate -29 min and +29 min; every activity whose
        /// start-to-end span overlaps that window is counted.
        /// </summary>
        public static int GetNumberOfActivitiesInRange(int _agentID, DateTime _rvDate, int _intervalInMinutes)
        {
            VxDbClient db = BaseBusinessClass.CreateSystemDbClient();

            // An activity is counted when its start-to-end span overlaps the window between
            // the two bounds, including one lying fully inside it.
            string sql = "declare @MinDate DateTime declare @MaxDate DateTime set @minDate = DateAdd(mi,-@IntervalInMinutes+1,@RVDate) set @maxDate = DateAdd(mi,@IntervalInMinutes-1,@RVDate) select count(*) from Activity a inner join ActivityResource ar on a.ActivityId=ar.ActivityId where ar.ResourceID=@ResourceId and ( a.StartDateTimeUTC <= @maxDate and DateAdd(ss,a.Duration,a.StartDateTimeUTC) >= @minDate ) ";
            
            VxDbParameter[] parms = new VxDbParameter[] {
                                        new VxDbParameter(VxDbType.SqlServer, "@ResourceId", _agentID),
                                        new VxDbParameter(VxDbType.SqlServer, "@RVDate", _rvDate.ToUniversalTime()),
                                        new VxDbParameter(VxDbType.SqlServer, "@IntervalInMinutes", _intervalInMinutes)};

            // A result of zero means no activity of the agent overlaps the window.
            return (int)db.RetrieveScalar(sql, parms);
        }

        /// <summary>
        /// Counts the agent's activities that start on the calendar day of _rvDate, whatever their
        /// duration. An activity that begins the evening before and runs past midnight is not
        /// counted.
        /// </summary>
        public static int GetNumberOfActivitiesForADay(int _agentID, DateTime _rvDate)
        {
            VxDbClient db = BaseBusinessClass.CreateSystemDbClient();

            string sql = "select count(*) from Activity a inner join ActivityResource ar on a.ActivityId=ar.ActivityId where ar.ResourceID=@ResourceId and a.StartDateTimeUTC  between @minDate and @maxDate ";

            // The bounds are built from the date parts alone, so they have Unspecified kind and
            // ToUniversalTime below treats them as local time. For example, 14:30 on a given day
            // gives 00:00:00 to 23:59:59 of that day, shifted by the local offset; BETWEEN
            // includes both ends.
            DateTime minDate = new DateTime(_rvDate.Year, _rvDate.Month, _rvDate.Day, 0, 0, 0);
            DateTime maxDate = new DateTime(_rvDate.Year, _rvDate.Month, _rvDate.Day, 23, 59, 59);

            VxDbParameter[] parms = new VxDbParameter[] {
                                        new VxDbParameter(VxDbType.SqlServer, "@ResourceId", _agentID),
                                        new VxDbParameter(VxDbType.SqlServer, "@minDate", minDate.ToUniversalTime()),
                                        new VxDbParameter(VxDbType.SqlServer, "@maxDate", maxDate.ToUniversalTime())
                                        };

            return (int)db.RetrieveScalar(sql, parms);
        }

        #region Extensions

        /// <summary>
        /// Adds the CAPI record for an activity together with the booking agent and time.
        /// bookingDateTime is passed as given, unlike the UTC-converted dates of the counters.
        /// </summary>
        public static void InsertCAPIAgentActivityExtention(int activityID, int agentID, int projectID, string respondentID, string questionID, int bookingAgentID, DateTime bookingDateTime)
        {
            VxDbClient db = null;
            db = BaseBusinessClass.CreateSystemDbClient();

            VxDbParameter[] parms = new VxDbParameter[] {
                                             new VxDbParameter(VxDbType.SqlServer, "@ActivityID", activityID) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@AgentID", agentID) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@ProjectID", projectID) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@RespondentID", respondentID),
                                             new VxDbParameter(VxDbType.SqlServer, "@QuestionID", questionID),
                                             new VxDbParameter(VxDbType.SqlServer, "@BookingAgentID", bookingAgentID),
                                             new VxDbParameter(VxDbType.SqlServer, "@BookingDateTime", bookingDateTime)
                                             };
            db.ExecuteStoredProc("CAPIAgentActivity_Add", parms);
        }

        /// <summary>
        /// Removes the CAPI record that matches the activity, agent, project, respondent and
        /// question; the booking fields play no part.
        /// </summary>
        public static void DeleteCAPIAgentActivityExtention(int activityID, int agentID, int projectID, string respondentID, string questionID)
        {
            VxDbClient db = null;
            db = BaseBusinessClass.CreateSystemDbClient();

            VxDbParameter[] parms = new VxDbParameter[] {
                                             new VxDbParameter(VxDbType.SqlServer, "@ActivityID", activityID) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@AgentID", agentID) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@ProjectID", projectID) ,
                                             new VxDbParameter(VxDbType.SqlServer, "@RespondentID", respondentID),
                                             new VxDbParameter(VxDbType.SqlServer, "@QuestionID", questionID),
                                             };
            db.ExecuteStoredProc("CAPIAgentActivity_Delete", parms);
        }

        #endregion
    }
}
