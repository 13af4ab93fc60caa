/*
 * Parses a text expression of numbered conditions joined by AND and OR, with parentheses, into a
 * tree of EvalLogicalNode objects. LogicalEval scans the text into a flat list of condition and
 * operator nodes, parsing each parenthesised part recursively into a single node. It then shrinks
 * the list with reduction passes: AND first, then OR, then a final pass over whatever operators
 * remain. Each operator node is labelled "#t" plus a running tableIndex shared by the whole parse,
 * nested groups included. SetChildNodes links an operator to its operands and flattens a same-type
 * operand whose children are all conditions, so 1 AND 2 AND 3 becomes one node with three
 * children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Business.LogicalExpression
{
    /// <summary>
    /// A node is either an operator holding a "#t" label in nodeValue or a condition holding its
    /// integer id. A new node is Unknown until one of the Set methods is called.
    /// </summary>
    public class EvalLogicalNode
    {
        public enum NodeType
        {
            Unknown,
            AndOp,
            OrOp,
            Condition
        } ;


        protected NodeType nodeType;
        /// <summary>
        /// Stays null until SetChildNodes runs. The reduction passes use a non-null list to tell a
        /// grouped operator apart from one still waiting for operands.
        /// </summary>
        protected ArrayList children;

        protected object nodeValue;
        protected EvalLogicalNode parentNode;
        protected Boolean bIsRoot;

        public EvalLogicalNode()
        {
        }

        public Boolean IsRoot
        {
            get { return bIsRoot; }
            set { bIsRoot = value; }
        }

        public object NodeValue
        {
            get { return nodeValue; }
        }

        public EvalLogicalNode ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

        public NodeType Nodetype
        {
            get { return nodeType; }
        }

        public ArrayList Children
        {
            get { return children; }
            set { children = value; }
        }

        public void SetConditionNode(int _ConditionId)
        {
            nodeType = NodeType.Condition;
            // The id is stored as a boxed int, while operator nodes store a string, so readers of
            // NodeValue must check Nodetype first.
            nodeValue = _ConditionId;
        }

        public void SetAndOpNode(int _tableIndex)
        {
            nodeType = NodeType.AndOp;
            // For example, a tableIndex of 3 gives the label "#t3".
            nodeValue = string.Format("#t{0}", _tableIndex);
        }

        public void SetOrOpNode(int _tableIndex)
        {
            nodeType = NodeType.OrOp;
            nodeValue = string.Format("#t{0}", _tableIndex);
        }

        public virtual void SetChildNodes(EvalLogicalNode _leftNode, EvalLogicalNode _rightNode)
        {
            // Each call replaces the child list, so any earlier children of this node are dropped.
            children = new ArrayList();

    
            // To take care of the scenario, where we have parenthesis as the first operator as compared to a 

            // condition ID (if leftmost item is an operator while right most one is a condition ID, then we swap..)
            if (_leftNode == null && _rightNode != null)
            {
                _leftNode = _rightNode;
                _rightNode = null;
            }

         

            // Flattening example: when this node is an AND and the left operand is AND{1,2} with
            // only condition children, the new children are 1 and 2 directly, not the nested node,
            // and that operand's "#t" label is not carried over. If any child of the operand is an
            // operator, the operand is kept whole so its own grouping survives.
            if (_leftNode.Nodetype == this.Nodetype)
            {
                Boolean bone = false;

                if (_leftNode.Children != null && _leftNode.Children.Count > 0)
                {
                    bone = true;
                    for (int i = 0; i < _leftNode.Children.Count & bone; i++)
                    {
                        if (((EvalLogicalNode)_leftNode.Children[i]).nodeType != NodeType.Condition)
                        {
                            bone = false;
                        }
                    }
                }

                if (bone)
                {
                    children.AddRange(_leftNode.Children);
                }
                else
                {
                    children.Add(_leftNode);
                }


            }
            else
            {
                children.Add(_leftNode);

            }

            // A null right operand, as left by the swap above, leaves this node with only the left
            // side's children.
            if (_rightNode != null)
            {
           
                Boolean btwo = false;

                // Applies the same flattening test as on the left to the right operand. Its
                // children are appended after those taken from the left.
                if (_rightNode.Nodetype == this.Nodetype && _rightNode.Children != null && _rightNode.Children.Count > 0)
                {
                    btwo = true;
                    for (int i = 0; i < _rightNode.Children.Count & btwo; i++)
                    {
                        if (((EvalLogicalNode)_rightNode.Children[i]).nodeType != NodeType.Condition)
                        {
                            btwo = false;
                        }
                    }
                }

                if (btwo)
                {
                    children.AddRange(_rightNode.Children);
                }
                else
                {
                    children.Add(_rightNode);
                }
            }
        }
    }

    /// <summary>
    /// Holds the parse result in rootNode and the running operator counter. One instance can parse
    /// several expressions in turn.
    /// </summary>
    public class LogicalEval
    {
        /// <summary>
        /// This class contains all the methods required to parse and evaluate the logical expression text box (BASED ONLY ON AND/OR)
        /// </summary>
        protected EvalLogicalNode rootNode;

        //This variable contains the table index information to be used for aliasing tables for SQL Generation
        protected int tableIndex;

        public LogicalEval()
        {
            rootNode = null;
            // Numbering starts at 1, so the first operator parsed gets "#t1".
            tableIndex = 1;
        }


        public EvalLogicalNode RootNode
        {
            get { return rootNode; }
        }

        /// <summary>
        /// This method for parsing the question and answer text box. This method stores the parsed value in a treeview
        /// </summary>
        public Boolean ParseExpression(string _expression)
        {
            // Clearing rootNode first means a failed parse leaves RootNode null. tableIndex is not
            // reset, so a second parse on the same instance continues numbering from where the
            // last one ended.
            rootNode = null;
            int dummyPos = 0;

            if (_expression == null)
            {
                return false;
            }


            // On success rootNode is the single node left after all reductions, and only that node
            // is marked IsRoot.
            if (ParseExpr(_expression.Trim(), ref dummyPos, null, out rootNode))
            {
                rootNode.IsRoot = true;
                return true;
            }

            return false;
        }




        /// <summary>
        /// This method travereses through the rows in the logical expression textbox and parse them
        /// </summary>
        protected virtual Boolean ParseExpr(string _expression, ref int _nPos, EvalLogicalNode _parentNode, out EvalLogicalNode _thisNode)
        {
            bool returnFlag = true;
            ArrayList alElements = null;
            EvalLogicalNode thisNode = null;

            _thisNode = null;

            if (_expression == null)
            {
                return false;
            }

            try
            {
                alElements = new ArrayList();

                // Each pass of the loop either skips a separator, consumes a whole parenthesised
                // group, or reads one space- or tab-delimited token.
                while (_expression.Length > _nPos)
                {

                    char ch = _expression[_nPos];

                    // char.IsSeparator matches Unicode space characters but not a tab. A tab is
                    // tolerated only when ExtractToken consumes it as the delimiter right after a
                    // token; anywhere else it reaches the final else and fails the parse.
                    if (char.IsSeparator(ch))
                    {
                        _nPos++;
                        continue;
                    }


                    if (ch == '(')
                    {
                        if (!ProcessOpenParenthesis(_expression, ref _nPos, _parentNode, out thisNode))
                        {
                            return false;
                        }
                        // ProcessOpenParenthesis leaves _nPos on the closing ')', so this step
                        // moves past it. With no matching ')', _nPos is unchanged and thisNode is
                        // null, so this steps past the '(' and a null element enters the list.
                        _nPos++;
                        alElements.Add(thisNode);
                        thisNode = null;
                    }
                    else if (char.IsDigit(ch))
                    {
                        string sToken = string.Empty;

                        if (!ExtractToken(_expression, ref _nPos, out sToken))
                        {
                            return false;
                        }

                        thisNode = new EvalLogicalNode();
                        // Convert.ToInt32 throws on a token such as "12)" or "3a", and the catch
                        // below turns that into a false result.
                        thisNode.SetConditionNode(Convert.ToInt32(sToken));
                        alElements.Add(thisNode);
                    }
                    else if (char.IsLetter(ch))
                    {

                        string sToken = string.Empty;

                        if (!ExtractToken(_expression, ref _nPos, out sToken))
                        {
                            return false;
                        }

                        thisNode = new EvalLogicalNode();
                        // The comparison ignores case, so "and" and "And" work too. Any other word
                        // adds nothing to the list and is silently dropped.
                        if (0 == string.Compare("AND", sToken, true))
                        {
                            thisNode.SetAndOpNode(tableIndex++);
                            alElements.Add(thisNode);
                        }
                        else if (0 == string.Compare("OR", sToken, true))
                        {
                            thisNode.SetOrOpNode(tableIndex++);
                            alElements.Add(thisNode);
                        }
                        thisNode = null;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Example: "1 AND 2 OR 3" scans to [1, AND#t1, 2, OR#t2, 3]. ReduceAndOp turns
                // that into [AND#t1{1,2}, OR#t2, 3], and ReduceOrOp then gives [OR#t2{AND#t1, 3}],
                // the single element required below. Running the AND pass before the OR pass is
                // what gives AND the higher precedence.
                if(!ReduceAndOp(ref alElements))
                {
                    return false;
                }
                
                if (!ReduceOrOp(ref alElements))
                {
                    return false;
                }
                
                // This pass combines OR operators whose two operands are both already grouped nodes.
                if(!ReduceBooleanOp(ref alElements))
                {
                    return false;
                }

                // Anything other than exactly one node means operands and operators did not pair
                // up, as with "1 2" or an empty string.
                if (alElements.Count != 1)
                {
                    return false;
                }

                _thisNode = (EvalLogicalNode)alElements[0];
                // Only the returned node gets ParentNode here. SetChildNodes does not set it on
                // children, and ParseExpression passes null, so from there it stays null.
                _thisNode.ParentNode = _parentNode;
            }
            catch
            {
                // Any exception during scanning or reduction, such as a failed conversion or a
                // null dereference, becomes a false result instead of escaping.
                returnFlag = false;
            }

            return returnFlag;
        }

        protected bool ExtractToken(string _expression, ref int _nPos, out string _sToken)
        {
            bool returnFlag = true;
            _sToken = string.Empty;

            if (_expression == null)
            {
                return false;
            }

            try
            {
                if (_expression.Length > _nPos)
                {
                    // A token ends at the next space or tab. Other characters, '(' and ')'
                    // included, stay in the token, so "AND(2" is read as one word.
                    int nNextPos = _expression.IndexOfAny(" \t".ToCharArray(), _nPos);

                    if (-1 == nNextPos)
                    {
                        _sToken = _expression.Substring(_nPos).Trim();
                        _nPos = _expression.Length;
                    }
                    else
                    {
                        _sToken = _expression.Substring(_nPos, nNextPos - _nPos).Trim();
                        // Moves past the single delimiter. Further spaces are skipped by the
                        // caller's separator check.
                        _nPos = nNextPos + 1;
                    }
                }
            }
            catch
            {
                returnFlag = false;
            }

            return returnFlag;
        }


        protected virtual bool ProcessOpenParenthesis(string _sExpression, ref int i, EvalLogicalNode _parentNode, out EvalLogicalNode _node)
        {
            bool returnFlag = true;
            string sThisExpr = string.Empty;
            int nCount = 1;

            _node = null;

            try
            {
                // Depth starts at 1 for the '(' at i. The scan looks for the ')' that brings it
                // back to 0, so nested groups stay inside the extracted text.
                sThisExpr = _sExpression.Substring(i + 1);
                for (int nPos = 0; nPos < sThisExpr.Length; nPos++)
                {
                    if (sThisExpr[nPos] == '(')
                    {
                        nCount++;
                    }
                    else if (sThisExpr[nPos] == ')')
                    {
                        nCount--;
                        if (nCount == 0)
                        {
                            // Example: for "(1 AND (2 OR 3)) OR 4" with i at 0, the inner text is
                            // "1 AND (2 OR 3)". That text is parsed recursively and shares the
                            // same tableIndex counter.
                            sThisExpr = sThisExpr.Substring(0, nPos);

                            int expr_pos = 0;
                            returnFlag = ParseExpr(sThisExpr, ref expr_pos, _parentNode, out _node);

                            //leave the '(' and ')'
                            i = i + nPos + 1;
                            // i is now the index of the matching ')' in the full string, because
                            // sThisExpr began at i + 1.
                            break;
                        }
                    }
                }

            }
            catch
            {
                returnFlag = false;
            }
            // If the scan ends without depth reaching 0, returnFlag stays true while _node stays
            // null.
            return returnFlag;
        }

        /// <summary>
        /// This is the main method which does the building of various nodes in the treeview
        /// </summary>
        protected bool ReduceAndOp(ref ArrayList _elements)
        {
            EvalLogicalNode thisNode = null;
            int i = 1;
            try
            {
                // Only positions between the first and last element have two neighbours, so i runs
                // from 1 to Count - 2.
                for (; i < _elements.Count - 1; i++)
                {
                    bool bIsLeftOperand = false;
                    bool bIsRightOperand = false;

                    thisNode = (EvalLogicalNode)_elements[i];
                    if (thisNode.Nodetype == EvalLogicalNode.NodeType.AndOp)
                    {
                        EvalLogicalNode leftNode = null;
                        EvalLogicalNode rightNode = null;

                        leftNode = (EvalLogicalNode)_elements[i - 1];
                        if (EvalLogicalNode.NodeType.Condition == leftNode.Nodetype)
                        {
                            bIsLeftOperand = true;
                        }

                        rightNode = (EvalLogicalNode)_elements[i + 1];
                        if (EvalLogicalNode.NodeType.Condition == rightNode.Nodetype)
                        {
                            bIsRightOperand = true;
                        }

                        //Check if at least one of operands is a condition, or both are grouped nodes

                        if ((bIsRightOperand || bIsLeftOperand) || (leftNode.Children != null && rightNode.Children != null))
                        {
                            // The right element is removed before the left so that index i-1 still
                            // points at the left operand. An operator whose two operands are both
                            // grouped nodes is merged here as well, before any OR.
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            // After the two removals the operator sits at i - 1, and the loop
                            // increment moves i to the element after it. An AND whose operand is a
                            // still-unreduced operator, which has no children and is not a
                            // condition, is left for ReduceBooleanOp.
                            i--;

                            if (bIsLeftOperand && !bIsRightOperand)
                            {
                                // With a condition on the left and a grouped node on the right,
                                // the grouped node is passed first. So in "1 AND (2 AND 3)" the
                                // children become 2, 3, 1.
                                thisNode.SetChildNodes(rightNode, leftNode);
                            }
                            else
                            {
                                thisNode.SetChildNodes(leftNode, rightNode);
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        protected bool ReduceOrOp(ref ArrayList _elements)
        {
            EvalLogicalNode thisNode = null;
            int i = 1;
            try
            {
                for (; i < _elements.Count - 1; i++)
                {
                    bool bIsLeftOperand = false;
                    bool bIsRightOperand = false;

                    thisNode = (EvalLogicalNode)_elements[i];
                    // Unlike the AND pass, an OR is merged here only if at least one neighbour is
                    // a condition; an OR between two grouped nodes waits for ReduceBooleanOp.
                    // Example: "1 OR 2 AND 3" reaches this pass as [1, OR, AND{2,3}] and becomes
                    // OR{AND{2,3}, 1} through the swapped call below.
                    if (thisNode.Nodetype == EvalLogicalNode.NodeType.OrOp)
                    {
                        EvalLogicalNode leftNode = null;
                        EvalLogicalNode rightNode = null;

                        leftNode = (EvalLogicalNode)_elements[i - 1];
                        if (EvalLogicalNode.NodeType.Condition == leftNode.Nodetype)
                        {
                            bIsLeftOperand = true;
                        }

                        rightNode = (EvalLogicalNode)_elements[i + 1];
                        if (EvalLogicalNode.NodeType.Condition == rightNode.Nodetype)
                        {
                            bIsRightOperand = true;
                        }

                        //Check if at least one of operands is a condition

                        if ((bIsRightOperand || bIsLeftOperand))
                        {
                            _elements.RemoveAt(i + 1);
                            _elements.RemoveAt(i - 1);
                            i--;

                            if (bIsLeftOperand && !bIsRightOperand)
                            {
                                thisNode.SetChildNodes(rightNode, leftNode);
                            }
                            else
                            {
                                thisNode.SetChildNodes(leftNode, rightNode);
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// This is the main method which does the building of various nodes in the treeview
        /// </summary>
        protected bool ReduceBooleanOp(ref ArrayList _elements)
        {
            EvalLogicalNode thisNode = null;
            int i = 1;
            try
            {
                for (; i < _elements.Count - 1; i++)
                {
                    thisNode = (EvalLogicalNode)_elements[i];
                    // This loop merges each OR it meets in a middle position with both neighbours,
                    // whatever their type. For example, [AND{1,2}, OR, AND{3,4}] becomes OR{AND,
                    // AND}.
                    if (thisNode.Nodetype == EvalLogicalNode.NodeType.OrOp)
                    {
                        EvalLogicalNode leftNode = null;
                        EvalLogicalNode rightNode = null;

                        leftNode = (EvalLogicalNode)_elements[i - 1];
                        rightNode = (EvalLogicalNode)_elements[i + 1];

                        _elements.RemoveAt(i + 1);
                        _elements.RemoveAt(i - 1);
                        i--;

                        thisNode.SetChildNodes(leftNode, rightNode);
                    }
                }

                // Restarts at the first middle position for whatever operators are left after the
                // OR merges.
                i = 1;

                // Every remaining middle element must be an operator, and a condition there fails the
                // parse. Operators are merged from left to right. Each merge shrinks the list by two, so i again points
                // at the next operator.
                while (i < _elements.Count - 1)
                {
                    EvalLogicalNode leftNode = null;
                    EvalLogicalNode rightNode = null;

                    thisNode = (EvalLogicalNode)_elements[i];

                    if (thisNode.Nodetype == EvalLogicalNode.NodeType.Condition)
                    {
                        return false;
                    }

                    leftNode = (EvalLogicalNode)_elements[i - 1];
                    rightNode = (EvalLogicalNode)_elements[i + 1];

                    _elements.RemoveAt(i + 1);
                    _elements.RemoveAt(i - 1);

                    // Remaining operators, such as an AND left over by ReduceAndOp, are combined
                    // here purely by position, so for them left-to-right order takes the place of
                    // precedence.
                    thisNode.SetChildNodes(leftNode, rightNode);

                    // i starts after i+1, so no need to increment!
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
