using System;
using System.Collections.Generic;

namespace Torrira.Business.Collections
{
    /// <summary>
    /// Maintain a dictionary with an most used item, when item
    /// count too big it remove some items based on maximum limitation policy.
    /// the Keys, Values, Contains, ContainsKey, Items are not referrencing the use date.
    /// only the this[TKey key] are referrencing the getted value as being used.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class MostUsedItemDictionary<TKey, TValue> : IDictionary<TKey, TValue> where TValue : IMostUsedItem
    {
        #region Public Event

        /// <summary>
        /// Raised before an automatic clean from Add; a handler that sets Cancel makes Add skip the
        /// new item.
        /// </summary>
        public event AutoCleaningItemHandler AutoCleaningItemRequest;
        /// <summary>
        /// Raised with the chosen keys before any is removed; setting Cancel keeps every item.
        /// </summary>
        public event BeforeCleaningItemHandler BeforeCleaningItems;
        /// <summary>
        /// Raised with the same key list once the items are removed.
        /// </summary>
        public event AfterCleaningItemHandler AfterCleaningItems;
        /// <summary>
        /// a delegat handler
        /// </summary>
        /// <param name="_e"></param>
        public delegate void AutoCleaningItemHandler(CleaningItemsEvent _e);
        /// <summary>
        /// a delegat handler
        /// </summary>
        /// <param name="e"></param>
        public delegate void BeforeCleaningItemHandler(CleaningItemsEvent e);
        /// <summary>
        /// a delegat handler
        /// </summary>
        /// <param name="e"></param>
        public delegate void AfterCleaningItemHandler(CleaningItemsEvent e);
        #endregion

        #region Public properties

        /// <summary>
        /// Without arguments the capacity stays -1, so Add never cleans automatically.
        /// </summary>
        public MostUsedItemDictionary() { }
        /// <summary>
        /// Create a new MostUsedItemDictionary witha maximum capacity, a flag
        /// enabling the automatic cleaning and the amount of item to be cleaned
        /// </summary>
        /// <param name="_maximumCapacity">Maximum capacity</param>
        /// <param name="_autoCleanOldest">If it will automaticly removeitem</param>
        /// <param name="_numberItemToBeCleaned">Maximum amount of item to clean</param>
        public MostUsedItemDictionary(long _maximumCapacity,
            bool _autoCleanOldest,
            int _numberItemToBeCleaned)
        {
            // Capacity is counted in summed CapacityUsage of the values, not in item count.
            this.maximumCapacity = _maximumCapacity;
            this.autoCleanOldest = _autoCleanOldest;
            // Up to this many of the least recently used keys are removed per clean.
            this.numberItemToBeCleaned = _numberItemToBeCleaned;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Inner dictionary mapping TKey to TValue
        /// </summary>
        private Dictionary<TKey, TValue> cache = new Dictionary<TKey, TValue>();
        /// <summary>
        /// Inner dictionary mapping TKey to the last accessed
        /// using time
        /// </summary>
        private Dictionary<TKey, DateTime> usedTime = new Dictionary<TKey, DateTime>();
        /// <summary>
        /// inner maximum capacity
        /// </summary>
        private long maximumCapacity = -1;
        /// <summary>
        /// Automatically removeing oldest item
        /// </summary>
        private bool autoCleanOldest = true;
        /// <summary>
        /// Maximum clean up
        /// </summary>
        private int numberItemToBeCleaned = 20;
        /// <summary>
        /// Track how may is used.
        /// </summary>
        private long usedCapacity;

        #endregion

        #region Service

        /// <summary>
        /// Call for item cleaning and raise item cleaning events
        /// </summary>
        /// <returns>True if the cleaning succeded</returns>
        private bool AutoCleanLessUsedItem()
        {
            //can be cancelled?
            if (this.AutoCleaningItemRequest != null)
            {
                // No keys are known yet at this point, so the event carries null.
                CleaningItemsEvent e = new CleaningItemsEvent(null);
                this.AutoCleaningItemRequest(e);
                //if someone stroped the auto cleaning
                if (e.Cancel)
                {
                    // Returning false tells Add to drop the new item rather than exceed capacity.
                    return false;
                }
            }
            // The clean runs whether or not it actually frees enough capacity for the new item.
            this.ForceCleanLessUsedItem();
            return true;
        }

        /// <summary>
        /// Call for item cleaning and raise item cleaning events
        /// </summary>
        public void ForceCleanLessUsedItem()
        {
            //Find items to be cleaned
            List<TKey> keysToRemove = new List<TKey>();
            // A copy of the keys, so picked keys can be removed from it without touching usedTime.
            List<TKey> usedTimeKeys = new List<TKey>(usedTime.Keys);
            // Each pass picks the single oldest remaining key, so choosing n keys costs n scans
            // over all keys.
            while (keysToRemove.Count < numberItemToBeCleaned)
            {
                // Starting at now means only keys used strictly before this moment can be picked.
                DateTime lessTime = DateTime.Now;
                TKey lessTimeItem = default(TKey);
                bool found = false;

                foreach (TKey key in usedTimeKeys)
                {
                    // Strict comparison keeps the first key found when two keys share the same
                    // time.
                    if (usedTime[key] < lessTime)
                    {
                        lessTime = usedTime[key];
                        lessTimeItem = key;
                        found = true;
                    }
                }
                // Stops once no key is older than now, including when the cache is empty, so fewer
                // than the limit may be chosen.
                if (!found)
                {
                    break;
                }
                // A null key is never added to the remove list or taken from the copy; with a
                // non-empty copy the next scan would find it again.
                if (lessTimeItem != null)
                {
                    usedTimeKeys.Remove(lessTimeItem);
                    keysToRemove.Add(lessTimeItem);
                }
            }

            //raise cleaning event for bypassing remove
            if (this.BeforeCleaningItems != null)
            {
                // Handlers receive the live list, so adding or removing keys in it changes what is
                // removed.
                CleaningItemsEvent e = new CleaningItemsEvent(keysToRemove);
                this.BeforeCleaningItems(e);
                if (e.Cancel)
                {
                    // A cancelled clean removes nothing and skips the after event.
                    return;
                }
            }

            //after event approval clean all the items
            foreach (TKey key in keysToRemove)
            {
                // Goes through Remove so usedCapacity and usedTime are kept in step with the
                // cache.
                this.Remove(key);
            }

            //raise cleaning even for knwoing what hve been cleaned
            if (this.AfterCleaningItems != null)
            {
                // Raised even when the list is empty.
                this.AfterCleaningItems(new CleaningItemsEvent(keysToRemove));
            }
        }

        #endregion

        #region Public member and property

        /// <summary>
        /// Add a new Values corresponding to the inserted key
        /// </summary>
        /// <param name="key">Value key</param>
        /// <param name="value">value handle by the dictionary</param>
        public void Add(TKey key, TValue value)
        {
            // Cleaning is only checked once usedCapacity has already reached the maximum; an item
            // that overshoots it is still added.
            bool addItem = true;
            //Check if not over capacity
            if ((this.maximumCapacity != -1)
                && (this.usedCapacity >= this.maximumCapacity)
                && (autoCleanOldest))
            {
                // With autoCleanOldest off the item is added past the limit.
                addItem = AutoCleanLessUsedItem();
            }
            //Add something but cleaning not authorized
            if (addItem)
            {
                //if not allready there
                if (!cache.ContainsKey(key))
                {
                    // A key already present keeps its old value and capacity; the new value is
                    // ignored.
                    this.usedCapacity += value.CapacityUsage;
                    cache.Add(key, value);
                }

                //Also with the last accessed time
                if (!this.usedTime.ContainsKey(key))
                {
                    // Adding an existing key does not refresh its last used time.
                    this.usedTime.Add(key, DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Alway an item or not
        /// </summary>
        /// <param name="key">Item to tests</param>
        /// <returns>If the item is within the dictionary</returns>
        public bool ContainsKey(TKey key)
        {
            // Does not count as a use, so the key's age is unchanged.
            return this.cache.ContainsKey(key);
        }

        /// <summary>
        /// Access all the keys in the dictionary
        /// </summary>
        public ICollection<TKey> Keys
        {
            // Live key collection of the inner dictionary.
            get { return cache.Keys; }
        }

        /// <summary>
        /// Remove the item
        /// </summary>
        /// <param name="key">Item to be removed</param>
        /// <returns>If the deletion succeded</returns>
        public bool Remove(TKey key)
        {
            if (cache.ContainsKey(key))
            {
                // The stored value's CapacityUsage is subtracted, so the count stays right even if
                // the value was replaced through the indexer.
                TValue liTem = cache[key];
                //remove the value and capacity used
                this.usedCapacity -= liTem.CapacityUsage;
                //and the last used time
                usedTime.Remove(key);
                // The inner dictionary's result; true here because the key was just found.
                return cache.Remove(key);
            }
            // A missing key leaves usedCapacity and usedTime unchanged.
            return false;
        }

        /// <summary>
        /// Try to get a value. If not exest the result is false.
        /// </summary>
        /// <param name="key">Value to be get</param>
        /// <param name="value">Output gotten</param>
        /// <returns>true if the key is founded, otherwisse false</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            // Does not count as a use, unlike the indexer getter.
            return cache.TryGetValue(key, out value);
        }

        /// <summary>
        /// Get all the value used in the dictionary
        /// </summary>
        public ICollection<TValue> Values
        {
            // Live value collection of the inner dictionary.
            get { return cache.Values; }
        }

        /// <summary>
        /// Access an item related to the key. Care, in get
        /// this one update the value last used time.
        /// </summary>
        /// <param name="key">item specifier</param>
        /// <returns>The gotten or seted value</returns>
        public TValue this[TKey key]
        {
            get
            {
                // The time is written before the lookup, so reading a missing key leaves a
                // usedTime entry for it before the lookup throws.
                this.usedTime[key] = DateTime.Now;
                return cache[key];
            }
            // Setting replaces the counted capacity of any old value and records a use time.
            set
            {
                TValue oldValue;
                if (cache.TryGetValue(key, out oldValue))
                {
                    this.usedCapacity -= oldValue.CapacityUsage;
                }
                this.usedCapacity += value.CapacityUsage;
                cache[key] = value;
                this.usedTime[key] = DateTime.Now;
            }
        }

        /// <summary>
        /// Add a key value pairs
        /// </summary>
        /// <param name="item">key value pairs</param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            // Bypasses cleaning, and throws on a duplicate key.
            cache.Add(item.Key, item.Value);
            this.usedCapacity += item.Value.CapacityUsage;
            this.usedTime[item.Key] = DateTime.Now;
        }

        /// <summary>
        /// Remove all the items in the dictionary
        /// </summary>
        public void Clear()
        {
            // usedCapacity is reset here too.
            cache.Clear();
            usedTime.Clear();
            this.usedCapacity = 0;
        }

        /// <summary>
        /// Check if the dictionary contents a key
        /// </summary>
        /// <param name="item">key to look at</param>
        /// <returns>If the item has the key</returns>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            if (cache.ContainsKey(item.Key))
            {
                // Compares the stored value with Equals, so reference types match on identity
                // unless Equals is overridden.
                return cache[item.Key].Equals(item.Value);
            }
            return false;
        }

        /// <summary>
        /// not implemented
        /// </summary>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // Always throws.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Amount of currently used item in the dictionary
        /// </summary>
        public int Count
        {
            // Counts entries, not the summed capacity usage.
            get { return cache.Count; }
        }

        /// <summary>
        /// Check if the dictionary can be editable
        /// </summary>
        public bool IsReadOnly
        {
            // Always false.
            get { return false; }
        }

        /// <summary>
        /// if the item exist and key and value, remove the item
        /// </summary>
        /// <param name="item">An item</param>
        /// <returns>If the removal succeded</returns>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (cache.ContainsKey(item.Key))
            {
                if (cache[item.Key].Equals(item.Value))
                {
                    // Goes through Remove(TKey) so capacity and use time are updated too.
                    return this.Remove(item.Key);
                }
            }
            return false;
        }

        /// <summary>
        /// Gives an enumarator
        /// </summary>
        /// <returns>an inner dictionary enumerator</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumerates the inner dictionary; changing it while enumerating throws.
            return cache.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return cache.GetEnumerator();
        }

        #endregion
    }
}
