 /*
  * Defines the node used by the SQL expression parser. Each node records a NodeType, the text it
  * stands for in the inherited nodeValue, and a short nodeName. The Set* methods turn a
  * default-constructed node into one specific kind; the parser calls one of them per node and
  * later links operands through SetChildNodes.
  */
 using System;
using System.Data.SqlTypes;

using Torrira.Resources; 

namespace Torrira.Business.LogicalExpression.Sql
{
    public class SqlLogicalNode : EvalLogicalNode
    {

        #region Node Types

        /// <summary>
        /// The reduce passes choose operands by these values. An operator node keeps its type after
        /// it gets children, so a finished subtree is recognised by the type of its root.
        /// </summary>
        public enum NodeType
        {
            Unknown,
            AndOp,
            OrOp,
            Condition,
            DateDiff,
            Sum,
            Count,
            Addition,
            Substraction,
            Multipication,
            Division,
            Percentage,
            ColumnName,
            Comma,
            As,
            Where,
            Func,
            Total,
        };

        #endregion Node Types 
        #region Member Variables

        protected NodeType nodeType;
        protected SqlLogicalNode parentNode;
        /// <summary>
        /// Starts empty. The comma and arithmetic setters never assign it, so those nodes keep an
        /// empty name.
        /// </summary>
        private string nodeName = string.Empty; 

        #endregion
        #region Constructors

        public SqlLogicalNode() { }

        /// <summary>
        /// Sets only the type; nodeValue and nodeName keep their defaults.
        /// </summary>
        public SqlLogicalNode(NodeType _type)
        {
            this.nodeType = _type;
        }

        #endregion

        #region Public Methods

        public SqlLogicalNode ParentNode
        {
            get { return this.parentNode; }
            set { this.parentNode = value; }
        }

        public NodeType Nodetype
        {
            get { return this.nodeType; }
        }

        public string NodeName
        {
            get { return this.nodeName; }
            set { nodeName = value; }
        }

        #endregion

        public void SetDateDiffOpNode()
        {
            nodeType = NodeType.DateDiff;
            nodeValue = SqlToken.DATEDIFF;
            nodeName = SqlToken.DATEDIFF;
        }

        public void SetCommaOpNode()
        {
            nodeType = NodeType.Comma;
            nodeValue = ",";
        }

        public void SetSumOpNode()
        {
            nodeType = NodeType.Sum;
            nodeValue = SqlToken.SUM;
            nodeName = SqlToken.SUM;
        }

        public void SetCountOpNode()
        {
            nodeType = NodeType.Count;
            nodeValue = SqlToken.COUNT;
            nodeName = SqlToken.COUNT;
        }

        public void SetAdditionOpNode()
        {
            nodeType = NodeType.Addition;
            nodeValue = "+";
        }

        public void SetSubstrationOpNode()
        {
            nodeType = NodeType.Substraction;
            nodeValue = "-";
        }

        public void SetMultiplicationOpNode()
        {
            nodeType = NodeType.Multipication;
            nodeValue = "*";
        }

        public void SetDivisionOpNode()
        {
            nodeType = NodeType.Division;
            nodeValue = "/";
        }

        public void SetPercentageOpNode()
        {
            nodeType = NodeType.Percentage;
            // Stores "* 100 /" as the value instead of "%", so "a % b" corresponds to a * 100 / b.
            nodeValue = "* 100 /";
        }

        public void SetColumnNameNode(string _nodeValue)
        {
            nodeType = NodeType.ColumnName;
            nodeValue = _nodeValue;
            // Must follow the type assignment, because GetVariableName strips the prefix only for
            // ColumnName nodes.
            nodeName = GetVariableName();
        }

        public void SetAsOpNode()
        {
            nodeType = NodeType.As;
            // The AS and WHERE values carry surrounding spaces, as do AND, OR and the condition
            // values, while the arithmetic symbols do not.
            nodeValue = " AS ";
            nodeName = SqlToken.AS;
        }

        public void SetWhereOpNode()
        {
            nodeType = NodeType.Where;
            nodeValue = " WHERE ";
            nodeName = SqlToken.WHERE;
        }

        public void SetFuncOp(String _functionName)
        {
            nodeType = NodeType.Func;
            nodeName = _functionName;
            nodeValue = _functionName;
        }

        public void SetTotalOp()
        {
            nodeType = NodeType.Total;
            nodeName = SqlToken.TOTAL;
            nodeValue = SqlToken.TOTAL;
        }

        /// <summary>
        /// Returns the text after the last dot of the node value, so "t.Amount" gives "Amount", and
        /// returns an empty string when there is no dot. SetColumnNameNode sets the type to
        /// ColumnName before calling it, so that call takes the dot branch.
        /// </summary>
        private string GetVariableName()
        {
            if (Nodetype != NodeType.ColumnName)
            {
                if (IsRoot)
                {
                    return (String) NodeValue;
                }
            }
            else
            {
                int i = ((String) NodeValue).LastIndexOf(".");
                if (i > -1)
                {
                    return ((String) NodeValue).Substring(i + 1, ((String) NodeValue).Length - i - 1);
                }
            }
            return string.Empty;
        }

        public void SetConditionNode(string _op)
        {
            nodeType = NodeType.Condition;
            // Pads the operator with spaces, so "<=" is stored as " <= " while nodeName keeps the
            // bare "<=".
            nodeValue = " " + _op + " ";
            nodeName = _op;
        }

        public void SetAndOpNode()
        {
            nodeType = NodeType.AndOp;
            nodeValue = " AND ";
            nodeName = SqlToken.AND;
        }

        public void SetOrOpNode()
        {
            nodeType = NodeType.OrOp;
            nodeValue = " OR ";
            nodeName = SqlToken.OR;
        }
    }
}
