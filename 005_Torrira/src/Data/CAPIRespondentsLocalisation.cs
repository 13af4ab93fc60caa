/*
 * Maintains, in each project's database, where CAPI respondents stand and what happens to them
 * next: callback dates, the next action and status in CAPIRespondentsLocalisation, the action tied
 * to each interruption code, and a text history per respondent. The update methods take respondent
 * IDs as one comma-separated string. UpdateCallbackDateTime and UpdateNextAction turn that string
 * into numbered parameters through BuildRespondentIDParameters and run their updates. They then
 * call UpdateLocalisationHistory with a translated text, so each change also writes history rows.
 * The read methods take the respondent filter as SQL text placed inside IN (...), and they turn
 * codes into labels through the ResourceManager and language passed in. Times are stored in UTC
 * and converted with the caller's time zone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torrira.Common;
using Torrira.Common.DataAccessLayer;
using Torrira.Service;
using Torrira.Resources.ResourceManager;

namespace Torrira.Data
{
    #region CAPIRespondentsLocalisation
    /// <summary>
    /// Summary description for CAPIRespondentsLocalisation.
    /// </summary>
    [System.Serializable()]
    public class CAPIRespondentsLocalisation : BaseBusinessClass
    {
        /// <summary>
        /// Holds no fields; every method of the class is static and opens its own project client.
        /// </summary>
        public CAPIRespondentsLocalisation() { }

        #region Standard public methods
        /// <summary>
        /// Update Localisation History
        /// </summary>
        /// <param name="_projectID"></param>
        /// <param name="_respondentID"></param>
        /// <param name="_text"></param>
        /// <param name="_currentUserID"></param>
        /// <param name="_timeZone"></param>
        /// <param name="_fromSyncroProcess"></param>
        public static void UpdateLocalisationHistory(int _projectID,
                                                        string _respondentID,
                                                        string _text,
                                                        int _currentUserID,
                                                        int _timeZone,
                                                        bool _fromSyncroProcess)
        {
            int newHistoryID;
            VxDbClient dbClient = CreateProjectDbClient(_projectID);
            char[] separator = { ',' };
            // The ID string is split on commas only, without trimming, so 'A,B' gives two passes
            // and two history rows, each piece written exactly as given.
            string[] respondentIDs = _respondentID.Split(separator);

            string query;
            string syncroProcessLog = "0";

            if (_fromSyncroProcess)
            {
                syncroProcessLog = "1";
            }

            foreach (string respID in respondentIDs)
            {
                // Each row takes a fresh ID from the generator; GetRespondentLocalisationHistory
                // orders the history by this ID.
                newHistoryID = GetNewIDFromGenerator("CAPIRespondentsLocalisationHistory");
                // The insert lists no columns, so the values must follow the table's column order:
                // respondent, ID, time, text, user, sync flag.
                query = "insert into CAPIRespondentsLocalisationHistory values ('" + respID.Replace("'", "''") + "', " + newHistoryID.ToString() + ", ";
                // The current local time of the server process is passed as user time in _timeZone
                // and converted to UTC inside the SQL.
                query += InternationalService.Instance.ConvertSqlUserDateTimeToUTCDateTime("cast('" + DateTime.Now.ToString("s") + "' as datetime)", _timeZone);
                // The text is trimmed and its quotes doubled; the sync flag is written as the
                // string '1' when called from the synchronization process, otherwise '0'.
                query += ", '" + _text.Trim().Replace("'", "''") + "', " + _currentUserID.ToString() + ", '" + syncroProcessLog + "')";

                dbClient.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Update Callback DateTime
        /// </summary>
        /// <param name="_projectID"></param>
        /// <param name="_respondentID"></param>
        /// <param name="_callbackDateTime"></param>
        /// <param name="_userID"></param>
        /// <param name="_timeZone"></param>
        /// <param name="_resourceManager"></param>
        /// <param name="_language"></param>
        public static void UpdateCallbackDateTime(int _projectID,
                                                    string _respondentID,
                                                    DateTime _callbackDateTime,
                                                    int _userID,
                                                    int _timeZone,
                                                    ResourceManager _resourceManager,
                                                    string _language)
        {
            VxDbClient dbClient = CreateProjectDbClient(_projectID);
            List<VxDbParameter> respondentParameters = new List<VxDbParameter>();
            // For '12, 15' this returns '@RespID0, @RespID1' and adds two parameters, so the same
            // list serves both statements of the batch below.
            string respondentList = BuildRespondentIDParameters(_respondentID, respondentParameters);

            string query = "update Respondent set ";
            // The callback time is taken as user time in _timeZone and stored in UTC.
            query += " ResCallbackDate = " + InternationalService.Instance.ConvertSqlUserDateTimeToUTCDateTime("cast('" + _callbackDateTime.ToString("s") + "' as datetime)", _timeZone) + " ";
            query += " where ResRespondent in (" + respondentList + "); ";

            // Initialize the status of all respondents set in callback at 'ReadyToSend'
            query += " update CAPIRespondentsLocalisation set Status = 1 where Status = 4 and ResRespondent in (" + respondentList + "); ";

            // Both updates run as one batch with the shared parameter array; ExecuteQuery is used
            // although nothing is read back.
            dbClient.ExecuteQuery(query, respondentParameters.ToArray());

            string historyText = _resourceManager.GetStringTranslated("##Global_Set##", _language);
            historyText += " " + _resourceManager.GetStringTranslated("##Global_Appointment##", _language);
            // The history shows the callback time as passed in, in yyyy/MM/dd HH:mm form, without
            // time zone conversion.
            historyText += " : " + _callbackDateTime.ToString("yyyy/MM/dd HH:mm");

            // The original comma string is passed on, so one history row is written per
            // respondent.
            UpdateLocalisationHistory(_projectID, _respondentID, historyText, _userID, _timeZone, false);
        }

        /// <summary>
        /// Update Next Action
        /// </summary>
        /// <param name="_projectID"></param>
        /// <param name="_respondentID"></param>
        /// <param name="_nextAction"></param>
        /// <param name="_nextActionAgentID"></param>
        public static void UpdateNextAction(int _projectID,
                                            string _respondentID,
                                            int _nextAction,
                                            int _nextActionAgentID,
                                            string _nextActionAgentName,
                                            int _userID,
                                            int _timeZone,
                                            ResourceManager _resourceManager,
                                            string _language)
        {
            VxDbClient dbClient = CreateProjectDbClient(_projectID);

            // Only actions 1 and 3 keep the target agent; every other action stores agent 0.
            switch (_nextAction)
            {
                case 1: // Send to another agent
                    {
                        break;
                    }
                case 3: // Send to another agent
                    {
                        break;
                    }
                default:
                    {
                        _nextActionAgentID = 0;
                        break;
                    }
            }

            string changeStatus = "";
            string machineName = "";

            int newStatus = 0;

            // Actions 1, 2 and 3 set Status to 1, which GetRespondentsLocalisation labels ready to
            // send; other actions leave Status unchanged, and rows inserted below then get status
            // 0.
            if (_nextAction == 1 || _nextAction == 2 || _nextAction == 3)
            {
                changeStatus = ", Status = 1 ";
                newStatus = 1;
            }

            // Action 3 also sets the machine to the translated server label and, below, makes the
            // target agent the respondent's ResIntervCall, which GetRespondentsLocalisation reads
            // as the current agent.
            if (_nextAction == 3)
            {
                machineName = ", MachineName = '" + _resourceManager.GetStringTranslated("##Global_Server##", _language).Replace("'", "''") + "' ";
            }

            List<VxDbParameter> respondentParameters = new List<VxDbParameter>();
            string respondentList = BuildRespondentIDParameters(_respondentID, respondentParameters);

            // Only existing localisation rows are changed here; respondents without a row are
            // inserted further down.
            string query = "update CAPIRespondentsLocalisation set NextAction = " + _nextAction.ToString();
            query += ", NextActionAgentID = " + _nextActionAgentID.ToString() + changeStatus + machineName + " where ResRespondent in (" + respondentList + "); ";

            if (_nextAction == 3)
            {
                query += "update Respondent set ResIntervCall = " + _nextActionAgentID.ToString() + " where ResRespondent in (" + respondentList + "); ";
            }

            dbClient.ExecuteQuery(query, respondentParameters.ToArray());

            // Reopens the client's connection if it is closed (ConnectionState.Closed is 0) before
            // reading rows back.
            if ((int)dbClient.Connection.State == 0) dbClient.OpenConnection();

            // Reading the rows back shows which respondents had no localisation row for the update
            // to reach.
            DataSet dsRespondent = dbClient.ExecuteQuery("select * from CAPIRespondentsLocalisation where ResRespondent in (" + respondentList + ")", respondentParameters.ToArray());
            char[] separator = { ',' };
            string[] respondentIDs = _respondentID.Split(separator);

            foreach (string respID in respondentIDs)
            {
                // A respondent with no row gets one with the server label as machine, a null third
                // column, and the same action, status and agent; the values follow the table's
                // column order.
                if (dsRespondent.Tables[0].Select("ResRespondent = '" + respID.Replace("'", "''") + "'").Length == 0)
                {
                    query = "insert into CAPIRespondentsLocalisation values('" + respID.Replace("'", "''") + "', '" + _resourceManager.GetStringTranslated("##Global_Server##", _language).Replace("'", "''") + "', null," + _nextAction.ToString() + ", " + newStatus.ToString() + ", " + _nextActionAgentID.ToString() + ")";
                    dbClient.ExecuteNonQuery(query);
                }
            }

            string historyText = _resourceManager.GetStringTranslated("##Global_Set##", _language);
            historyText += " " + _resourceManager.GetStringTranslated("##CAPIManager_NextAction##", _language);
            historyText += " : ";

            // Action values outside 0 to 4 add nothing after the colon.
            switch (_nextAction)
            {
                case 0: // Not set
                    {
                        historyText += _resourceManager.GetStringTranslated("##CAPILocalisation_NextActionNotSet##", _language);
                        break;
                    }
                case 1: // Send to another agent
                    {
                        historyText += _resourceManager.GetStringTranslated("##CAPILocalisation_SendToAgent##", _language) + " " + _nextActionAgentName;
                        break;
                    }
                case 2: // Apply Interruption Code
                    {
                        historyText += _resourceManager.GetStringTranslated("##CAPILocalisation_ApplyINT##", _language);
                        break;
                    }
                case 3: // Send to another agent
                    {
                        historyText += _resourceManager.GetStringTranslated("##CAPILocalisation_DiscardAndSend##", _language) + " " + _nextActionAgentName;
                        break;
                    }
                case 4: // Discard
                    {
                        historyText += _resourceManager.GetStringTranslated("##CAPILocalisation_Discard##", _language);
                        break;
                    }
            }
            UpdateLocalisationHistory(_projectID, _respondentID, historyText, _userID, _timeZone, false);
        }

        private static string BuildRespondentIDParameters(string _respondentID, List<VxDbParameter> _parameters)
        {
            string[] ids = _respondentID.Split(',');
            string names = "";
            for (int i = 0; i < ids.Length; i++)
            {
                string name = "@RespID" + i.ToString();
                names += (i == 0 ? "" : ", ") + name;
                _parameters.Add(new VxDbParameter(VxDbType.Number, name, ids[i].Trim()));
            }
            return names;
        }

        /// <summary>
        /// Update INT Result Code Action
        /// </summary>
        /// <param name="_projectID"></param>
        /// <param name="_dataTableToSave"></param>
        public static void UpdateINTResultCodeAction(int _projectID, DataTable _dataTableToSave)
        {
            VxDbClient dbClient = null;
            dbClient = CreateProjectDbClient(_projectID);
            string query = "";

            // All saved code actions are loaded once and searched in memory for each row of
            // _dataTableToSave.
            DataSet dsResultCodeActions = dbClient.ExecuteQuery("select * from CAPIResultCodeActions");
            foreach (DataRow drResultCodeAction in _dataTableToSave.Rows)
            {
                query = "";
                // Rows are matched on INTCode equal to the row's Code; a matched code leads to an
                // update, an unmatched one to an insert.
                DataRow[] drFind = dsResultCodeActions.Tables[0].Select("INTCode = '" + drResultCodeAction["Code"].ToString() + "'");

                if (drFind.Length != 0)
                {
                    if (drFind[0]["ActionID"] != drResultCodeAction["ActionID"])
                    {
                        // A blank ActionID is written back as 0 into the caller's row before the
                        // SQL is built, so the passed table itself changes.
                        if (drResultCodeAction["ActionID"].ToString().Trim() == "") drResultCodeAction["ActionID"] = 0;
                        query = "update CAPIResultCodeActions set ActionID = " + drResultCodeAction["ActionID"].ToString() + " where INTCode = '" + drResultCodeAction["Code"].ToString().Replace("'", "''") + "'";
                    }
                }
                else
                {
                    if (drResultCodeAction["ActionID"].ToString().Trim() == "") drResultCodeAction["ActionID"] = 0;
                    // The insert gives no column list: code first, then action ID.
                    query = "insert into CAPIResultCodeActions values('" + drResultCodeAction["Code"].ToString().Replace("'", "''") + "', " + drResultCodeAction["ActionID"].ToString() + ")";
                }
                // Only rows that produced a statement are sent, one statement per call.
                if (query.Trim() != "")
                {
                    dbClient.ExecuteNonQuery(query);
                }
            }
        }

        /// <summary>
        /// Get Respondent Localisation History
        /// </summary>
        /// <param name="_projectID"></param>
        /// <param name="_respondentsIDQuery"></param>
        /// <param name="_timeZone"></param>
        /// <returns></returns>
        public static DataTable GetRespondentLocalisationHistory(int _projectID, string _respondentsIDQuery, int _timeZone)
        {
            VxDbClient dbClient = CreateProjectDbClient(_projectID);

            string query = "";
            query += "select H.ID, H.Text, H.SyncroProcessLog, ";
            // History times are stored in UTC and returned converted to the user's time zone under
            // the same column name.
            query += InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("HistoryDateTime", "HistoryDateTime", true, _timeZone) + ", ";
            query += "CurrentAgent = ";
            query += "case  ";
            // CurrentAgent is the agent's first and last name; when both are empty the
            // concatenation is a single space, and the object's Name from tblObjects_View is used
            // instead.
            query += "when (select FirstName + ' ' + LastName from tblAgents_View Av where Av.k_id = H.CreatedBy) = ' ' then (select O.Name from tblObjects_View O where O.k_id = H.CreatedBy) ";
            query += "else (select FirstName + ' ' + LastName from tblAgents_View Av where Av.k_id = H.CreatedBy) ";
            query += "end ";
            query += "from CAPIRespondentsLocalisationHistory H ";
            // _respondentsIDQuery is placed verbatim inside IN (...), so it may be a literal list
            // or a subselect, and it must be valid SQL on its own.
            query += "where H.ResRespondent in (" + _respondentsIDQuery + ") ";
            // Highest history ID first.
            query += "order by H.ID desc";

            DataTable dt = dbClient.ExecuteQuery(query).Tables[0];
            return dt;
        }

        /// <summary>
        /// Get INT Result Action
        /// </summary>
        /// <param name="_projectID"></param>
        /// <returns></returns>
        public static DataTable GetINTResultAction(int _projectID)
        {
            // This client only reads the action table; the interruption codes come from
            // QuestionnaireManager.
            VxDbClient dbClient = CreateProjectDbClient(_projectID);

            DataTable dtInt = QuestionnaireManager.GetProjectInterruptionCodes(_projectID);

            DataSet dsResultAction = new DataSet();

            DataTable dtResultAction;

            string query = "";

            query += "select * from CAPIResultCodeActions ";
            dtResultAction = dbClient.ExecuteQuery(query).Tables[0];

            // ActionID is added to the interruption code table, which is what gets returned; codes
            // with no saved action keep DBNull there.
            DataColumn dcAction = new DataColumn("ActionID", Type.GetType("System.Int32"));
            dtInt.Columns.Add(dcAction);

            foreach (DataRow drInt in dtInt.Rows)
            {
                // Each code is looked up by INTCode, and only the first match is used.
                DataRow[] drActionFind = dtResultAction.Select("INTCode = '" + drInt["Code"].ToString() + "'");
                if (drActionFind.Length != 0)
                {
                    drInt["ActionID"] = drActionFind[0]["ActionID"];
                }
            }
            return dtInt;
        }

        /// <summary>
        /// Get Respondents Localisation
        /// </summary>
        /// <param name="_projectID"></param>
        /// <param name="_respondentsIDQuery"></param>
        /// <param name="_timeZone"></param>
        /// <param name="_resourceManager"></param>
        /// <param name="_language"></param>
        /// <returns></returns>
        public static DataSet GetRespondentsLocalisation(int _projectID,
                                                            string _respondentsIDQuery,
                                                            int _timeZone,
                                                            ResourceManager _resourceManager,
                                                            string _language)
        {
            DataSet dsRespondentsLocalisation = new DataSet();

            VxDbClient dbClient = CreateProjectDbClient(_projectID);

            string query = "";
            // Selector is a constant 0 column on every row.
            query += "select Selector = 0, R.ResRespondent, ";
            // Style 121 gives yyyy-mm-dd hh:mi:ss.mmm and varchar(10) keeps the date part; style
            // 114 gives hh:mi:ss:mmm, and varchar(10) then left 5 keeps hh:mi, e.g. 09:45.
            query += "convert(varchar(10), " + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("R.ResCallbackDate", true, _timeZone) + ", 121) as CallBackDate, ";
            query += "left(convert(varchar(10), " + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("R.ResCallbackDate", true, _timeZone) + ", 114), 5) as CallBackTime, ";
            // ResIntervCall is converted with dbo.ConvertToFloat to match an agent k_id; no match
            // gives agent ID 0 and the name 'n/a'.
            query += "CurrentAgentID = isnull((select Ov.k_Id from tblAgents_View Av, tblObjects_view Ov where Av.k_id = Ov.k_id and Ov.k_id = dbo.ConvertToFloat(R.ResIntervCall)), 0), ";
            query += "CurrentAgent = isnull((select FirstName + ' ' + LastName from tblAgents_View Av, tblObjects_view Ov where Av.k_id = Ov.k_id and Ov.k_id = dbo.ConvertToFloat(R.ResIntervCall)), 'n/a'), ";
            query += "CurrentMachineName =  ";
            query += "case              ";
            // A null or '0' machine name shows the translated server label; other names are cut to
            // 10 characters.
            query += "when isnull(RL.MachineName, '0') = '0' then '" + _resourceManager.GetStringTranslated("##Global_Server##", _language).Replace("'", "''") + "' ";
            query += "else convert(varchar(10), RL.MachineName) ";
            query += "end, ";
            query += InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("RL.TransfertDateTime", "TransfertDateTime", true, _timeZone) + ", ";
            query += "NextActionAgentID = isnull(RL.NextActionAgentID, 0), ";
            // NextActionValue defaults to 2 when there is no localisation row, which matches the
            // label chosen below for a null NextAction.
            query += "NextActionValue = isnull(RL.NextAction, 2), ";
            query += "NextAction =  ";
            query += "case ";
            query += "when isnull(RL.NextAction, -1) = -1 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_ApplyINT##", _language).Replace("'", "''") + "' ";
            query += "when RL.NextAction = 0 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_NextActionNotSet##", _language).Replace("'", "''") + "' ";
            // Actions 1 and 3 append the name of the agent in NextActionAgentID; if no such agent
            // exists, SQL Server's default null concatenation makes the whole label NULL.
            query += "when RL.NextAction = 1 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_SendToAgent##", _language).Replace("'", "''") + "' + ' ' + (select FirstName + ' ' + LastName from tblAgents_View where k_id = NextactionAgentID) ";
            query += "when RL.NextAction = 2 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_ApplyINT##", _language).Replace("'", "''") + "' ";
            query += "when RL.NextAction = 3 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_DiscardAndSend##", _language).Replace("'", "''") + "' + ' ' + (select FirstName + ' ' + LastName from tblAgents_View where k_id = NextactionAgentID) ";
            query += "when RL.NextAction = 4 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_Discard##", _language).Replace("'", "''") + "' ";
            query += "else convert(varchar(10), RL.NextAction) ";
            query += "end, ";
            // Status defaults to 1, and a null status is labelled ready to send, so respondents
            // without a row appear ready to send; codes 0 to 7 have labels, and any other value
            // shows as its number.
            query += "Status = isnull(RL.Status, 1), ";
            query += "StatusText =  ";
            query += "case ";
            query += "when isnull(RL.Status, -1) = -1 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_ReadyToSend##", _language).Replace("'", "''") + "' ";
            query += "when RL.Status = 0 then '" + _resourceManager.GetStringTranslated("##CAPIResultCodeAction_KeepOnServer##", _language).Replace("'", "''") + "' ";
            query += "when RL.Status = 1 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_ReadyToSend##", _language).Replace("'", "''") + "' ";
            query += "when RL.Status = 2 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_OnLaptop##", _language).Replace("'", "''") + "' ";
            query += "when RL.Status = 3 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_Completed##", _language).Replace("'", "''") + "' ";
            query += "when RL.Status = 4 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_NeedNewAppointment##", _language).Replace("'", "''") + "' ";
            query += "when RL.Status = 5 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_CancelledBySupervisor##", _language).Replace("'", "''") + "' ";
            query += "when RL.Status = 6 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_CancelledByAgent##", _language).Replace("'", "''") + "' ";
            query += "when RL.Status = 7 then '" + _resourceManager.GetStringTranslated("##CAPILocalisation_NeedSupervicorCheck##", _language).Replace("'", "''") + "' ";
            query += "else convert(varchar(10), RL.Status) ";
            query += "end ";
            // The left outer join keeps respondents that have no CAPIRespondentsLocalisation row;
            // the isnull defaults above fill their columns.
            query += "from Respondent R left outer join CAPIRespondentsLocalisation RL on R.ResRespondent = RL.ResRespondent ";
            query += "where R.ResRespondent in (" + _respondentsIDQuery + ")";
            query += "order by R.ResRespondent ";

            // The result is a single table, one row per matched respondent, ordered by respondent
            // ID.
            dsRespondentsLocalisation = dbClient.ExecuteQuery(query);
            return dsRespondentsLocalisation;
        }
        #endregion

    }
    #endregion
}
