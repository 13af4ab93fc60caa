/*
 * Static entry points for a project's callback-assignment task. Two of them look up a running
 * CallBackAssignmentTask in the shared ActiveBusinessTasks registry, keyed by the task type name
 * and the project ID. ApplyCallBackAssignment passes every argument into a new
 * CallBackAssignmentTask, runs it with Execute and then reads UpdatedRecordCount. When at least
 * one record changed, it runs the same filter query again. For each matching record it writes one
 * XML Row that pairs the record's current columns with the requested change values. The updated
 * count is returned whether or not any XML was written.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.FilterLib;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Holds no instance state; every member is static and goes through
    /// ActiveBusinessTasks.Instance, the same registry the other managers in this namespace use.
    /// </summary>
    [Serializable]
    public class CallBackUpdater : BaseBusinessClass
    {
        #region Public Static Methods

        /// <summary>
        /// Looks the task up by the CallBackAssignmentTask type's full name plus the project ID, so
        /// renaming or moving the task class changes the lookup key.
        /// </summary>
        public static BusinessTask GetCallBackAssignmentTask(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTask(typeof(CallBackAssignmentTask).ToString(), _projectID);
        }

        /// <summary>
        /// Asks the registry, with the same key, whether that task is still alive;
        /// ApplyCallBackAssignment below does not call this before it builds a new task.
        /// </summary>
        public static bool GetCallBackAssignmentIsAlive(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(CallBackAssignmentTask).ToString(), _projectID);
        }

        /// <summary>
        /// _IDList, the date and time flags and values, and the priority, time-slot and dialing
        /// values are passed to the task and are also copied into every XML row; _maxRecords is
        /// passed to both the task and the query that runs afterwards.
        /// </summary>
        public static int ApplyCallBackAssignment(int _userID,
                                                    int _projectID,
                                                    FilterDefinition _filterParameters,
                                                    string _stringEquation,
                                                    bool _batchMode,
                                                    string _IDCallBackSelected,
                                                    string _IDList,
                                                    bool _changeToDate,
                                                    String _newDate,
                                                    bool _changeToTime,
                                                    string _newTime,
                                                    int _newPriorityType,
                                                    int _newPriorityValue,
                                                    int _newTimeSlotStatus,
                                                    int _userTimeZone,
                                                    int _dialingMode,
                                                    int cyclePhoneNumber,
                                                    int _maxRecords)
        {
            var clPhoneTask = new CallBackAssignmentTask(
                                            ActiveBusinessTasks.Instance,
                                            _userID,
                                            _projectID,
                                            _filterParameters,
                                            _stringEquation,
                                            _batchMode,
                                            _IDCallBackSelected,
                                            _IDList,
                                            _changeToDate,
                                            _newDate,
                                            _changeToTime,
                                            _newTime,
                                            _newPriorityType,
                                            _newPriorityValue,
                                            _newTimeSlotStatus,
                                            _userTimeZone,
                                            _dialingMode,
                                            cyclePhoneNumber,
                                            _maxRecords);

            // The count is read only after Execute returns, so the test below and the return value
            // both refer to this run.
            clPhoneTask.Execute();
            // With zero updates, for example a filter that matched nothing, no query runs, no XML
            // is written and 0 is returned.
            if (clPhoneTask.UpdatedRecordCount > 0)
            {
                var strBld = new StringBuilder();
                var writer = XmlWriter.Create(strBld);
                writer.WriteStartDocument();
                writer.WriteStartElement("CallbackAssignment");
                writer.WriteStartElement("Rows");
                // Runs the assignment query again with the same filter, equation, project, time
                // zone and record limit, with the language fixed to en, and reads only the first
                // table; columns are taken by position, so column 10 feeds BelongingTo and column
                // 11 feeds TimeSlot, out of sequence.
                foreach (DataRow row in CallBackAssignmentData.GetRecords(_filterParameters, _stringEquation, _projectID, _userTimeZone, "en", _maxRecords).Tables[0].Rows)
                {
                    writer.WriteStartElement("Row");
                    // XmlConvert.EncodeName escapes characters that are not allowed in an XML name
                    // as _xHHHH_ sequences; a space in a value, for example, becomes _x0020_.
                    writer.WriteElementString("CaseId", XmlConvert.EncodeName(row[0].ToString()));
                    writer.WriteElementString("Phone", XmlConvert.EncodeName(row[2].ToString()));
                    writer.WriteElementString("BelongingTo", XmlConvert.EncodeName(row[10].ToString()));
                    writer.WriteElementString("CaseResult", XmlConvert.EncodeName(row[1].ToString()));
                    writer.WriteElementString("Strata", XmlConvert.EncodeName(row[3].ToString()));
                    writer.WriteElementString("LastCallDate", XmlConvert.EncodeName(row[4].ToString()));
                    writer.WriteElementString("NumberCalls", XmlConvert.EncodeName(row[5].ToString()));
                    writer.WriteElementString("Priority", XmlConvert.EncodeName(row[6].ToString()));
                    writer.WriteElementString("DialingMode", XmlConvert.EncodeName(row[7].ToString()));
                    writer.WriteElementString("CallBackDate", XmlConvert.EncodeName(row[8].ToString()));
                    writer.WriteElementString("TimeSlot", XmlConvert.EncodeName(row[11].ToString()));
                    writer.WriteElementString("IsActive", XmlConvert.EncodeName(row[9].ToString()));
                    // A null _IDList is written as an empty element instead of causing ToString to
                    // throw.
                    writer.WriteElementString("ChangeInterviewers", XmlConvert.EncodeName((_IDList == null) ? string.Empty : _IDList.ToString()));
                    writer.WriteElementString("IsChangeToDate", XmlConvert.EncodeName(_changeToDate.ToString()));
                    writer.WriteElementString("ChangeDate", XmlConvert.EncodeName(_newDate));
                    writer.WriteElementString("IsChangeToTime", XmlConvert.EncodeName(_changeToTime.ToString()));
                    writer.WriteElementString("ChangeTime", XmlConvert.EncodeName(_newTime));
                    writer.WriteElementString("ChangePriorityType", XmlConvert.EncodeName(_newPriorityType.ToString()));
                    writer.WriteElementString("ChangePriorityValue", XmlConvert.EncodeName(_newPriorityValue.ToString()));
                    writer.WriteElementString("ChangeTimeSlotStatus", XmlConvert.EncodeName(_newTimeSlotStatus.ToString()));
                    writer.WriteElementString("ChangeDialingMode", XmlConvert.EncodeName(_dialingMode.ToString()));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
                // Close flushes the remaining output into strBld, the local builder that holds the
                // finished document.
                writer.Close();
            }
            // Returns the count from the task run, the same value tested above.
            return clPhoneTask.UpdatedRecordCount;
        }

        #endregion
    }
}
