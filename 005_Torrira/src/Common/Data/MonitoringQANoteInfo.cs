/*
 * Holds one QA note, keyed by MsgID, together with its text, and saves MsgID and NoteText through
 * MonitoringQANoteInfoDB. NavigatorURL exists only in memory: it is not passed to Insert or
 * Update, and the reader does not fill it.
 */
using System;
using System.Data;

namespace Torrira.Common.Data
{

    [Serializable()]
    public class MonitoringQANoteInfo : Torrira.Common.DataLayer.DataObject
    {

        private int _msgID;
        private string _noteText;
        private string _navigatorURL;

        public MonitoringQANoteInfo()
        {
        }

        public int MsgID
        {
            get
            {
                return this._msgID;
            }
            set
            {
                this.MarkUpdated();
                this._msgID = value;
            }
        }

        public string NoteText
        {
            get
            {
                return this._noteText;
            }
            set
            {
                this.MarkUpdated();
                this._noteText = value;
            }
        }

        public string NavigatorURL
        {
            get
            {
                return this._navigatorURL;
            }
            // Unlike the other setters in this class, this one does not call MarkUpdated.
            set
            {
                this._navigatorURL = value;
            }
        }

        public override void Delete(IDbTransaction transaction)
        {
            MonitoringQANoteInfoDB.Delete(transaction, this.PrimaryKey);
        }

        public override void Insert(IDbTransaction transaction)
        {
            this.PrimaryKey = MonitoringQANoteInfoDB.Insert(transaction, this.MsgID, this.NoteText);
        }

        /// <summary>
        /// Only NoteText is written. The row is found by the MsgID held in PrimaryKey, and the
        /// timestamp that comes back is discarded.
        /// </summary>
        public override void Update(IDbTransaction transaction)
        {
            MonitoringQANoteInfoDB.Update(transaction, this.PrimaryKey, this.MsgID, this.NoteText);
        }

    }
}
