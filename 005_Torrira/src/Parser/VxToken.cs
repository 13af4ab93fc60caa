using System;

namespace Torrira.Parser
{
    /// <summary>
    /// One token of an equation: its text and where it starts (line from 1, column from 0).
    /// </summary>
    [Serializable]
    public class VxToken
    {
        internal enum Kind { Word, Range, Literal, Operator, LeftBracket, RightBracket, Comma, End }

        private readonly string m_text;

        internal VxToken(Kind _kind, string _text, int _line, int _charPositionInLine)
        {
            TokenKind = _kind;
            m_text = _text;
            Line = _line;
            CharPositionInLine = _charPositionInLine;
        }

        internal Kind TokenKind { get; private set; }
        public int Line { get; private set; }
        public int CharPositionInLine { get; private set; }

        public string getText()
        {
            return m_text;
        }
    }
}
