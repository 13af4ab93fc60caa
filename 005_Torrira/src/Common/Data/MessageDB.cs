/*
 * Reads and writes rows of the MessagesInfo table, each a message tied to an agent ID with a date,
 * a destination flag and a state. Two loaders turn rows into MessageObject items, and two methods
 * fill a DataSet with messages whose State is not 1. UpdateDSMessages writes an edited DataSet
 * back through a SqlDataAdapter. Insert, Update and Delete work inside the caller's transaction,
 * while the loaders, UpdateDSMessages and ExecuteQuery open the given connection themselves, so it
 * must arrive closed.
 */
using System;
using Torrira.Service;
using System.Data;
using System.Data.SqlClient;

namespace Torrira.Common.Data
{
    [Serializable]
    public class MessageDB
    {
        public MessageDB()
        { }

        /// <summary>
        /// Maps all six columns and keys each object by "Id". AgentId is read as an int and cast to
        /// uint, so a stored -1 becomes 4294967295. No MarkUnchanged follows the assignments, so
        /// each object keeps the state its setters left.
        /// </summary>
        public static void GetListInfos(MessageObjects list, IDbCommand command)
        {
            command.Connection.Open();
            IDataReader reader = ProviderFactory.Instance.GetReader(command);

            try
            {
                MessageObject info;
                Torrira.Common.DataLayer.DataPrimaryKey primaryKey;

                int IdOrdinal = reader.GetOrdinal("Id");
                int AgentIdOrdinal = reader.GetOrdinal("AgentId");
                int MessageStrOrdinal = reader.GetOrdinal("MessageStr");
                int IncomingDateOrdinal = reader.GetOrdinal("IncomingDate");
                int DestinationOrdinal = reader.GetOrdinal("Destination");
                int StateOrdinal = reader.GetOrdinal("State");

                while (reader.Read())
                {
                    info = new MessageObject();
                    primaryKey = new Torrira.Common.DataLayer.DataPrimaryKey();
                    primaryKey.Fields.Add("Id", reader.GetInt32(IdOrdinal));
                    info.PrimaryKey = primaryKey;
                    info.Id = reader.GetInt32(IdOrdinal);
                    info.AgentId = (uint)reader.GetInt32(AgentIdOrdinal);
                    info.MessageStr = reader.GetString(MessageStrOrdinal);
                    info.IncomingDate = reader.GetDateTime(IncomingDateOrdinal);
                    info.Destination = reader.GetBoolean(DestinationOrdinal);
                    info.State = reader.GetInt32(StateOrdinal);
                    list.Add(info);
                }
            }
            finally
            {
                reader.Close();
                command.Connection.Close();
            }
        }

        /// <summary>
        /// Reads only MessageStr and IncomingDate, so the query may select just those two columns.
        /// Every other field stays at its default, and no primary key is set.
        /// </summary>
        public static void GetMessagesInfos(MessageObjects list, IDbCommand command)
        {
            command.Connection.Open();
            IDataReader reader = ProviderFactory.Instance.GetReader(command);

            try
            {
                MessageObject info;
                int MessageStrOrdinal = reader.GetOrdinal("MessageStr");
                int IncomingDateOrdinal = reader.GetOrdinal("IncomingDate");

                while (reader.Read())
                {
                    info = new MessageObject();
                    info.MessageStr = reader.GetString(MessageStrOrdinal);
                    info.IncomingDate = reader.GetDateTime(IncomingDateOrdinal);

                    list.Add(info);
                }
            }
            finally
            {
                reader.Close();
                command.Connection.Close();
            }
        }

        /// <summary>
        /// Fills a new DataSet with every message whose State is not 1. A row with a NULL State is
        /// also left out, since NULL &lt;&gt; 1 is not true in SQL. The command is cast to
        /// SqlCommand, so the provider must supply SQL Server commands or the cast throws. Fill
        /// opens and closes the connection itself if it is closed.
        /// </summary>
        public static DataSet GetAllDSMessagePerAgent(IDbConnection connection)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(connection, "SELECT Id, AgentId, MessageStr, IncomingDate, Destination, State FROM MessagesInfo AS MI WHERE (MI.State <> 1)");

            SqlDataAdapter da = new SqlDataAdapter((SqlCommand)command);

            DataSet Ds = new DataSet();

            da.Fill(Ds);

            return Ds;
        }

        /// <summary>
        /// Same as GetAllDSMessagePerAgent, limited to one agent; the uint ID is bound as an Int32
        /// parameter.
        /// </summary>
        public static DataSet GetDSMessagePerAgent(IDbConnection connection, uint agentid)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(connection, "SELECT Id, AgentId, MessageStr, IncomingDate, Destination, State FROM MessagesInfo AS MI WHERE (MI.AgentId = @AgentId AND MI.State <> 1)");
            command.Parameters.Add(providerFactory.GetParameterValue("AgentId", DbType.Int32, agentid));

            SqlDataAdapter da = new SqlDataAdapter((SqlCommand)command);

            DataSet Ds = new DataSet();

            da.Fill(Ds);

