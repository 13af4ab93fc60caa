using System;
using System.Collections.Generic;
using System.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Service;

namespace Torrira.Data.Questionnaire
{
    /// <summary>
    /// Records questionnaire edits as rows in QuestionnaireTransaction, each with name/value rows
    /// in QuestionnaireTransactionParam, and moves them between pending, committed and discarded
    /// states.
    /// </summary>
    [Serializable]
    public class QuestionnaireTransactionManager
    {
        private VxDbClient dbClient;
        private Int32 questionnaireID;
        private Int32 userId;
        private String questionAlias;

        private string insertTransaction =
            @"INSERT INTO [QuestionnaireTransaction]
           ( [questionnaireId],  
            [questionAlias],  
            [actionCommand],  
            [status],  
            [transactionBy],  
            [transactionDate] ) 
             VALUES ( 
           @questionnaireId,
           @questionAlias,@actionCommand,
           @status,
           @transactionBy,
           @transactionDate) ;
            SELECT IDENT_CURRENT('QuestionnaireTransaction') AS Current_Identity;
            ";

        private string insertTransacationParam =
            @"INSERT INTO [QuestionnaireTransactionParam]
           ( [transactionId],  
            [parameterName],  
            [parameterValue] ) 
             VALUES ( 
           @transactionId,
           @parameterName,
           @parameterValue) ";

        private QuestionnaireTransactionManager()
        {
        }

        /// <summary>
        /// The manager is bound to one questionnaire and one user; every transaction it adds
        /// carries both. This constructor leaves the question alias null.
        /// </summary>
        public QuestionnaireTransactionManager(VxDbClient _dbClient, int _questionnaireID, int _userId)
        {
            dbClient = _dbClient;
            questionnaireID = _questionnaireID;
            this.userId = _userId;
            questionAlias = null;
        }

        public QuestionnaireTransactionManager(VxDbClient _dbClient, int _questionnaireID, string _questionAlias, int _userId)
        {
            dbClient = _dbClient;
            questionnaireID = _questionnaireID;
            this.userId = _userId;
            questionAlias = _questionAlias;
        }

        /// <summary>
        /// Inserts the transaction row as Pending with a UTC timestamp, then one parameter row per
        /// entry of Params, all pointing at the new identity.
        /// </summary>
        public void AddTransaction(QuestionnaireTransaction _questionnaireTransaction)
        {
            VxDbParameter[] parameters = {
                new VxDbParameter(VxDbType.Int, "@questionnaireId", questionnaireID),
                new VxDbParameter(VxDbType.Int, "@questionAlias", questionAlias),                
                new VxDbParameter(VxDbType.Int,"@actionCommand", _questionnaireTransaction.ActionCommand.ToString()),
                new VxDbParameter(VxDbType.Int,"@status", TransactionStatus.Pending),
                new VxDbParameter(VxDbType.Int,"@transactionBy", userId),
                new VxDbParameter(VxDbType.Int,"@transactionDate", DateTime.Now.ToUniversalTime())
            };

            // IDENT_CURRENT returns the latest identity of the table from any session, so the id
            // read here can belong to a row another connection inserted in the meantime. SQL
            // Server returns it as numeric, which is why it is cast to decimal.
            var decimalCurrentIdentity = (decimal)dbClient.ExecuteQuery(
                insertTransaction, parameters).Tables[0].Rows[0]["Current_Identity"];
            
            // With an empty Params only the transaction row is written. The inserts do not run
            // inside one database transaction, so a failure partway leaves the header with only
            // some of its parameters.
            foreach (KeyValuePair<TransactionParametere, string> parameter in _questionnaireTransaction.Params)
            {
                var param = parameter.Key;
                var value = parameter.Value;
                parameters = new VxDbParameter[] {                                        
                        new VxDbParameter(VxDbType.Int, "@transactionId", decimalCurrentIdentity),                       
                        new VxDbParameter(VxDbType.Int, "@parameterName", param.ToString()),
                        new VxDbParameter(VxDbType.Int, "@parameterValue", value)
                    };

                dbClient.ExecuteNonQuery(insertTransacationParam, parameters);
            }

        }

        public void CommitTransactions()
        {
            return;
        }

        /// <summary>
        /// Returns the Pending transactions of this questionnaire, with transactionDate shifted
        /// from UTC into the given user time zone and the user name taken from tblObjects.
        /// </summary>
        public DataTable GetPendingTransactions(int _userTimeZone)
        {
            var selectQuery = " SELECT "
                + "       transactionId, "
                + "       questionnaireId, "
                + "       questionAlias, "
                + "       actionCommand, "
                + "       status, "
                + "       transactionBy, "
                + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("transactionDate", "transactionDate", true, _userTimeZone)
                + "      , "
                + "       tblObjects.Name as UserName "
                + @"  FROM QuestionnaireTransaction
                        INNER JOIN 
                      tblObjects ON QuestionnaireTransaction.transactionBy = tblObjects.k_Id "
                + "  WHERE status = "
                + ((int)TransactionStatus.Pending).ToString()
                + " AND "
                + " questionnaireId = "
                + questionnaireID.ToString();

            DataSet dataset = dbClient.ExecuteQuery(selectQuery);
            return dataset.Tables[0];
        }

