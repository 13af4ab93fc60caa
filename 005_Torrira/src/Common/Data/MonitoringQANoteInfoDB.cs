/*
 * Runs the SQL for MonitoringSessionsQANotes, which holds one note per MsgID. Writes use the
 * connection of the caller's transaction. GetAll and GetByMsgID read through the system database
 * connection instead of a per-project one, and both pass their command to GetListInfos, which
 * builds a MonitoringQANoteInfo for each row in MsgID order.
 */
using System;
using Torrira.Service;
using System.Data;
using System.Data.SqlClient;

namespace Torrira.Common.Data
{
    [Serializable()]
    public class MonitoringQANoteInfoDB
    {
        public MonitoringQANoteInfoDB()
        {
        }

        public static DataLayer.DataPrimaryKey Insert(IDbTransaction transaction, int msgID, string noteText)
        {
            IProviderFactory pf = ProviderFactory.Instance;



            // The VALUES list is matched by position, so the table's columns must be MsgID and
            // then NoteText.
            string cmdText = "INSERT INTO MonitoringSessionsQANotes VALUES ";
            // The placeholder here is @MsgD and the parameter added below is named MsgD. These two
            // names must stay identical for the value to bind, whereas the other methods use
            // MsgID.
            cmdText += "(@MsgD, ";
            cmdText += "@NoteText)";

            IDbCommand cmd = pf.GetSqlCommand(transaction.Connection, cmdText);
            cmd.Transaction = transaction;
            cmd.Parameters.Add(pf.GetParameterValue("MsgD", DbType.Int32, msgID));
            cmd.Parameters.Add(pf.GetParameterValue("NoteText", DbType.AnsiString, noteText));
            pf.ExecuteNonQuery(cmd);
            // The key field is named MsgID, which is the name Update and Delete read, regardless
            // of the parameter name used above.
            return new DataLayer.DataPrimaryKey() { Fields = { { "MsgID", msgID } } };
        }

        /// <summary>
        /// Replaces the NoteText of the row whose MsgID is read from primaryKey.
        /// </summary>
        public static DateTime Update(IDbTransaction transaction, DataLayer.DataPrimaryKey primaryKey, int msgID, string noteText)
        {
            IProviderFactory pf = ProviderFactory.Instance;

            string cmdText = "UPDATE MonitoringSessionsQANotes ";
            cmdText += "SET NoteText = @NoteText ";
            cmdText += "WHERE MsgID = @MsgID";

            IDbCommand cmd = pf.GetSqlCommand(transaction.Connection, cmdText);
            cmd.Transaction = transaction;
            cmd.Parameters.Add(pf.GetParameterValue("MsgID", DbType.Int32, primaryKey.Fields["MsgID"]));
            // NoteText is bound here as DbType.String, a Unicode type, while Insert binds it as
            // AnsiString.
            cmd.Parameters.Add(pf.GetParameterValue("NoteText", DbType.String, noteText));
            IDataReader reader = pf.GetReader(cmd);

            // Returned unchanged, as midnight on 1 January of year 1, if the reader yields no row;
            // otherwise the method returns the date in column 1 of the last row read.
            System.DateTime modified = new DateTime(1, 1, 1, 0, 0, 0, 0);

            while (reader.Read())
            {
                reader.GetInt32(0);
                modified = reader.GetDateTime(1);
            }
            reader.Close();
            return modified;
        }

        /// <summary>
        /// Removes the row with the key's MsgID and returns the count that pf.ExecuteNonQuery
        /// reports.
        /// </summary>
        public static int Delete(IDbTransaction transaction, DataLayer.DataPrimaryKey primaryKey)
        {
            IProviderFactory pf = ProviderFactory.Instance;

            string cmdText = "DELETE FROM MonitoringSessionsQANotes WHERE MsgID = @MsgID";
            IDbCommand cmd = pf.GetSqlCommand(transaction.Connection, cmdText);
            cmd.Transaction = transaction;
            cmd.Parameters.Add(pf.GetParameterValue("MsgID", DbType.Int32, primaryKey.Fields["MsgID"]));
            return pf.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Opens the command's connection itself and closes the reader and the connection in the
        /// finally block, so the command passed in must have a connection that is not yet open and
        /// no transaction.
        /// </summary>
        private static void GetListInfos(MonitoringQANoteInfos list, IDbCommand command)
        {
            command.Connection.Open();
            IDataReader reader = ProviderFactory.Instance.GetReader(command);
            try
            {
                MonitoringQANoteInfo monitoringQANoteInfo;
                DataLayer.DataPrimaryKey primaryKey;
                int MsgIDIndex = reader.GetOrdinal("MsgID");
                int NoteTextIndex = reader.GetOrdinal("NoteText");

                while (reader.Read())
                {
                    monitoringQANoteInfo = new MonitoringQANoteInfo();
                    primaryKey = new DataLayer.DataPrimaryKey();
                    primaryKey.Fields.Add("MsgID", reader.GetInt32(MsgIDIndex));
                    monitoringQANoteInfo.PrimaryKey = primaryKey;
                    monitoringQANoteInfo.MsgID = reader.GetInt32(MsgIDIndex);
                    // GetString throws on a NULL NoteText, which stops the load while the rows
                    // already read stay in the list.
                    monitoringQANoteInfo.NoteText = reader.GetString(NoteTextIndex);
                    monitoringQANoteInfo.MarkUnchanged();
                    list.Add(monitoringQANoteInfo);
                }
            }
            finally
            {
                reader.Close();
                command.Connection.Close();
            }
        }

        /// <summary>
        /// Loads every note with no filter and appends the rows to list without replacing what it
        /// already holds.
        /// </summary>
        public static void GetAll(MonitoringQANoteInfos list)
        {
            IProviderFactory pf = ProviderFactory.Instance;

            string cmdText = "SELECT ";
            cmdText += "MsgID, ";
            cmdText += "NoteText ";
            cmdText += "FROM MonitoringSessionsQANotes ";
            cmdText += "ORDER BY MsgID";

            IDbCommand cmd = pf.GetSqlCommand(pf.GetSystemDBConnection(), cmdText);
            GetListInfos(list, cmd);
        }

        public static void GetByMsgID(MonitoringQANoteInfos list, int msgID)
        {
            IProviderFactory pf = ProviderFactory.Instance;

            string cmdText = "SELECT ";
            cmdText += "MsgID, ";
            cmdText += "NoteText ";
            cmdText += "FROM MonitoringSessionsQANotes ";
            cmdText += "WHERE MsgID = @MsgID ";
            cmdText += "ORDER BY MsgID";

            IDbCommand cmd = pf.GetSqlCommand(pf.GetSystemDBConnection(), cmdText);
            cmd.Parameters.Add(pf.GetParameterValue("MsgID", DbType.Int32, msgID));
            GetListInfos(list, cmd);
        }
    }
}
