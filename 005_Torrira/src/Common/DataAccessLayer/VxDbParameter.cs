using System;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// A query parameter. The type tag is taken loosely by the callers (an Int may carry text),
    /// so the value is sent as given and the provider infers its SQL type.
    /// </summary>
    [Serializable]
    public class VxDbParameter : VxParameter
    {
        public VxDbParameter(VxDbType _type, string _name, object _value)
            : base(_name, _value)
        {
        }

        public VxDbParameter(string _name, object _value)
            : base(_name, _value)
        {
        }
    }
}
