/*
 * Checks equation text with a VxParser and validates the question aliases, choice codes and choice
 * ranges it reports against an optional questionnaire. The constructor subscribes private handlers
 * to the parser's callbacks; each handler sets the parser's recognition result and then re-raises
 * the matching public event. ParseEquation resets the error state before each parse, and the error
 * and exception handlers append to it while the parse runs. HasError and ParsingErrorMessage
 * therefore describe only the most recent ParseEquation call. ResolveRangeValues and
 * ResolveQuestionChoices expand a choice range or a question into its choice codes.
 */
namespace Torrira.Common.SyntaxParser
{

	using System;
	using System.Collections;
	using Torrira.Parser;
	using Torrira.Common.Collections;
	
	[Serializable]
	public class EquationParser
	{

		/// <summary>
		/// Raised after the alias handler has filled in the recognition result, so subscribers see
		/// the questionnaire's verdict and can still change it.
		/// </summary>
		public event Torrira.Parser.QuestionAliasRecognizedDelegate OnQuestionAliasRecognized;

		public event Torrira.Parser.QuestionChoiceRecognizedDelegate OnQuestionChoiceRecognized;

		public event Torrira.Parser.ParserExceptionGeneratedDelegate OnExceptionGenerated;

		public event Torrira.Parser.ParserErrorGeneratedDelegate OnErrorGenerated;
		public event Torrira.Parser.ParserWarningGeneratedDelegate OnWarningGenerated;

        /// <summary>
        /// Set by the error and exception handlers and by a failed parse; warnings never set it.
        /// </summary>
        private bool hasError;

		/// <summary>
		/// Accumulates one message per reported error or exception, each followed by CRLF.
		/// </summary>
		private string parsingErrorMessage;

		private readonly Torrira.Parser.VxParser parser;

		/// <summary>
		/// May be null, and then the alias and range handlers accept every name and range.
		/// </summary>
		private readonly Torrira.Data.DBQuestionnaire questionnaire;

        private void ParserExceptionGenerated(Torrira.Parser.VxParser parser, Torrira.Parser.RecognitionExceptionWrapper ex)
		{
            // Callbacks fire during buildTree, so this and the message append belong to the
            // ParseEquation call currently running.
            hasError = true;
            parsingErrorMessage = $"{parsingErrorMessage}{ex.Message}\r\n";
			if (OnExceptionGenerated != null)
				OnExceptionGenerated(parser, ex);
		}
		private void QuestionAliasRecognized(VxParser parser, VxToken token, VxExternalRecognition AliasIsValid)
		{
            // Starts as recognized so that, with no questionnaire, every alias is accepted and
            // only a lookup miss rejects it.
            AliasIsValid.Recognized = true;
			string aliasName = token.getText().ToUpper();

			if ((!(questionnaire == null)))
			{
				// Aliases are upper-cased before lookup, so the match ignores case.
				var question = questionnaire.GetQuestionByAlias(aliasName);
				if (question != null)
				{
					// Mask and MaxAnswers are passed back to the parser only when the alias
					// resolves.
					AliasIsValid.QuestionMask = question.Mask;
					AliasIsValid.Recognized = true;
					AliasIsValid.QuestionMaxMention = question.MaxAnswers;
				}
				else
				{
					AliasIsValid.Recognized = false;
				}
			}

			if (OnQuestionAliasRecognized != null)
				OnQuestionAliasRecognized(parser, token, AliasIsValid);

		}

		public void ResolveQuestionChoices(string questionAlias, System.Collections.ArrayList _resultList)
		{
            Torrira.Data.DBQuestion baseQuestion = questionnaire.GetQuestionByAlias(questionAlias.ToUpper());
			// Collects the "Code" column of each choice row in the questionnaire's primary
			// language, in row order, appending to the caller's list.
			foreach (System.Data.DataRow r in baseQuestion.GetChoices(questionnaire.PrimaryLanguage).Rows)
			{
				string choice = (string)r["Code"];
				_resultList.Add(choice);
			}
		}


        /// <summary>
        /// Defaults to true in both constructors, unlike validateChoices.
        /// </summary>
        private bool validateChoiceRange = true;
       

        #region "	public delegate void QuestionChoiceRecognizedDelegate(VxParser *parser, string question, string choice, VxExternalRecognition *ChoiceIsValid);	"

