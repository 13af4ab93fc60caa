using System;
using System.Collections;

namespace Torrira.Common.Collections
{
    /// <summary>
    /// A SortedList that also takes integer keys with string values; a missing key reads as null.
    /// </summary>
    [Serializable()]
    public class SortedListEx : SortedList, ISortedListEx
    {
        public void Add(int _key, string _value)
        {
            base.Add(_key, _value);
        }

        /// <summary>
        /// The value of _key as text, or _default when the key is missing.
        /// </summary>
        public string this[string _key, string _default]
        {
            get { return ContainsKey(_key) ? (string)base[_key] : _default; }
        }
    }
}
