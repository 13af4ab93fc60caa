namespace Torrira.Business.Acuity
{
    /// <summary>
    /// Stored as a byte, starting at 1, so 0 is not a valid value.
    /// </summary>
    public enum ConditionType : byte
    {
        And = 1,
        Or = 2,
        /// <summary>
        /// User defined condition.
        /// Only available in the skiplogic basic mode.
        /// </summary>
        Custom = 3
    }
}
