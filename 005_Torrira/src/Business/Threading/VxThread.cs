/*
 * Base for a background job that runs on its own thread and reports through a ThreadObserver into
 * the user's session inbox. The constructor creates the thread on ExecuteAsyncJob and wires the
 * inbox event to VxThreadComplete and the abort event to VxThreadAbort. ExecuteAsyncJob here only
 * raises the inbox event. That event posts a success, failure or aborted message according to the
 * observer's status at that moment.
 */
using System;
using System.Linq;
using System.Threading;
using System.Web.SessionState;
using Torrira.Web.Messaging;

namespace Torrira.Business.Threading
{
	/// <summary>
	/// Summary description for Thread.
	/// </summary>
	[Serializable]
	public class VxThread
	{
		#region Protected Fields

		/// <summary>
		/// Appended to the title of each inbox message, while sender is passed as the message's
		/// sender.
		/// </summary>
		protected string asyncJobName = "Some Async Job.";
		protected ThreadObserver observer = null;
		protected string sender = "VxThread";
		protected HttpSessionState sessionState = null;
		protected Thread vxThread = null;

		#endregion Protected Fields

		#region Protected Events

		protected event VxThreadInboxEventHandler VxThreadInboxEvent;
		protected event VxThreadAbortEventHandler VxThreadAbortEvent;

		#endregion Protected Events

		#region Protected Delegates

		protected delegate void VxThreadInboxEventHandler(string _sender);
		protected delegate void VxThreadAbortEventHandler();

		#endregion Protected Delegates

		#region Public Constructors

		public VxThread(ThreadObserver _observer, HttpSessionState _sessionState)
		{
			this.observer = _observer;
			this.sessionState = _sessionState;
			this.vxThread = new Thread(new ThreadStart(ExecuteAsyncJob));
			this.VxThreadInboxEvent += new VxThreadInboxEventHandler(this.VxThreadComplete);
			this.VxThreadAbortEvent += new VxThreadAbortEventHandler(this.VxThreadAbort);
		}
		#endregion Public Constructors

		#region Public Properties

		public ThreadObserver Observer
		{
			get { return this.observer; }
		}

		/// <summary>
		/// Reports Unstarted when no thread object exists.
		/// </summary>
		public ThreadState ThreadState
		{
			get
			{
				if (this.vxThread != null)
				{
					return this.vxThread.ThreadState;
				}

				return System.Threading.ThreadState.Unstarted;
			}
		}

		public bool IsAlive
		{
			get
			{
				return (this.vxThread != null && this.vxThread.IsAlive);
			}
		}

		#endregion Public Properties

		#region Protected Methods

		protected virtual void ExecuteAsyncJob()
		{
			if (this.VxThreadInboxEvent != null)
			{
				this.VxThreadInboxEvent(sender);
			}
		}

		#endregion Protected Methods

		#region Public Methods

		/// <summary>
		/// Starts the thread only if it is not already running.
		/// </summary>
		public virtual void Start()
		{
			if (this.vxThread != null && !this.vxThread.IsAlive)
			{
				this.vxThread.Start();
			}
		}

		/// <summary>
		/// Does not stop the thread: the abort handler only changes a Running status to
		/// UserAborted, so stopping depends on the job code reading Status.
		/// </summary>
		public virtual void Abort()
		{
			if (this.VxThreadAbortEvent != null)
			{
				this.VxThreadAbortEvent();
			}
		}

		/// <summary>
		/// Each Join overload returns at once when the thread is not alive.
		/// </summary>
		public virtual void Join()
		{
			if (this.vxThread != null && this.vxThread.IsAlive)
			{
				this.vxThread.Join();
			}
		}

		public virtual void Join(int _milisecondsTimeout)
		{
			if (this.vxThread != null && this.vxThread.IsAlive)
			{
				this.vxThread.Join(_milisecondsTimeout);
			}
		}

		public virtual void Join(TimeSpan _timeout)
		{
			if (this.vxThread != null && this.vxThread.IsAlive)
			{
				this.vxThread.Join(_timeout);
			}
		}
		#endregion Public Methods

		#region Protected Methods

		protected void VxThreadAbort()
		{
			if (this.observer != null && this.observer.Status == ThreadStatus.Running)
			{
				this.observer.Status = ThreadStatus.UserAborted;
			}
		}

		/// <summary>
		/// Posts one inbox message for Done, Error or UserAborted, titled with a status token plus
		/// asyncJobName and carrying the observer's message. Any other status, or a null session,
		/// posts nothing.
		/// </summary>
		protected void VxThreadComplete(string _sender)
		{
			if (this.sessionState != null)
			{
				if (this.observer.Status == ThreadStatus.Done)
				{
					SessionInBoxServer.AddNewMessage(this.sessionState, new SessionInBoxMessage(_sender, "##Global_TaskSuccess##: " + this.asyncJobName, this.observer.Message));
				}
				else if (this.observer.Status == ThreadStatus.Error)
				{
					SessionInBoxServer.AddNewMessage(this.sessionState, new SessionInBoxMessage(_sender, "##Global_TaskFailed##: " + this.asyncJobName, this.observer.Message));
				}
				else if (this.observer.Status == ThreadStatus.UserAborted)
				{
					SessionInBoxServer.AddNewMessage(this.sessionState, new SessionInBoxMessage(_sender, "##Global_TaskAborted##: " + this.asyncJobName, this.observer.Message));
				}
			}
		}
		#endregion Protected Methods
	}
}