        /// <summary>
        /// Same columns and join as GetPendingTransactions, filtered to the given status.
        /// </summary>
        public DataTable GetTransactions(int _userTimeZone, TransactionStatus status)
        {
            var selectQuery = " SELECT "
                + "       transactionId, "
                + "       questionnaireId, "
                + "       questionAlias, "
                + "       actionCommand, "
                + "       status, "
                + "       transactionBy, "
                + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("transactionDate", "transactionDate", true, _userTimeZone)
                + "      , "
                + "       tblObjects.Name as UserName "
                + @"  FROM QuestionnaireTransaction
                        INNER JOIN 
                      tblObjects ON QuestionnaireTransaction.transactionBy = tblObjects.k_Id "
                + "  WHERE status = "
                + ((int)status).ToString()
                + " AND "
                + " questionnaireId = "
                + questionnaireID.ToString();

            DataSet dataset = dbClient.ExecuteQuery(selectQuery);
            return dataset.Tables[0];
        }


        /// <summary>
        /// History view: every transaction of this questionnaire that is no longer Pending,
        /// whatever its other status.
        /// </summary>
        public DataTable GetTransactions(int _userTimeZone)
        {
            var selectQuery = " SELECT "
                + "       transactionId, "
                + "       questionnaireId, "
                + "       questionAlias, "
                + "       actionCommand, "
                + "       status, "
                + "       transactionBy, "
                + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("transactionDate", "transactionDate", true, _userTimeZone)
                + "      , "
                + "       tblObjects.Name as UserName "
                + @"  FROM QuestionnaireTransaction
                        INNER JOIN 
                      tblObjects ON QuestionnaireTransaction.transactionBy = tblObjects.k_Id "
                + "  WHERE "
                + " questionnaireId = "
                + questionnaireID.ToString()
                + " AND "
                + "       status <> "
                + ((int)TransactionStatus.Pending).ToString();

            DataSet dataset = dbClient.ExecuteQuery(selectQuery);
            return dataset.Tables[0];
        }

        public DataTable GetTransactionParams(int _transactionId)
        {
            var selectQuery = " SELECT "
                + "      parameterId ,"
                + "      transactionId,"
                + "      parameterName,"
                + "      parameterValue"
                + "  FROM QuestionnaireTransactionParam "
                + "  WHERE "
                + "  transactionId = "
                + _transactionId.ToString();

            DataSet dataset = dbClient.ExecuteQuery(selectQuery);
            return dataset.Tables[0];
        }

        /// <summary>
        /// Only the status changes; the parameter rows stay, so a discarded transaction can still
        /// be read or reverted.
        /// </summary>
        public void DiscardTransaction(int _transactionId)
        {
            var discardTransactionQuery = " UPDATE "
                + "QuestionnaireTransaction "
                + "  SET "
                + "status = "
                + ((int)(TransactionStatus.Discarded)).ToString()
                + "  WHERE "
                + "TransactionId = "
                + _transactionId.ToString();

            dbClient.ExecuteNonQuery(discardTransactionQuery);
        }

        /// <summary>
        /// Reverting puts the transaction back to Pending, from either Committed or Discarded.
        /// </summary>
        public void RevertTransaction(int _transactionId)
        {
            var revertTransactionQuery = " UPDATE "
                + "QuestionnaireTransaction "
                + "  SET "
                + "status = "
                + ((int)TransactionStatus.Pending).ToString()
                + "  WHERE "
                + "TransactionId = "
                + _transactionId.ToString();

            dbClient.ExecuteNonQuery(revertTransactionQuery);
        }

        /// <summary>
        /// Writes the Label parameter into the LabelContent rows of the questionnaire's screen
        /// texts for the Language parameter. Quotes are doubled because the values are placed
        /// directly into the SQL text. A missing Language becomes an empty string. A missing Label
        /// makes Replace throw.
        /// </summary>
        public void CommitLabelContent(QuestionnaireTransaction _questionnaireTransaction)
        {
            string query = string.Format(@"UPDATE LabelContent SET Text = N'{0}' 
                                          FROM QuestionnaireScreen 
                                          WHERE LabelContent.Questionnaire = {1} AND  QuestionnaireScreen.Questionnaire = LabelContent.Questionnaire
                                          AND LabelContent.Id = QuestionnaireScreen.ScreenText AND Language = '{2}'", _questionnaireTransaction.GetParam(TransactionParametere.Label).Replace("'", "''"), _questionnaireTransaction.QuestionnaireId, (_questionnaireTransaction.GetParam(TransactionParametere.Language) ?? string.Empty).Replace("'", "''"));

            dbClient.ExecuteNonQuery(query);
        }
        
        /// <summary>
        /// Marks the row Committed without applying the change; content updates such as
        /// CommitLabelContent are separate calls.
        /// </summary>
        public void CommitTransaction(int _transactionId)
        {
            var comitTransactionQuery = " UPDATE "
                + "QuestionnaireTransaction "
                + "  SET "
                + "status = "
                + ((int)TransactionStatus.Commited).ToString()
                + "  WHERE "
                + "TransactionId = "
                + _transactionId.ToString();

            dbClient.ExecuteNonQuery(comitTransactionQuery);
        }

    }
}
