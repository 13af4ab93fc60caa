/*
 * Holds a mutable, serializable pair of a respondent id and a question id, whose ToString joins
 * the two with a hyphen.
 */
using System;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class ResponseKey
    {

        private string respondentId;

        private string questionId;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_respondentId"></param>
        /// <param name="_questionId"></param>
        public ResponseKey(string _respondentId, string _questionId)
        {
            respondentId = _respondentId;
            questionId = _questionId;
        }

        public string RespondentId
        {
            get
            {
                return respondentId;
            }
            set
            {
                respondentId = value;
            }
        }
        public string QuestionId
        {

            get
            {
                return questionId;
            }

            set
            {
                questionId = value;
            }
        }
        public override string ToString()
        {
            // Example: respondent "R12" and question "Q3" give "R12-Q3"; a null part becomes an
            // empty string in the concatenation.
            return respondentId + "-" + questionId;
        }
    }
}
