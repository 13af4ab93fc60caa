using System;

namespace Torrira.Data
{
    /// <summary>
    /// Stages edits of one questionnaire as pending transactions (see DBQuestionTransac for the
    /// questions and DBScreenTransac for the screens).
    /// </summary>
    [Serializable]
    internal class DBQuestionnaireTransac : BaseBusinessClass
    {
        private readonly int questionnaireId;

        internal DBQuestionnaireTransac(int _questionnaireId)
        {
            this.questionnaireId = _questionnaireId;
        }
    }
}
