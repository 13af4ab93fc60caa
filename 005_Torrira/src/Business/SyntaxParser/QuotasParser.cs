/*
 * Validates a quota expression in two stages and reports the outcome through error properties. The
 * first stage turns the text into an ANTLR tree with Vx_QuotasParser and catches syntax faults.
 * The second stage passes that tree, with the questionnaire and language given at construction, to
 * a QuotasWalker, which checks question aliases and choice codes against the questionnaire and
 * builds the strata table. ParseEquation reports only pass or fail, while GetQuotaStratas returns
 * the table itself. HasError and ErrorMessage describe the latest call; Line and
 * CharPositionInLine are set only when a call fails.
 */
using System;
using System.Data;
using Antlr.Runtime.Tree;
using Torrira.Data;
using Torrira.Parser;

namespace Torrira.Business.SyntaxParser
{
    /// <summary>
    /// Summary description for QuotaParser.
    /// </summary>
    [Serializable]
    public class QuotasParser
    {
        #region Private Fields

        /// <summary>
        /// Filled from the parser's or walker's error message when a call fails, and reset to an
        /// empty string at the start of each call.
        /// </summary>
        private string parsingErrorMessage = null;
        private bool hasError = false;
        private DBQuestionnaire questionnaire = null;
        private string language = null;
        /// <summary>
        /// Line and column of the last failure as reported by the parser or walker; a successful
        /// call does not reset them.
        /// </summary>
        private int line = 0;
        private int charPositionInLine = 0;

        #endregion Private Fields

        #region Public Properties

        public bool HasError
        {
            get { return this.hasError; }
        }

        public string ErrorMessage
        {
            get { return this.parsingErrorMessage; }
        }

        public int Line
        {
            get { return this.line; }
        }

        public int CharPositionInLine
        {
            get { return this.charPositionInLine; }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Loads the questionnaire by id for the id-based constructor; the unsigned id is cast to
        /// int for QuestionnaireManager.
        /// </summary>
        private static DBQuestionnaire GetQuestionnaire(uint _questionnaireId)
        {
            return QuestionnaireManager.GetQuestionnaire((int)_questionnaireId);
        }

        #endregion Private Methods

        #region Public Constructors

        /// <summary>
        /// Chains to the other constructor, so both paths store the same questionnaire and language
        /// that the walker later uses.
        /// </summary>
        public QuotasParser(uint _questionnaireId, string _language)
            : this(GetQuestionnaire(_questionnaireId), _language)
        {
        }

        public QuotasParser(DBQuestionnaire _questionnaire, string _language)
        {
            this.questionnaire = _questionnaire;
            this.language = _language;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Returns true only when the text parses and the walker reports no error; an exception in
        /// either stage becomes a false result with the error fields set, instead of being
        /// rethrown.
        /// </summary>
        public bool ParseEquation(string _quota)
        {
            var vxQuotaParser = new Vx_QuotasParser();
            CommonTree tree = null;
            QuotasWalker quotaWalker = null;

            // Check syntax errors
            try
            {
                // Cleared before parsing so that a failure from an earlier call does not leak into
                // this one.
                this.hasError = false;
                this.parsingErrorMessage = "";

                // A syntax error can arrive through HasError as well as through an exception, so
                // both paths are handled.
                tree = vxQuotaParser.GetTreeString(_quota);

                if (vxQuotaParser.HasError)
                {
                    this.hasError = true;
                    this.parsingErrorMessage = vxQuotaParser.ErrorMessage;

                    this.line = vxQuotaParser.Line;
                    this.charPositionInLine = vxQuotaParser.CharPositionInLine;

                    return false;
                }
            }
            catch
            {
                this.hasError = true;
                this.parsingErrorMessage = vxQuotaParser.ErrorMessage;

                this.line = vxQuotaParser.Line;
                this.charPositionInLine = vxQuotaParser.CharPositionInLine;

                return false;
            }

            // Check cohesion errors
            try
            {
                // A fresh walker is made for each call, so no error state or strata table carries
                // over from an earlier expression.
                quotaWalker = new QuotasWalker();
                quotaWalker.GetQuotaStratas(tree, this.questionnaire, this.language);

                // Failure is judged here by the walker's HasError flag, unlike GetQuotaStratas,
                // which judges by a null table.
                if (quotaWalker.HasError)
                {
                    this.hasError = true;
                    this.parsingErrorMessage = quotaWalker.ErrorMessage;

                    this.line = quotaWalker.Line;
                    this.charPositionInLine = quotaWalker.CharPositionInLine;

                    return false;
                }

                return true;
            }
            catch
            {
                this.hasError = true;
                this.parsingErrorMessage = vxQuotaParser.ErrorMessage;

                this.line = vxQuotaParser.Line;
                this.charPositionInLine = vxQuotaParser.CharPositionInLine;

                return false;
            }
        }

        /// <summary>
        /// Runs the same two stages as ParseEquation but returns the strata table built by the
        /// walker, or null on any failure, with the error properties set.
        /// </summary>
        public DataTable GetQuotaStratas(string _quota)
        {
            var vxQuotaParser = new Vx_QuotasParser();
            CommonTree tree = null;
            QuotasWalker quotaWalker = null;

            // Check syntax errors
            try
            {
                this.hasError = false;
                this.parsingErrorMessage = "";

                tree = vxQuotaParser.GetTreeString(_quota);

                if (vxQuotaParser.HasError)
                {
                    this.hasError = true;
                    this.parsingErrorMessage = vxQuotaParser.ErrorMessage;

                    this.line = vxQuotaParser.Line;
                    this.charPositionInLine = vxQuotaParser.CharPositionInLine;

                    return null;
                }
            }
            catch
            {
                this.hasError = true;
                this.parsingErrorMessage = vxQuotaParser.ErrorMessage;

                this.line = vxQuotaParser.Line;
                this.charPositionInLine = vxQuotaParser.CharPositionInLine;

                return null;
            }

            // Get the defined quota stratas
            try
            {
                quotaWalker = new QuotasWalker();
                var stratas = quotaWalker.GetQuotaStratas(tree, this.questionnaire, this.language);

                // The walker returns null when it flagged an error, so a null table counts as a
                // failure and the walker's message and position are copied; the null is still
                // returned to the caller.
                if (stratas == null)
                {
                    this.hasError = true;
                    this.parsingErrorMessage = quotaWalker.ErrorMessage;

                    this.line = quotaWalker.Line;
                    this.charPositionInLine = quotaWalker.CharPositionInLine;
                }

                return stratas;
            }
            catch
            {
                this.hasError = true;
                this.parsingErrorMessage = vxQuotaParser.ErrorMessage;

                this.line = vxQuotaParser.Line;
                this.charPositionInLine = vxQuotaParser.CharPositionInLine;

                return null;
            }
        }

        #endregion Public Methods
    }
}
