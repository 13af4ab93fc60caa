/*
 * Holds one QA note row, keyed by session, project and alias, and saves it through
 * RecordedSessionQANotesInfoDB in a caller's transaction. The row stores only a MsgID. NoteText is
 * filled in afterwards from the reference notes by RecordedSessionQANotesInfos and is never
 * written back by Insert or Update.
 */
using System;
using System.Data;
using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
  /// <summary>
  /// <para>A RecordedSessionQANotesInfo record within the <em>RecordedMonitoringSessionsQANotes</em> table</para>
  /// </summary>   
  [Serializable]
  public class RecordedSessionQANotesInfo : DataObject
  {
    #region Private members
    private int _sessionID;
    private int _projectID;
    private string _alias;
    private string _msgID;
    private string _noteText;
    #endregion

    #region Properties
    /// <summary>
    /// SessionID
    /// </summary>
    public int SessionID
    {
      get { return this._sessionID; }
      set
      {
        MarkUpdated();
        this._sessionID = value;
      }
    }

    /// <summary>
    /// ProjectID
    /// </summary>
    public int ProjectID
    {
      get { return this._projectID; }
      set
      {
        MarkUpdated();
        this._projectID = value;
      }
    }

    /// <summary>
    /// Alias
    /// </summary>
    public string Alias
    {
      get { return this._alias; }
      set
      {
        MarkUpdated();
        this._alias = value;
      }
    }

    /// <summary>
    /// MsgID
    /// </summary>
    public string MsgID
    {
      get { return this._msgID; }
      set
      {
        MarkUpdated();
        this._msgID = value;
      }
    }

    /// <summary>
    /// NoteText
    /// </summary>
    public string NoteText
    {
      get { return this._noteText; }
      set
      {
        // Unlike the other setters, this one does not call MarkUpdated, so filling in the text
        // after a load leaves the object unchanged.
        this._noteText = value;
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Class constructor
    /// </summary>
    public RecordedSessionQANotesInfo()
    {
    }

    public override void Delete(IDbTransaction transaction)
    {
      RecordedSessionQANotesInfoDB.Delete(transaction, PrimaryKey);
    }

    public override void Insert(IDbTransaction transaction)
    {
      // PrimaryKey is replaced by SessionID, ProjectID and Alias as they stand at insert time, and
      // Update and Delete later use that key.
      PrimaryKey = RecordedSessionQANotesInfoDB.Insert(transaction, SessionID, ProjectID, Alias, MsgID);
    }

    public override void Update(IDbTransaction transaction)
    {
      // Only MsgID is written; RecordedSessionQANotesInfoDB.Update shows how the row is matched.
      RecordedSessionQANotesInfoDB.Update(transaction, PrimaryKey, SessionID, ProjectID, Alias, MsgID);
    }

    #endregion
  }
}
