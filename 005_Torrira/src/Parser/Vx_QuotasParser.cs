/*
 * Builds an ANTLR CommonTree for a quota definition by recursive descent. GetTreeString tokenizes
 * the whole text into m_tokens, which always end with an EOF token, and the grammar methods then
 * consume those tokens through Match, the only place m_index advances. Match is also the only
 * place that reports an error: it sets HasError, the position and ErrorMessage, then throws, and
 * GetTreeString turns the throw into a null tree. Structural nodes get empty-text tokens placed
 * where they start, so a walker can read a position from every node.
 */
using System;
using System.Collections.Generic;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace Torrira.Parser
{
    /// <summary>
    /// Parses a quota definition into the tree that Vx_QuotasWalker walks. The syntax:
    ///   quota         : orQuota EOF                              ^(QUOTA orQuota)
    ///   orQuota       : crossQuota ('+' crossQuota)*              ^(OR crossQuota+) when there are several
    ///   crossQuota    : primary ('*' primary)*                    ^(CROSS primary+) when there are several
    ///   primary       : '(' orQuota ')'                           ^(LP orQuota)
    ///                 | ALIAS quotaChoices?                       ^(SIMPLE ALIAS quotaChoices?)
    ///   quotaChoices  : '(' listArguments ')'                     ^(CHOICES listArguments)
    ///   listArguments : argument (',' argument)*                  ^(LIST argument+)
    ///   argument      : '[' getArgument (',' getArgument)* ']'    ^(GROUP ARG+)
    ///                 | getArgument
    ///   getArgument   : INT ('-' INT)?                            ^(ARG INT INT?)
    /// e.g. "GENDER * AGE(1, 2, [3, 4-6]) + (REGION + CITY)". Lines count from 1 and positions in
    /// a line from 0; the first syntax error stops the parse.
    /// </summary>
    [Serializable]
    public class Vx_QuotasParser
    {
        /// <summary>
        /// EOF, ALIAS, INT and PUNCT are token types; QUOTA through ARG label the structural nodes,
        /// and Vx_QuotasWalker switches on them.
        /// </summary>
        public const int EOF = -1;
        public const int ALIAS = 4;
        public const int INT = 5;
        public const int PUNCT = 6;
        public const int QUOTA = 7;
        public const int OR = 8;
        public const int CROSS = 9;
        public const int LP = 10;
        public const int SIMPLE = 11;
        public const int CHOICES = 12;
        public const int LIST = 13;
        public const int GROUP = 14;
        public const int ARG = 15;

        private List<CommonToken> m_tokens;
        private int m_index;

        /// <summary>
        /// Set only when Match fails; GetTreeString resets HasError and ErrorMessage but not the
        /// position.
        /// </summary>
        public bool HasError { get; set; }

        public string ErrorMessage { get; set; }

        public int Line { get; set; }

        public int CharPositionInLine { get; set; }

        /// <summary>
        /// The tree of the quota text, or null with the error fields set.
        /// </summary>
        public CommonTree GetTreeString(string _quotaText)
        {
            HasError = false;
            ErrorMessage = "";
            try
            {
                Tokenize(_quotaText ?? "");
                // The root takes the first token's position. For an empty text that token is EOF,
                // and Primary then fails because it expects an alias.
                CommonTree root = Node(QUOTA, Current);
                root.AddChild(OrQuota());
                // Requires every token to be used: 'A B' fails at B.
                Match(EOF);
                return root;
            }
            catch (RecognitionException)
            {
                return null;
            }
        }

        private void Tokenize(string _text)
        {
            m_tokens = new List<CommonToken>();
            m_index = 0;
            int line = 1, column = 0;
            for (int i = 0; i < _text.Length; )
            {
                char c = _text[i];
                int start = i;
                // The first character picks the type: a letter or _ starts an alias that continues
                // with letters, digits and _, a digit starts an integer, and anything else,
                // whitespace included, is a one-character PUNCT.
                int type = char.IsLetter(c) || c == '_' ? ALIAS : char.IsDigit(c) ? INT : PUNCT;
                if (type != PUNCT)
                {
                    while (i < _text.Length && (type == ALIAS ? char.IsLetterOrDigit(_text[i]) || _text[i] == '_' : char.IsDigit(_text[i])))
                        i++;
                }
                else
                {
                    i++;
                }
                // Whitespace advances the position but gives no token; for AGE(1 the tokens are
                // AGE at column 0, ( at 3 and 1 at 4.
                if (!char.IsWhiteSpace(c))
                    m_tokens.Add(new CommonToken(type, _text.Substring(start, i - start)) { Line = line, CharPositionInLine = column });
                column += i - start;
                if (c == '\n')
                {
                    line++;
                    column = 0;
                }
            }
            m_tokens.Add(new CommonToken(EOF, "<EOF>") { Line = line, CharPositionInLine = column });
        }

        private CommonToken Current
        {
            get { return m_tokens[m_index]; }
        }

        private bool Is(string _punct)
        {
            return Current.Type == PUNCT && Current.Text == _punct;
        }

        private static CommonTree Node(int _type, CommonToken _at)
        {
            // The empty-text token sits at _at's position, which the walker reads before it calls
            // its hooks.
            return new CommonTree(new CommonToken(_type, "") { Line = _at.Line, CharPositionInLine = _at.CharPositionInLine });
        }

        private static CommonTree Wrap(int _type, List<CommonTree> _parts)
        {
            // A single part is returned as it is, so OR and CROSS nodes have two or more children,
            // and each takes its first part's position.
            if (_parts.Count == 1)
                return _parts[0];
            CommonTree node = new CommonTree(new CommonToken(_type, "") { Line = _parts[0].Line, CharPositionInLine = _parts[0].CharPositionInLine });
            _parts.ForEach(node.AddChild);
            return node;
        }

        /// <summary>
        /// Consumes the current token when it is of the type (a PUNCT token also of the text).
        /// </summary>
        private CommonTree Match(int _type, string _punct = null)
        {
            CommonToken token = Current;
            if (token.Type != _type || (_punct != null && token.Text != _punct))
            {
                HasError = true;
                Line = token.Line;
                CharPositionInLine = token.CharPositionInLine;
                // The message counts the column from 1, the CharPositionInLine property from 0.
                ErrorMessage = "##Global_Line## " + Line + ":" + (CharPositionInLine + 1) + " '" + token.Text + "' ##Global_IsInvalid##";
                throw new RecognitionException();
            }
            m_index++;
            // For ALIAS and INT, this leaf carries the text into the tree; for punctuation, the
            // caller drops it.
            return new CommonTree(token);
        }

        private CommonTree OrQuota()
        {
            List<CommonTree> parts = new List<CommonTree> { CrossQuota() };
            while (Is("+"))
            {
                Match(PUNCT);
                parts.Add(CrossQuota());
            }
            // Each part of an or-ed quota is a crossed quota, so '+' binds looser than '*': A * B
            // + C gives OR(CROSS(A, B), SIMPLE C).
            return Wrap(OR, parts);
        }

        private CommonTree CrossQuota()
        {
            List<CommonTree> parts = new List<CommonTree> { Primary() };
            while (Is("*"))
            {
                Match(PUNCT);
                parts.Add(Primary());
            }
            return Wrap(CROSS, parts);
        }

        private CommonTree Primary()
        {
            // A '(' before any alias opens a bracketed quota, and after an alias it opens the
            // choice list, so (A) and A(1) take different branches.
            if (Is("("))
            {
                CommonTree lp = Node(LP, Current);
                Match(PUNCT);
                lp.AddChild(OrQuota());
                Match(PUNCT, ")");
                return lp;
            }
            // Made before Match, so it takes the alias's position; without choices, the alias is
            // its only child, which the walker reads as all of the question's choices.
            CommonTree simple = Node(SIMPLE, Current);
            simple.AddChild(Match(ALIAS));
            if (Is("("))
            {
                CommonTree choices = Node(CHOICES, Current);
                Match(PUNCT);
                choices.AddChild(ListArguments());
                Match(PUNCT, ")");
                simple.AddChild(choices);
            }
            return simple;
        }

        private CommonTree ListArguments()
        {
            CommonTree list = Node(LIST, Current);
            // The loop condition consumes the separating comma itself; Match never returns null,
            // so that test only serves to advance.
            do
            {
                if (Is("["))
                {
                    // A group holds only single codes or ranges, so groups cannot nest.
                    CommonTree group = Node(GROUP, Current);
                    Match(PUNCT);
                    group.AddChild(GetArgument());
                    while (Is(","))
                    {
                        Match(PUNCT);
                        group.AddChild(GetArgument());
                    }
                    Match(PUNCT, "]");
                    list.AddChild(group);
                }
                else
                {
                    list.AddChild(GetArgument());
                }
            }
            while (Is(",") && Match(PUNCT) != null);
            return list;
        }

        private CommonTree GetArgument()
        {
            CommonTree argument = Node(ARG, Current);
            // A range keeps both bounds as INT children without ordering them: 4-6 gives ARG(4,
            // 6), and 6-4 is accepted as well.
            argument.AddChild(Match(INT));
            if (Is("-"))
            {
                Match(PUNCT);
                argument.AddChild(Match(INT));
            }
            return argument;
        }
    }
}
