/*
 * Keeps one process-wide bindable list of file transfers and runs them one at a time, in list
 * order. Three things call ProcessNextPendingTransfer: inserting an item, any item changing to
 * Pending, and the current transfer ending. While the service is connected, that method picks the
 * first pending item and starts it. Connection status events from QMService start, clear or stop
 * the queue. One lock guards changes to the list, the choice of the current transfer, and the
 * filtered enumerations, which keep that lock for as long as they are being iterated.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using Torrira.WebService.Tools.Bindings;
using Torrira.WebService.Tools.Common;

namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    public class FileTransfersManager :
     NotifiableBindingList<FileTransfer>,
     IDisposable
    {
        #region Class SingletonCreator
        /// <summary>
        /// The static constructor runs once, at the first access to a member of this nested type,
        /// so the manager is built lazily; the runtime runs that constructor only once even when
        /// several threads reach it together.
        /// </summary>
        private class SingletonInternal
        {
            internal static readonly FileTransfersManager instance;

            static SingletonInternal()
            {
                instance = Create();
            }

            internal static bool InstanceCreated
            {
                get
                {
                    // Reading this member runs the static constructor first, so the check itself
                    // creates the manager rather than reporting whether something else already
                    // asked for Instance.
                    return instance != null;
                }
            }

            private static FileTransfersManager Create()
            {
                FileTransfersManager returnObj = new FileTransfersManager();

                return returnObj;
            }
        }
        #endregion

        #region Public Properties

        public static bool InstanceCreated
        {
            get
            {
                return SingletonInternal.InstanceCreated;
            }
        }

        #endregion

        #region Events
        public event EventHandler QueUploadCompleted;
        /// <summary>
        /// Handlers receive null rather than EventArgs.Empty as the event data.
        /// </summary>
        protected void FireQueUploadCompleted()
        {
            if (QueUploadCompleted != null)
            {
                QueUploadCompleted(this, null);
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Guards list insertion, removal and clearing, the choice of the next transfer, and the
        /// filtered enumerations below.
        /// </summary>
        private readonly object lockingKey = new object();

        #endregion
        #region Management Variables

        /// <summary>
        /// When true, the next pick makes the chosen transfer current without starting it, and the
        /// flag is reset, so only one pick is skipped.
        /// </summary>
        private bool cancelTranferRequested;
        private FileTransfer currentTransfer;

        /// <summary>
        /// Starts as true, so items inserted before any Start call are processed at once if the
        /// service is connected.
        /// </summary>
        private bool isRunning = true;
        private bool isTransfering;
        private bool disposed = false;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FileTransfersManager"/> class.
        /// </summary>
        protected FileTransfersManager()
            : base()
        {
            // Building the manager therefore accesses QMService.Instance; this subscription is
            // removed in Dispose.
            QMService.Instance.ConnectionStatusChanged += new EventHandler<EventArgs<ConnectionState>>(ClearTransferManagerWhenReconnecting);
        } 
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static FileTransfersManager Instance
        {
            get
            {
                return SingletonInternal.instance;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the manager is transfering one File.
        /// </summary>
        /// <value><c>true</c> if this instance is transfering; otherwise, <c>false</c>.</value>
        public bool IsTransfering
        {
            get
            {
                return isTransfering;
            }
            protected set
            {
                isTransfering = value;
                RaisePropertyChanged("IsTransfering");

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set
            {
                isRunning = value;
                RaisePropertyChanged("IsRunning");
            }
        }

        public FileTransfer CurrentTransfer
        {
            get
            {
                return currentTransfer;
            }
            // Moves the PropertyChanged subscription from the old transfer to the new one, so only
            // the current transfer drives OnCurrentTransferPropertyChanged; setting null detaches
            // it.
            set
            {
                if (currentTransfer != null)
                {
                    currentTransfer.PropertyChanged -= OnCurrentTransferPropertyChanged;
                }
                currentTransfer = value;
                if (currentTransfer != null)
                {
                    currentTransfer.PropertyChanged += OnCurrentTransferPropertyChanged;
                }
                RaisePropertyChanged("CurrentTransfer");
            }
        }

        private void OnCurrentTransferPropertyChanged(object _sender, PropertyChangedEventArgs _e)
        {
            FileTransfer currentTransfer = _sender as FileTransfer;
            if (_e.PropertyName == "Status" && currentTransfer != null)
            {
                // The slot is freed on Completed for uploads or downloads, and on Cancelled or
                // Error for any transfer; a Completed transfer of another type keeps the slot.
                if (((currentTransfer.Status == TransferState.Completed && (currentTransfer is FileUpload)) ||
                    (currentTransfer.Status == TransferState.Completed && (currentTransfer is FileDownload))) ||
                    currentTransfer.Status == TransferState.Cancelled || currentTransfer.Status == TransferState.Error)
                {
                    // This must come before the pick, because ProcessNextPendingTransfer only
                    // replaces a null or Pending current transfer; it also detaches this handler
                    // from the finished item.
                    CurrentTransfer = null;
                    IsTransfering = false;
                    if (IsRunning && QMService.IsConnected)
                    {
                        ProcessNextPendingTransfer();
                    }

        }
            }
        }

        /// <summary>
        /// Cancels and empties the list in cased of flash or disconnection
        /// </summary>
        /// <param name="sender">object sending event</param>
        /// <param name="_connectionStateEventsArgs">Connection status event arguments</param>
        private void ClearTransferManagerWhenReconnecting(object sender, EventArgs<ConnectionState> _connectionStateEventsArgs)
        {
            // Connecting calls Clear, which cancels active items and empties the list but leaves
            // IsRunning as it was; LoginFailed and Disconnected only stop the queue and keep the
            // items; any other state is ignored.
            switch (_connectionStateEventsArgs.Value)
            {
                case ConnectionState.Connected:
                    //transfer possible
                    Start();
                    break;
                case ConnectionState.Connecting:
                    //Transfer impossible
                    Clear();
                    break;
                case ConnectionState.LoginFailed:
                    //Transfer impossible

                    Stop();
                    break;
                case ConnectionState.Disconnected:
                    //Transfer impossible
                    Stop();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Starts processing file transfers requests in order
        /// </summary>
        public void Start()
        {
            IsRunning = true;
            ProcessNextPendingTransfer();
        }

        /// <summary>
        /// Stops processing file transfers requests in order.
        /// </summary>
        public void Stop()
        {
            // Only a transfer in Transferring is cancelled; one in another state, such as
            // Publishing, stays as CurrentTransfer even though IsTransfering is then set to false.
            if (CurrentTransfer != null && CurrentTransfer.Status ==  TransferState.Transferring)
            {
                FileTransfer transferToCancel = CurrentTransfer;
                // Cleared before the cancel, so no status change raised by CancelTransfer reaches
                // OnCurrentTransferPropertyChanged, which could start the next item while the
                // queue is stopping.
                CurrentTransfer = null;                
                transferToCancel.CancelTransfer();
            }
            IsRunning = false;
            IsTransfering =  false;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets call when the status of an items in the list change
        /// </summary>
        /// <param name="_sender">event sender</param>
        /// <param name="_e">event arguments</param>
        protected void OnAnyTransferPropertyChanged(object _sender, PropertyChangedEventArgs _e)
        {
            // Subscribed for every inserted item, unlike OnCurrentTransferPropertyChanged, which
            // sees only the current one.
            FileTransfer transfer = _sender as FileTransfer;
            if (_e.PropertyName == "Status" && transfer != null)
            {
                // QueUploadCompleted is raised for Error as well as Completed, so handlers must
                // check the sender's Status to tell the two apart.
                if (transfer.Status == TransferState.Completed || transfer.Status == TransferState.Error)
                {
                    if (transfer is QueFileUpload)
                    {
                        FireQueUploadCompleted();
                    }
                }
                if (transfer.Status == TransferState.Transferring)
                {
                    IsTransfering = true;
                }
                // Any item that becomes Pending while nothing is transferring and the queue is
                // running triggers a pick.
                if (transfer.Status == TransferState.Pending && !IsTransfering && IsRunning)
                {
                    ProcessNextPendingTransfer();
                }
            }
        }

        /// <summary>
        /// Processes the next pending transfers.
        /// </summary>
        protected void ProcessNextPendingTransfer()
        {
            // When not connected, nothing is picked; a later Connected status calls Start, which
            // tries again.
            if (QMService.IsConnected)
            {
                lock (lockingKey)
                {
                    // PendingTransfers takes the same lock again on this thread; Monitor locks are
                    // reentrant, so this does not deadlock.
                    FileTransfer pendingTransfer = NextPendingTransfers();
                    // A current transfer still running or publishing keeps the slot; one never started stays pickable.
                    if (pendingTransfer != null && (CurrentTransfer == null || CurrentTransfer.Status == TransferState.Pending))
                    {
                        CurrentTransfer = pendingTransfer;
                        if (cancelTranferRequested)
                        {
                            cancelTranferRequested = false;
                        }
                        else
                        {
                            // Start runs inside the lock, so any handlers it raises synchronously
                            // run on this thread while the lock is still held.
                            CurrentTransfer.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nexts the pending transfers.
        /// </summary>
        /// <returns></returns>
        protected FileTransfer NextPendingTransfers()
        {
            // Returns the first item in list order that is Pending and not IsTransferring, or
            // null. Returning from inside the loop disposes the iterator, which releases the lock
            // that PendingTransfers took.
            foreach (FileTransfer transfer in PendingTransfers())
            {
                if (!transfer.IsTransferring && transfer.Status == TransferState.Pending)
                {
                    return transfer;
                }
            }
            return null;
        }
        /// <summary>
        /// Checks if there are any pending transfers or an active transfer
        /// </summary>
        /// <returns>Returns if there are any pending items in the file transfer manager</returns>
        public bool IsTransferringOrHavePendingTransfers()
        {
            //Check if there is any active transfer
            int count = 0;
            // Returns true if IsTransfering is set or at least one item is Pending; the loop
            // counts every pending item, but only whether the count is zero matters.
            if(IsTransfering) return true;
            //Check if there are any files to transfer
            else if (this.Count > 0)
            {
                foreach (FileTransfer item in PendingTransfers()) count++;
            }
            if (count > 0) return true;
            return false;
          
        }

        #endregion

        #region Overriden List Methods
        /// <summary>
        /// Inserts the item.
        /// </summary>
        /// <param name="_index">The _index.</param>
        /// <param name="_item">The _item.</param>
        protected override void InsertItem(int _index, FileTransfer _item)
        {
            // A null item is rejected before any handler is attached.
            if (_item is null)
            {
                throw new ArgumentNullException("_item", "File transfer item is null when inserting in the manager");
            }
            lock (lockingKey)
            {
                // The handler is attached and the item inserted under the lock, so an enumeration
                // on another thread never sees the item without its handler.
                _item.PropertyChanged += OnAnyTransferPropertyChanged;
                base.InsertItem(_index, _item);
                RaisePropertyChanged("Count");
            }
            // The pick happens outside the lock; ProcessNextPendingTransfer takes the lock itself.
            if (!IsTransfering && IsRunning)
            {
                ProcessNextPendingTransfer();
            }

        }

        /// <summary>
        /// Clears the items.
        /// </summary>
        protected override void ClearItems()
        {
            // CurrentTransfer is cleared first, so cancelling items does not reach
            // OnCurrentTransferPropertyChanged and start a pick. Items in Transferring or
            // Publishing are cancelled before the list is emptied.
            lock (lockingKey)
            {
                //Cancels any tranfer that is currently running
                CurrentTransfer = null;
                IsTransfering = false;
                foreach (FileTransfer item in Items)
                {
                    if (item.Status ==  TransferState.Transferring || item.Status == TransferState.Publishing)
                    {
                        item.CancelTransfer();
                    }
                }
                base.ClearItems();
                RaisePropertyChanged("Count");
            }
        }

        /// <summary>
        /// Removes the item.
        /// </summary>
        /// <param name="_index">The _index.</param>
        protected override void RemoveItem(int _index)
        {
            lock (lockingKey)
            {
                // An item in Transferring is left in the list and no error is raised. Items in any
                // other state, including Publishing, are unsubscribed and removed.
                if (this[_index].Status == TransferState.Transferring)
                {
                    return;
                }
                 this[_index].PropertyChanged -= OnAnyTransferPropertyChanged;                
                base.RemoveItem(_index);
                RaisePropertyChanged("Count");
            }
        } 
        #endregion

        #region Public named methods
        /// <summary>
        /// This iterator is lazy: the lock is taken at the first MoveNext and held until the
        /// enumeration ends or the enumerator is disposed, so callers holding it open block inserts
        /// and removals from other threads.
        /// </summary>
        public IEnumerable<FileTransfer> PendingTransfers()
        {
            lock (lockingKey)
            {
                foreach (FileTransfer aTransfer in this)
                {
                    if (aTransfer.Status == TransferState.Pending)
                    {
                        yield return aTransfer;
                    }
                }
            }
        }

        public IEnumerable<FileTransfer> CompletedTransfers()
        {
            lock (lockingKey)
            {
                foreach (FileTransfer aTransfer in this)
                {
                    if (aTransfer.Status == TransferState.Completed)
                    {
                        yield return aTransfer;
                    }
                }
            }
        }

        public IEnumerable<FileTransfer> ErrorTransfers()
        {
            lock (lockingKey)
            {
                foreach (FileTransfer aTransfer in this)
                {
                    if (aTransfer.Status == TransferState.Error)
                    {
                        yield return aTransfer;
                    }
                }
            }
        }

        public IEnumerable<FileTransfer> CancelledTransfers()
        {
            lock (lockingKey)
            {
                foreach (FileTransfer aTransfer in this)
                {
                    if (aTransfer.Status == TransferState.Cancelled)
                    {
                        yield return aTransfer;
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy, lock-holding pattern, filtered on Transferring.
        /// </summary>
        public IEnumerable<FileTransfer> TransferringTransfers()
        {
            lock (lockingKey)
            {
                foreach (FileTransfer aTransfer in this)
                {
                    if (aTransfer.Status == TransferState.Transferring)
                    {
                        yield return aTransfer;
                    }
                }
            }
        }

        #endregion

        #region Public static and instance methods

        /// <summary>
        /// Removes items in Completed, Pending, Cancelled and Error, in that order; items in
        /// Transferring, Publishing or any other state stay.
        /// </summary>
        public void RemoveAllNotRunningTransfer()
        {
            RemoveAllCompletedTransfers();
            RemoveAllPendingTransfers();
            RemoveAllCancelledTransfers();
            RemoveAllErrorTransfers();
        }
        
        /// <summary>
        /// Removes all error transfers.
        /// </summary>
        public void RemoveAllErrorTransfers()
        {
            // The snapshot list finishes the enumeration, which also releases the lock, before
            // Remove changes the list; removing while the live iterator runs would change the
            // collection under it. Contains skips items already removed in between.
            foreach (var transfer in new List<FileTransfer>(ErrorTransfers()))
            {
                if (Contains(transfer))
                {
                    Remove(transfer);
                }
            }
        }

        /// <summary>
        /// Removes all pending transfers.
        /// </summary>
        public void RemoveAllPendingTransfers()
        {
            foreach (var transfer in new List<FileTransfer>(PendingTransfers()))
            {
                if (Contains(transfer))
                {
                    Remove(transfer);
                }
            }
        }

        /// <summary>
        /// Removes all cancelled transfers.
        /// </summary>
        public void RemoveAllCancelledTransfers()
        {
            foreach (var transfer in new List<FileTransfer>(CancelledTransfers()))
            {
                if (Contains(transfer))
                {
                    Remove(transfer);
                }
            }
        }

        /// <summary>
        /// Removes all completed transfers.
        /// </summary>
        public void RemoveAllCompletedTransfers()
        {
            foreach (var transfer in new List<FileTransfer>(CompletedTransfers()))
            {
                if (Contains(transfer))
                {
                    Remove(transfer);
                }
            }
        }
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Items.Clear works on the inner list and skips ClearItems, so no transfer is cancelled
        /// and no item handler is detached. The disposed flag makes repeated calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (Items != null) 
                        Items.Clear();
                }

                // QMService.Instance is only touched when IsInstanceNull reports that an instance
                // exists.
                if(!QMService.IsInstanceNull())
                {
                    QMService.Instance.ConnectionStatusChanged -= ClearTransferManagerWhenReconnecting;
                }
                disposed = true; 
            }
        }

        /// <summary>
        /// The finalizer path still detaches from QMService but leaves the items untouched.
        /// </summary>
        ~FileTransfersManager()
        {
            Dispose(false);              
        }
        #endregion
    }
}
