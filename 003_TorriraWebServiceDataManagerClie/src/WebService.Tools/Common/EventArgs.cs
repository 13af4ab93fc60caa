/*
 * Wraps a single value of any type in an EventArgs, so one event can hand it to its handlers; the
 * value is set once, at construction.
 */
namespace Torrira.WebService.Tools.Common
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        private readonly T m_value;

        public EventArgs(T _value)
        {
            m_value = _value;
        }

        public T Value
        {
            get { return m_value; }
        }
    }
}
