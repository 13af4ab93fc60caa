/*
 * Plain settings holder for a respondent view. Every property reads and writes its backing field
 * directly, with no validation, so callers must set the values they need; otherwise the defaults
 * below apply.
 */
using System.Transactions;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Business.Respondents.Views
{
    public class ViewConfig
    {
        /// <summary>
        /// Defaults to 13 and is returned unchanged until a caller sets it.
        /// </summary>
        int userTimeZone = 13;
        /// <summary>
        /// Starts at 1, not 0.
        /// </summary>
        private long matrixIndex = 1;
        private int projectId;
        /// <summary>
        /// Empty string rather than null, so reading QuestionID before it is set gives "".
        /// </summary>
        private string questionID = "";
        int collectMode;
        int userId;
        bool isQuestionMultipleMention;
        /// <summary>
        /// Unset int and bool fields here default to 0 and false.
        /// </summary>
        int questionnaireId;

        public int ProjectId
        {
            get { return projectId; }
            set { projectId = value; }
        }

        public int QuestionnaireId
        {
            get { return questionnaireId; }
            set { questionnaireId = value; }
        }

        public int CollectMode
        {
            get { return collectMode; }
            set { collectMode = value; }
        }

        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        public long MatrixIndex
        {
            get
            {
                return matrixIndex;
            }
            set
            {
                matrixIndex = value;
            }
        }
        public string QuestionID
        {
            get
            {
                return questionID;
            }
            set
            {
                questionID = value;
            }
        }

        public int UserTimeZone
        {
            get
            {
                return userTimeZone;
            }
            set
            {
                userTimeZone = value;
            }
        }

        public bool IsQuestionMultipleMention
        {
            get
            {
                return isQuestionMultipleMention;
            }
            set
            {
                isQuestionMultipleMention = value;
            }
        }
    }
}
