using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Torrira.Web.SessionManagement;
using Torrira.Common.DataAccessLayer;
using Torrira.Service;

namespace Torrira.Web.Messaging
{
	#region SessionInBox

	/// <summary>
	/// Every inbox is kept in the user session under the key "SessionInBox_" plus the session id.
	/// Each mutator stores the inbox back after a successful change.
	/// </summary>
	[Serializable]
	public static class SessionInBoxServer
	{
		#region SessionInBox Handling

		// Create SessionInbox for a session : when the session start
		public static void CreateSessionInBox(string _sessionID)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox sb = new SessionInBox(_sessionID);
                // This replaces any existing inbox for the session, so all earlier messages are
                // lost.
                SessionManager.UserSession["SessionInBox_" + _sessionID] = sb;
			}
		}

        // Create SesionInbox for a session with a Multi-langaue support : when the session start
		public static void CreateSessionInBox(string _sessionID, Resources.ResourceManager.ResourceManager _resManager)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox sb = new SessionInBox(_sessionID, _resManager);
                SessionManager.UserSession["SessionInBox_" + _sessionID] = sb;
			}
		}

		public static void RemoveSessionInBox(string _sessionID)
		{
            // Without an HttpContext the call does nothing. Setting the key to null keeps the key
            // with a null value rather than removing it.
            if (!string.IsNullOrEmpty(_sessionID) && HttpContext.Current != null )
			{
                if (SessionManager.UserSession["SessionInBox_" + _sessionID] != null)
                {
                    SessionManager.UserSession["SessionInBox_" + _sessionID] = null;
                }
			}
		}

		// To fetch/show one session Inbox
		public static SessionInBox GetSessionInBox(string _sessionID)
		{
            if (!string.IsNullOrEmpty(_sessionID) && SessionManager.UserSession["SessionInBox_" + _sessionID] != null)
			{
                return (SessionInBox)SessionManager.UserSession["SessionInBox_" + _sessionID]; ;
			}
			return null;
		}

		public static SessionInBox GetSessionInBox(HttpSessionState _session, string _sessionID)
		{
			// The session id is not checked for empty here. A null or empty id just builds the key
			// "SessionInBox_".
			if (_session != null && _session["SessionInBox_" + _sessionID] != null)
			{
				return (SessionInBox)_session["SessionInBox_" + _sessionID];
			}
			return null;
		}

		public static void RefreshSessionInBox(HttpSessionState _session, SessionInBox _sessionInBox)
		{
			if (_sessionInBox != null && _session != null)
			{
				if (_session["SessionInBox_" + _sessionInBox.SessionID] != null)
				{
					// Setting the key to null first and then assigning has the same end result as
					// assigning directly. The final value is always _sessionInBox.
					_session["SessionInBox_" + _sessionInBox.SessionID] = null;
				}
				_session["SessionInBox_" + _sessionInBox.SessionID] = _sessionInBox;
			}
		}

		public static void RefreshSessionInBox(SessionInBox _sessionInBox)
		{
			if (_sessionInBox != null && !string.IsNullOrEmpty(_sessionInBox.SessionID))
			{
				if (SessionManager.UserSession["SessionInBox_" + _sessionInBox.SessionID] != null)
				{
					SessionManager.UserSession["SessionInBox_" + _sessionInBox.SessionID] = null;
				}
				SessionManager.UserSession["SessionInBox_" + _sessionInBox.SessionID] = _sessionInBox;
			}
		}

		// To check if the Session InBox has messages : For the in box IMAGE to flash it OR notify the user 
		// (for any new/incoming messages)
		public static bool HasSessionInBoxMessages(string _sessionID)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					return theSessionInBox.HasNewMessages;
				}
			}
			return false;
		}

		// To check if the Session InBox has messages : For the in box IMAGE to flash it OR notify the user 
		// (for any new/incoming messages)
		public static int SessionInBoxNewMessagesCount()
		{
            string _sessionID = SessionManager.UserSession.SessionID;
			if (!string.IsNullOrEmpty(_sessionID))
			{
				return SessionInBoxNewMessagesCount(_sessionID);
			}
			return 0;
		}
		public static int SessionInBoxNewMessagesCount(string _sessionID)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					return theSessionInBox.NewMessagesCount;
				}
			}
			return 0;
		}

		/// To check if the Session InBox has messages : For the in box IMAGE to flash it OR notify the user 
		/// (for any new/incoming messages)
		public static bool HasSessionInBoxMessages()
		{
            string _sessionID = SessionManager.UserSession.SessionID;
			if (!string.IsNullOrEmpty(_sessionID))
			{
				return HasSessionInBoxMessages(_sessionID);
			}
			return false;
		}

		public static bool AddNewMessage(string _sessionID, SessionInBoxMessage _message)
		{
			if (!string.IsNullOrEmpty(_sessionID) && _message != null)
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					bool result = theSessionInBox.AddNewMessage(_message);
					if (result)
					{
						// so that the new message added be saved in the session... 
						RefreshSessionInBox(theSessionInBox);
					}
					return result;
				}
			}
			return false;
		}

		public static bool AddNewMessage(SessionInBoxMessage _message)
		{
            if(SessionManager.UserSession != null)
            {
                return AddNewMessage(SessionManager.UserSession.SessionID, _message);
            }
            // With no user session this returns true even though no message was stored.
            return true;
		}

		public static bool AddNewMessage(HttpSessionState _session, SessionInBoxMessage _message)
		{
			if (_session != null && _message != null)
			{
				// This reads the inbox under the HttpSessionState's own SessionID, not under
				// SessionManager's id.
				SessionInBox theSessionInBox = GetSessionInBox(_session, _session.SessionID);
				if (theSessionInBox != null)
				{
					bool result = theSessionInBox.AddNewMessage(_message);
					if (result)
					{
						// so that the new message added be saved in the session... 
						RefreshSessionInBox(_session, theSessionInBox);
					}
					return result;
				}
			}
			return false;
		}

		public static bool RemoveMessage(string _sessionID, Guid _guidMessage)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					bool result = theSessionInBox.RemoveMessage(_guidMessage);
					if (result)
					{
						// so that the change be saved in the session... 
						RefreshSessionInBox(theSessionInBox);
					}
					return result;
				}
			}
			return false;
		}

		public static bool RemoveMessage(Guid _guidMessage)
		{
			// SessionManager.UserSession is dereferenced with no null check, unlike
			// AddNewMessage(SessionInBoxMessage).
			return RemoveMessage(SessionManager.UserSession.SessionID, _guidMessage);
		}

		public static bool RemoveMessage(string _sessionID, string _guidMessage)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					bool result = theSessionInBox.RemoveMessage(_guidMessage);
					if (result)
					{
						// so that the change be saved in the session... 
						RefreshSessionInBox(theSessionInBox);
					}
					return result;
				}
			}
			return false;
		}

		public static bool RemoveMessage(string _guidMessage)
		{
			return RemoveMessage(SessionManager.UserSession.SessionID, _guidMessage);
		}

		public static DataSet GetMessages(string _sessionID, string _language)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					return theSessionInBox.GetMessages(_language);
				}
			}
			return null;
		}

		public static DataSet GetNewMessages(string _sessionID, string _language)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					return theSessionInBox.GetNewMessages(_language);
				}
			}
			return null;
		}

		public static DataSet GetMessages(string _language)
		{
			return GetMessages(SessionManager.UserSession.SessionID, _language);
		}

		public static DataSet GetNewMessages(string _language)
		{
			return GetNewMessages(SessionManager.UserSession.SessionID, _language);
		}

		public static bool MarkMessageState(string _sessionID, Guid _guid, bool _isRead)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					bool result = theSessionInBox.MarkMessageState(_guid, _isRead);
					if (result)
					{
						// so that the change be saved in the session... 
						RefreshSessionInBox(theSessionInBox);
					}
					return result;
				}
			}
			return false;
		}

		public static bool MarkMessageState(string _sessionID, string _guid, bool _isRead)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					bool result = theSessionInBox.MarkMessageState(_guid, _isRead);
					if (result)
					{
						// so that the change be saved in the session... 
						RefreshSessionInBox(theSessionInBox);
					}
					return result;
				}
			}
			return false;
		}

		public static bool MarkMessageState(Guid _guid, bool _isRead)
		{
			return MarkMessageState(SessionManager.UserSession.SessionID, _guid, _isRead);
		}

		public static bool MarkMessageState(string _guid, bool _isRead)
		{
			return MarkMessageState(SessionManager.UserSession.SessionID, _guid, _isRead);
		}

		#endregion

		#region DirectoryServer Events Handling

		// To receive events from directory server
		public static void RegisterDirectoryServerEvents(string _sessionID, DirectoryServer.DirectoryServerClient _dirServerClient)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				SessionInBox theSessionInBox = GetSessionInBox(_sessionID);
				if (theSessionInBox != null)
				{
					// The inbox is stored again even when registration changes nothing, so
					// whatever the registration leaves on the inbox is kept in the session.
					theSessionInBox.RegisterDirectoryServerEvents(_dirServerClient);

					// so that the registration be saved in the session... 
					RefreshSessionInBox(theSessionInBox);
				}
			}
		}

		public static void RegisterDirectoryServerEvents(DirectoryServer.DirectoryServerClient _dirServerClient)
		{
			RegisterDirectoryServerEvents(SessionManager.UserSession.SessionID, _dirServerClient);
		}

		#endregion
	}
	#endregion

	#region TaskInBoxWatch

	/// <summary>
	/// This is one background job the session waits on. TaskId is the dictionary key in
	/// TaskInBoxWatcher, and MarkToDelete flags a watch whose result has already become a message.
	/// </summary>
	[Serializable]
	public class TaskInBoxWatch
	{
		// task unique id, to compare with in the dictionary 
		private Guid taskId;

		private DateTime dateTime;   // task submitted date and time 
		private string sender;  // task sender, person submitted the task
		private string subject; // Task name
		private bool markToDelete;

		public TaskInBoxWatch()
		{
		}

		// Creation by the watcher
		public TaskInBoxWatch(Guid _taskId, string _sender)
		{
			taskId = _taskId;
			// This is the local server time at the moment of creation, not when the job ran.
			dateTime = DateTime.Now;
			sender = _sender;
			subject = "";
		}

		public TaskInBoxWatch(Guid _taskId, string _sender, string _subject)
		{
			taskId = _taskId;
			dateTime = DateTime.Now;
			sender = _sender;
			subject = _subject;
		}

		public Guid TaskId
		{
			get { return this.taskId; }
		}

		public DateTime DateTimeTask
		{
			get { return this.dateTime; }
		}

		public string Sender
		{
			get { return this.sender; }
			set { this.sender = value; }
		}

		public string Subject
		{
			get { return this.subject; }
			set { this.subject = value; }
		}

		public bool MarkToDelete
		{
			get { return this.markToDelete; }
			set { this.markToDelete = value; }
		}
	}

	#endregion

	#region TaskInBoxWatcher

	/// <summary>
	/// This holds the task watches for one session. It is stored in the session under
	/// "TaskInBoxWatcher_" plus the session id, and each pass turns finished tasks into inbox
	/// messages.
	/// </summary>
	[Serializable]
	public class TaskInBoxWatcher
	{
		private bool hasNewTasksToWatch = false;

		// for each pair of unique task id and task object
		private Dictionary<Guid, TaskInBoxWatch> tasks;
		private string sessionID = "";

		/// <summary>
		/// With this constructor tasks stays null, and every member that touches tasks would throw.
		/// </summary>
		private TaskInBoxWatcher()
		{
		}

		public TaskInBoxWatcher(string _sessionID)
		{
			this.sessionID = _sessionID;
			tasks = new Dictionary<Guid, TaskInBoxWatch>();
		}

		public string SessionID
		{
			get { return this.sessionID; }
			set { this.sessionID = value; }
		}

		public bool HasNewTasksToWatch
		{
			get
			{
				// This is true while any watch remains, including ones already marked for
				// deletion. The hasNewTasksToWatch field is never read.
				return tasks.Count > 0;
			}
		}

		public void RemoveAllMarkedToDeleteTasksInBox()
		{
			if (this.HasNewTasksToWatch)
			{
				// marked to delete must be removed 1st !
				Dictionary<Guid, TaskInBoxWatch>.ValueCollection theValues = tasks.Values;

				// Marked watches are copied out first because RemoveTaskWatch removes from the
				// same dictionary that theValues enumerates, and changing a Dictionary while a
				// foreach runs over it throws InvalidOperationException.
				Dictionary<int, TaskInBoxWatch> toRemove = new Dictionary<int, TaskInBoxWatch>();
				foreach (TaskInBoxWatch Tin in theValues)
				{
					if (Tin.MarkToDelete)
					{
						// The key is the running count, so the keys run 0, 1, 2 and so on, and the
						// loop below can index by i. Three marked watches give the keys 0, 1 and
						// 2.
						toRemove.Add(toRemove.Count, Tin);
					}
				}
				// now remove previous check
				if (toRemove.Values.Count > 0)
				{
					for (int i = 0; i < toRemove.Values.Count; i++)
					{
						TaskInBoxWatch theTask = toRemove[i];
						// This goes through the server so the watcher is looked up by SessionID
						// and stored back into the session. The removal acts on the session's
						// watcher, which is this object only while the session holds this same
						// instance.
						TaskInBoxWatcherServer.RemoveTaskWatch(this.SessionID, theTask.TaskId);
					}
				}
			}
		}

		// To refresh : create Inboxes for all processed tasks 
		public void CreateMessagesInBoxForTasksResult()
		{

			// This is set only when at least one message was produced, so a request with no
			// finished tasks never takes the removal path.
			bool removeTasks = false;
			if (this.HasNewTasksToWatch)
			{
				Dictionary<Guid, TaskInBoxWatch>.ValueCollection theValues = tasks.Values;
				// The connection string comes from the "TaskServerDatabase" setting, with the
				// primary SQL server's system database as the fallback.
				string connString = TaskInBoxWatcherServer.GetTaskServerDatabase();

				using (VxDbClient dbResult = new VxDbClient(Torrira.Common.DataAccessLayer.VxDbType.SqlClient, connString))
				{
					foreach (TaskInBoxWatch theTask in theValues)
					{
						SessionInBoxMessage theMessage = null;
						// Open up Database Connection and fetch the result from the database !. Create a session in box message for the 
						// task owner... i.e. theTask.Sender 
						string query = string.Format("SELECT success, taskResult, tblTaskLog.projectId, tblObjects.Name FROM tblTaskLog "
															+ " INNER JOIN tblObjects ON tblTaskLog.projectId = tblObjects.k_id "
															+ " WHERE taskId='{0}' OR referenceTaskId='{0}'", theTask.TaskId.ToString());


						using (VxDataReader reader = dbResult.ExecuteReader(query))
						{
							// there can be just 1 result per task id ! 
							// create title for the result Message 
							if (reader.Read() && reader[0] != DBNull.Value)
							{
								// Any non-null success value ends the watch, whether the job
								// succeeded or failed. Only the wording of the message differs.
								if (Convert.ToBoolean(reader[0]) == true)
								{
									// Success !
									string title = theTask.Sender + "(##Global_Project## :" + reader["projectId"]?.ToString() + " " + reader["Name"]?.ToString() + ")";
									theMessage = new SessionInBoxMessage(title, theTask.Subject, theTask.Subject + " : ##Global_Success##");
								}
								else
								{
									// Failed
									string title = theTask.Sender + "(##Global_Project## :" + reader["projectId"]?.ToString() + " " + reader["Name"]?.ToString() + ")";
									// On failure the raw taskResult text is appended after an HTML
									// line break.
									theMessage = new SessionInBoxMessage(title, theTask.Subject, theTask.Subject + " : ##Global_Error## <br/>" + reader["taskResult"].ToString());
								}
							}
						}

						if (theMessage != null)
						{
							// The message is added before the watch is marked. If the inbox is
							// missing, AddNewMessage returns false, but the watch is still marked
							// and later dropped.
							SessionInBoxServer.AddNewMessage(this.SessionID, theMessage);
							// Only the flag is set here. Removing from tasks inside this foreach
							// would break the enumeration, so removal waits until the loop and the
							// reader are done.
							theTask.MarkToDelete = true;
							removeTasks = true;
						}
					}

					// to delete the marked task watches, by now the session messages should be added to this session.
					// as for the next request this method will be executed again ... 
				}
			}

			// code only for a better performance, avoid going into the removal operation unnecessarily 
			if (removeTasks)
			{
				// now remove the marked references in the session objects
				this.RemoveAllMarkedToDeleteTasksInBox();
			}
		}

		public bool AddNewTaskWatch(TaskInBoxWatch _taskInbox)
		{
			if (_taskInbox != null)
			{
				// Dictionary.Add throws ArgumentException when the same TaskId is already being
				// watched.
				tasks.Add(_taskInbox.TaskId, _taskInbox);
				return true;
			}
			return false;
		}

		public bool RemoveTaskWatch(Guid _taskId)
		{
			// This returns true whenever the dictionary is non-empty, even if _taskId was not
			// present. Callers then re-save the watcher anyway.
			if (tasks.Count > 0)
			{
				tasks.Remove(_taskId);
				return true;
			}
			return false;
		}

		public bool RemoveTaskWatch(string _taskId)
		{
			try
			{
				// A string that is not a valid Guid throws here, and the catch turns that into
				// false.
				Guid theGuid = new Guid(_taskId);
				return this.RemoveTaskWatch(theGuid);
			}
			catch
			{
				return false;
			}
		}

		public bool RemoveTaskWatch(TaskInBoxWatch _task)
		{
			if (_task != null)
			{
				return this.RemoveTaskWatch(_task.TaskId);
			}
			return false;
		}

		public TaskInBoxWatch GetTask(Guid _taskId)
		{
			if (tasks.Count > 0)
			{
				TaskInBoxWatch theTaskInBox;
				if (tasks.TryGetValue(_taskId, out theTaskInBox))
				{
					return theTaskInBox;
				}
				return null;
			}
			return null;
		}

		public TaskInBoxWatch GetTask(string _taskId)
		{
			try
			{
				// A string that is not a valid Guid throws here, and the catch turns that into
				// null.
				Guid theGuid = new Guid(_taskId);
				return this.GetTask(theGuid);
			}
			catch
			{
				return null;
			}
		}
	}

	[Serializable]
	public static class TaskInBoxWatcherServer
	{
		// To create a session object for a new session 
		public static void CreateTaskInBoxWatcher(string _sessionID)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				TaskInBoxWatcher tbw = new TaskInBoxWatcher(_sessionID);
                // This replaces any existing watcher, so tasks already being watched for the
                // session are dropped.
                SessionManager.UserSession["TaskInBoxWatcher_" + _sessionID] = tbw;
			}
		}

		// To remove an old expired/destroyed session's task in box watcher ...  
		public static void RemoveTaskInBoxWatcher(string _sessionID)
		{
            if (!string.IsNullOrEmpty(_sessionID) && HttpContext.Current != null)
			{
                if (SessionManager.UserSession["TaskInBoxWatcher_" + _sessionID] != null)
                {
                    SessionManager.UserSession["TaskInBoxWatcher_" + _sessionID] = null;
                }
			}
		}

		// To fetch or show the task in box watcher for a session 
		public static TaskInBoxWatcher GetTaskInBoxWatcher(string _sessionID)
		{
            if (!string.IsNullOrEmpty(_sessionID) && SessionManager.UserSession["TaskInBoxWatcher_" + _sessionID] != null)
			{
                return (TaskInBoxWatcher)SessionManager.UserSession["TaskInBoxWatcher_" + _sessionID];
			}
			return null;
		}

		// To refresh a session's task in box watcher ... 
		public static void RefreshTaskInBoxWatcher(TaskInBoxWatcher _sessionTaskInBox)
		{
			if (_sessionTaskInBox != null && !string.IsNullOrEmpty(_sessionTaskInBox.SessionID))
			{
                if (SessionManager.UserSession["TaskInBoxWatcher_" + _sessionTaskInBox.SessionID] != null)
                {
                    SessionManager.UserSession["TaskInBoxWatcher_" + _sessionTaskInBox.SessionID] = null;
                }
                SessionManager.UserSession["TaskInBoxWatcher_" + _sessionTaskInBox.SessionID] = _sessionTaskInBox;
			}
		}

		// check for new tasks to watch !
		public static bool HasNewTasksToWatch(string _sessionID)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				TaskInBoxWatcher theWatcher = TaskInBoxWatcherServer.GetTaskInBoxWatcher(_sessionID);
				if (theWatcher != null)
				{
					return theWatcher.HasNewTasksToWatch;
				}
			}
			return false;
		}

		// To create a session in box for the task output ... 
		public static void CreateSessionInBoxForTasksResult(string _sessionID)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				TaskInBoxWatcher theWatcher = TaskInBoxWatcherServer.GetTaskInBoxWatcher(_sessionID);
				if (theWatcher != null)
				{
					theWatcher.CreateMessagesInBoxForTasksResult();
				}
			}
		}

		public static void CreateSessionInBoxForTasksResult()
		{
            string _sessionID = SessionManager.UserSession.SessionID;
			if (!string.IsNullOrEmpty(_sessionID))
			{
				TaskInBoxWatcherServer.CreateSessionInBoxForTasksResult(_sessionID);
			}
		}

		// check for new tasks to watch !
		public static bool HasNewTasksToWatch()
		{
            string _sessionID = SessionManager.UserSession.SessionID;
			if (!string.IsNullOrEmpty(_sessionID))
			{
				return TaskInBoxWatcherServer.HasNewTasksToWatch(_sessionID);
			}
			return false;
		}

		// To add a new task 
		public static bool AddNewTaskWatch(string _sessionID, TaskInBoxWatch _task)
		{
			if (!string.IsNullOrEmpty(_sessionID) && _task != null)
			{
				TaskInBoxWatcher theWatcher = TaskInBoxWatcherServer.GetTaskInBoxWatcher(_sessionID);
				if (theWatcher != null)
				{
					bool result = theWatcher.AddNewTaskWatch(_task);
					if (result)
					{
						// so that the new task added be saved in the session... 
						TaskInBoxWatcherServer.RefreshTaskInBoxWatcher(theWatcher);
					}
					return result;
				}
			}
			return false;
		}

		public static bool AddNewTaskWatch(TaskInBoxWatch _task)
		{
            // This only checks for null. An empty id goes on and fails the check in the overload
            // below, which returns false.
            if (SessionManager.UserSession == null || SessionManager.UserSession.SessionID == null)
			{
				return false;
			}
			return AddNewTaskWatch(SessionManager.UserSession.SessionID, _task);
		}

		// To remove a completed / resulted task ... 
		public static bool RemoveTaskWatch(string _sessionID, Guid _taskId)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				TaskInBoxWatcher theWatcher = TaskInBoxWatcherServer.GetTaskInBoxWatcher(_sessionID);
				if (theWatcher != null)
				{
					bool result = theWatcher.RemoveTaskWatch(_taskId);
					if (result)
					{
						// so that the change be saved in the session... 
						TaskInBoxWatcherServer.RefreshTaskInBoxWatcher(theWatcher);
					}
					return result;
				}
			}
			return false;
		}

		public static bool RemoveTaskWatch(Guid _taskId)
		{
			return RemoveTaskWatch(SessionManager.UserSession.SessionID, _taskId);
		}

		public static bool RemoveTaskWatch(string _sessionID, string _taskId)
		{
			if (!string.IsNullOrEmpty(_sessionID))
			{
				TaskInBoxWatcher theWatcher = TaskInBoxWatcherServer.GetTaskInBoxWatcher(_sessionID);
				if (theWatcher != null)
				{
					bool result = theWatcher.RemoveTaskWatch(_taskId);
					if (result)
					{
						// so that the change be saved in the session... 
						TaskInBoxWatcherServer.RefreshTaskInBoxWatcher(theWatcher);
					}
					return result;
				}
			}
			return false;
		}

		public static bool RemoveTaskWatch(string _taskId)
		{
			return RemoveTaskWatch(SessionManager.UserSession.SessionID, _taskId);
		}

		public static string GetTaskServerDatabase()
		{
			// uint.MaxValue is passed as the directory server argument on both calls. The database
			// lookup is repeated for the connection string.
			string defaultDatabase = Service.DirectoryServerService.Instance
								   .GetSystemDirectoryServer(uint.MaxValue)
								   .GetPrimarySqlServer()
								   .SqlServer
								   .SystemDatabase();

			string defaultValue = Service.DirectoryServerService.Instance
								   .GetSystemDirectoryServer(uint.MaxValue)
								   .GetPrimarySqlServer()
								   .SqlServer
								   .GetConnectionString(defaultDatabase, true);

			// A configured "TaskServerDatabase" value overrides the computed default. The default
			// is still built on every call.
			string result = Service.ConfigService.Instance
								   .GetString("TaskServerDatabase", defaultValue);

			return result;
		}
	}

	#endregion
}
