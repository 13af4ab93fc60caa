/*
 * Holds one agent's quota counters for a stratum as five integers and leaves saving to
 * QuotasAgentDB. Delete identifies the row by qaStratum and qaAgentId, while Insert and Update
 * pass the whole object. This class never sets PrimaryKey.
 */
using System;
using Torrira.Service;
using System.Data;
using System.Data.SqlClient;

namespace Torrira.Common.Data
{

    [Serializable()]
    public class QuotasAgentObject : Torrira.Common.DataLayer.DataObject
    {

        #region Instance Variables

        /// <summary>
        /// These fields are protected, so derived classes can assign them directly and skip the
        /// setters and their MarkUpdated calls.
        /// </summary>
        protected int qastratum;
        protected int qaagentid;
        protected int qaquota;
        protected int qadone;
        protected int qasent;


        #endregion
        #region Constructors

        public QuotasAgentObject()
        {
        }

        #endregion

        #region Object Method Implementation

        public override void Delete(IDbTransaction transaction)
        {
            // The stratum and agent id together select the row, so both must still hold the stored
            // values when this runs.
            QuotasAgentDB.Delete(transaction, this.qaStratum, this.qaAgentId);
        }

        public override void Insert(IDbTransaction transaction)
        {
            QuotasAgentDB.Insert(transaction, this);
        }

        public override void Update(IDbTransaction transaction)
        {
            QuotasAgentDB.Update(transaction, this);
        }

        #endregion
        #region Object Properties


        public int qaStratum
        {
            get { return this.qastratum; }
            set { this.MarkUpdated(); this.qastratum = value; }
        }

        public int qaAgentId
        {
            get { return this.qaagentid; }
            set { this.MarkUpdated(); this.qaagentid = value; }
        }

        public int qaQuota
        {
            get { return this.qaquota; }
            set { this.MarkUpdated(); this.qaquota = value; }
        }

        public int qaDone
        {
            get { return this.qadone; }
            set { this.MarkUpdated(); this.qadone = value; }
        }

        public int qaSent
        {
            get { return this.qasent; }
            set { this.MarkUpdated(); this.qasent = value; }
        }


        #endregion
    }
}
