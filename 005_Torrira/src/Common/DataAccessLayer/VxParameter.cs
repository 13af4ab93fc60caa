/*
 * A parameter's name, value, direction and size; VxDbClient sends null as DBNull and a size only
 * when above 0, and writes Value back for non-input directions.
 */
using System;
using System.Data;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// A named value sent with a query; output values are written back after execution.
    /// </summary>
    [Serializable]
    public class VxParameter
    {
        private string m_name;
        private object m_value;
        /// <summary>
        /// Input by default, so nothing is copied back unless a caller changes it.
        /// </summary>
        private ParameterDirection m_direction = ParameterDirection.Input;
        private int m_size;

        public VxParameter(string _name, object _value)
        {
            m_name = _name;
            m_value = _value;
        }

        public string Name
        {
            get { return m_name; }
        }

        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public ParameterDirection Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        public int Size
        {
            get { return m_size; }
            set { m_size = value; }
        }
    }
}
