/*
 * Turns a textual SQL-like expression into a tree of SqlLogicalNode objects in two phases.
 * ParseExpr walks the string with BuildTreeNode, which turns each character or token into a flat
 * list of nodes. It hands each parenthesised group to ProcessOpenParenthesis, which parses the
 * group recursively into a single node. ReduceTreeNode then folds the flat list into one tree
 * through a fixed series of passes, from commas and aggregates through arithmetic, AS, comparisons
 * and AND/OR down to WHERE, so earlier passes bind tighter. A failure or exception in any step
 * makes the parse return false.
 */
using System;
using System.Collections;

using Torrira.Common.Logging;

namespace Torrira.Business.LogicalExpression.Sql
{
    #region Sql Logical Evaluator

    /// <summary>
    /// Summary description for SqlLogicalEval.
    /// </summary>
    public class SqlLogicalEval : LogicalEval
    {
        public SqlLogicalEval() { }

        #region Overridden methods

        /// <summary>
        /// Parses _expression from _nPos to its end and returns the single root through _thisNode.
        /// It returns false, with _thisNode null, for null input, for an empty or blank string (the
        /// list stays empty and the final count check fails), for any unhandled character and for
        /// any exception.
        /// </summary>
        protected override bool ParseExpr(string _expression, ref int _nPos, EvalLogicalNode _parentNode, out EvalLogicalNode _thisNode)
        {
            bool bResult = true;
            // We use a list for expression tokens.
            ArrayList elList = null;
            _thisNode = null;

            if (_expression == null)
                return false;

            try
            {
                // elList collects the flat node sequence. The loop below stops at the trimmed
                // length, so trailing whitespace is never read, and it relies on every
                // BuildTreeNode call moving _nPos forward.
                elList = new ArrayList();

                // Build "single" nodes...
                while (_expression.TrimEnd().Length > _nPos)
                {
                    // A false result for any single token aborts the whole parse at once.
                    if (!this.BuildTreeNode(_expression, ref _nPos, _parentNode, ref elList))
                        return false;
                }

                // "reduce" phase...
                bResult = this.ReduceTreeNode(ref elList);

                // "eval" phase ...
                if (bResult)
                {
                    // A successful reduce leaves exactly one node in the list, the root of the
                    // tree.
                    _thisNode = (EvalLogicalNode) elList[0];
                    // On a recursive call from ProcessOpenParenthesis, this gives the sub-tree
                    // root the same parent that the enclosing parse received.
                    _thisNode.ParentNode = _parentNode;
                }
            }
            catch
            {
                // Exceptions from token extraction or casts become a false result instead of
                // propagating.
                bResult = false;
            }
            elList = null;
            return bResult;
        }

