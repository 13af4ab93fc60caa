/*
 * Walks a parsed quota tree, checks it against a questionnaire and produces the strata table for
 * the quota. GetQuotaStratas first stores the questionnaire and language in fields, because the
 * overrides read them during the walk, and then runs the inherited QuotasWalk. During the walk the
 * overrides resolve question aliases and 1-based choice codes through the questionnaire. On an
 * unknown alias or code they set HasError, build a message tagged with line and column, and call
 * Stop. QuotaWalk fills the table through the inherited GetQuotaDefinitionStratas.
 */
using System;
using System.Data;
using Antlr.Runtime.Tree;
using Torrira.Service;
using Torrira.Data;
using Torrira.Resources.ResourceManager;
using Torrira.Parser;

namespace Torrira.Business.SyntaxParser
{
    /// <summary>
    /// Summary description for QuotasWalker.
    /// </summary>
    [Serializable]
    public class QuotasWalker : Vx_QuotasWalker
    {
        #region Private Fields

        private DBQuestionnaire questionnaire = null;
        private string language = null;
        /// <summary>
        /// Strata table built during the walk; it stays null if QuotaWalk is never reached.
        /// </summary>
        DataTable _stratas = null;

        private ResourceManager resourceManager = null;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Returns the strata table, or null when any override flagged an error during the walk;
        /// HasError, ErrorMessage, Line and CharPositionInLine on the base then describe that
        /// error.
        /// </summary>
        public DataTable GetQuotaStratas(CommonTree _quotaTree, DBQuestionnaire _questionnaire, string _language)
        {
            this.questionnaire = _questionnaire;

            this.language = _language;

            QuotasWalk(_quotaTree);

            if (this.HasError)
            {
                return null;
            }

            return _stratas;

        }

        /// <summary>
        /// Raises both of the base walker's stop flags; each error path below calls this right
        /// after recording its message.
        /// </summary>
        public void Stop()
        {
            this.StopParsing = true;
            this.StopWalking = true;
        }

        #endregion Public Methods

        #region Protected Methods

        public override void QuotaWalk(BaseTree _quota)
        {
            _stratas = this.GetQuotaDefinitionStratas(_quota);
        }

        /// <summary>
        /// The cross, or, LP, LR and argument hooks are left empty, so those nodes add no checks of
        /// their own here.
        /// </summary>
        public override void CrossQuotaWalk(BaseTree _quota)
        {
        }

        public override void OrQuotaWalk(BaseTree _quota)
        {
        }

        /// <summary>
        /// Rejects a simple quota whose question alias is not in the questionnaire; when no
        /// questionnaire is loaded, every alias is rejected.
        /// </summary>
        public override void SimpleQuotaWalk(BaseTree _quota)
        {
            string questionAlias = GetQuestionAlias(_quota);

            if (!this.QuestionAliasRecognized(questionAlias))
            {
                HasError = true;

                string lineStr = Line.ToString();
                string charPosInLineStr = Convert.ToString(CharPositionInLine + 1);

                string lineErrorMessage = "##Global_Line## " + lineStr + ":" + charPosInLineStr;

                // The ##-delimited tokens are written into the message as they stand, and the
                // unknown alias is quoted after them.
                ErrorMessage = lineErrorMessage + " ##Global_Question## ##Global_Alias## '" + questionAlias + "' ##StrataDefinitionBySyntax_NotRecognized##";

                Stop();
            }
        }

        public override void LPQuotaWalk(BaseTree _quota)
        {
        }

        public override void LRQuotaWalk(BaseTree _quota)
        {
        }

        public override void QuotaChoicesWalk(BaseTree _arguments)
        {
        }

        public override void ListArgumentsWalk(BaseTree _listArguments)
        {
        }

        public override void GroupArgumentsWalk(BaseTree _groupArguments)
        {
        }

        public override void GetArgumentWalk(BaseTree _argument)
        {
        }

        /// <summary>
        /// Maps a 1-based code written in the quota to a choice code. Code 3 becomes index 2 and is
        /// accepted only when the question has at least 3 choices; code 0 becomes -1 and is
        /// rejected.
        /// </summary>
        public override String GetCodeChoice(BaseTree _question, int _code)
        {
            string questionAlias = GetQuestionAlias(_question);

            if (!this.QuestionChoiceRecognized(questionAlias, _code - 1))
            {
                HasError = true;

                string lineStr = Line.ToString();
                string charPosInLineStr = Convert.ToString(CharPositionInLine + 1);

                string lineErrorMessage = "##Global_Line## " + lineStr + ":" + charPosInLineStr;

                ErrorMessage = lineErrorMessage + " ##Global_Code## '" + _code.ToString() + "' ##StrataDefinitionBySyntax_OfQuestion## '" + questionAlias + "' ##StrataDefinitionBySyntax_NotRecognized##";

                Stop();
            }
            else
            {
                return this.GetQuestionChoiceCode(questionAlias, _code - 1);
            }

            // Reached only after an error, so the caller gets an empty string with HasError set.
            return "";
        }

