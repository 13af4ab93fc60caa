/*
 * Holds the QA note rows of RecordedMonitoringSessionsQANotes. Load them first with GetAll or
 * GetBySessionID, then call GetQANoteTextFromReferenceTable to fill in each note's text from the
 * reference notes by MsgID.
 */
using System;
using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
  /// <summary>
  /// <para>The collection of RecordedSessionQANotesInfo record(s) within the <em>RecordedMonitoringSessionsQANotes</em> table</para>
  /// </summary>   
  [Serializable]
  public class RecordedSessionQANotesInfos : DataCollection
  {
    #region Constructor
    /// <summary>
    /// Class constructor
    /// </summary>
    public RecordedSessionQANotesInfos()
    {
      ObjectType = typeof(RecordedSessionQANotesInfo);
    }


    public void GetAll()
    {
      RecordedSessionQANotesInfoDB.GetAll(this);
    }

    public void GetBySessionID(int sessionID)
    {
      RecordedSessionQANotesInfoDB.GetBySessionID(this, sessionID);
    }


    public void GetQANoteTextFromReferenceTable()
    {
      MonitoringQANoteInfos monitoringQANoteInfos = new MonitoringQANoteInfos();
      // Loads the full reference set once and searches it for every note, rather than querying
      // once per note.
      monitoringQANoteInfos.GetAll();

      string NoteText = "";
      int Location = 0;

      for (int i = 0; i < Count; i++)
      {
        RecordedSessionQANotesInfo recordedSessionQANotesInfo = (RecordedSessionQANotesInfo)this[i];
        Location = monitoringQANoteInfos.Locate("MsgID", recordedSessionQANotesInfo.MsgID);

        // A Locate result of -1 is taken as no match; the note then gets an error text naming its
        // MsgID in place of real text.
        if (Location != -1)
        {
          NoteText = ((MonitoringQANoteInfo)monitoringQANoteInfos[Location]).NoteText;
        }
        else
        {
          NoteText = "err-1001: QA Note Text not found for MsgID : " + recordedSessionQANotesInfo.MsgID.ToString();
        }

        recordedSessionQANotesInfo.NoteText = NoteText;
      }
    }
    #endregion
  }
}
