using System;

namespace Torrira.Common.Sql
{
    /// <summary>
    /// Helpers that build T-SQL text.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Appends _newCondition to _condition with OR (_useOr) or AND; _addBrackets puts the new
        /// condition in brackets. An empty _condition gives the new condition alone.
        /// </summary>
        public static string ConcatSqlCondition(string _condition, string _newCondition, bool _useOr, bool _addBrackets)
        {
            if (_addBrackets)
                _newCondition = "(" + _newCondition + ")";
            if (string.IsNullOrEmpty(_condition))
                return _newCondition;
            return _condition + (_useOr ? " OR " : " AND ") + _newCondition;
        }

        /// <summary>
        /// A Unicode string literal, quotes doubled: O'Brien gives N'O''Brien'.
        /// </summary>
        public static string ToSqlLiteral(string _value)
        {
            return "N'" + (_value ?? string.Empty).Replace("'", "''") + "'";
        }
    }
}
