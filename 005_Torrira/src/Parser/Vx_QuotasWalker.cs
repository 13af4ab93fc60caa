using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Antlr.Runtime.Tree;

namespace Torrira.Parser
{
    /// <summary>
    /// Walks the tree of Vx_QuotasParser. QuotasWalk calls the hook of each node on entering it
    /// (LRQuotaWalk on leaving a parenthesised quota), and QuotaWalk on the root last, once the
    /// rest is walked. Before each call, Line and CharPositionInLine give the node's place in the
    /// text. StopWalking ends the walk, StopParsing the building of the strata.
    /// </summary>
    [Serializable]
    public abstract class Vx_QuotasWalker
    {
        public bool HasError { get; set; }

        public string ErrorMessage { get; set; }

        public int Line { get; set; }

        public int CharPositionInLine { get; set; }

        public bool StopParsing { get; set; }

        public bool StopWalking { get; set; }

        public abstract void QuotaWalk(BaseTree _quota);
        public abstract void CrossQuotaWalk(BaseTree _quota);
        public abstract void OrQuotaWalk(BaseTree _quota);
        public abstract void SimpleQuotaWalk(BaseTree _quota);
        public abstract void LPQuotaWalk(BaseTree _quota);
        public abstract void LRQuotaWalk(BaseTree _quota);
        public abstract void QuotaChoicesWalk(BaseTree _arguments);
        public abstract void ListArgumentsWalk(BaseTree _listArguments);
        public abstract void GroupArgumentsWalk(BaseTree _groupArguments);
        public abstract void GetArgumentWalk(BaseTree _argument);

        /// <summary>
        /// The code of a choice; _code counts the question's choices from 1.
        /// </summary>
        public abstract string GetCodeChoice(BaseTree _question, int _code);
        public abstract string GetCodeLabel(BaseTree _question, int _code);
        public abstract int GetChoiceCount(BaseTree _question);

        public void QuotasWalk(CommonTree _quotaTree)
        {
            Walk(_quotaTree.GetChild(0));
            if (!StopWalking)
            {
                At(_quotaTree);
                QuotaWalk(_quotaTree);
            }
        }

        private void At(ITree _node)
        {
            Line = _node.Line;
            CharPositionInLine = _node.CharPositionInLine;
        }

        private void Walk(ITree _node)
        {
            if (StopWalking)
                return;
            At(_node);
            BaseTree node = (BaseTree)_node;
            switch (_node.Type)
            {
                case Vx_QuotasParser.OR: OrQuotaWalk(node); break;
                case Vx_QuotasParser.CROSS: CrossQuotaWalk(node); break;
                case Vx_QuotasParser.LP: LPQuotaWalk(node); break;
                case Vx_QuotasParser.SIMPLE: SimpleQuotaWalk(node); break;
                case Vx_QuotasParser.CHOICES: QuotaChoicesWalk(node); break;
                case Vx_QuotasParser.LIST: ListArgumentsWalk(node); break;
                case Vx_QuotasParser.GROUP: GroupArgumentsWalk(node); break;
                case Vx_QuotasParser.ARG: GetArgumentWalk(node); break;
                default: return;
            }
            for (int i = 0; i < _node.ChildCount; i++)
                Walk(_node.GetChild(i));
            if (_node.Type == Vx_QuotasParser.LP && !StopWalking)
            {
                At(_node);
                LRQuotaWalk(node);
            }
        }

        /// <summary>
        /// The alias of a simple quota's question, in capitals.
        /// </summary>
        public string GetQuestionAlias(BaseTree _quota)
        {
            return _quota.GetChild(0).Text.ToUpper();
        }

        /// <summary>
        /// One row (QtCriterion, QtLabel) per stratum, or null once StopParsing is set. A simple
        /// quota gives a stratum per listed code ("Q1==2"), or per choice of the question when no
        /// code is listed; a range gives one per code; a group one for all its codes
        /// ("(Q1==1 OR Q1==2)", labels joined by ", "). A crossed quota gives every combination of
        /// its parts' strata ("A AND B", labels joined by " / "), an or-ed quota the strata of
        /// each part in turn.
        /// </summary>
        public DataTable GetQuotaDefinitionStratas(BaseTree _quota)
        {
            List<string[]> strata = Strata(_quota.Type == Vx_QuotasParser.QUOTA ? _quota.GetChild(0) : _quota);
            if (strata == null)
                return null;
            DataTable table = new DataTable("Stratum");
            table.Columns.Add("QtCriterion");
            table.Columns.Add("QtLabel");
            strata.ForEach(s => table.Rows.Add(s[0], s[1]));
            return table;
        }

        private List<string[]> Strata(ITree _node)
        {
            List<string[]> result = new List<string[]>();
            switch (_node.Type)
            {
                case Vx_QuotasParser.LP:
                    return Strata(_node.GetChild(0));
                case Vx_QuotasParser.OR:
                case Vx_QuotasParser.CROSS:
                    for (int i = 0; i < _node.ChildCount; i++)
                    {
                        List<string[]> part = Strata(_node.GetChild(i));
                        if (part == null)
                            return null;
                        result = _node.Type == Vx_QuotasParser.OR ? result.Concat(part).ToList()
                            : i == 0 ? part : result.SelectMany(a => part.Select(b => new[] { a[0] + " AND " + b[0], a[1] + " / " + b[1] })).ToList();
                    }
                    return result;
            }
            BaseTree question = (BaseTree)_node;
            string alias = GetQuestionAlias(question);
            if (_node.ChildCount == 1)
            {
                At(_node);
                int count = GetChoiceCount(question);
                for (int code = 1; code <= count && !StopParsing; code++)
                    result.Add(Stratum(question, alias, new[] { code }));
            }
            else
            {
                ITree list = _node.GetChild(1).GetChild(0);
                for (int i = 0; i < list.ChildCount && !StopParsing; i++)
                {
                    ITree argument = list.GetChild(i);
                    if (argument.Type == Vx_QuotasParser.GROUP)
                        result.Add(Stratum(question, alias, Enumerable.Range(0, argument.ChildCount).SelectMany(j => Codes(argument.GetChild(j)))));
                    else
                        result.AddRange(Codes(argument).Select(code => Stratum(question, alias, new[] { code })));
                }
            }
            return StopParsing ? null : result;
        }

        /// <summary>
        /// The codes of an argument, each given with the argument's place set.
        /// </summary>
        private IEnumerable<int> Codes(ITree _argument)
        {
            int last = int.Parse(_argument.GetChild(_argument.ChildCount - 1).Text);
            for (int code = int.Parse(_argument.GetChild(0).Text); code <= last; code++)
            {
                At(_argument);
                yield return code;
            }
        }

        private string[] Stratum(BaseTree _question, string _alias, IEnumerable<int> _codes)
        {
            List<string> criteria = new List<string>(), labels = new List<string>();
            foreach (int code in _codes)
            {
                if (StopParsing)
                    break;
                criteria.Add(_alias + "==" + GetCodeChoice(_question, code));
                labels.Add(GetCodeLabel(_question, code));
            }
            return new[] { criteria.Count > 1 ? "(" + string.Join(" OR ", criteria) + ")" : string.Join("", criteria), string.Join(", ", labels) };
        }
    }
}