        /// <summary>
        /// Processes an open parenthesis found during expression evaluation.
        /// </summary>
        /// <param name="_sExpression">Expression containing th parenthesis</param>
        /// <param name="_i">IN - index of parenthesis in the expression
        /// OUT - index of closing parenthesis</param>
        /// <returns></returns>
        protected override bool ProcessOpenParenthesis(string _sExpression, ref int _i, EvalLogicalNode _parentNode, out EvalLogicalNode _node)
        { 
             bool bResult = true;
            string sSubExpr = String.Empty;
            // Depth counter that starts at one for the '(' at _i. Each '(' raises it and each ')'
            // lowers it, and the scan stops when it returns to zero at the matching ')'.
            int nParCount = 1;
            // 1. Extract expression included between open and matching closed
            // parenthesis.
            // 2. Call ParseExpr (recursive call).
            // 3. return the node returned by ParseExpr
            _node = null;
            try
            {
                // Scans only the text after the '(', so j is an offset relative to _i + 1.
                sSubExpr = _sExpression.Substring(_i + 1);
                // Without a matching ')' the loop ends with _node still null, _i unchanged and a
                // true result.
                for (int j = 0; j < sSubExpr.Length; j++)
                {
                    if (sSubExpr[j] == '(')
                        nParCount++;
                    else if (sSubExpr[j] == ')')
                    {
                        nParCount--;
                        if (nParCount == 0)
                        {
                            // Keeps only the inner text. For "(a+b)*c" with _i = 0, the tail is
                            // "a+b)*c", the match is at j = 3 and the inner text is "a+b".
                            sSubExpr = sSubExpr.Substring(0, j);
                            int k = 0;
                            // The inner text is parsed from its own position 0 as a separate
                            // expression. An empty pair "()" fails here because ParseExpr cannot
                            // reduce an empty list.
                            bResult = this.ParseExpr(sSubExpr, ref k, _parentNode, out _node);
                            // Leaves _i on the matching ')' itself (0 + 3 + 1 = 4 in the example).
                            // BuildTreeNode then adds one to step past it.
                            _i = _i + j + 1;
                            break;
                        }
                    }
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Consumes one character or token at _nPos, appends at most one node to _elements and
        /// advances _nPos. It returns false for a character outside the handled set, or when a
        /// nested parse or a token extraction fails.
        /// </summary>
        private bool BuildTreeNode(string _expression, ref int _nPos, EvalLogicalNode _parentNode, ref ArrayList _elements)
        {
            EvalLogicalNode node = null;
            char cSep = _expression[_nPos];

            // Char.IsSeparator is true for space characters but not for tabs or line breaks. Those
            // fall through to the final branch and fail the parse.
            if (Char.IsSeparator(cSep))
            {
                _nPos = _nPos + 1;
            }
            else
            if (',' == cSep)
            {
                // Each single-character operator adds a node of its own type and advances one
                // position. Its operands are attached later by the reduce passes.
                node = (EvalLogicalNode) new SqlLogicalNode();
                ((SqlLogicalNode) node).SetCommaOpNode();
                _nPos = _nPos + 1;
                _elements.Add(node);
                node = null;
            }
            else
            if (')' == cSep)
            {
                // The ')' that closes a group is stepped over by the '(' branch below. This branch
                // therefore only sees a ')' with no partner, which is skipped without adding a
                // node.
                _nPos = _nPos + 1;
            }
            else
            if ('(' == cSep)
            {
                // The whole parenthesised group becomes one node, so the reduce passes treat it as
                // a single operand typed by its root.
                if (!this.ProcessOpenParenthesis(_expression, ref _nPos, _parentNode, out node))
                    return false;

                // Moves from the matching ')' to the character after it.
                _nPos = _nPos + 1;
                _elements.Add(node);
                node = null;
            }
            else
            if ('%' == cSep)
            {
                // '%' is kept as a binary operator reduced in the multiplication pass.
                node = (EvalLogicalNode) new SqlLogicalNode();
                ((SqlLogicalNode) node).SetPercentageOpNode();
                _nPos = _nPos + 1;
                _elements.Add(node);
                node = null;
            }
            else
            if ('+' == cSep)
            {
                node = (EvalLogicalNode) new SqlLogicalNode();
                ((SqlLogicalNode) node).SetAdditionOpNode();
                _nPos = _nPos + 1;
                _elements.Add(node);
                node = null;
            }
            else
            if ('-' == cSep)
            {
                node = (EvalLogicalNode) new SqlLogicalNode();
                ((SqlLogicalNode) node).SetSubstrationOpNode();
                _nPos = _nPos + 1;
                _elements.Add(node);
                node = null;
            }
            else
            if ('*' == cSep)
            {
                node = (EvalLogicalNode) new SqlLogicalNode();
                ((SqlLogicalNode) node).SetMultiplicationOpNode();
                _nPos = _nPos + 1;
                _elements.Add(node);
                node = null;
            }
            else
            if ('/' == cSep)
            {
                node = (EvalLogicalNode) new SqlLogicalNode();
                ((SqlLogicalNode) node).SetDivisionOpNode();
                _nPos = _nPos + 1;
                _elements.Add(node);
                node = null;
            }
            else
            if ('=' == cSep || '<' == cSep || '>' == cSep)
            {
                string sCondition = String.Empty;
                // The comparison is read through ExtractToken rather than as one character, and
                // the token text becomes the condition node's operator.
                if (!this.ExtractToken(_expression, ref _nPos, out sCondition))
                    return false;

                node = (EvalLogicalNode) new SqlLogicalNode();
                ((SqlLogicalNode) node).SetConditionNode(sCondition);
                _elements.Add(node);
                node = null;
            }
            else
            if (Char.IsDigit(cSep) || Char.IsLetter(cSep))
            {
                string strOperator = String.Empty;

                // A token starting with a digit or letter is either a keyword or an operand.
                // Numbers such as 5 match no keyword and also end up as ColumnName nodes.
                if (!this.ExtractToken(_expression, ref _nPos, out strOperator))
                    return false;

                // SetLetterNodeOperator reads back from _nPos by the keyword's length, so it
                // relies on ExtractToken leaving _nPos just past the token.
                this.SetLetterNodeOperator(_expression, ref _nPos, ref _elements, strOperator);
            }
            else
                return false;
            // Reached by every handled branch. Any other character at token start, such as a quote
            // or an underscore, has already returned false.
            return true;
        }

        /// <summary>
        /// Classifies an extracted token case-insensitively as a keyword or function node, and
        /// otherwise as a ColumnName node. A keyword only counts as one when the trimmed text from
        /// the keyword to the end of the expression is not the bare keyword. A keyword that ends
        /// the expression therefore becomes a column name: in "SUM(x) AS Total" the closing "Total"
        /// is a ColumnName that ReduceAsOp can take as the alias, while TOTAL followed by more text
        /// becomes a Total node.
        /// </summary>
        private void SetLetterNodeOperator(string _expression, ref int _nPos, ref ArrayList _elements, string _sOperator)
        {
            SqlLogicalNode node = new SqlLogicalNode();

            // With _nPos just past the token, Substring(_nPos - 8, ...) takes everything from the
            // token's start to the end of the expression, 8 being the length of DATEDIFF. Each
            // branch below does the same with its own keyword's length.
            if (String.Compare(SqlToken.DATEDIFF, _sOperator, true) == 0
                && String.Compare(SqlToken.DATEDIFF, _expression.Substring(_nPos - 8, _expression.Length - _nPos + 8).Trim(), true) != 0)
            {
                node.SetDateDiffOpNode();
                // The DATEDIFF, SUM, COUNT and TOTAL branches step _nPos back one character. The
                // AND, OR, WHERE, AS and dbo.GetObjectName branches leave it where ExtractToken
                // put it.
                _nPos = _nPos - 1;
                _elements.Add(node);
            }
            else if (String.Compare(SqlToken.SUM, _sOperator, true) == 0
                && String.Compare(SqlToken.SUM, _expression.Substring(_nPos - 3, _expression.Length - _nPos + 3).Trim(), true) != 0)
            {
                node.SetSumOpNode();
                _nPos = _nPos - 1;
                _elements.Add(node);
            }
            else if (String.Compare(SqlToken.COUNT, _sOperator, true) == 0
                && String.Compare(SqlToken.COUNT, _expression.Substring(_nPos - 5, _expression.Length - _nPos + 5).Trim(), true) != 0)
            {
                node.SetCountOpNode();
                _nPos = _nPos - 1;
                _elements.Add(node);
            }
            else if (String.Compare(SqlToken.AND, _sOperator, true) == 0
                && String.Compare(SqlToken.AND, _expression.Substring(_nPos - 3, _expression.Length - _nPos + 3).Trim(), true) != 0)
            {
                // AND and OR become operator nodes here; ReduceAndOrOp attaches their operands.
                node.SetAndOpNode();
                _elements.Add(node);
            }
            else if (String.Compare(SqlToken.OR, _sOperator, true) == 0
                && String.Compare(SqlToken.OR, _expression.Substring(_nPos - 2, _expression.Length - _nPos + 2).Trim(), true) != 0)
            {
                node.SetOrOpNode();
                _elements.Add(node);
            }
            else if (String.Compare(SqlToken.GETUTCDATE, _sOperator, true) == 0
                && String.Compare(SqlToken.GETUTCDATE, _expression.Substring(_nPos - 10, _expression.Length - _nPos + 10).Trim(), true) != 0)
            {
                // GETUTCDATE becomes a Func node and advances one extra position. It gets a child
                // only if a ColumnName follows it when ReduceFunctionOp runs.
                node.SetFuncOp(SqlToken.GETUTCDATE);
                _nPos = _nPos + 1;
                _elements.Add(node);
            }
            else if (String.Compare(SqlToken.WHERE, _sOperator, true) == 0
                && String.Compare(SqlToken.WHERE, _expression.Substring(_nPos - 5, _expression.Length - _nPos + 5).Trim(), true) != 0)
            {
                node.SetWhereOpNode();
                _elements.Add(node);
            }
            else if (String.Compare(SqlToken.AS, _sOperator, true) == 0
                && String.Compare(SqlToken.AS, _expression.Substring(_nPos - 2, _expression.Length - _nPos + 2).Trim(), true) != 0)
            {
                node.SetAsOpNode();
                _elements.Add(node);
            }
            else if (String.Compare(SqlToken.GETOBJECTNAME, _sOperator, true) == 0
                && String.Compare(SqlToken.GETOBJECTNAME, _expression.Substring(_nPos - 17, _expression.Length - _nPos + 17).Trim(), true) != 0)
            {
                // The token is compared including its schema prefix, so only the full dotted name
                // matches.
                node.SetFuncOp(SqlToken.GETOBJECTNAME);
                _elements.Add(node);

            }
            else if (String.Compare(SqlToken.TOTAL, _sOperator, true) == 0
                && String.Compare(SqlToken.TOTAL, _expression.Substring(_nPos - 5, _expression.Length - _nPos + 5).Trim(), true) != 0)
            {
                node.SetTotalOp();
                _nPos = _nPos - 1;
                _elements.Add(node);
            }
            else
            {
                // Any other token, including numbers and dotted names such as t.Col, becomes an
                // operand. Its node name is the part after the last dot.
                node.SetColumnNameNode(_sOperator);
                _elements.Add(node);
            } 
            node = null;

        }

        /// <summary>
        /// Runs the reduce passes in a fixed order that acts as operator precedence. Each pass
        /// sweeps the list once from left to right, so a later pass sees earlier results as single
        /// operands. For "a + b * c", the multiplication pass turns [a, +, b, *, c] into [a, +, M],
        /// and the addition pass then gives Add(a, M).
        /// </summary>
        private bool ReduceTreeNode(ref ArrayList _elements)
        {
            if (!this.ReduceCommaOp(ref _elements))
                return false;

            if (!this.ReduceDateDiffTotalOp(ref _elements))
                return false;

            if (!this.ReduceSumCountOp(ref _elements))
                return false;

            if (!this.ReduceFunctionOp(ref _elements))
                return false;

            if (!this.ReduceMultiDivOp(ref _elements))
                return false;

            if (!this.ReduceAddSubsOp(ref _elements))
                return false;

            if (!this.ReduceAsOp(ref _elements))
                return false;

            if (!this.ReduceConditionOp(ref _elements))
                return false;

            if (!this.ReduceAndOrOp(ref _elements))
                return false;

            if (!this.ReduceWhereOp(ref _elements))
                return false;

            // Any element left without a parent, such as SUM followed by a parenthesised sum,
            // leaves more than one element and fails the parse.
            if (_elements.Count != 1)
                return false;

            return true;
        }

        /// <summary>
        /// Joins comma-separated operands into left-nested Comma nodes. [a , b , c] becomes
        /// [Comma(a,b) , c] and then [Comma(Comma(a,b),c)]. The left side must be a ColumnName or
        /// an already built Comma; the right side may also be a Func.
        /// </summary>
        private bool ReduceCommaOp(ref ArrayList _elements)
        { 
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 1;

            try
            {
                // Starting at 1 and stopping before the last element guarantees that both
                // neighbours of i exist.
                for (i = 1; i < _elements.Count - 1; i++)
                {
                    bool bLeftMatched = false; ;
                    bool bRightMatched = false;

                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.Comma)
                    {
                        //Decision statement
                        SqlLogicalNode node1 = null;
                        SqlLogicalNode node2 = null;

                        node1 = (SqlLogicalNode) _elements[i - 1];
                        if (SqlLogicalNode.NodeType.ColumnName == node1.Nodetype || SqlLogicalNode.NodeType.Comma == node1.Nodetype)
                        {
                            bLeftMatched = true;
                        }

                        node2 = (SqlLogicalNode) _elements[i + 1];
                        if (SqlLogicalNode.NodeType.ColumnName == node2.Nodetype || SqlLogicalNode.NodeType.Comma == node2.Nodetype || SqlLogicalNode.NodeType.Func == node2.Nodetype)
                        {
                            bRightMatched = true;
                        }

                        if (bRightMatched && bLeftMatched)
                        {
                            // The right neighbour is removed first so that index i - 1 still
                            // points at the left one. Afterwards the operator sits at i - 1.
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            // Stepping back makes the loop's i++ revisit the same index. That
                            // index now holds the element after the operand, so chains reduce from
                            // the left.
                            i--;

                            opnode.SetChildNodes(node1, node2);
                        }
                    }
                }



            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Attaches the element after each DATEDIFF or TOTAL node as its right child, with no left
        /// child, when that element is a ColumnName or a Comma list. i is not stepped back because
        /// the operator keeps its index.
        /// </summary>
        private bool ReduceDateDiffTotalOp(ref ArrayList _elements)
        {
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 0;

            try
            {
                for (i = 0; i < _elements.Count - 1; i++)
                {
                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.DateDiff || opnode.Nodetype == SqlLogicalNode.NodeType.Total)
                    {
                        SqlLogicalNode rNode = (SqlLogicalNode) _elements[i + 1];

                        // The comma pass has already run, so a multi-argument list arrives here as
                        // one Comma node.
                        if (SqlLogicalNode.NodeType.ColumnName == rNode.Nodetype || SqlLogicalNode.NodeType.Comma == rNode.Nodetype)
                        {
                            _elements.RemoveAt(i + 1);
                            opnode.SetChildNodes(null, rNode);
                        }
                    }
                }
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Builds + and - nodes from the same operand types the multiplication pass accepts. For a
        /// - b - c, the step at i = 1 gives [Sub(a,b), -, c], and after i steps back the next step
        /// gives Sub(Sub(a,b), c), so subtraction groups from the left.
        /// </summary>
        private bool ReduceAddSubsOp(ref ArrayList _elements)
        {
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 1;

            try
            {
                for (i = 1; i < _elements.Count - 1; i++)
                {
                    bool bLeftMatched = false; ;
                    bool bRightMatched = false;

                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.Addition
                        || opnode.Nodetype == SqlLogicalNode.NodeType.Substraction)
                    {
                        //Decision statement
                        SqlLogicalNode lNode = null;
                        SqlLogicalNode rNode = null;

                        lNode = (SqlLogicalNode) _elements[i - 1];
                        if (SqlLogicalNode.NodeType.Addition == lNode.Nodetype || SqlLogicalNode.NodeType.Division == lNode.Nodetype
                            || SqlLogicalNode.NodeType.Multipication == lNode.Nodetype || SqlLogicalNode.NodeType.Substraction == lNode.Nodetype
                            || SqlLogicalNode.NodeType.Sum == lNode.Nodetype || SqlLogicalNode.NodeType.Count == lNode.Nodetype
                            || SqlLogicalNode.NodeType.Percentage == lNode.Nodetype || SqlLogicalNode.NodeType.ColumnName == lNode.Nodetype
                            || SqlLogicalNode.NodeType.DateDiff == lNode.Nodetype || SqlLogicalNode.NodeType.Func == lNode.Nodetype
                            || SqlLogicalNode.NodeType.Total == lNode.Nodetype)
                        {
                            bLeftMatched = true;
                        }

                        rNode = (SqlLogicalNode) _elements[i + 1];
                        if (SqlLogicalNode.NodeType.Addition == rNode.Nodetype || SqlLogicalNode.NodeType.Division == rNode.Nodetype
                            || SqlLogicalNode.NodeType.Multipication == rNode.Nodetype || SqlLogicalNode.NodeType.Substraction == rNode.Nodetype
                            || SqlLogicalNode.NodeType.Sum == rNode.Nodetype || SqlLogicalNode.NodeType.Count == rNode.Nodetype
                            || SqlLogicalNode.NodeType.Percentage == rNode.Nodetype || SqlLogicalNode.NodeType.ColumnName == rNode.Nodetype
                            || SqlLogicalNode.NodeType.DateDiff == rNode.Nodetype || SqlLogicalNode.NodeType.Func == rNode.Nodetype
                            || SqlLogicalNode.NodeType.Total == rNode.Nodetype)
                        {
                            bRightMatched = true;
                        }

                        if (bRightMatched && bLeftMatched)
                        {
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            i--;

                            opnode.SetChildNodes(lNode, rNode);
                        }
                    }
                }



            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Builds comparison nodes whose operands must be ColumnName or Func nodes. [ColumnName,
        /// Condition, ColumnName] reduces, and so does a dbo.GetObjectName node that already holds
        /// its argument. An Addition node from "a + b" on either side does not reduce, so the parse
        /// fails.
        /// </summary>
        private bool ReduceConditionOp(ref ArrayList _elements)
        {
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 1;

            try
            {
                for (i = 1; i < _elements.Count - 1; i++)
                {
                    bool bLeftMatched = false; ;
                    bool bRightMatched = false;

                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.Condition)
                    {
                        //Decision statement
                        SqlLogicalNode node1 = null;
                        SqlLogicalNode node2 = null;

                        node1 = (SqlLogicalNode) _elements[i - 1];

                        if (SqlLogicalNode.NodeType.ColumnName == node1.Nodetype || SqlLogicalNode.NodeType.Func == node1.Nodetype)
                        {
                            bLeftMatched = true;
                        }

                        node2 = (SqlLogicalNode) _elements[i + 1];
                        if (SqlLogicalNode.NodeType.ColumnName == node2.Nodetype || SqlLogicalNode.NodeType.Func == node2.Nodetype)
                        {
                            bRightMatched = true;
                        }

                        if (bRightMatched && bLeftMatched)
                        {
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            i--;

                            opnode.SetChildNodes(node1, node2);
                        }
                    }
                }


            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Builds *, / and % nodes before the + and - pass runs, which gives them higher
        /// precedence. The accepted operands include arithmetic, aggregate, DateDiff, Func and
        /// Total nodes as well as ColumnName. This is because a parenthesised or already reduced
        /// group arrives as one node typed by its root: "(a+b)*c" gives [Add, *, c] and then
        /// Mul(Add, c).
        /// </summary>
        private bool ReduceMultiDivOp(ref ArrayList _elements)
        {
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 1;

            try
            {
                for (i = 1; i < _elements.Count - 1; i++)
                {
                    bool bLeftMatched = false; ;
                    bool bRightMatched = false;

                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.Percentage
                        || opnode.Nodetype == SqlLogicalNode.NodeType.Division
                        || opnode.Nodetype == SqlLogicalNode.NodeType.Multipication)
                    {
                        //Decision statement
                        SqlLogicalNode node1 = null;
                        SqlLogicalNode node2 = null;

                        node1 = (SqlLogicalNode) _elements[i - 1];
                        if (SqlLogicalNode.NodeType.Addition == node1.Nodetype || SqlLogicalNode.NodeType.Division == node1.Nodetype || SqlLogicalNode.NodeType.Multipication == node1.Nodetype
                            || SqlLogicalNode.NodeType.Substraction == node1.Nodetype || SqlLogicalNode.NodeType.Sum == node1.Nodetype || SqlLogicalNode.NodeType.Count == node1.Nodetype
                            || SqlLogicalNode.NodeType.Percentage == node1.Nodetype || SqlLogicalNode.NodeType.ColumnName == node1.Nodetype
                            || SqlLogicalNode.NodeType.DateDiff == node1.Nodetype || SqlLogicalNode.NodeType.Func == node1.Nodetype
                            || SqlLogicalNode.NodeType.Total == node1.Nodetype)
                        {
                            bLeftMatched = true;
                        }

                        node2 = (SqlLogicalNode) _elements[i + 1];
                        if (SqlLogicalNode.NodeType.Addition == node2.Nodetype || SqlLogicalNode.NodeType.Division == node2.Nodetype || SqlLogicalNode.NodeType.Multipication == node2.Nodetype
                            || SqlLogicalNode.NodeType.Substraction == node2.Nodetype || SqlLogicalNode.NodeType.Sum == node2.Nodetype || SqlLogicalNode.NodeType.Count == node2.Nodetype
                            || SqlLogicalNode.NodeType.Percentage == node2.Nodetype || SqlLogicalNode.NodeType.ColumnName == node2.Nodetype
                            || SqlLogicalNode.NodeType.DateDiff == node2.Nodetype || SqlLogicalNode.NodeType.Func == node2.Nodetype
                            || SqlLogicalNode.NodeType.Total == node2.Nodetype)
                        {
                            bRightMatched = true;
                        }

                        if (bRightMatched && bLeftMatched)
                        {
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            i--;

                            opnode.SetChildNodes(node1, node2);
                        }
                    }
                }



            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Gives SUM and COUNT the following element as their right child, but only when it is a
        /// ColumnName. "SUM(a + b)" leaves an Addition node after SUM, nothing joins them, and the
        /// final count check fails.
        /// </summary>
        private bool ReduceSumCountOp(ref ArrayList _elements)
        {
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 0;

            try
            {
                for (i = 0; i < _elements.Count - 1; i++)
                {
                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.Sum
                        || opnode.Nodetype == SqlLogicalNode.NodeType.Count)
                    {
                        SqlLogicalNode rNode = (SqlLogicalNode) _elements[i + 1];

                        if (SqlLogicalNode.NodeType.ColumnName == rNode.Nodetype)
                        {
                            // Only the operand is removed and the aggregate stays at i, so no step
                            // back is needed.
                            _elements.RemoveAt(i + 1);
                            opnode.SetChildNodes(null, rNode);
                        }
                    }
                }


            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Runs last. It joins a left-side column, arithmetic, aggregate, DateDiff or AS node to a
        /// Condition, AND or OR node on the right, so [As, Where, Condition] becomes Where(As,
        /// Condition). A Func, Total or Comma node on the left is not accepted.
        /// </summary>
        private bool ReduceWhereOp(ref ArrayList _elements)
        {
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 1;

            try
            {
                for (i = 1; i < _elements.Count - 1; i++)
                {
                    bool bLeftMatched = false; ;
                    bool bRightMatched = false;

                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.Where)
                    {
                        //Decision statement
                        SqlLogicalNode node1 = null;
                        SqlLogicalNode node2 = null;

                        node1 = (SqlLogicalNode) _elements[i - 1];
                        if (SqlLogicalNode.NodeType.Addition == node1.Nodetype || SqlLogicalNode.NodeType.Division == node1.Nodetype || SqlLogicalNode.NodeType.Multipication == node1.Nodetype
                            || SqlLogicalNode.NodeType.Substraction == node1.Nodetype || SqlLogicalNode.NodeType.Sum == node1.Nodetype || SqlLogicalNode.NodeType.Count == node1.Nodetype
                            || SqlLogicalNode.NodeType.Percentage == node1.Nodetype || SqlLogicalNode.NodeType.ColumnName == node1.Nodetype
                            || SqlLogicalNode.NodeType.DateDiff == node1.Nodetype || SqlLogicalNode.NodeType.As == node1.Nodetype)
                        {
                            bLeftMatched = true;
                        }

                        node2 = (SqlLogicalNode) _elements[i + 1];
                        if (SqlLogicalNode.NodeType.AndOp == node2.Nodetype || SqlLogicalNode.NodeType.OrOp == node2.Nodetype || SqlLogicalNode.NodeType.Condition == node2.Nodetype)
                        {
                            bRightMatched = true;
                        }

                        if (bRightMatched && bLeftMatched)
                        {
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            i--;

                            opnode.SetChildNodes(node1, node2);
                        }
                    }
                }


            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Combines conditions with AND and OR at one shared precedence, from the left. "p AND q OR
        /// r", with p, q and r as Condition nodes, becomes Or(And(p, q), r). A bare column is not
        /// accepted as an operand.
        /// </summary>
        private bool ReduceAndOrOp(ref ArrayList _elements)
        {
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 1;

            try
            {
                for (i = 1; i < _elements.Count - 1; i++)
                {
                    bool bLeftMatched = false; ;
                    bool bRightMatched = false;

                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.OrOp || opnode.Nodetype == SqlLogicalNode.NodeType.AndOp)
                    {
                        //Decision statement
                        SqlLogicalNode node1 = null;
                        SqlLogicalNode node2 = null;

                        node1 = (SqlLogicalNode) _elements[i - 1];
                        if (SqlLogicalNode.NodeType.AndOp == node1.Nodetype || SqlLogicalNode.NodeType.OrOp == node1.Nodetype || SqlLogicalNode.NodeType.Condition == node1.Nodetype)
                        {
                            bLeftMatched = true;
                        }

                        node2 = (SqlLogicalNode) _elements[i + 1];

                        if (SqlLogicalNode.NodeType.AndOp == node2.Nodetype || SqlLogicalNode.NodeType.OrOp == node2.Nodetype || SqlLogicalNode.NodeType.Condition == node2.Nodetype)
                        {
                            bRightMatched = true;
                        }

                        if (bRightMatched && bLeftMatched)
                        {
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            i--;

                            opnode.SetChildNodes(node1, node2);
                        }
                    }


                }


            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }
        /// <summary>
        /// Pairs an AS node with the expression before it and an alias after it, and the alias must
        /// be a ColumnName. Unlike the other binary passes, this loop starts at 0. An AS in first
        /// position therefore reads index -1 and throws, and the catch returns false.
        /// </summary>
        private bool ReduceAsOp(ref ArrayList _elements)
        {
            bool bResult = true;

            SqlLogicalNode opnode = null;
            int i = 0;

            try
            {
                for (i = 0; i < _elements.Count - 1; i++)
                {
                    bool bLeftMatched = false;
                    bool bRightMatched = false;

                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.As)
                    {
                        //Decision statement
                        SqlLogicalNode node1 = null;
                        SqlLogicalNode node2 = null;

                        node1 = (SqlLogicalNode) _elements[i - 1];
                        if (SqlLogicalNode.NodeType.ColumnName == node1.Nodetype || SqlLogicalNode.NodeType.Comma == node1.Nodetype
                            || SqlLogicalNode.NodeType.DateDiff == node1.Nodetype || SqlLogicalNode.NodeType.Division == node1.Nodetype
                            || SqlLogicalNode.NodeType.Multipication == node1.Nodetype || SqlLogicalNode.NodeType.Percentage == node1.Nodetype
                            || SqlLogicalNode.NodeType.Division == node1.Nodetype || SqlLogicalNode.NodeType.Substraction == node1.Nodetype
                            || SqlLogicalNode.NodeType.Sum == node1.Nodetype ||
                             SqlLogicalNode.NodeType.Count == node1.Nodetype || SqlLogicalNode.NodeType.Addition == node1.Nodetype
                            || SqlLogicalNode.NodeType.Func == node1.Nodetype || SqlLogicalNode.NodeType.Total == node1.Nodetype)
                        {
                            bLeftMatched = true;
                        }

                        node2 = (SqlLogicalNode) _elements[i + 1];
                        if (SqlLogicalNode.NodeType.ColumnName == node2.Nodetype)
                        {
                            bRightMatched = true;
                        }

                        if (bRightMatched && bLeftMatched)
                        {
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            i--;

                            opnode.SetChildNodes(node1, node2);
                        }
                    }
                }


            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Attaches a ColumnName that follows a Func node as its right child. A Func with no such
        /// neighbour stays a leaf operand for the later passes.
        /// </summary>
        private bool ReduceFunctionOp(ref ArrayList _elements)
        {
            bool bResult = true;
            SqlLogicalNode opnode = null;
            int i = 0;

            try
            {
                for (i = 0; i < _elements.Count - 1; i++)
                {
                    bool bLeftMatched = false;

                    opnode = (SqlLogicalNode) _elements[i];

                    if (opnode.Nodetype == SqlLogicalNode.NodeType.Func)
                    {
                        //Decision statement
                        SqlLogicalNode node2 = null;

                        node2 = (SqlLogicalNode) _elements[i + 1];
                        if (SqlLogicalNode.NodeType.ColumnName == node2.Nodetype)
                        {
                            bLeftMatched = true;
                        }

                        if (bLeftMatched)
                        {
                            _elements.RemoveAt(i + 1);
                            opnode.SetChildNodes(null, node2);
                        }
                    }
                }


            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }
        #endregion
    }

    /// <summary>
    /// Keyword texts that SetLetterNodeOperator compares case-insensitively. SqlLogicalNode also
    /// stores several of them as node names and values.
    /// </summary>
    class SqlToken
    {
        #region Members

        internal const String DATEDIFF = "DATEDIFF";
        internal const String SUM = "SUM";
        internal const String COUNT = "COUNT";
        internal const String AND = "AND";
        internal const String OR = "OR";
        internal const String GETUTCDATE = "GETUTCDATE";
        internal const String WHERE = "WHERE";
        internal const String AS = "AS";
        internal const String GETOBJECTNAME = "dbo.GetObjectName";
        internal const String TOTAL = "TOTAL";
        #endregion
    }

    #endregion
}
