/*
 * Reads and rewrites a project's dialer time slot definitions, their counters and the TIMESLOTS
 * installation settings; each method that touches the database creates its own project database
 * client. Fill returns one row per slot with DAY1 to DAY7 flags pivoted from per-weekday rows.
 * Update expands those flags back into one row per weekday, deletes every TimeSlot row,
 * batch-inserts the new rows, then runs the hit cleanup procedure and drops counters whose slot
 * number no longer exists. FillUnmodified and UpdateUnmodified work on the raw per-weekday rows
 * instead, converting start and end times to and from the user's time zone. The settings fill
 * methods load TIMESLOTS rows and write them back through UpdateTimeSlotsSettings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Torrira.Business.Project.DataSet;
using Torrira.Common.DataAccessLayer;
using Torrira.Service;

namespace Torrira.Data
{
    [Serializable]
    ///<summary>
    /// Purpose:    Class holding information about a dialer call back time slot table.
    /// </summary>
    public class CallBackTimeSlot : BaseBusinessClass
    {

        private const string _prefix = "INSERT TimeSlot VALUES (";
        /// <summary>
        /// Every value is bound by parameter, and the modified stamp comes from the server's UTC
        /// clock; UpdateUnmodified runs this once per row.
        /// </summary>
        private const string UnmodifiedInsertStatement = "insert into Timeslot (TslNumber, TslWeekDay, TslStartTime, TslEndTime, TslTimeSlot, projectId, modifiedBy, modified, MaxCounter, ResetOnLevelChange,TimeSlotUsageRange,TimeSlotRestrictionOverride) VALUES(@TslNumber, @TslWeekDay, @TslStartTime, @TslEndTime, @TslTimeSlot, @projectId, @modifiedBy, GETUTCDATE(),@MaxCounter,@ResetOnLevelChange,@TimeSlotUsageRange,@TimeSlotRestrictionOverride)";
        /// <summary>
        /// Project id and user id are put into the text with string.Format before the adapter binds
        /// the other parameters by column name, so project 12 and user 8 give "..., 12, 8,
        /// GETUTCDATE(), ...".
        /// </summary>
        private const string INSERT_STATEMENT = "insert into Timeslot (TslNumber, TslWeekDay, TslStartTime, TslEndTime, TslTimeSlot, projectId, modifiedBy, modified, MaxCounter, ResetOnLevelChange,TimeSlotUsageRange,TimeSlotRestrictionOverride) VALUES(@TslNumber, @TslWeekDay, @TslStartTime, @TslEndTime, @TslTimeSlot, {0}, {1}, GETUTCDATE(),@MaxCounter,@ResetOnLevelChange,@TimeSlotUsageRange,@TimeSlotRestrictionOverride)";
        /// <summary>
        /// Serves as the read query and is also passed to UpdateTimeSlotsSettings for the
        /// write-back, so the settings table's columns follow this select list.
        /// </summary>
        private const string sqlInstallation = @"SELECT INSSECTION, INSIDENT, INSVALUE,projectId,modifiedBy,modified FROM Installation WHERE (INSSECTION = 'TIMESLOTS')";

        /// <summary>
        /// Copies another project's TIMESLOTS rows but puts in the target project id, modifiedBy
        /// and the modified time as literal values, so the filled rows carry the target project's
        /// identity.
        /// </summary>
        private const string sqlInstallationFromId = @"SELECT INSSECTION, INSIDENT, INSVALUE,{0} AS projectId,{1} AS modifiedBy,'{2}' AS modified FROM Installation WHERE (INSSECTION = 'TIMESLOTS')";
        /// <summary>
        /// Pivot query: rows sharing slot, times, counter and range settings collapse to one, and
        /// DAYn is 1 if any of them has weekday n, so a slot stored for weekdays 1 and 3 gives
        /// DAY1=1, DAY3=1 and 0 for the rest. The override is taken with max because it is not
        /// grouped. {0} and {1} receive the start and end time expressions.
        /// </summary>
        string _sql = @"SELECT  TslTimeSlot, max(case when TslWeekDay= 1 then 1 else 0 end) AS DAY1, max(case when TslWeekDay= 2 then 1 else 0 end) AS DAY2, max(case when TslWeekDay= 3 then 1 else 0 end) AS DAY3, max(case when TslWeekDay= 4 then 1 else 0 end) AS DAY4, max(case when TslWeekDay= 5 then 1 else 0 end) AS DAY5, max(case when TslWeekDay= 6 then 1 else 0 end) AS DAY6, max(case when TslWeekDay= 7 then 1 else 0 end) AS DAY7, {0} as tslstarttime, {1} as tslendtime,  MaxCounter, ResetOnLevelChange,TslNumber,TimeSlotUsageRange, max(TimeSlotRestrictionOverride) AS TimeSlotRestrictionOverride FROM  TimeSlot group by TslTimeSlot, tslstarttime, tslendtime,MaxCounter,ResetOnLevelChange,TslNumber,TimeSlotUsageRange;";


        public CallBackTimeSlot()
        {

        }

        /// <summary>
        /// Fills the time slot counter.
        /// </summary>
        /// <param name="_projectId">The project id.</param>
        /// <param name="_dataset">The dataset.</param>
        /// <param name="_tablename">The tablename.</param>
        public void FillTimeSlotCounter(uint _projectId, DataSet _dataset, string _tablename)
        {
            VxDbClient vxdb = BaseBusinessClass.CreateProjectDbClient((int)_projectId);
            // Tables.Add creates a new table under the given name, so that name must not already
            // exist in the dataset.
            vxdb.ExecuteQuery("select * from TimeSlotCounter", _dataset.Tables.Add(_tablename), true);
        }

        /// <summary>
        /// Syncs the time slot counter.
        /// </summary>
        /// <param name="_projectId">The project id.</param>
        public bool SyncTimeSlotCounter(uint _projectId)
        {
            VxDbClient vxdb = BaseBusinessClass.CreateProjectDbClient((int)_projectId);
            // Removes counters whose slot number no longer appears in TimeSlot; Update and
            // UpdateUnmodified end with the same delete.
            return vxdb.ExecuteNonQuery("DELETE FROM TimeSlotCounter where tslNumber not in (select distinct tslnumber from TimeSlot)");
        }
        /// <summary>
        /// Fills the callBackTimeSlot table content into the given dataset.
        /// </summary>
        /// <param name="_projectID">Project number.</param>
        /// <param name="_dataset">Reference to the dataset.</param>
        /// <param name="_tablename">Table name in the dataset.</param>
        public void FillUnmodified(uint _projectID, System.Data.DataSet _dataset, string _tablename, int _userTimeZone)
        {
            FillUnmodified(_projectID, _dataset, _tablename, _userTimeZone, false);
        }

        public void FillUnmodified(uint _projectID, System.Data.DataSet _dataset, string _tablename, int _userTimeZone, bool _forDefinitionOnly)
        {
            VxDbClient vXDb = null;
            vXDb = BaseBusinessClass.CreateProjectDbClient((int)_projectID);
            string add ="";
            // Update numbers slots from 1 upward, so this negative-number filter normally gives
            // the table its columns with few or no rows.
            if (_forDefinitionOnly)
            {
                add = " where TslNumber <0";
            }
            // Start and end times are converted to the user's time zone, matching the conversion
            // back to UTC in UpdateUnmodified.
            string _sql = string.Format ("select TslNumber, TslWeekDay, {0}, {1}, TslTimeSlot, projectId, modifiedBy, modified, MaxCounter, ResetOnLevelChange, TimeSlotUsageRange, TimeSlotRestrictionOverride from TimeSlot " + add, 
                InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("tslstarttime", "tslstarttime", true, _userTimeZone),
                InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("tslendtime", "tslendtime", true, _userTimeZone));
            vXDb.ExecuteQuery(_sql, _dataset.Tables.Add(_tablename), true);
            
        }

        /// <summary>
        /// Fills the timeslot call planning in the provided table. Timeslot call planning is part of the dialer settings.
        /// </summary>
        public void FillTimeSlotSettings(uint _projectID,System.Data.DataSet _dataset,string _tablename)
        {
            VxDbClient vxdb = BaseBusinessClass.CreateProjectDbClient((int)_projectID);
            
            vxdb.ExecuteQuery(sqlInstallation,
                _dataset.Tables.Add(_tablename), false);

            // When the project has no TIMESLOTS rows, a default "lift restriction" row with value
            // "0" is added and saved at once with user id 8, so the next read finds it in the
            // database.
            if (_dataset.Tables[_tablename].Rows.Count == 0 )
            {
                DataRow row = _dataset.Tables[_tablename].NewRow();
                row["INSSECTION"] = "TIMESLOTS";
                row["INSIDENT"] = "LIFT TIME SLOTS RESTRICTION";
                row["INSVALUE"] = "0";
                _dataset.Tables[_tablename].Rows.Add(row);
                UpdateTimeSlotsSettings(_projectID, 8, _dataset, _tablename);
            }
        }

        /// <summary>
        /// Fills the timeslot call planning in the provided table. Timeslot call planning is part of the dialer settings.
        /// </summary>
        public void FillTimeSlotSettingsFromProject(uint _fromProjectID, uint _projectID, System.Data.DataSet _dataset, string _tablename)
        {
            VxDbClient vxdb = BaseBusinessClass.CreateProjectDbClient((int)_fromProjectID);
            
            // The source project's rows are read, but each comes back stamped with the target
            // project id, user "8" and the current UTC time.
            vxdb.ExecuteQuery(string.Format(sqlInstallationFromId, _projectID, "8", DateTime.UtcNow),_dataset.Tables.Add(_tablename), false);
            
            if (_dataset.Tables[_tablename].Rows.Count == 0 )
            {
                DataRow row = _dataset.Tables[_tablename].NewRow();
                row["INSSECTION"] = "TIMESLOTS";
                row["INSIDENT"] = "LIFT TIME SLOTS RESTRICTION";
                row["INSVALUE"] = "0";
                _dataset.Tables[_tablename].Rows.Add(row);
            }
            // Unlike FillTimeSlotSettings, the save runs whether rows were copied or the default
            // was added, writing into the target project.
            UpdateTimeSlotsSettings(_projectID, 8, _dataset, _tablename);
         
        }

        /// <summary>
        /// Counts the counter rows for one slot number; count(*) yields a SQL int, which is why the
        /// cast on the single result cell holds.
        /// </summary>
        public int GetTimeSlotCounters(int _projectId,int _tslNumber)
        {
            VxDbClient vxdb = BaseBusinessClass.CreateProjectDbClient(_projectId);
            // The result has a single column, read by the [0] index in the return line.
            string _sql = "Select TotalLevels = count(*) from TimeSlotCounter where tslNumber = " + _tslNumber;
            System.Data.DataSet ds = new DataSet();
            ds.Tables.Add(new System.Data.DataTable("Result"));
            vxdb.ExecuteQuery(_sql, ds.Tables[0], true);
            return (int)ds.Tables[0].Rows[0][0];
        }

        public void Fill(uint _projectId, System.Data.DataSet _dataset, string _tablename,int _userTimeZone)
        {
            VxDbClient vxdb = BaseBusinessClass.CreateProjectDbClient((int)_projectId);
            // Plain column names fill the placeholders, so times come back as stored, with no time
            // zone conversion as in FillUnmodified.
            string _sql = string.Format(this._sql,"tslstartTime","tslendtime"); 
            vxdb.ExecuteQuery(_sql, _dataset.Tables.Add(_tablename), true);
        }

        /// <summary>
        /// Expands one pivoted row into one TimeSlot row per set DAYn flag, numbering them with the
        /// row's position plus one: the row at index 2 with DAY1 and DAY5 set adds two rows
        /// numbered 3, for weekdays 1 and 5.
        /// </summary>
        private string BuildUpdateData(TimeSlotDataSet.TimeSlotDataTable _timeslots, System.Data.DataRow _row, int _i, int _userTimeZone)
        {
            string sUpdateData = "";
            for (int i = 1; i <= 7; i++)
            {
                string DayVar = "DAY" + i.ToString();
                // DBNull days are skipped; Convert.ToBoolean turns the pivot's 1 and 0 into true
                // and false.
                if (_row[DayVar] != System.DBNull.Value && System.Convert.ToBoolean(_row[DayVar]) == true)
                {
                    TimeSlotDataSet.TimeSlotRow row = _timeslots.NewTimeSlotRow();
                    row.TslNumber = _i + 1;
                    row.TslWeekDay = i;
                    // Only hour and minute survive, moved onto today's date by FormatInputTime.
                    row.TslStartTime = FormatInputTime((System.DateTime)_row["tslstarttime"], _userTimeZone);
                    row.TslEndTime = FormatInputTime((System.DateTime)_row["tslendtime"], _userTimeZone);
                    row.TslTimeSlot = (int)_row["TslTimeSlot"];
                    row["MaxCounter"] = (int)_row["MaxCounter"];
                    // DBNull.ToString() is empty, so a missing flag becomes "false" before
                    // conversion.
                    row["ResetOnLevelChange"] = Convert.ToBoolean(string.IsNullOrEmpty(_row["ResetOnLevelChange"].ToString()) ? "false" : _row["ResetOnLevelChange"]);
                    row["TimeSlotUsageRange"] = (int)_row["TimeSlotUsageRange"];
                    // A missing override value is stored as 0.
                    row["TimeSlotRestrictionOverride"] = string.IsNullOrEmpty(_row["TimeSlotRestrictionOverride"].ToString()) ? 0 : (int)_row["TimeSlotRestrictionOverride"];
                    _timeslots.Rows.Add(row);
                }
            }
            return sUpdateData;
        }

        /// <summary>
        /// Moves the time of day onto the current date
        /// </summary>
        private DateTime FormatInputTime(DateTime _inputTime, int _userTimeZone)
        {
            // Keeps the input's hour and minute on today's local date with seconds dropped: an
            // input of 14:37:52 becomes today at 14:37:00.
            return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, _inputTime.Hour, _inputTime.Minute, 0);
        }

        /// <summary>
        /// Updates the callBackTimeSlot table from the given dataset.
        /// </summary>
        /// <param name="_projectID">The project id.</param>
        /// <param name="_userID">The user id.</param>
        /// <param name="_dataset">The dataset.</param>
        /// <param name="_tablename">The tablename.</param>
        public bool Update(uint _projectID, int _userID, System.Data.DataSet _dataset, string _tablename, int _userTimezone)
        {
            VxDbClient vxdb = BaseBusinessClass.CreateProjectDbClient((int)_projectID);

            DataRow workRow = null;
            TimeSlotDataSet ds = new TimeSlotDataSet();
            // The insert parameters below take their values from these column names, so each must
            // exist in the table the adapter updates.
            if (!ds.TimeSlot.Columns.Contains("MaxCounter"))
            {
                ds.TimeSlot.Columns.Add("MaxCounter");
            }
            if (!ds.TimeSlot.Columns.Contains("ResetOnLevelChange"))
            {
                ds.TimeSlot.Columns.Add("ResetOnLevelChange");
            }

            if (!ds.TimeSlot.Columns.Contains("TimeSlotUsageRange"))
            {
                ds.TimeSlot.Columns.Add("TimeSlotUsageRange");
            }

            if (!ds.TimeSlot.Columns.Contains("TimeSlotRestrictionOverride"))
            {
                ds.TimeSlot.Columns.Add("TimeSlotRestrictionOverride");
            }

            // Deleted rows are skipped, yet numbering still uses the index i, so with row 0
            // deleted, row 1 becomes slot number 2.
            for (int i = 0; i <= _dataset.Tables[_tablename].Rows.Count - 1; i++)
            {
                workRow = _dataset.Tables[_tablename].Rows[i];
                if (workRow.RowState != DataRowState.Deleted)
                {
                    //Changed for defect #12049,
                    BuildUpdateData(ds.TimeSlot, workRow,  i, _userTimezone);
                }
            }

            // Every existing slot is removed before the inserts; the delete runs through the
            // client while the inserts use the separate SqlConnection below.
            vxdb.ExecuteNonQuery("DELETE FROM TimeSlot");

            // The adapter opens and closes this connection itself during Update.
            using (SqlConnection sqlconn = new SqlConnection(vxdb.Connection.ConnectionString))
            {
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.InsertCommand = new SqlCommand(string.Format(INSERT_STATEMENT, _projectID, _userID), sqlconn);
                dataAdapter.InsertCommand.Parameters.AddRange(new SqlParameter[]{
                            new SqlParameter("@TslNumber", System.Data.SqlDbType.Int, 0, "TslNumber"),
                            new SqlParameter("@TslWeekDay", System.Data.SqlDbType.Int, 0, "TslWeekDay"),
                            new SqlParameter("@TslStartTime", System.Data.SqlDbType.DateTime, 0, "TslStartTime"),
                            new SqlParameter("@TslEndTime", System.Data.SqlDbType.DateTime, 0, "TslEndTime"),
                            new SqlParameter("@TslTimeSlot", System.Data.SqlDbType.Int, 0, "TslTimeSlot"),
                            new SqlParameter("@MaxCounter", System.Data.SqlDbType.Int, 0, "MaxCounter"),
                            new SqlParameter("@ResetOnLevelChange", System.Data.SqlDbType.Bit,1, "ResetOnLevelChange"),
                            new SqlParameter("@TimeSlotUsageRange", System.Data.SqlDbType.Int, 0, "TimeSlotUsageRange"),
                            new SqlParameter("@TimeSlotRestrictionOverride", System.Data.SqlDbType.Int, 0, "TimeSlotRestrictionOverride")
                            });
                // Nothing is read back into the rows after each insert, which also lets the
                // adapter batch commands.
                dataAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                // Inserts go to the server in groups of 50, so 120 rows take three round trips of
                // 50, 50 and 20.
                dataAdapter.UpdateBatchSize = 50;
                // Every row built by BuildUpdateData is in the Added state, so Update runs only
                // the insert command for each.
                dataAdapter.Update(ds.TimeSlot);
            }
            vxdb.ExecuteNonQueryStoredProc("VX_sp_CleanTimeSlotHit", new VxDbParameter[] { new VxDbParameter(VxDbType.Int, "@RespondentId", System.DBNull.Value) });
            // Counters for slot numbers that vanished in the rewrite are dropped; the method
            // returns true if no step threw.
            vxdb.ExecuteNonQuery(@"DELETE FROM TimeSlotCounter where tslNumber not in (select distinct tslnumber from TimeSlot)");
            return true;
        }

        /// <summary>
        /// Updates the unmodified CallBackTimeSlot table from the given dataset.
        /// </summary>
        /// <param name="_projectID">The project id.</param>
        /// <param name="_userID">The user id.</param>
        /// <param name="_dataset">The dataset.</param>
        /// <param name="_tablename">The tablename.</param>
        public void UpdateUnmodified(int _projectID, int _userID, System.Data.DataSet _dataset, string _tablename, int _userTimezone)
        {
            VxDbClient vxdb = null;
            DataRow workRow = null;

            vxdb = BaseBusinessClass.CreateProjectDbClient(_projectID);
            // All rows are deleted first and then inserted one by one, keeping the slot numbers
            // the dataset already holds.
            vxdb.ExecuteNonQuery("DELETE FROM Timeslot");
            for (int i = 0; i <= _dataset.Tables[_tablename].Rows.Count - 1; i++)
            {
                workRow = _dataset.Tables[_tablename].Rows[i];
                if (workRow.RowState != DataRowState.Deleted)
                {
                    // Times are converted from the user's zone back to UTC, the reverse of
                    // FillUnmodified; empty values default to MaxCounter 1, ResetOnLevelChange 0,
                    // TimeSlotUsageRange 100 and override 0.
                    VxDbParameter[] Parameters ={
                        new VxDbParameter(VxDbType.Int, "@TslNumber", workRow["TslNumber"]),
                    new VxDbParameter(VxDbType.Int, "@TslWeekDay", workRow["TslWeekDay"]),
                    new VxDbParameter(VxDbType.Int, "@TslStartTime", InternationalService.Instance.UserDateTimeToUTCDateTime((DateTime) workRow["TslStartTime"],_userTimezone)),
                    new VxDbParameter(VxDbType.Int, "@TslEndTime", InternationalService.Instance.UserDateTimeToUTCDateTime((DateTime) workRow["TslEndTime"],_userTimezone)),
                    new VxDbParameter(VxDbType.Int, "@TslTimeSlot", workRow["TslTimeSlot"]),
                    new VxDbParameter(VxDbType.Int, "@projectId", _projectID),
                    new VxDbParameter(VxDbType.Int, "@modifiedBy", _userID),
                    new VxDbParameter(VxDbType.Int, "@MaxCounter", string.IsNullOrEmpty( workRow["MaxCounter"].ToString()) ? 1 : workRow ["MaxCounter"]),
                    new VxDbParameter(VxDbType.Int, "@ResetOnLevelChange", string.IsNullOrEmpty( workRow["ResetOnLevelChange"].ToString()) ? 0 : workRow["ResetOnLevelChange"]),
                    new VxDbParameter(VxDbType.Int, "@TimeSlotUsageRange", string.IsNullOrEmpty( workRow["TimeSlotUsageRange"].ToString()) ? 100 : workRow["TimeSlotUsageRange"]),
                    new VxDbParameter(VxDbType.Int, "@TimeSlotRestrictionOverride", string.IsNullOrEmpty( workRow["TimeSlotRestrictionOverride"].ToString()) ? 0 : workRow["TimeSlotRestrictionOverride"])
                    };
                    vxdb.ExecuteNonQuery(UnmodifiedInsertStatement, Parameters);
                }
            }
            // Removes counters for slot numbers no longer present after the rewrite.
            vxdb.ExecuteNonQuery(@"DELETE FROM TimeSlotCounter where tslNumber not in (select distinct tslnumber from TimeSlot)");
        }


        /// <summary>
        /// Updates the timeslot calling plan from the provided dataset into the provided project
        /// </summary>
        public int UpdateTimeSlotsSettings(uint _projectID, int _userID, System.Data.DataSet _dataset, string _tablename)
        {
            VxDbClient vXDb;

            vXDb = BaseBusinessClass.CreateProjectDbClient((int)_projectID);

            Torrira.Common.DataAccessLayer.VxDataTools.StampInsertedAndModifiedRows(
                _projectID,
                _userID,
                _dataset.Tables[_tablename]);

            // The TIMESLOTS select goes with the table to the client's write-back call, and its
            // integer result is returned to the caller.
            return (vXDb.UpdateFromSelectWithTable(_dataset, _tablename, sqlInstallation));
        }


    }
}
