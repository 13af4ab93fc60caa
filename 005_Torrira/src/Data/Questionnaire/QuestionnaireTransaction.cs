/*
 * Represents one queued questionnaire change and loads it back from the database. Each change
 * holds a command, a target questionnaire and question alias, a status, the id of the user who
 * made it, a date, and an ordered list of named string parameters. A new instance is built from a
 * command and filled through AddParameter. An existing one is read by id through Load, which takes
 * the header row from the QuestionnaireTransaction table and the parameter rows from
 * QuestionnaireTransactionManager. LoadPreviousSimilarTransaction uses the same loading path to
 * find another pending transaction that matches, and Copy creates a fresh instance that is not yet
 * saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Torrira.Common.DataAccessLayer;


namespace Torrira.Data.Questionnaire
{
    [Serializable()]
    public class QuestionnaireTransaction
    {
        int transactionId;
        int questionnaireId;
        string questionAlias;
        TransactionCommand actionCommand;
        TransactionStatus status;
        int transactionBy;
        DateTime transactionDate;

        /// <summary>
        /// Holds KeyValuePair&lt;TransactionParametere, string&gt; entries in the order they were
        /// added; a name may appear more than once, and GetParam returns the first entry with that
        /// name.
        /// </summary>
        ArrayList transactionParameters = new ArrayList();

        /// <summary>
        /// Starts a new transaction with only the command set: both ids stay 0, the date stays
        /// DateTime.MinValue, and the parameter list is empty until AddParameter is called.
        /// </summary>
        public QuestionnaireTransaction(TransactionCommand _transactionCommand)
        {
            actionCommand = _transactionCommand;
        }

        /// <summary>
        /// The id is stored before calling Load because Load builds its query from this field.
        /// </summary>
        public QuestionnaireTransaction(VxDbClient _dbClient, int _transactionId)
        {
            transactionId = _transactionId;
            Load(_dbClient);
        }


        void Load(VxDbClient _dbClient)
        {
            string sql =
            " SELECT " +
            "    transactionId, " +
            "    questionnaireId, " +
            "    questionAlias, " +
            "    actionCommand, " +
            "    status, " +
            "    transactionBy, " +
            "    transactionDate " +
            " FROM QuestionnaireTransaction " +
            " WHERE transactionId = " + transactionId.ToString();

            DataTable tablePending = _dbClient.ExecuteQuery(sql).Tables[0];
            // If no row matches, every field keeps its default, so questionnaireId and
            // transactionBy stay 0, yet the parameter query below still runs for the given id.
            if (tablePending.Rows.Count > 0)
            {
                DataRow rowPending = tablePending.Rows[0];

                transactionId = (int)rowPending["transactionId"];
                questionnaireId = (int)rowPending["questionnaireId"];
                questionAlias = (string)rowPending["questionAlias"];
                // The command column holds the enum member name and is parsed by name, whereas
                // status on the next line is cast from its stored integer.
                actionCommand = (TransactionCommand)Enum.Parse(Type.GetType("Torrira.Data.Questionnaire.TransactionCommand"), (string)rowPending["actionCommand"]);
                status = (TransactionStatus)rowPending["status"];
                transactionBy = (int)rowPending["transactionBy"];
                transactionDate = (DateTime)rowPending["transactionDate"];
            }

            // The manager is built from the values just read and then asked for this transaction's
            // parameter rows.
            QuestionnaireTransactionManager qtm = new QuestionnaireTransactionManager(_dbClient, questionnaireId, transactionBy);
            DataTable tableParams = qtm.GetTransactionParams(transactionId);

            // Clearing the list first means that calling Load again replaces the parameters
            // instead of appending to them.
            this.transactionParameters.Clear();
            foreach (DataRow rowParam in tableParams.Rows)
            {
                // Each parameterName must match a TransactionParametere member name exactly,
                // otherwise Enum.Parse throws.
                TransactionParametere paramName = (TransactionParametere)Enum.Parse(Type.GetType("Torrira.Data.Questionnaire.TransactionParametere"), (string)rowParam["parameterName"]);
                string paramValue = (string)rowParam["parameterValue"];

                transactionParameters.Add(new KeyValuePair<TransactionParametere, string>(paramName, paramValue));
            }
        }

        #region for public use only ( _action, _object_ alias, _transactionId_for_dependency, _parameters)
        /// <summary>
        /// returns null if there is no dependent pending transaction
        /// </summary>
        public static QuestionnaireTransaction LoadPreviousSimilarTransaction(VxDbClient _dbClient, int _transactionId)
        {
            QuestionnaireTransaction previousTransaction = null;
            // Matches rows that are Pending, are not the given transaction, and share its
            // questionAlias, questionnaireId and actionCommand; the descending date order puts the
            // newest match first.
            string sql =
            " SELECT\t" +
                "transactionId, " +
                "questionnaireId, " +
                "questionAlias, " +
                "actionCommand, " +
                "status,  " +
                "transactionBy, " +
                "transactionDate " +
                 " FROM QuestionnaireTransaction " +
                 " WHERE " +
                 " (status=" + ((int)TransactionStatus.Pending).ToString() + ") " +
                 " AND (transactionId <>  " + _transactionId.ToString() + ") " +
                " AND (questionAlias IN (SELECT questionAlias FROM QuestionnaireTransaction  WHERE  transactionId = " + _transactionId.ToString() + ")) " +
               " AND (questionnaireId IN (SELECT questionnaireId FROM QuestionnaireTransaction  WHERE  transactionId = " + _transactionId.ToString() + ")) " +
               " AND (actionCommand IN (SELECT actionCommand FROM QuestionnaireTransaction WHERE transactionId = " + _transactionId.ToString() + ")) " +
               " ORDER BY transactionDate DESC";

            DataTable tablePending = _dbClient.ExecuteQuery(sql).Tables[0];
            if (tablePending.Rows.Count > 0)
            {
                DataRow rowPending = tablePending.Rows[0];
                // Only the first (newest) row is used, and it is reloaded in full through the id
                // constructor, which runs its own header and parameter queries.
                previousTransaction = new QuestionnaireTransaction(_dbClient, (int)rowPending["transactionId"]);
            }

            return previousTransaction;
        }
        //=============================================================================
        public void AddParameter(TransactionParametere _paramName, string _paramValue)
        {
            // Appends without checking for an existing entry of the same name.
            this.transactionParameters.Add(new KeyValuePair<TransactionParametere, string>(_paramName, _paramValue));
        }
        #endregion 
        #region publicly available objects

        /// <summary>
        /// Returns the list object itself, so changes made through this property alter this
        /// transaction's parameters.
        /// </summary>
        internal ArrayList Params {
            get { return transactionParameters; }
        }

        //=============================================================================
        public int TransactionId
        {
            get
            {
                return transactionId;
            }
        }
        //=============================================================================
        public int QuestionnaireId
        {
            get
            {
                return questionnaireId;
            }
        }
        //=============================================================================
        public string QuestionAlias
        {
            get
            {
                return questionAlias;
            }
        }
        //=============================================================================
        public TransactionCommand ActionCommand
        {
            get
            {
                return actionCommand;
            }
        }
        //=============================================================================
        public TransactionStatus Status
        {
            get
            {
                return status;
            }
        }
        //=============================================================================
        public int TransactionBy
        {
            get
            {
                return transactionBy;
            }
        }
        //=============================================================================
        public DateTime TransactionDate
        {
            get
            {
                return transactionDate;
            }
        }

        //=============================================================================
        public string GetParam(TransactionParametere _paramNameIndex)
        {
            // Searches in the order entries were added and returns null when the name was never
            // added.
            foreach (KeyValuePair<TransactionParametere, string> _param in transactionParameters)
            {
                TransactionParametere _pname = _param.Key;
                string _pvalue = _param.Value;
                if (_paramNameIndex == _pname)
                {
                    return _pvalue;
                }
            }

            return null;
        }
        //============================================================================
        public QuestionnaireTransaction Copy(TransactionStatus _status)
        {
            // Only the command, questionnaire id, alias and the given status carry over; the copy
            // has id 0, no user, no date and no parameters.
            QuestionnaireTransaction _transaction = new QuestionnaireTransaction(actionCommand);
            _transaction.questionnaireId = this.questionnaireId;
            _transaction.questionAlias = this.questionAlias;
            _transaction.status = _status;
            return _transaction;
        }
        #endregion
    }
}
