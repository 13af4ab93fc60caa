/*
 * Reads and writes rows of the QuotasAgent table, which holds a Quota, Done and Sent count for
 * each stratum and agent. Two styles sit side by side. In the first, GetListInfos reads rows into
 * a QuotasAgentObjects list, and the transactional Insert, Update and Delete each run one
 * parameterised statement inside the caller's IDbTransaction. In the second, GetDSQuotasPerAgent
 * or UpdateDSQuotasPerAgent fill a DataSet, and the instance methods UpdateDSQuotas,
 * InsertDSQuotas and DeleteDSQuotas push its rows back through a SqlDataAdapter. Every command
 * comes from ProviderFactory.Instance, and every write statement finds its row by the pair Stratum
 * and AgentId.
 */
namespace Torrira.Common.Data
{
    using System;
    using System.Data;
    using Torrira.Common.DataLayer;
    using Torrira.Service;
    using System.Data.SqlClient;

    /// <summary>
    /// This class contains methods that are used to manipulate
    /// the QuotasAgent table at database level.
    /// </summary>
    [Serializable]
	public class QuotasAgentDB
	{
        public QuotasAgentDB()
        {
        }
        /// <summary>
        /// Turns each row the command returns into a QuotasAgentObject and appends it to list; this
        /// method does not clear list first. Columns are found by name, so the SELECT's column
        /// order does not matter, but each must be a non-null integer because GetInt32 is used. The
        /// reader is closed in the finally block even when a read throws.
        /// </summary>
        private static void GetListInfos(QuotasAgentObjects list, IDbCommand command)
        {
            IDataReader reader = ProviderFactory.Instance.GetReader(command);
            try
            {
                QuotasAgentObject itemDevice;
                DataPrimaryKey key;

                int order_Stratum = reader.GetOrdinal("Stratum");
                int order_AgentId = reader.GetOrdinal("AgentId");
                int order_qaQuota = reader.GetOrdinal("Quota");
                int order_qaDone = reader.GetOrdinal("Done");
                int order_qaSent = reader.GetOrdinal("Sent");

                while (reader.Read())
                {
                    itemDevice = new QuotasAgentObject();
                    // The primary key holds only Stratum; AgentId is kept in qaAgentId but is not
                    // part of the key.
                    key = new DataPrimaryKey();
                    key.Fields.Add("Stratum", reader.GetInt32(order_Stratum));
                    itemDevice.qaStratum = reader.GetInt32(order_Stratum);
                    itemDevice.PrimaryKey = key;
                    itemDevice.qaAgentId = reader.GetInt32(order_AgentId);
                    itemDevice.qaQuota = reader.GetInt32(order_qaQuota);
                    itemDevice.qaDone = reader.GetInt32(order_qaDone);
                    itemDevice.qaSent = reader.GetInt32(order_qaSent);
                    list.Add(itemDevice);
                }
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Get all quotas units per panelist
        /// </summary>
        public static void GetQuotasPerAgent(IDbConnection connection, QuotasAgentObjects list, Int32 agentid)
        {
            // Loads every stratum row of one agent into list. This method neither opens nor closes
            // connection, leaving that to the caller and to GetReader.
            IProviderFactory factory = ProviderFactory.Instance;

            string sqlstatement = "SELECT  Stratum, AgentId, Sent, Done, Quota FROM QuotasAgent AS QA WHERE QA.AgentId = @AgentId";
            IDbCommand command = factory.GetSqlCommand(connection, sqlstatement);
            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));
            GetListInfos(list, command);
        }
        /// <summary>
        /// Get all Distributed quotas per panelist
        /// </summary>
        public static DataSet GetDSQuotasPerAgent(IDbConnection connection, UInt32 agentid)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            string sqlstatement = "SELECT  Stratum, AgentId, Sent, Done, Quota FROM QuotasAgent AS QA WHERE QA.AgentId = @AgentId";
            IDbCommand command = factory.GetSqlCommand(connection, sqlstatement);
            // agentid is a UInt32 but is sent as DbType.Int32, so values above Int32.MaxValue
            // cannot be represented by that type.
            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));
            // The adapter needs a SqlCommand, so the cast throws InvalidCastException if the
            // factory returns another provider's command. Fill opens the connection if it is
            // closed, closes it again afterwards, and puts the rows in a table named Table.
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)command);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return (ds);
        }
        /// <summary>
        /// Update Distributed quotas per interviewer
        /// </summary>
        public static DataSet UpdateDSQuotasPerAgent(IDbConnection connection, int agentid)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            // Runs the same SELECT as GetDSQuotasPerAgent but takes a signed agentid; its DataSet
            // has the columns the three DataSet writers below bind to.
            string sqlstatement = "SELECT  Stratum, AgentId, Sent, Done, Quota FROM QuotasAgent AS QA WHERE QA.AgentId = @AgentId";
            IDbCommand command = factory.GetSqlCommand(connection, sqlstatement);
            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)command);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return (ds);
        }
        /// <summary>
        /// Writes back the modified rows of the DataSet's table named Table, the name Fill gives by
        /// default. AgentId is fixed to agentid for every row. Stratum, Sent, Done and Quota come
        /// from GetParameterSource and carry no value here, so their values must come from each
        /// row. Only an UpdateCommand is set, so the table may hold modified and unchanged rows,
        /// but any added or deleted row finds no command and makes Update throw.
        /// </summary>
        public void UpdateDSQuotas(IDbConnection connection, DataSet DsContainer, UInt32 agentid)
        {
            string sqlstatement = "UPDATE QuotasAgent SET Sent = @Sent, Done = @Done, Quota = @Quota WHERE (Stratum = @Stratum AND AgentId = @AgentId)";
            IProviderFactory factory = ProviderFactory.Instance;
            IDbCommand command = factory.GetSqlCommand(connection, sqlstatement);
            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));
            command.Parameters.Add(factory.GetParameterSource("Stratum", DbType.Int32));
            command.Parameters.Add(factory.GetParameterSource("Sent", DbType.Int32));
            command.Parameters.Add(factory.GetParameterSource("Done", DbType.Int32));
            command.Parameters.Add(factory.GetParameterSource("Quota", DbType.Int32));
            // No connection is given to the adapter itself; it runs each statement on the
            // command's connection and opens that connection if it is closed.
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
            da.UpdateCommand = (System.Data.SqlClient.SqlCommand)command;
            da.Update(DsContainer);
        }
        /// <summary>
        /// Inserts the DataSet's added rows with the same parameter layout as UpdateDSQuotas, so
        /// AgentId is agentid for every row. With only an InsertCommand set, the table may hold
        /// added and unchanged rows but none that are modified or deleted.
        /// </summary>
        public void InsertDSQuotas(IDbConnection connection, DataSet DsContainer, UInt32 agentid)
        {
            string sqlstatement = "INSERT INTO QuotasAgent (Stratum, AgentId, Sent, Done, Quota) VALUES (@Stratum, @AgentId, @Sent, @Done, @Quota)";
            IProviderFactory factory = ProviderFactory.Instance;
            IDbCommand command = factory.GetSqlCommand(connection, sqlstatement);

            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));
            command.Parameters.Add(factory.GetParameterSource("Stratum", DbType.Int32));
            command.Parameters.Add(factory.GetParameterSource("Sent", DbType.Int32));
            command.Parameters.Add(factory.GetParameterSource("Done", DbType.Int32));
            command.Parameters.Add(factory.GetParameterSource("Quota", DbType.Int32));
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
            da.InsertCommand = (System.Data.SqlClient.SqlCommand)command;
            da.Update(DsContainer);
        }
        /// <summary>
        /// Deletes the rows marked deleted in the DataSet, matching each on its Stratum and on the
        /// fixed agentid. Only a DeleteCommand is set, so an added or modified row in the table
        /// would find no command.
        /// </summary>
        public void DeleteDSQuotas(IDbConnection connection, DataSet DsContainer, uint agentid)
        {
            string sqlstatement = "DELETE FROM QuotasAgent WHERE (Stratum = @Stratum AND AgentId = @AgentId)";
            IProviderFactory factory = ProviderFactory.Instance;
            IDbCommand command = factory.GetSqlCommand(connection, sqlstatement);


            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));
            command.Parameters.Add(factory.GetParameterSource("Stratum", DbType.Int32));
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
            da.DeleteCommand = (System.Data.SqlClient.SqlCommand)command;
            da.Update(DsContainer);
        }


        /// <summary>
        /// Runs sqlquery as given, with no parameters, between its own Open and Close calls. The
        /// connection must be closed on entry, because opening a connection that is already open
        /// throws.
        /// </summary>
        public static void ExecuteQuery(IDbConnection connection, string sqlquery)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            IDbCommand command = factory.GetSqlCommand(connection, sqlquery);
            connection.Open();
            command.ExecuteNonQuery();
            connection.Close();
        }



        /// <summary>
        /// Removes the agent's row for the stratum, inside the caller's transaction, which the
        /// caller must commit or roll back.
        /// </summary>
        public static void Delete(IDbTransaction transaction, int stratum, int agentid)
        {
            // The count that ExecuteNonQuery returns is discarded, so the caller cannot tell
            // whether a row with that pair existed.
            string sqlstatement = "DELETE FROM QuotasAgent WHERE (Stratum = @Stratum AND AgentId = @AgentId)";
            IProviderFactory factory = ProviderFactory.Instance;
            IDbCommand command = factory.GetSqlCommand(transaction.Connection, sqlstatement);
            // The command runs on the transaction's connection and is enlisted in the transaction,
            // because SqlClient refuses to execute a command on a connection with a pending local
            // transaction unless Transaction is set.
            command.Transaction = transaction;
            command.Parameters.Add(factory.GetParameterValue("Stratum", DbType.Int32, stratum));
            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));
            factory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Inserts one agent's quota row for its stratum.
        /// </summary>
        public static void Insert(IDbTransaction transaction, QuotasAgentObject qao)
        {
            // All five values come from qao. Parameters are added in a different order from the
            // VALUES list, but they are matched by name, so the order of the Add calls does not
            // matter.
            string sqlstatement = "INSERT INTO QuotasAgent (Stratum, AgentId, Sent, Done, Quota) VALUES (@Stratum, @AgentId, @Sent, @Done, @Quota)";
            IProviderFactory factory = ProviderFactory.Instance;
            IDbCommand command = factory.GetSqlCommand(transaction.Connection, sqlstatement);
            command.Transaction = transaction;
            command.Parameters.Add(factory.GetParameterValue("Stratum", DbType.Int32, qao.qaStratum));
            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, qao.qaAgentId));
            command.Parameters.Add(factory.GetParameterValue("Quota", DbType.Int32, qao.qaQuota));
            command.Parameters.Add(factory.GetParameterValue("Done", DbType.Int32, qao.qaDone));
            command.Parameters.Add(factory.GetParameterValue("Sent", DbType.Int32, qao.qaSent));
            factory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Finds the row by qao's qaStratum and qaAgentId, not by its PrimaryKey, and overwrites
        /// Sent, Done and Quota; the two key columns themselves are never changed. If no row has
        /// that pair, the statement changes nothing.
        /// </summary>
        public static void Update(IDbTransaction transaction, QuotasAgentObject qao)
        {
            string sqlstatement = "UPDATE QuotasAgent SET Sent = @Sent, Done = @Done, Quota = @Quota WHERE (Stratum = @Stratum AND AgentId = @AgentId)";
            IProviderFactory factory = ProviderFactory.Instance;
            IDbCommand command = factory.GetSqlCommand(transaction.Connection, sqlstatement);
            command.Transaction = transaction;
            command.Parameters.Add(factory.GetParameterValue("Stratum", DbType.Int32, qao.qaStratum));
            command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, qao.qaAgentId));
            command.Parameters.Add(factory.GetParameterValue("Quota", DbType.Int32, qao.qaQuota));
            command.Parameters.Add(factory.GetParameterValue("Done", DbType.Int32, qao.qaDone));
            command.Parameters.Add(factory.GetParameterValue("Sent", DbType.Int32, qao.qaSent));
            factory.ExecuteNonQuery(command);
        }
    }
}