        /// <summary>
        /// Same 1-based check as GetCodeChoice, but returns the choice label in the walker's
        /// language.
        /// </summary>
        public override string GetCodeLabel(BaseTree _question, int _code)
        {
            string questionAlias = GetQuestionAlias(_question);

            if (!this.QuestionChoiceRecognized(questionAlias, _code - 1))
            {
                HasError = true;

                string lineStr = Line.ToString();
                string charPosInLineStr = Convert.ToString(CharPositionInLine + 1);

                string lineErrorMessage = "##Global_Line## " + lineStr + ":" + charPosInLineStr;

                ErrorMessage = lineErrorMessage + " ##Global_Code## '" + _code.ToString() + "' ##StrataDefinitionBySyntax_OfQuestion## '" + questionAlias + "' ##StrataDefinitionBySyntax_NotRecognized##";

                Stop();
            }
            else
            {
                return this.GetQuestionChoiceLabel(questionAlias, _code - 1);
            }

            return "";
        }

        /// <summary>
        /// Returns the question's choice count, or 0 after flagging an unknown alias.
        /// </summary>
        public override int GetChoiceCount(BaseTree _question)
        {
            string questionAlias = GetQuestionAlias(_question);

            if (!this.QuestionAliasRecognized(questionAlias))
            {
                HasError = true;

                string lineStr = Line.ToString();
                string charPosInLineStr = Convert.ToString(CharPositionInLine + 1);

                string lineErrorMessage = "##Global_Line## " + lineStr + ":" + charPosInLineStr;

                ErrorMessage = lineErrorMessage + " ##Global_Question## ##Global_Alias## '" + questionAlias + "' ##StrataDefinitionBySyntax_NotRecognized##";

                Stop();
            }
            else
            {
                return this.GetQuestionChoiceCount(questionAlias);
            }

            return 0;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// True only when a questionnaire is loaded and it resolves the alias to a question.
        /// </summary>
        private Boolean QuestionAliasRecognized(String _questionAlias)
        {
            if (this.questionnaire != null)
            {
                if (this.questionnaire.GetQuestionByAlias(_questionAlias) != null)
                {
                    return true;
                }

                return false; ;
            }

            return false;
        }

        /// <summary>
        /// Takes a zero-based index; true only for 0 up to ChoiceCount minus 1 of an existing
        /// question.
        /// </summary>
        private Boolean QuestionChoiceRecognized(String _questionAlias, Int32 _code)
        {
            if (this.questionnaire != null)
            {
                DBQuestion question = this.questionnaire.GetQuestionByAlias(_questionAlias);

                if (question != null)
                {
                    return (_code >= 0 && _code < question.ChoiceCount);
                }
            }

            return false;
        }

        /// <summary>
        /// Repeats the range check, so a direct call with a bad index yields an empty string
        /// instead of reaching GetChoiceCode.
        /// </summary>
        private String GetQuestionChoiceCode(String _questionAlias, Int32 _code)
        {
            if (this.questionnaire != null)
            {
                DBQuestion question = this.questionnaire.GetQuestionByAlias(_questionAlias);

                if (question != null)
                {
                    if (_code >= 0 && _code < question.ChoiceCount)
                    {
                        return question.GetChoiceCode(_code);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// The label lookup uses the language passed to GetQuotaStratas.
        /// </summary>
        private String GetQuestionChoiceLabel(String _questionAlias, Int32 _code)
        {
            if (this.questionnaire != null)
            {
                DBQuestion question = this.questionnaire.GetQuestionByAlias(_questionAlias);

                if (question != null)
                {
                    if (_code >= 0 && _code < question.ChoiceCount)
                    {
                        return question.GetChoiceLabel(_code, this.language);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Returns 0 when either the questionnaire or the question is missing.
        /// </summary>
        private Int32 GetQuestionChoiceCount(String _questionAlias)
        {
            if (this.questionnaire != null)
            {
                DBQuestion question = this.questionnaire.GetQuestionByAlias(_questionAlias);

                if (question != null)
                {
                    return question.ChoiceCount;
                }
            }

            return 0;
        }

        private string GetResource(string _message)
        {
            return InternationalService.Instance.RessourceManagerInstance.GetResource(_message, this.language);
        }

        #endregion Private Methods
    }
}
