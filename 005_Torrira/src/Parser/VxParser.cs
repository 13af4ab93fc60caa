/*
 * Turns an equation into an EquationNode tree by recursive descent. buildTree first tokenizes the
 * whole text into a list that always ends with an End token. The Parse methods then move
 * m_position through that list, one method per grammar level, and each finished condition goes to
 * the recognition callbacks. A syntax error goes through Fail, which throws the private
 * SyntaxError back to buildTree, where the tree is dropped; a refused alias or value only records
 * an error, and parsing goes on. The token list, cursor and result are fields, so an instance
 * parses one equation at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Torrira.Parser
{
    /// <summary>
    /// Parses a filter or stratum equation into a tree. The syntax:
    /// <code>
    /// equation  := [ or ]
    /// or        := and { OR and }
    /// and       := not { AND not }
    /// not       := NOT not | ( or ) | condition
    /// condition := alias operator value { , value }
    /// operator  := = | == | &lt;&gt; | != | &lt; | &gt; | &lt;= | &gt;=
    /// value     := code | #n | #n-#m | 'text'
    /// </code>
    /// e.g. (Q1=1,2 OR Q2=#2-#5) AND NOT AGE&lt;18 AND $Q&lt;&gt;1234. The alias $Q is the
    /// respondent id; any other alias names a question. =, &lt;&gt; take choice codes or ranges of
    /// choice numbers, the other comparisons one number. Keywords are case-insensitive.
    /// A syntax error is raised through OnExceptionGenerated and ends the parse; an alias, choice
    /// or range that the recognition callbacks refuse is raised through OnErrorGenerated. Every
    /// error is also listed in the result's Errors.
    /// </summary>
    [Serializable]
    public class VxParser
    {
        public event ParserErrorGeneratedDelegate OnErrorGenerated;
        public event ParserExceptionGeneratedDelegate OnExceptionGenerated;
        public event ParserWarningGeneratedDelegate OnWarningGenerated;
        public event QuestionAliasRecognizedDelegate OnQuestionAliasRecognized;
        public event QuestionChoiceRecognizedDelegate OnQuestionChoiceRecognized;
        /// <summary>
        /// Subscribed by the callers beside the other callbacks; the choices are resolved when the
        /// SQL is generated (RespondentFilterGenerator.OnResolveQuestionChoices), not here.
        /// </summary>
        public event ResolveQuestionChoicesDelegate OnResolveQuestionChoices;
        /// <summary>
        /// Raised only for Range values (#n or #n-#m), in place of OnQuestionChoiceRecognized.
        /// </summary>
        public event QuestionChoiceRangeRecognizedDelegate onChoiceRangeRecognized;

        /// <summary>
        /// Cursor state for one buildTree call: the tokens, the index of the current one, and the
        /// result that errors are added to.
        /// </summary>
        private List<VxToken> m_tokens;
        private int m_position;
        private ParsingResult m_result;

        /// <summary>
        /// Thrown inside the parser to stop at the first syntax error, once it is reported.
        /// </summary>
        private class SyntaxError : Exception
        {
        }

        /// <summary>
        /// An empty or null equation gives a result with no parse and no errors.
        /// </summary>
        public ParsingResult buildTree(string _equation)
        {
            m_result = new ParsingResult(_equation ?? "");
            try
            {
                m_tokens = Tokenize(m_result.Equation);
                m_position = 0;
                if (Current.TokenKind != VxToken.Kind.End)
                    m_result.Root = ParseOr();
                // Catches text after a complete expression: 'Q1=1 Q2=2' fails at Q2, because no
                // AND or OR joins the two conditions.
                if (Current.TokenKind != VxToken.Kind.End)
                    Fail(Current, "unexpected '" + Current.getText() + "'");
            }
            catch (SyntaxError)
            {
                // Every Fail path ends here, so the Errors already hold the message when the Root
                // is cleared.
                m_result.Root = null;
            }
            return m_result;
        }

        #region Syntax

        /// <summary>
        /// Never reads past the list, because Tokenize always appends End and no parse step
        /// advances over it: End is not a Word, value, operator or bracket.
        /// </summary>
        private VxToken Current
        {
            get { return m_tokens[m_position]; }
        }

        private bool IsKeyword(string _keyword)
        {
            // Only Word tokens count, so a quoted 'AND' is a value and not a keyword.
            return Current.TokenKind == VxToken.Kind.Word && string.Equals(Current.getText(), _keyword, StringComparison.OrdinalIgnoreCase);
        }

        private EquationNode ParseOr()
        {
            return ParseList(EquationNode.NodeKind.Or, "OR");
        }

        private EquationNode ParseAnd()
        {
            return ParseList(EquationNode.NodeKind.And, "AND");
        }

        private EquationNode ParseList(EquationNode.NodeKind _kind, string _keyword)
        {
            // The operands of OR are AND lists and those of AND are NOT terms, so AND binds
            // tighter.
            EquationNode first = _kind == EquationNode.NodeKind.Or ? ParseAnd() : ParseNot();
            // A single operand is returned unwrapped, so Or and And nodes have at least two
            // children. A chain like A OR B OR C becomes one flat Or node with three children.
            if (!IsKeyword(_keyword))
                return first;
            EquationNode node = new EquationNode(_kind);
            node.Children.Add(first);
            while (IsKeyword(_keyword))
            {
                m_position++;
                node.Children.Add(_kind == EquationNode.NodeKind.Or ? ParseAnd() : ParseNot());
            }
            return node;
        }

        private EquationNode ParseNot()
        {
            if (IsKeyword("NOT"))
            {
                // NOT recurses into itself, so NOT NOT A gives two nested Not nodes.
                m_position++;
                EquationNode node = new EquationNode(EquationNode.NodeKind.Not);
                node.Children.Add(ParseNot());
                return node;
            }
            // Brackets only group: the inner tree is returned without a node of its own.
            if (Current.TokenKind == VxToken.Kind.LeftBracket)
            {
                m_position++;
                EquationNode inner = ParseOr();
                if (Current.TokenKind != VxToken.Kind.RightBracket)
                    Fail(Current, "')' expected instead of '" + Current.getText() + "'");
                m_position++;
                return inner;
            }
            return ParseCondition();
        }

        private EquationNode ParseCondition()
        {
            VxToken alias = Current;
            // AND and OR cannot be aliases; NOT never reaches this check, because ParseNot takes
            // it first.
            if (alias.TokenKind != VxToken.Kind.Word || IsKeyword("AND") || IsKeyword("OR"))
                Fail(alias, "question alias expected instead of '" + alias.getText() + "'");
            m_position++;
            if (Current.TokenKind != VxToken.Kind.Operator)
                Fail(Current, "comparison expected after '" + alias.getText() + "'");
            EquationNode node = new EquationNode(EquationNode.NodeKind.Condition);
            node.Alias = alias;
            node.Operator = Current.getText();
            m_position++;
            // Reads values until no comma follows; a trailing comma fails, because the token after
            // it is then not a value.
            while (true)
            {
                VxToken value = Current;
                if (value.TokenKind != VxToken.Kind.Word && value.TokenKind != VxToken.Kind.Range && value.TokenKind != VxToken.Kind.Literal)
                    Fail(value, "value expected instead of '" + value.getText() + "'");
                node.Values.Add(value);
                m_position++;
                if (Current.TokenKind != VxToken.Kind.Comma)
                    break;
                m_position++;
            }
            // Unless the node is an equality, an inequality or a respondent id, it needs exactly
            // one number that parses in invariant culture. AGE<18 and AGE>=-1.5 pass; AGE<18,20
            // and AGE<'18' fail.
            if (!node.IsEquality && !node.IsInequality && !node.IsRespondentId)
            {
                double number;
                if (node.Values.Count != 1 || node.Values[0].TokenKind != VxToken.Kind.Word
                    || !double.TryParse(node.Values[0].getText(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    Fail(node.Values[0], "'" + node.Operator + "' compares with one number");
            }
            // Recognition runs only after the syntax checks pass, and its errors do not stop the
            // parse.
            Recognize(node);
            return node;
        }

        #endregion

        #region Recognition

        private void Recognize(EquationNode _node)
        {
            // Respondent-id conditions are not checked against the callbacks at all.
            if (_node.IsRespondentId)
                return;
            // A fresh object, so Recognized starts true; with no subscriber, the alias is
            // accepted.
            VxExternalRecognition aliasIsValid = new VxExternalRecognition();
            if (OnQuestionAliasRecognized != null)
                OnQuestionAliasRecognized(this, _node.Alias, aliasIsValid);
            if (!aliasIsValid.Recognized)
            {
                Error(_node.Alias, "##Global_Question## ##Global_Alias## '" + _node.Alias.getText() + "' ##StrataDefinitionBySyntax_NotRecognized##");
                // Once the alias is refused, its values are not checked, so an unknown alias gives
                // a single error.
                return;
            }
            _node.QuestionMask = aliasIsValid.QuestionMask;
            _node.QuestionMaxMention = aliasIsValid.QuestionMaxMention;
            // Only equality and inequality values are choices; for the other comparisons, only the
            // alias is checked.
            if (!_node.IsEquality && !_node.IsInequality)
                return;
            foreach (VxToken value in _node.Values)
            {
                // Each value gets its own object, so one refused value does not carry over to the
                // next.
                VxExternalRecognition valueIsValid = new VxExternalRecognition();
                if (value.TokenKind == VxToken.Kind.Range)
                {
                    if (onChoiceRangeRecognized != null)
                        onChoiceRangeRecognized(this, _node.Alias, value, valueIsValid);
                    // Strips the hashes: #5-#2 gives bounds 5 and 2, so a recognized range warns
                    // that it holds no choice. A single #3 gives one bound and no warning.
                    string[] bounds = value.getText().Replace("#", "").Split('-');
                    if (valueIsValid.Recognized && bounds.Length == 2 && int.Parse(bounds[0]) > int.Parse(bounds[1]))
                        Warning(value, "##Global_Code## '" + value.getText() + "' ##StrataDefinitionBySyntax_OfQuestion## '" + _node.Alias.getText() + "': no choice");
                }
                else if (OnQuestionChoiceRecognized != null)
                {
                    // Words and quoted literals both go to the choice callback.
                    OnQuestionChoiceRecognized(this, _node.Alias, value, valueIsValid);
                }
                if (!valueIsValid.Recognized)
                    Error(value, "##Global_Code## '" + value.getText() + "' ##StrataDefinitionBySyntax_OfQuestion## '" + _node.Alias.getText() + "' ##StrataDefinitionBySyntax_NotRecognized##");
            }
        }

        private static string Where(VxToken _token)
        {
            return "##Global_Line## " + _token.Line + ":" + (_token.CharPositionInLine + 1) + " ";
        }

        private void Error(VxToken _token, string _message)
        {
            // Records the message and lets parsing go on.
            _message = Where(_token) + _message;
            m_result.Errors.Add(_message);
            if (OnErrorGenerated != null)
                OnErrorGenerated(this, _message);
        }

        private void Warning(VxToken _token, string _message)
        {
            // Warnings reach only the event and are not added to Errors.
            if (OnWarningGenerated != null)
                OnWarningGenerated(this, Where(_token) + _message);
        }

        private void Fail(VxToken _token, string _message)
        {
            _message = Where(_token) + _message;
            m_result.Errors.Add(_message);
            if (OnExceptionGenerated != null)
                OnExceptionGenerated(this, new RecognitionExceptionWrapper(_message, _token.Line, _token.CharPositionInLine));
            // Unwinds every parse level back to buildTree, so the code after a Fail call runs only
            // when its check passed.
            throw new SyntaxError();
        }

        #endregion

        #region Tokens

        private List<VxToken> Tokenize(string _text)
        {
            List<VxToken> tokens = new List<VxToken>();
            // Lines count from 1; a column is the offset from the character after the last
            // newline.
            int line = 1, lineStart = 0, i = 0;
            while (true)
            {
                while (i < _text.Length && char.IsWhiteSpace(_text[i]))
                {
                    if (_text[i] == '\n')
                    {
                        line++;
                        lineStart = i + 1;
                    }
                    i++;
                }
                int start = i, column = i - lineStart;
                if (i >= _text.Length)
                {
                    // The End token takes the position just after the last non-blank character.
                    tokens.Add(new VxToken(VxToken.Kind.End, "<EOF>", line, column));
                    return tokens;
                }
                char c = _text[i];
                VxToken.Kind kind;
                if (c == '(' || c == ')' || c == ',')
                {
                    kind = c == '(' ? VxToken.Kind.LeftBracket : c == ')' ? VxToken.Kind.RightBracket : VxToken.Kind.Comma;
                    i++;
                }
                else if ("=<>!".IndexOf(c) >= 0)
                {
                    kind = VxToken.Kind.Operator;
                    string two = i + 1 < _text.Length ? _text.Substring(i, 2) : "";
                    // Takes two characters only when they form one of the listed pairs. Otherwise
                    // it takes one, so =< gives two Operator tokens, and the condition then fails
                    // on the second.
                    i += (two == "==" || two == "<>" || two == "!=" || two == "<=" || two == ">=") ? 2 : 1;
                    // A lone ! is the only one-character operator that is refused.
                    if (c == '!' && i == start + 1)
                        Fail(new VxToken(kind, "!", line, column), "unexpected '!'");
                }
                else if (c == '#')
                {
                    kind = VxToken.Kind.Range;
                    // One token covers #n or #n-#m; after '-' a second '#' is required, so #2-5
                    // fails.
                    i = ReadRangeBound(_text, i, line, column);
                    if (i < _text.Length && _text[i] == '-')
                        i = ReadRangeBound(_text, i + 1, line, column);
                }
                else if (c == '\'' || c == '"')
                {
                    // The text runs to the next quote of the same kind, with no escape. The token
                    // keeps the inner text without quotes and the column of the opening quote.
                    int end = _text.IndexOf(c, i + 1);
                    if (end < 0)
                        Fail(new VxToken(VxToken.Kind.Literal, _text.Substring(i), line, column), "unterminated text");
                    tokens.Add(new VxToken(VxToken.Kind.Literal, _text.Substring(i + 1, end - i - 1), line, column));
                    i = end + 1;
                    continue;
                }
                else if (IsWordChar(c) || (c == '-' && i + 1 < _text.Length && char.IsDigit(_text[i + 1])))
                {
                    // A word may start with '-' before a digit, so -5 is a value; letters, digits,
                    // _, $ and . continue it, which reads 1.5 and $Q as one word each.
                    kind = VxToken.Kind.Word;
                    i++;
                    while (i < _text.Length && IsWordChar(_text[i]))
                        i++;
                }
                else
                {
                    // Any other character, such as ';', stops tokenizing.
                    Fail(new VxToken(VxToken.Kind.Word, c.ToString(), line, column), "unexpected '" + c + "'");
                    return null;
                }
                tokens.Add(new VxToken(kind, _text.Substring(start, i - start), line, column));
            }
        }

        private static bool IsWordChar(char _c)
        {
            return char.IsLetterOrDigit(_c) || _c == '_' || _c == '$' || _c == '.';
        }

        private int ReadRangeBound(string _text, int _i, int _line, int _column)
        {
            // Requires '#' directly followed by a digit; the error token's text is the rest of the
            // equation from that point. On success, returns the index after the last digit.
            if (_i >= _text.Length || _text[_i] != '#' || _i + 1 >= _text.Length || !char.IsDigit(_text[_i + 1]))
                Fail(new VxToken(VxToken.Kind.Range, _text.Substring(Math.Min(_i, _text.Length)), _line, _column), "choice number expected after '#'");
            _i++;
            while (_i < _text.Length && char.IsDigit(_text[_i]))
                _i++;
            return _i;
        }

        #endregion
    }
}
