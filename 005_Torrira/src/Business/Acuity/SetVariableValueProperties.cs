namespace Torrira.Business.Acuity
{
    /// <summary>
    /// Numbered properties of a set variable value action.
    /// </summary>
    public enum SetVariableValueProperties : int
    {
        /// <summary>
        /// The id of the variable to set.
        /// </summary>
        VariableId = 0,
        /// <summary>
        /// The value setting type (see ValueType class).
        /// </summary>
        ValueType = 1,
        /// <summary>
        /// The value of the referenced variable.
        /// Expected format is "focus x-x"
        /// </summary>
        Value = 2,
        /// <summary>
        /// Used when the variable is a matrix.
        /// </summary>
        MatrixIndex = 3,
    }
}
