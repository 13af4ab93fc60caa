/*
 * Declares an ApplicationException subclass that adds no state or behaviour of its own.
 */
using System;

namespace Torrira.Data
{

    public class CBMissingResultSequenceException : System.ApplicationException
    {
        public CBMissingResultSequenceException() { }
        public CBMissingResultSequenceException(string _message) : base(_message) { }
        /// <summary>
        /// Keeps the causing exception as InnerException so that its stack trace is not lost.
        /// </summary>
        public CBMissingResultSequenceException(string _message, Exception _inner) : base(_message, _inner) { }
    }
}
