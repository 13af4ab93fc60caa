/*
 * Stores and reads pending, not yet applied, edits to questionnaire error message texts in the
 * system database. AddNewErrorMessage records an edit as a ChangeErrorMessageText transaction that
 * carries Language and Label parameters. Before adding it, it deletes any pending edit with the
 * same questionnaire, error id and language. GetPendingText returns the full English error list
 * with, for each error, the text to show in a given language, preferring a pending edit over
 * stored translations. Both methods use the questionnaire id passed to them rather than the one
 * given to the constructor.
 */
using System;
using System.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Service;

namespace Torrira.Data.Questionnaire
{
    [Serializable]
    class DBPendingErrorMessages : BaseBusinessClass
    {

        #region Queries
        private const string deleteExistingPending =
                    @"DELETE T	
                    FROM   QuestionnaireTransaction T 
                                JOIN   QuestionnaireTransactionParam P
	                                on P.transactionId = T.transactionId
                    WHERE  T.questionnaireId = @QuestionnaireId
                    AND    T.questionAlias = @QuestionAlias 
                    AND    P.parameterName = 'Language'
                    AND    T.actioncommand = @ActionCommand
                    AND    T.Status = @Status
                    AND    P.parametervalue =@Language ";

        private const string selectPendingErrorMessage =
                    @"SELECT 'QuestionnaireId' = @QuestionnaireId,
                            'language' = @Language,
	                        'errorId'=	DEFAULTENGLISH.errorId,
	                        'errortext'= CASE WHEN P.Label is not null AND  P.QuestionAlias = DEFAULTENGLISH.errorid THEN P.Label
                                         WHEN P.Label is null AND  PROJECTCURRENTLANGUAGE.errortext IS NOT NULL THEN PROJECTCURRENTLANGUAGE.errortext 
                                          WHEN P.Label is null AND  PROJECTCURRENTLANGUAGE.errortext IS  NULL THEN 
                                          CASE WHEN DEFAULTCURRENTLANGUAGE.errortext IS NULL THEN DEFAULTENGLISH.errortext
                                          ELSE DEFAULTCURRENTLANGUAGE.errortext END 
                                          END 
                    FROM			    QuestionnaireErrorMsg DEFAULTENGLISH 
                                        LEFT OUTER JOIN   QuestionnaireErrorMsg DEFAULTCURRENTLANGUAGE
	                                ON	DEFAULTCURRENTLANGUAGE.errorId = DEFAULTENGLISH.errorId
                                                                   AND DEFAULTCURRENTLANGUAGE.questionnaire = 0
                                                                   AND DEFAULTCURRENTLANGUAGE.language = @Language

                                        LEFT OUTER JOIN   QuestionnaireErrorMsg PROJECTCURRENTLANGUAGE
	                                ON	PROJECTCURRENTLANGUAGE.errorId = DEFAULTENGLISH.errorId
                                                                   AND PROJECTCURRENTLANGUAGE.questionnaire = @QuestionnaireId
                                                                   AND PROJECTCURRENTLANGUAGE.language = @Language
                                        LEFT OUTER JOIN(SELECT *
                                                        FROM(SELECT	*,
                                                                   'Label' =   (SELECT	parameterValue
                                                                                FROM	questionnairetransactionparam
                                                                                WHERE	transactionId = questionnairetransaction.transactionId
                                                                                AND		parametername  = 'Label'),
                                                                   'Language' =(SELECT	parameterValue
                                                                                FROM	questionnairetransactionparam
                                                                                WHERE	transactionId = questionnairetransaction.transactionId
                                                                                AND		parametername  = 'Language' )
                                                                FROM	questionnairetransaction 
                                                                WHERE	actionCommand = @actionCommand
                                                               AND		questionnaireId = @QuestionnaireId 
                                                                AND		status = @Status) as Pending
                                                            WHERE Pending.Language = @Language) p
						                    on P.questionalias = DEFAULTENGLISH.errorid
                    WHERE	DEFAULTENGLISH.Questionnaire = 0
                    AND		DEFAULTENGLISH.Language = 'EN'
                    ";
        private int questionnaireId;
        #endregion
        public DBPendingErrorMessages(int _questionnaireId)
        {
            questionnaireId = _questionnaireId;
        }

        internal DataSet GetPendingText(string _language, TransactionCommand _labelcommand, int _questionnaireId)
        {
            VxDbClient dbClient = BaseBusinessClass.CreateSystemDbClient();

            // These values fill the placeholders of selectPendingErrorMessage. The status is fixed
            // to Pending so that only unapplied edits are merged, and the command is passed as its
            // enum name to match the stored actionCommand text.
            VxDbParameter[] parameters = {
                    new VxDbParameter(VxDbType.VarChar, "@Language", _language),
                    new VxDbParameter(VxDbType.Int, "@questionnaireId", _questionnaireId),                
                    new VxDbParameter(VxDbType.VarChar,"@actionCommand", _labelcommand.ToString()),
                    new VxDbParameter(VxDbType.Int,"@status", TransactionStatus.Pending)
            };


            return dbClient.ExecuteQuery(selectPendingErrorMessage, parameters);
        }

        internal void AddNewErrorMessage(string _language, string _errorId,
            int _questionnaireId, string _messageText, int _userId)
        {
            VxDbClient dbClient = BaseBusinessClass.CreateSystemDbClient();

            VxDbParameter[] parameters = {
                    new VxDbParameter(VxDbType.Int, "@QuestionnaireId", _questionnaireId),
                    new VxDbParameter(VxDbType.Int, "@QuestionAlias", _errorId),                
                    new VxDbParameter(VxDbType.VarChar,"@ActionCommand", TransactionCommand.ChangeErrorMessageText.ToString()),
                    new VxDbParameter(VxDbType.Int,"@Status", TransactionStatus.Pending),
                    new VxDbParameter(VxDbType.VarChar, "@Language", _language)
                };

            // The manager is bound to this questionnaire, error id and user. The transaction gets
            // its Language and Label parameters before it is added.
            QuestionnaireTransactionManager tm = new QuestionnaireTransactionManager(dbClient, _questionnaireId, _errorId, _userId);
            QuestionnaireTransaction transaction = new QuestionnaireTransaction(TransactionCommand.ChangeErrorMessageText);
            transaction.AddParameter(TransactionParametere.Language, _language);
            transaction.AddParameter(TransactionParametere.Label, _messageText);

            // The delete must run before AddTransaction so that it removes only earlier pending
            // edits and not the one being added. The parameters array serves only this delete.
            dbClient.ExecuteQuery(deleteExistingPending, parameters);
            tm.AddTransaction(transaction);
        }
    }
}
