/*
 * Loads RecordedSessionInfo objects into this collection. Each method passes the collection itself
 * to the matching RecordedSessionInfoDB query, which adds one object per returned row. The loaders
 * shown here only add rows and do not clear the collection first.
 */
using System;
using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
  /// <summary>
  /// <para>The collection of RecordedSessionInfo record(s) within the <em>RecordedMonitoringSessions</em> table</para>
  /// </summary>   
  [Serializable]
  public class RecordedSessionInfos : DataCollection
  {
    #region Constructor
    /// <summary>
    /// Class constructor
    /// </summary>
    public RecordedSessionInfos()
    {
      // Sets ObjectType to RecordedSessionInfo, the type that the DB layer adds to this
      // collection.
      ObjectType = typeof(RecordedSessionInfo);
    }
    #endregion
    public void GetAll(int userTimeZone, int contextId)
    {
      RecordedSessionInfoDB.GetAll(this, userTimeZone, contextId);
    }
    public void GetBySessionID(int sessionID, int userTimeZone, int contextId)
    {
      RecordedSessionInfoDB.GetBySessionID(this, sessionID, userTimeZone, contextId);
    }
    public void GetCompletedByProjectID(int projectID, int userTimeZone, int contextId)
    {
      RecordedSessionInfoDB.GetCompletedByProjectID(this, projectID, userTimeZone, contextId);
    }
    public void GetCompletedByDate(int projectID, DateTime forDate, int userTimeZone, int contextId)
    {
      RecordedSessionInfoDB.GetCompletedByDate(this, projectID, forDate, userTimeZone, contextId);
    }
  }
}
