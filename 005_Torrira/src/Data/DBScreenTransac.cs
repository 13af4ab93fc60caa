using System;
using Torrira.Common.DataAccessLayer;
using Torrira.Data.Questionnaire;

namespace Torrira.Data
{
    /// <summary>
    /// Stages a change of a screen's text as a pending ChangeScreenText transaction, in the way
    /// DBQuestionTransac stages question labels; the screen number is the transaction's alias.
    /// </summary>
    [Serializable]
    internal class DBScreenTransac : BaseBusinessClass
    {
        private readonly int questionnaireId;
        private readonly int screenId;

        internal DBScreenTransac(int _questionnaireId, int _screenId)
        {
            this.questionnaireId = _questionnaireId;
            this.screenId = _screenId;
        }

        internal void AddNewScreenText(string _languageId, int _questionnaireId, int _screenId, string _screenText, int _userId)
        {
            VxDbClient systemDbClient = CreateSystemDbClient();
            QuestionnaireTransactionManager mngr = new QuestionnaireTransactionManager(systemDbClient, _questionnaireId, _screenId.ToString(), _userId);
            QuestionnaireTransaction trans = new QuestionnaireTransaction(TransactionCommand.ChangeScreenText);
            trans.AddParameter(TransactionParametere.Id, _screenId.ToString());
            trans.AddParameter(TransactionParametere.Language, _languageId);
            trans.AddParameter(TransactionParametere.Label, _screenText);
            mngr.AddTransaction(trans);
        }
    }
}
