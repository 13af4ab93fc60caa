/*
 * Holds one comment row, keyed by session, project and alias, and saves it through
 * RecordedSessionCommentsInfoDB inside a caller's transaction. Every setter calls MarkUpdated
 * before it stores the value. Insert stores the key that the DB layer builds, and Update and
 * Delete pass that key back, so both rely on PrimaryKey having been set by Insert or by the
 * loader.
 */
using System;
using System.Data;
using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
  /// <summary>
  /// <para>A RecordedSessionCommentsInfo record within the <em>RecordedMonitoringSessionsComments</em> table</para>
  /// </summary>   
  [Serializable]
  public class RecordedSessionCommentsInfo : DataObject
  {
    #region Private members
    private int _sessionID;
    private int _projectID;
    private string _alias;
    private string _comments;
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
    /// Comments
    /// </summary>
    public string Comments
    {
      get { return this._comments; }
      set
      {
        MarkUpdated();
        this._comments = value;
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Class constructor
    /// </summary>
    public RecordedSessionCommentsInfo()
    {
    }

    public override void Delete(IDbTransaction transaction)
    {
      // Deletes by the stored key alone, so changing SessionID, ProjectID or Alias after a load
      // does not change which row is removed.
      RecordedSessionCommentsInfoDB.Delete(transaction, PrimaryKey);
    }

    public override void Insert(IDbTransaction transaction)
    {
      // Replaces PrimaryKey with SessionID, ProjectID and Alias as they stand at insert time.
      PrimaryKey = RecordedSessionCommentsInfoDB.Insert(transaction, SessionID, ProjectID, Alias, Comments);
    }

    public override void Update(IDbTransaction transaction)
    {
      RecordedSessionCommentsInfoDB.Update(transaction, PrimaryKey, SessionID, ProjectID, Alias, Comments);
    }

    #endregion
  }
}
