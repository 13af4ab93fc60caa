/*
 * A collection of MonitoringQANoteInfo with two loaders: GetAll reads every note and GetByMsgID
 * reads the notes for one message. Both append to this instance.
 */
using System;

namespace Torrira.Common.Data
{
    [Serializable()]
    public class MonitoringQANoteInfos : Torrira.Common.DataLayer.DataCollection
    {
        public MonitoringQANoteInfos()
        {
            this.ObjectType = typeof(MonitoringQANoteInfo);
        }

        public void GetAll()
        {
            MonitoringQANoteInfoDB.GetAll(this);
        }

        public void GetByMsgID(int msgID)
        {
            MonitoringQANoteInfoDB.GetByMsgID(this, msgID);
        }

    }
}
