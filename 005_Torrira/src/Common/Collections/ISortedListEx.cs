using System;

namespace Torrira.Common.Collections
{
    /// <summary>
    /// A sorted list that receives values by integer key.
    /// </summary>
    public interface ISortedListEx
    {
        void Add(int _key, string _value);
    }
}
