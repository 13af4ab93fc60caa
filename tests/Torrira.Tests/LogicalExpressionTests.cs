/*
 * Checks the two expression parsers. LogicalEval builds a tree of numbered operator nodes over
 * numeric operands, with AND binding tighter than OR, and SqlLogicalEval builds typed nodes for
 * aggregate arithmetic with an alias. A failed parse returns false, and for LogicalEval leaves
 * RootNode null.
 */
using System.Linq;
using Torrira.Business.LogicalExpression;
using Torrira.Business.LogicalExpression.Sql;
using Xunit;

namespace Torrira.Tests
{
    public class LogicalExpressionTests
    {
        /// <summary>
        /// Renders a node as its value followed by its children's renderings in parentheses when it
        /// has any, such as #t1(#t2(2,3),1).
        /// </summary>
        private static string Tree(EvalLogicalNode _node)
        {
            string text = _node.NodeValue.ToString();
            return _node.Children == null || _node.Children.Count == 0 ? text : text + "(" + string.Join(",", _node.Children.Cast<EvalLogicalNode>().Select(Tree)) + ")";
        }

        [Fact]
        public void AndBindsBeforeOrAndEachOperatorGetsATable()
        {
            LogicalEval eval = new LogicalEval();
            Assert.True(eval.ParseExpression("1 OR 2 AND 3"));
            Assert.Equal(EvalLogicalNode.NodeType.OrOp, eval.RootNode.Nodetype);
            // Operator nodes are named #t1, #t2 and so on as they are created, and the counter
            // carries on across parses on the same instance; the OR lists its AND child before the
            // operand 1.
            Assert.Equal("#t1(#t2(2,3),1)", Tree(eval.RootNode));

            Assert.True(eval.ParseExpression("(1 OR 2) AND 3"));
            Assert.Equal("#t4(#t3(1,2),3)", Tree(eval.RootNode));

            Assert.True(eval.ParseExpression("( 1 OR 2 )"));
            Assert.Equal("#t5(1,2)", Tree(eval.RootNode));
            Assert.True(eval.ParseExpression("1 OR ( 2 OR 3 ) AND ( 4 OR 5 )"));
            // The AND is #t8 and the second group's OR #t9, so the numbering follows creation
            // order rather than left-to-right text order.
            Assert.Equal("#t6(#t8(#t7(2,3),#t9(4,5)),1)", Tree(eval.RootNode));

            // Two operands with no operator, a trailing operator, a non-numeric operand and null
            // all fail.
            foreach (string wrong in new[] { "1 2", "1 AND", "1 AND x", null })
            {
                Assert.False(eval.ParseExpression(wrong));
                Assert.Null(eval.RootNode);
            }
        }

        [Fact]
        public void ParsesASqlExpressionIntoOperatorsAndColumns()
        {
            SqlLogicalEval eval = new SqlLogicalEval();
            Assert.True(eval.ParseExpression("SUM ( dbo.[AgentSessionConnectionTimes].[talkTime] ) / COUNT ( dbo.[AgentSession].[userId] ) AS RATE"));
            SqlLogicalNode root = (SqlLogicalNode)eval.RootNode;
            Assert.Equal(SqlLogicalNode.NodeType.As, root.Nodetype);
            SqlLogicalNode division = (SqlLogicalNode)root.Children[0];
            Assert.Equal(SqlLogicalNode.NodeType.Division, division.Nodetype);
            // SUM and COUNT become the node types Sum and Count, compared through the enum names.
            Assert.Equal(new[] { "Sum", "Count" }, division.Children.Cast<SqlLogicalNode>().Select(n => n.Nodetype.ToString()));
            Assert.Equal("RATE", ((SqlLogicalNode)root.Children[1]).NodeValue);

            Assert.False(eval.ParseExpression("( 1 +"));
        }
    }
}
