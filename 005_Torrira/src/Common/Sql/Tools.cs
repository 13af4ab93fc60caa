namespace Torrira.Common.Sql
{
    /// <summary>
    /// Helpers for building SQL text.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Joins a condition to the ones already built, with OR (_or) or AND; an empty _condition
        /// gives the new one alone. With _parenthesis the new condition is put in brackets.
        /// </summary>
        public static string ConcatSqlCondition(string _condition, string _newCondition, bool _or, bool _parenthesis)
        {
            if (_parenthesis)
                _newCondition = "(" + _newCondition + ")";
            if (string.IsNullOrEmpty(_condition))
                return _newCondition;
            return _condition + (_or ? " OR " : " AND ") + _newCondition;
        }
    }
}
