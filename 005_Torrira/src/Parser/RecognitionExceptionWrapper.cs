using System;

namespace Torrira.Parser
{
    /// <summary>
    /// A syntax error of an equation, handed to OnExceptionGenerated rather than thrown.
    /// </summary>
    [Serializable]
    public class RecognitionExceptionWrapper : Exception
    {
        public RecognitionExceptionWrapper(string _message, int _line, int _charPositionInLine)
            : base(_message)
        {
            Line = _line;
            CharPositionInLine = _charPositionInLine;
        }

        public int Line { get; private set; }
        public int CharPositionInLine { get; private set; }
    }
}
