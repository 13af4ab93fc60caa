/*
 * First-in, first-out handoff between threads: producers post items and a consumer takes them with
 * a bounded wait, using the queue itself as the monitor lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Torrira.Business.Threading
{
    [Serializable]
    public class InterThreadMessageQueue<T>
    {
        #region Private Properties

        private Queue<T> _queue = new Queue<T>();

        #endregion Private Properties

        #region Public Methods

        public void PostItem(T item)
        {
            lock (_queue)
            {
                _queue.Enqueue(item);
                // Pulses only when the queue goes from empty to one item, because a reader can
                // only be waiting while the queue is empty.
                if (_queue.Count == 1)
                {
                    Monitor.Pulse(_queue); // Signal job posted
                }
            }
        }

        /// <summary>
        /// maxWait is in milliseconds, and 0 means do not wait. On timeout it returns default(T),
        /// which cannot be told apart from a posted default value.
        /// </summary>
        public T GetItem(int maxWait)
        {
            lock (_queue)
            {
                if (_queue.Count == 0)
                {
                    if (maxWait == 0)
                    {
                        return default(T);
                    }
                    Monitor.Wait(_queue, maxWait);
                    if (_queue.Count == 0)
                    {
                        return default(T);
                    }
                }
                return _queue.Dequeue();
            }
        }
        #endregion Public Methods
    }
}
