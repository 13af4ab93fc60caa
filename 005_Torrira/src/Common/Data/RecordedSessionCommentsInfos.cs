using System;
using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
  /// <summary>
  /// <para>The collection of RecordedSessionCommentsInfo record(s) within the <em>RecordedMonitoringSessionsComments</em> table</para>
  /// </summary>   
  [Serializable]
  public class RecordedSessionCommentsInfos : DataCollection
  {
    #region Constructor
    /// <summary>
    /// Class constructor
    /// </summary>
    public RecordedSessionCommentsInfos()
    {
      // ObjectType tells the base collection which element type it holds.
      ObjectType = typeof(RecordedSessionCommentsInfo);
    }

    public void GetAll()
    {
      RecordedSessionCommentsInfoDB.GetAll(this);
    }
    /// <summary>
    /// Rows are appended to this collection and ordered by Alias.
    /// </summary>
    public void GetBySessionID(int sessionID)
    {
      RecordedSessionCommentsInfoDB.GetBySessionID(this, sessionID);
    }
    #endregion
  }
}