            return Ds;
        }


        /// <summary>
        /// Writes the changed rows back by Id. Every column except AgentId is bound through
        /// SourceColumn to the matching column of each row, while AgentId is fixed to agentid, so
        /// every updated row gets that agent.
        /// </summary>
        public static void UpdateDSMessages(IDbConnection connection, DataSet DsContainer, uint agentid)
        {
            string sqlquery = "UPDATE MessagesInfo SET AgentId = @AgentId, MessageStr = @MessageStr, IncomingDate = @IncomingDate, Destination = @Destination, State = @State WHERE (Id = @Id)";
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(connection, sqlquery);
            command.Parameters.Add(providerFactory.GetParameterValue("Id", DbType.Int32, DBNull.Value));
            command.Parameters.Add(providerFactory.GetParameterValue("AgentId", DbType.Int32, agentid));
            command.Parameters.Add(providerFactory.GetParameterValue("MessageStr", DbType.String, DBNull.Value));
            command.Parameters.Add(providerFactory.GetParameterValue("IncomingDate", DbType.DateTime, DBNull.Value));
            command.Parameters.Add(providerFactory.GetParameterValue("Destination", DbType.Boolean, DBNull.Value));
            command.Parameters.Add(providerFactory.GetParameterValue("State", DbType.Int32, DBNull.Value));
            ((IDataParameter)command.Parameters[0]).SourceColumn = "Id";
            ((IDataParameter)command.Parameters[2]).SourceColumn = "MessageStr";
            ((IDataParameter)command.Parameters[3]).SourceColumn = "IncomingDate";
            ((IDataParameter)command.Parameters[4]).SourceColumn = "Destination";
            ((IDataParameter)command.Parameters[5]).SourceColumn = "State";

            connection.Open();
            command.ExecuteNonQuery();
            connection.Close();

            SqlDataAdapter da = new SqlDataAdapter();
            da.UpdateCommand = (SqlCommand)command;
            // Update(DataSet) works on the table named "Table", which is the name Fill gives the
            // first table. Only UpdateCommand is set, so the rows must be modified rather than
            // added or deleted; the adapter throws on an added or deleted row.
            da.Update(DsContainer);
        }

        /// <summary>
        /// Runs the SQL text exactly as given, opening the connection first, so the connection must
        /// arrive closed.
        /// </summary>
        public static void ExecuteQuery(IDbConnection connection, string sqlquery)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(connection, sqlquery);
            connection.Open();
            command.ExecuteNonQuery();
            connection.Close();
        }

        public static void Delete(IDbTransaction transaction,int Id)
        {
            string sqlquery = "DELETE FROM MessagesInfo WHERE (Id = @Id)";
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sqlquery);
            command.Transaction = transaction;
            command.Parameters.Add(providerFactory.GetParameterValue("Id", DbType.Int32, Id));
            providerFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Overwrites mo.Id with a new ID from IDGenerator before the insert, so any Id the caller
        /// set is discarded. The ID is drawn on its own system-database connection, not within the
        /// transaction.
        /// </summary>
        public static void Insert(IDbTransaction transaction,MessageObject mo)
        {            
            string sqlquery = "INSERT INTO MessagesInfo (Id, AgentId, MessageStr, IncomingDate, Destination, State) VALUES (@Id, @AgentId, @MessageStr, @IncomingDate, @Destination, @State)";
            IDGenerator idGenerator = new IDGenerator();
            idGenerator.TableName = "MessagesInfo";
            mo.Id = idGenerator.NextID;
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sqlquery);
            command.Transaction = transaction;
            command.Parameters.Add(providerFactory.GetParameterValue("Id", DbType.Int32, mo.Id));
            command.Parameters.Add(providerFactory.GetParameterValue("AgentId", DbType.Int32, mo.AgentId));
            command.Parameters.Add(providerFactory.GetParameterValue("MessageStr", DbType.String, mo.MessageStr));
            command.Parameters.Add(providerFactory.GetParameterValue("IncomingDate", DbType.DateTime, mo.IncomingDate));
            command.Parameters.Add(providerFactory.GetParameterValue("Destination", DbType.Boolean, mo.Destination));
            command.Parameters.Add(providerFactory.GetParameterValue("State", DbType.Int32, mo.State));
            providerFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Rewrites every column of the row whose Id equals mo.Id.
        /// </summary>
        public static void Update(IDbTransaction transaction,MessageObject mo)
        {
            string sqlquery = "UPDATE MessagesInfo SET AgentId = @AgentId, MessageStr = @MessageStr, IncomingDate = @IncomingDate, Destination = @Destination, State = @State WHERE (Id = @Id)";
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection, sqlquery);
            command.Transaction = transaction;
            command.Parameters.Add(providerFactory.GetParameterValue("Id", DbType.Int32, mo.Id));
            command.Parameters.Add(providerFactory.GetParameterValue("AgentId", DbType.Int32, mo.AgentId));
            command.Parameters.Add(providerFactory.GetParameterValue("MessageStr", DbType.String, mo.MessageStr));
            command.Parameters.Add(providerFactory.GetParameterValue("IncomingDate", DbType.DateTime, mo.IncomingDate));
            command.Parameters.Add(providerFactory.GetParameterValue("Destination", DbType.Boolean, mo.Destination));
            command.Parameters.Add(providerFactory.GetParameterValue("State", DbType.Int32, mo.State));
            providerFactory.ExecuteNonQuery(command);
        }
    }
}