		private void QuestionChoiceRangeRecognized(Torrira.Parser.VxParser _parser, Torrira.Parser.VxToken _question, Torrira.Parser.VxToken _choiceRange, Torrira.Parser.VxExternalRecognition _ChoiceRangeIsValid)
		{
            // With range validation off, every range is accepted. This handler raises no public
            // event in either case.
            if (!ValidateChoiceRange)
            {
                _ChoiceRangeIsValid.Recognized = true;
                return;
            }
            var question = _question.getText().ToUpper();
            var choiceRange = _choiceRange.getText().ToUpper();
            // Removing "#" turns "#2-#5" into "2-5", which is split and parsed below.
            choiceRange = choiceRange.Replace("#", "");

            if (questionnaire != null)
            {
                Torrira.Data.DBQuestion q = questionnaire.GetQuestionByAlias(question);
                if (q == null)
                {
                    _ChoiceRangeIsValid.Recognized = false;
                    return;
                }

                if (q.ChoiceCount <= 0)
                {
                    _ChoiceRangeIsValid.Recognized = false;
                    return;
                }

                #region Validate Range
                // A single number must lie in 1..ChoiceCount; with 4 choices, "3" passes and "5"
                // or "0" fails.
                if (!choiceRange.Contains("-"))
                {
                    int choiceNumber = 0;
                    if (!int.TryParse(choiceRange.Trim(), out choiceNumber))
                    {
                        _ChoiceRangeIsValid.Recognized = false;
                        return;
                    }
                    if (!(choiceNumber >= 1 && choiceNumber <= q.ChoiceCount))
                    {
                        _ChoiceRangeIsValid.Recognized = false;
                        return;
                    }
                    _ChoiceRangeIsValid.Recognized = true;
                    return;
                }
                else
                {
                    string[] arr = choiceRange.Split('-');
                    // "2-5-7" yields three parts and is rejected; "-3" yields an empty first part
                    // that fails to parse.
                    if (arr.Length != 2)
                    {
                        _ChoiceRangeIsValid.Recognized = false;
                        return;
                    }
                    int c1 = 0;
                    int c2 = 0;
                    if (!int.TryParse(arr[0].Trim(), out c1))
                    {
                        _ChoiceRangeIsValid.Recognized = false;
                        return;
                    }
                    if (!int.TryParse(arr[1].Trim(), out c2))
                    {
                        _ChoiceRangeIsValid.Recognized = false;
                        return;
                    }
                    // Bounds may come in either order: "5-2" gives min 2, max 5 and is checked
                    // like "2-5".
                    int min = Math.Min(c1, c2);
                    int max = Math.Max(c1, c2);
                    if (min <= 0 || max <= 0)
                    {
                        _ChoiceRangeIsValid.Recognized = false;
                        return;
                    }
                    if (min > q.ChoiceCount || max > q.ChoiceCount)
                    {
                        _ChoiceRangeIsValid.Recognized = false;
                        return;
                    }
                }
                #endregion Validate Range
            }

            // Reached after a valid range, or when there is no questionnaire to check against.
            _ChoiceRangeIsValid.Recognized = true;
        }

		private void QuestionChoiceRecognized(Torrira.Parser.VxParser parser, Torrira.Parser.VxToken question, Torrira.Parser.VxToken choice, Torrira.Parser.VxExternalRecognition ChoiceIsValid)
		{
            // Returning here also skips OnQuestionChoiceRecognized, so subscribers hear about
            // choices only while validation is on.
            if (!ValidateChoices)
            {
                ChoiceIsValid.Recognized = true;
                return;
            }
            var _question = question.getText().ToUpper();
            var _choice = choice.getText().ToUpper();

            if (questionnaire != null)
            {
                Torrira.Data.DBQuestion q = questionnaire.GetQuestionByAlias(_question);
                // Defaults to rejection, so an unknown question or an unmatched code leaves the
                // choice unrecognized.
                ChoiceIsValid.Recognized = false;
                if (q != null)
                {
                    if (q.CanSkipCodeValidation())
                    {
                        ChoiceIsValid.Recognized = true;
                        return;
                    }
                    // Compares upper-cased codes, so "a" matches a stored "A"; the first match
                    // ends the search.
                    for (int i = 0; i <= q.ChoiceCount - 1; ++i)
                    {
                        if (q.GetChoiceCode(i).ToUpper() == _choice)
                        {
                            ChoiceIsValid.Recognized = true;
                            break;
                        }
                    }
                }
            }


			if (OnQuestionChoiceRecognized != null)
				OnQuestionChoiceRecognized(parser, question, choice, ChoiceIsValid);
		}

		#endregion "public delegate void QuestionChoiceRecognizedDelegate(VxParser *parser, string question, string choice, VxExternalRecognition *ChoiceIsValid);"

        private void ParserErrorGenerated(Torrira.Parser.VxParser parser, string s)
        {
            hasError = true;
            // Errors accumulate across one parse rather than replacing one another.
            parsingErrorMessage = $"{parsingErrorMessage}{s}\r\n";
            if (OnErrorGenerated != null)
                OnErrorGenerated(parser, s);
        }

