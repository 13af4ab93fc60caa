/*
 * A collection of QuotasAgentObject whose loaders take the connection from the caller and pass the
 * work to QuotasAgentDB, either filling this instance or returning a DataSet.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace Torrira.Common.Data
{

    [Serializable()]
    public class QuotasAgentObjects : Torrira.Common.DataLayer.DataCollection
    {

        #region Constructors

        public QuotasAgentObjects()
        {
            this.ObjectType = typeof(QuotasAgentObject);
        }

        #endregion

        #region Functions

        public void GetAll(IDbConnection connection, int stratum)
        {

        }

        /// <summary>
        /// QuotasAgentDB is given this collection, so the rows land here whatever is passed as
        /// list.
        /// </summary>
        public void GetQuotasPerAgent(IDbConnection connection, QuotasAgentObjects list, int agentid)
        {
            QuotasAgentDB.GetQuotasPerAgent(connection, this, agentid);
        }

        public DataSet GetDSQuotasPerAgent(IDbConnection connection, uint agentid)
        {
            return QuotasAgentDB.GetDSQuotasPerAgent(connection, agentid);
        }

        #endregion
    }
}
