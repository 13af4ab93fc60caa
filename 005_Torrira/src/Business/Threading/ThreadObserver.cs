/*
 * Holds the progress, status and message of a background job, so one thread can update them while
 * others read them, with each access going through one shared lock.
 */
using System;

namespace Torrira.Business.Threading
{
    [Serializable]
    public class ThreadObserver
    {
        #region Protected Fields

        protected double progress;
        protected ThreadStatus status;
        protected string statusMessage;

        #endregion Protected Fields

        #region Protected Fields

        /// <summary>
        /// One lock guards all three values; subclasses that touch the protected fields directly
        /// bypass it.
        /// </summary>
        protected object lockObject = new object();

        #endregion Protected Fields

        #region Public Constructors

        /// <summary>
        /// Starts in the Ready status with an empty message; progress starts at 0.
        /// </summary>
        public ThreadObserver()
        {
            this.status = ThreadStatus.Ready;
            this.statusMessage = string.Empty;
        }
        #endregion Public Constructors

        #region Public Properties

        public ThreadStatus Status
        {
            get
            {
                lock (lockObject) { return this.status; };
            }
            set
            {
                lock (lockObject)
                {
                    this.status = value;
                }
            }
        }

        public string Message
        {
            get
            {
                lock (lockObject) { return this.statusMessage; }
            }
            set
            {
                lock (lockObject) { this.statusMessage = value; }
            }
        }

        /// <summary>
        /// The lock also stops a reader from seeing a half-written double on platforms where 64-bit
        /// writes are not atomic.
        /// </summary>
        public double Progress
        {
            get
            {
                lock (lockObject) { return this.progress; }
            }
            set
            {
                lock (lockObject) { this.progress = value; }
            }
        }
        #endregion Public Properties
    }
}
