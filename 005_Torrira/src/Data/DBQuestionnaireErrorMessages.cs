using System;

namespace Torrira.Data
{
    /// <summary>
    /// The error messages of one questionnaire (QuestionnaireErrorMsg).
    /// </summary>
    [Serializable]
    public class DBQuestionnaireErrorMessages
    {
        private readonly int questionnaireId;

        public DBQuestionnaireErrorMessages(int _questionnaireId)
        {
            this.questionnaireId = _questionnaireId;
        }
    }
}
