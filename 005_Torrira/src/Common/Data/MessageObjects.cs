/*
 * A collection of MessageObject items with loaders for the MessagesInfo table. The list methods
 * pass their query to a MessageDB loader that opens and closes the connection, while the DataSet
 * methods only forward to MessageDB and return its result.
 */
using System;
using System.Data;
using Torrira.Service;

namespace Torrira.Common.Data
{
    [Serializable]
    public class MessageObjects : Torrira.Common.DataLayer.DataCollection
    {
        public MessageObjects()
        {
            ObjectType = typeof(MessageObject);
        }
        /// <summary>
        /// Loads every message, whatever its State, from the given connection, which must be closed
        /// on entry.
        /// </summary>
        public void GetAll(IDbConnection connection)
        {
            string sqlquery = "SELECT Id, AgentId, MessageStr, IncomingDate, Destination, State FROM MessagesInfo";
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(connection, sqlquery);
            MessageDB.GetListInfos(this, command);
        }

        /// <summary>
        /// Uses the system database and fills only MessageStr and IncomingDate of each item; their
        /// Id, AgentId and State stay at defaults.
        /// </summary>
        public void GetCurrentMessages()
        {
            string sqlquery = "SELECT IncomingDate, MessageStr FROM MessagesInfo";
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(), sqlquery);
            MessageDB.GetMessagesInfos(this, command);
        }

        /// <summary>
        /// Unlike GetDSMessagePerAgent, this query has no State filter, so it also returns the
        /// agent's messages with State 1.
        /// </summary>
        public void GetMessagePerAgent(IDbConnection connection, uint agentid)
        {
            string sqlquery = "SELECT Id, AgentId, MessageStr, IncomingDate, Destination, State FROM MessagesInfo WHERE (AgentId = @AgentId)";
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(connection, sqlquery);
            command.Parameters.Add(providerFactory.GetParameterValue("AgentId", DbType.Int32, agentid));

            MessageDB.GetListInfos(this, command);
        }

        public System.Data.DataSet GetDSMessagePerAgent(IDbConnection connection, uint agentid)
        {
            return MessageDB.GetDSMessagePerAgent(connection, agentid);
        }

        public System.Data.DataSet GetAllDSMessagePerAgent(IDbConnection connection)
        {
            return MessageDB.GetAllDSMessagePerAgent(connection);
        }
    }
}