		private void ParserWarningGenerated(Torrira.Parser.VxParser parser, string s)
		{
			if (OnWarningGenerated != null)
				OnWarningGenerated(parser, s);
		}


        private static Torrira.Data.DBQuestionnaire GetQuestionnaire(uint _questionnaireId)
		{
            return Torrira.Data.QuestionnaireManager.GetQuestionnaire((int)_questionnaireId);
		}

		~EquationParser()
		{
		}

		/// <summary>
		/// Only this constructor turns choice-code validation on; the questionnaire constructor
		/// leaves it at its default false.
		/// </summary>
		public EquationParser(uint _questionnaireId) : this(GetQuestionnaire(_questionnaireId))
		{
			this.validateChoices = true;
		}

        /// <summary>
        /// The handlers are wired here, once, and stay attached to this instance's parser for every
        /// later ParseEquation call.
        /// </summary>
        public EquationParser(Torrira.Data.DBQuestionnaire _questionnaire)
		{

			this.questionnaire = _questionnaire;

			parser = new VxParser();
			parser.OnErrorGenerated += new ParserErrorGeneratedDelegate(ParserErrorGenerated);
			parser.OnExceptionGenerated += new ParserExceptionGeneratedDelegate(ParserExceptionGenerated);
			parser.OnWarningGenerated += new ParserWarningGeneratedDelegate(ParserWarningGenerated);
			parser.OnQuestionAliasRecognized += new QuestionAliasRecognizedDelegate(QuestionAliasRecognized);
			parser.OnQuestionChoiceRecognized += new QuestionChoiceRecognizedDelegate(QuestionChoiceRecognized);
			parser.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(ResolveQuestionChoices);
            parser.onChoiceRangeRecognized += new QuestionChoiceRangeRecognizedDelegate(QuestionChoiceRangeRecognized);

		}

		public ParsingResult ParseEquation(string _equation)
		{
			try
			{
				this.hasError = false;
                this.parsingErrorMessage = "";
				// Returns whatever buildTree yields even if handlers reported errors, so callers
				// must check HasError as well as the result.
				return this.parser.buildTree(_equation);
			}
			catch (Exception ex)
			{
				// An exception replaces, rather than appends to, messages collected earlier in the
				// same parse.
				this.parsingErrorMessage = ex.Message;
				this.hasError = true;
				return null;
			}
		}

		public bool HasError
		{
			get { return hasError; }
		}
		public string ParsingErrorMessage
		{
			get
			{
				return parsingErrorMessage;
			}
		}

		public void ResolveRangeValues(string _questionAlias, string _range, ISortedListEx _resultList)
		{
			_questionAlias = _questionAlias.ToUpper();
			_range = _range.Trim();
			// Without a questionnaire or with a blank range, the result list is left untouched.
			if ((!(questionnaire == null)) & _range.Length > 0)
			{
                Torrira.Data.DBQuestion question = questionnaire.GetQuestionByAlias(_questionAlias);
				if (question != null)
				{
					int pos = _range.IndexOf('-');
					// A range without "-" adds nothing to the list.
					if (pos >= 0)
					{
						// Assumes a "#" before each bound: for "#2-#5", pos is 2, the small value
						// is "2" and the big value is "5". Text that is not a number makes
						// Convert.ToInt32 throw out of this method.
						string sSmallValue = _range.Substring(1, pos - 1);
						string sBigValue = _range.Substring(pos + 2);
						int nSmallValue = Convert.ToInt32(sSmallValue);
						int nBigValue = Convert.ToInt32(sBigValue);

						// Bounds are 1-based choice numbers in either order, so "#5-#2" covers
						// the same choices as "#2-#5". Numbers past ChoiceCount
						// stop the loop, and choices with an empty code are skipped.
						for (int i = Math.Min(nSmallValue, nBigValue); i <= Math.Max(nSmallValue, nBigValue); i++)
						{
							if (i > question.ChoiceCount)
								break;
							// Keys are 1-based choice numbers while GetChoiceCode takes a 0-based
							// index, hence i - 1.
							if (question.GetChoiceCode(i - 1).Length > 0)
								_resultList.Add(i, question.GetChoiceCode(i - 1));
						}
					}
				}
			}
		}


		/// <summary>
		/// Read by QuestionChoiceRecognized on each callback, so changing it between parses affects
		/// the next parse.
		/// </summary>
		public bool ValidateChoices
		{
			get { return this.validateChoices; }
			set { this.validateChoices = value; }
		}
		private bool validateChoices;

        public bool ValidateChoiceRange
        {
            get
            {
                return this.validateChoiceRange;
            }
            set
            {
                this.validateChoiceRange = value;
            }
        }

        
	}
}
