using System;
using System.Collections.Generic;

namespace Torrira.Common.Sql
{
    /// <summary>
    /// The values of one filter criterion (interviewer ids, result codes, languages...), each
    /// becoming one alternative of a WHERE condition.
    /// </summary>
    [Serializable]
    public class WhereConditionStringCollection
    {
        private readonly List<string> m_values = new List<string>();

        public List<string> Values
        {
            get { return m_values; }
        }

        public void Add(string _value)
        {
            m_values.Add(_value);
        }

        public int Count()
        {
            return m_values.Count;
        }

        public string GetValue(int _index)
        {
            return m_values[_index];
        }

        public void Clear()
        {
            m_values.Clear();
        }
    }
}
