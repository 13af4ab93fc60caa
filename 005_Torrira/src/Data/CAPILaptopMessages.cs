/*
 * Reads and writes laptop messages between agents and a supervisor, using the base class's
 * database client and parameterised SQL for each query. A message is one row in CAPILaptopMessages
 * plus one CAPILaptopMessagesDestination row per recipient, and each kind of row has its own
 * IsDeleted flag. The inbox query checks the recipient's flag, the outbox query checks the
 * sender's flag, and DeleteMessage sets one or the other depending on the mailbox code.
 * InsertNewMessage writes both kinds of row in a single batch and returns the generated message
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using Torrira.Common;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    #region Messages
    /// <summary>
    /// Summary description for CAPILaptopMessages.
    /// </summary>
    [System.Serializable()]
    public class CAPILaptopMessages : BaseBusinessClass
    {
        public CAPILaptopMessages() { }

        /// <summary>
        /// Get Inbox
        /// </summary>
        /// <param name="_agentID"></param>
        /// <returns></returns>
        public static DataSet GetInboxForAgentID(int _agentID)
        {
            DataSet dsMessage = new DataSet();
            VxDbClient dbClient = CreateSystemDbClient();

            string query = "";
            // Sender ID 0 has no agent row, so the left outer join keeps such messages and the
            // CASE labels them 'Supervisor' instead of joining null name columns.
            query += "select CASE FromID WHEN 0 THEN 'Supervisor' ELSE a.FirstName + ' ' + a.LastName END as FromFullName, * ";
            query += "  from CAPILaptopMessages M left outer join tblAgents A on (M.FromID = A.k_id),";
            query += "       CAPILaptopMessagesDestination MD ";
            // This comma join filtered in the where clause acts as an inner join, so a message
            // appears once for each destination row addressed to this agent.
            query += " where M.MessageID = MD.MessageID ";
            query += "   and MD.ToID = @AgentID";
            // Only the recipient's own destination flag is checked, so the message-level IsDeleted
            // flag does not hide anything here.
            query += "   and MD.IsDeleted <> '1'";
            // Lower Priority values come first, and within one priority the newest message comes
            // first.
            query += " order by Priority asc, SendDate desc";

            VxDbParameter[] prmt = new VxDbParameter[1];
            prmt[0] = new VxDbParameter(VxDbType.Number, "@AgentID", _agentID);

            dsMessage = dbClient.ExecuteQuery(query, prmt);
            return dsMessage;
        }

        /// <summary>
        /// Get Outbox
        /// </summary>
        /// <param name="_agentID"></param>
        /// <returns></returns>
        public static DataSet GetOutboxForAgentID(int _agentID)
        {
            DataSet dsMessage;
            VxDbClient dbClient = CreateSystemDbClient();
            string query = "";

            query += "select * ";
            query += "  from CAPILaptopMessages M ";
            query += " where M.FromID = @AgentID";
            // Here the message row's own flag decides visibility, not any recipient's flag.
            query += "   and M.IsDeleted <> '1'";
            query += " order by Priority asc, SendDate desc";

            VxDbParameter[] prmt = new VxDbParameter[1];
            prmt[0] = new VxDbParameter(VxDbType.Number, "@AgentID", _agentID);

            dsMessage = dbClient.ExecuteQuery(query, prmt);

            // The column is added after the query so that each row can hold a display string built
            // from its recipients.
            DataColumn dcToUserListColumn = new DataColumn("ToUsersList", Type.GetType("System.String"));
            dsMessage.Tables[0].Columns.Add(dcToUserListColumn);

            // The inner join with tblAgents drops recipients that have no agent row, such as ID 0,
            // so they never reach the list.
            query = "select MD.ToID, A.FirstName, A.LastName ";
            query += " from CAPILaptopMessagesDestination MD, tblAgents A ";
            query += " where MD.ToId = A.k_Id ";
            query += " and MD.MessageID = @MessageID ";

            // One extra query runs for each outbox message, reusing the same client.
            foreach (DataRow drMessage in dsMessage.Tables[0].Rows)
            {
                VxDbParameter[] prmtTmp = new VxDbParameter[1];
                prmtTmp[0] = new VxDbParameter(VxDbType.Number, "@MessageID", drMessage["MessageID"]);
                DataSet dsTmp = dbClient.ExecuteQuery(query, prmtTmp);
                drMessage["ToUsersList"] = "";
                foreach (DataRow drTmp in dsTmp.Tables[0].Rows)
                {
                    // Each recipient appends "First Last; ", so two recipients give "First1 Last1;
                    // First2 Last2; " with a trailing separator.
                    drMessage["ToUsersList"] += ((string)drTmp["FirstName"]) + " " + ((string)drTmp["LastName"]) + "; ";
                }
                if (drMessage["ToUsersList"] != null)
                {
                    // When no matching agent rows are found the string stays empty and is shown as
                    // Supervisor, which also covers a message inserted with no recipients.
                    if (((string)drMessage["ToUsersList"]).Trim() == "")
                    {
                        drMessage["ToUsersList"] = "Supervisor";
                    }
                }
            }
            return dsMessage;
        }

        /// <summary>
        /// Delete Message
        /// </summary>
        /// <param name="_agentID"></param>
        /// <param name="_messageID"></param>
        /// <param name="_mailBox"></param>
        public static void DeleteMessage(int _agentID, int _messageID, int _mailBox)
        {
            VxDbClient dbClient = CreateSystemDbClient();
            string query = "";

            // Mailbox 0 is the inbox: only this agent's destination row is flagged, so other
            // recipients and the sender's outbox still show the message.
            if (_mailBox == 0)
            {
                query += "update CAPILaptopMessagesDestination set IsDeleted = '1' ";
                query += "where MessageID = @MessageID and ToID = @ToID; ";

                VxDbParameter[] prmt = new VxDbParameter[2];
                prmt[0] = new VxDbParameter(VxDbType.Number, "@MessageID", _messageID);
                prmt[1] = new VxDbParameter(VxDbType.Number, "@ToID", _agentID);

                dbClient.ExecuteQuery(query, prmt);
            }
            else
            {
                // Any other mailbox value flags the message row, which hides it from the sender's
                // outbox, while recipients' inboxes still show it because the inbox query ignores
                // this flag.
                query += "update CAPILaptopMessages set IsDeleted = '1' ";
                query += "where MessageID = @MessageID; ";

                VxDbParameter[] prmt = new VxDbParameter[1];
                prmt[0] = new VxDbParameter(VxDbType.Number, "@MessageID", _messageID);

                dbClient.ExecuteQuery(query, prmt);
            }
        }

        /// <summary>
        /// Insert New Message
        /// </summary>
        /// <param name="_priority"></param>
        /// <param name="_fromID"></param>
        /// <param name="_messageSubject"></param>
        /// <param name="_messageText"></param>
        /// <param name="_toIDList"></param>
        public static int InsertNewMessage(int _priority,
                                            int _fromID,
                                            string _messageSubject,
                                            string _messageText,
                                            Hashtable _toIDList)
        {
            VxDbClient dbClient = CreateSystemDbClient();
            string query = "";

            // This is a positional insert, so the order of the values must match the table's
            // column order.
            query += "insert into CAPILaptopMessages values (@MessageID, @Priority, @FromID, @MessageSubject, @MessageText, @SendDate, '0'); ";

            List<VxDbParameter> toParameters = new List<VxDbParameter>();
            int toIndex = 0;
            // Only the Hashtable keys are used as recipient IDs and its values are ignored; a null
            // table throws here, before anything is written.
            IDictionaryEnumerator enumerator = _toIDList.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Each recipient gets an indexed parameter name, @ToID0, @ToID1 and so on, so all
                // the inserts in the batch can share one parameter array.
                query += "insert into CAPILaptopMessagesDestination values (@MessageID, @ToID" + toIndex.ToString() + ", 0, '0'); ";
                toParameters.Add(new VxDbParameter(VxDbType.Number, "@ToID" + toIndex.ToString(), enumerator.Key));
                toIndex++;
            }

            // The ID is taken before the batch runs and is shared through @MessageID by the
            // message row and every destination row.
            int messageID = GetNewIDFromGenerator("CAPILaptopMessages");

            // The first six slots hold the fixed parameters and the recipients are copied in from
            // index 6: with two recipients the array has 8 slots, with @ToID0 at 6 and @ToID1 at
            // 7.
            VxDbParameter[] prmt = new VxDbParameter[6 + toParameters.Count];
            prmt[0] = new VxDbParameter(VxDbType.Number, "@MessageID", messageID);
            prmt[1] = new VxDbParameter(VxDbType.Number, "@Priority", _priority);
            prmt[2] = new VxDbParameter(VxDbType.Number, "@FromID", _fromID);
            prmt[3] = new VxDbParameter(VxDbType.Text, "@MessageSubject", _messageSubject);
            prmt[4] = new VxDbParameter(VxDbType.Text, "@MessageText", _messageText);
            // SendDate is the local time of the machine running this code.
            prmt[5] = new VxDbParameter(VxDbType.DateTime, "@SendDate", DateTime.Now);
            toParameters.CopyTo(prmt, 6);

            // The message and all its destinations are sent in one call, and an empty Hashtable
            // inserts only the message row.
            dbClient.ExecuteQuery(query, prmt);

            return messageID;
        }
    }
    #endregion
}
