/*
 * Holds one MessagesInfo row in memory and saves it through MessageDB inside the caller's
 * transaction. Every setter flags the object as updated before storing, and the row is identified
 * by Id alone.
 */
using System;
using System.Data;
using Torrira.Common.DataLayer;

namespace Torrira.Common.Data
{
    [Serializable]
    public class MessageObject : DataObject
    {
        private int id;
        /// <summary>
        /// Held as uint; MessageDB binds it as Int32 and reads it back by casting from int.
        /// </summary>
        private uint agentid;
        private string messagestr;
        private DateTime incomingdate;
        private bool destination;
        private int state;

        public MessageObject()
        {
        }

        public override void Insert(IDbTransaction transaction)
        {
            // MessageDB.Insert assigns a new Id through the setter; PrimaryKey is not set by this
            // path.
            MessageDB.Insert(transaction, this);
        }

        public override void Delete(IDbTransaction transaction)
        {
            // Goes by Id rather than PrimaryKey, so Id must hold the stored row's ID.
            MessageDB.Delete(transaction, this.Id);
        }

        public override void Update(IDbTransaction transaction)
        {
            MessageDB.Update(transaction, this);
        }

        public  int Id
        {
            set
            {
                MarkUpdated();
                id = value;
            }
            get { return id; }
        }

        public  uint AgentId
        {
            set
            {
                MarkUpdated();
                agentid = value;
            }
            get { return agentid; }
        }

        public  string MessageStr
        {
            set
            {
                MarkUpdated();
                messagestr = value;
            }
            get { return messagestr; }
        }

        public  DateTime IncomingDate
        {
            set
            {
                MarkUpdated();
                incomingdate = value;
            }
            get { return incomingdate; }
        }

        public  bool Destination
        {
            set
            {
                MarkUpdated();
                destination = value;
            }
            get { return destination; }
        }

        public int State
        {
            set
            {
                MarkUpdated();
                state = value;
            }
            get { return state; }
        }
    }
}
