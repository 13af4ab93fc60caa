/*
 * Records and reads pending edits to one question's codes, short and long labels and message. Each
 * edit is a transaction row plus name/value parameter rows, and every query is keyed by the
 * questionnaire id and question alias held in the instance. Methods that record an edit build a
 * QuestionnaireTransaction with Id, Label and Language parameters and hand it to a
 * QuestionnaireTransactionManager created per call on a fresh system database client. Edits to a
 * choice code first delete any pending transaction for the same code and language. Readers query
 * the transaction tables directly to overlay, append, count or pick pending values.
 */
namespace Torrira.Data
{
	using System;
	using System.Data;

	using Torrira.Common.DataAccessLayer;
	using Torrira.Data.Questionnaire;
	[Serializable]
	internal class DBQuestionTransac : BaseBusinessClass
	{
		/// <summary>
		/// Alias of the question inside the questionnaire; every query below filters on it together
		/// with questionBdId.
		/// </summary>
		private string questionAlias;
		private int questionBdId;

		internal DBQuestionTransac(string _questionAlias, int _questionBdId)
		{
			this.questionAlias = _questionAlias;
			this.questionBdId = _questionBdId;
		}

		/// <summary>
		/// Queues a pending AddNewCode transaction carrying the code, label and language, after
		/// clearing pending entries for that code and language.
		/// </summary>
		internal void AddNewCode(string _choiceCode, string _languageId, string _choiceLabel, int _userId)
		{
			VxDbClient systemDbClient = CreateSystemDbClient();
			QuestionnaireTransactionManager mngr = new QuestionnaireTransactionManager(systemDbClient, questionBdId, questionAlias, _userId);
			VxDbParameter[] parameters = new VxDbParameter[4]
			{
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@choiceCode", _choiceCode),
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@Language", _languageId)
			};
			// Deletes every pending transaction, of any command, whose Id and Language parameters
			// match. Calling this twice for the same code and language therefore replaces the
			// first pending entry instead of stacking a second one.
			systemDbClient.ExecuteQuery(DELETE_EXISTING_PENDING, parameters);

			// The manager built above is given the transaction, so it is stored under this
			// question and the calling user.
			QuestionnaireTransaction trans = new QuestionnaireTransaction(TransactionCommand.AddNewCode);
			trans.AddParameter(TransactionParametere.Id, _choiceCode);
			trans.AddParameter(TransactionParametere.Label, _choiceLabel);
			trans.AddParameter(TransactionParametere.Language, _languageId);
			mngr.AddTransaction(trans);
		}

		/// <summary>
		/// Withdraws any pending edit for this code and language by deleting its transactions; no
		/// new transaction is queued, and the manager built here is not given one.
		/// </summary>
		internal void RemoveCode(string _choiceCode, string _languageId, int _userId)
		{
			VxDbClient systemDbClient = CreateSystemDbClient();
			QuestionnaireTransactionManager mngr = new QuestionnaireTransactionManager(systemDbClient, questionBdId, questionAlias, _userId);
			VxDbParameter[] parameters = new VxDbParameter[4]
			{
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@choiceCode", _choiceCode),
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@Language", _languageId)
			};
			systemDbClient.ExecuteQuery(DELETE_EXISTING_PENDING, parameters);
		}

		/// <summary>
		/// Queues a label change for an existing code, or rewrites the pending add when the code
		/// itself is still only pending.
		/// </summary>
		internal void ChangeChoiceLabel(string _choiceCode, string _languageId, string _choiceLabel, int _userId)
		{
			VxDbClient systemDbClient = CreateSystemDbClient();
			QuestionnaireTransactionManager mngr = new QuestionnaireTransactionManager(systemDbClient, questionBdId, questionAlias, _userId);

			// A code that is still pending as new keeps its add entry, which takes the new label.
			VxDbParameter[] pendingAddParameters = new VxDbParameter[4]
			{
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@choiceCode", _choiceCode),
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@Language", _languageId)
			};
			// COUNT_PENDING_ADD always yields one row with one value, so Rows[0][0] holds the
			// number of pending AddNewCode transactions for this code and language.
			if (Convert.ToInt32(systemDbClient.ExecuteQuery(COUNT_PENDING_ADD, pendingAddParameters).Tables[0].Rows[0][0]) > 0)
			{
				// AddNewCode deletes the pending add, and any other pending entry for this code
				// and language, and queues a fresh add carrying the new label. No separate
				// label-change transaction is written in this case.
				AddNewCode(_choiceCode, _languageId, _choiceLabel, _userId);
				return;
			}

			VxDbParameter[] deletePendingParameters = new VxDbParameter[4]
			{
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@choiceCode", _choiceCode),
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@Language", _languageId)
			};
			// Clears earlier pending changes for this code and language, so only the newest label
			// change stays queued.
			systemDbClient.ExecuteQuery(DELETE_EXISTING_PENDING, deletePendingParameters);

			QuestionnaireTransaction trans = new QuestionnaireTransaction(TransactionCommand.ChangeCodeLabel);
			trans.AddParameter(TransactionParametere.Id, _choiceCode);
			trans.AddParameter(TransactionParametere.Label, _choiceLabel);
			trans.AddParameter(TransactionParametere.Language, _languageId);

			mngr.AddTransaction(trans);
		}

		internal void ChangeCodeLabel(string _choiceCode, string _languageId, string _choiceLabel, int _userId)
		{

		}

		/// <summary>
		/// Appends a ChangeShortLabel transaction without removing older ones; GetShortLabel later
		/// picks the one with the highest transaction id.
		/// </summary>
		internal void AddNewShortLabel(string _language, string _shortLabel, int _userId)
		{
			VxDbClient systemDbClient = CreateSystemDbClient();
			QuestionnaireTransactionManager mngr = new QuestionnaireTransactionManager(systemDbClient, questionBdId, questionAlias, _userId);
			QuestionnaireTransaction trans = new QuestionnaireTransaction(TransactionCommand.ChangeShortLabel);
			trans.AddParameter(TransactionParametere.Language, _language);
			trans.AddParameter(TransactionParametere.Label, _shortLabel);
			mngr.AddTransaction(trans);
		}

		/// <summary>
		/// Same pattern as AddNewShortLabel, but queued under ChangeLongLabel and read back by
		/// GetLongLabel.
		/// </summary>
		internal void AddNewLongLabel(string _language, string _longLabel, int _userId)
		{
			VxDbClient systemDbClient = CreateSystemDbClient();
			QuestionnaireTransactionManager mngr = new QuestionnaireTransactionManager(systemDbClient, questionBdId, questionAlias, _userId);
			QuestionnaireTransaction trans = new QuestionnaireTransaction(TransactionCommand.ChangeLongLabel);
			trans.AddParameter(TransactionParametere.Language, _language);
			trans.AddParameter(TransactionParametere.Label, _longLabel);
			mngr.AddTransaction(trans);
		}
		/// <summary>
		/// Same pattern as the label methods, but queued under ChangeMessage and read back by
		/// GetMessage.
		/// </summary>
		internal void AddNewMessage(string _language, string _message, int _userId)
		{
			VxDbClient systemDbClient = CreateSystemDbClient();
			QuestionnaireTransactionManager mngr = new QuestionnaireTransactionManager(systemDbClient, questionBdId, questionAlias, _userId);
			QuestionnaireTransaction trans = new QuestionnaireTransaction(TransactionCommand.ChangeMessage);
			trans.AddParameter(TransactionParametere.Language, _language);
			trans.AddParameter(TransactionParametere.Label, _message);
			mngr.AddTransaction(trans);
		}

		/// <summary>
		/// Returns the first table of the stored procedure result for this question and the two
		/// languages; the _choices argument is not read.
		/// </summary>
		internal DataTable GetPendingChoices(DataTable _choices, string _languageFrom, string _languageTo)
		{
			VxDbClient client = CreateSystemDbClient();
			VxDbParameter[] parameters = new VxDbParameter[]
			{
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@languageFrom", _languageFrom),
				new VxDbParameter(VxDbType.Int32, "@languageTo", _languageTo)
			};
			return client.ExecuteStoredProc("sp_GetPendingQuestionChoiceLabels", parameters).Tables[0];
		}
		/// <summary>
		/// Appends one row per pending AddNewCode transaction to the caller's table, which must
		/// already have Code, Label, Language and IsNewCode columns. The query is bound to this
		/// instance's fields rather than to the id and alias arguments.
		/// </summary>
		internal void GetPendingChoices(DataTable _choiceTable, int _questionnaireId, string _questAlias)
		{
			// Each transaction's Id, Language and Label parameters are lifted into columns by
			// correlated subqueries; a missing parameter comes back as DBNull.
			string _strQuery = " SELECT transactionId" +
				"        ,questionnaireId" +
				"        ,questionAlias" +
				"        ,actionCommand" +
				"        ,status" +
				"        ,transactionBy" +
				"        ,transactionDate" +
				"  \t     ,(Select parameterValue From QuestionnaireTransactionParam where qtrans.transactionId = transactionId AND parameterName ='Id') AS code" +
				"        ,(Select parameterValue From QuestionnaireTransactionParam where qtrans.transactionId = transactionId AND parameterName ='Language') AS Language" +
				"        ,(Select parameterValue From QuestionnaireTransactionParam where qtrans.transactionId = transactionId AND parameterName ='Label') AS Label" +
				"    FROM QuestionnaireTransaction qtrans" +
				"    WHERE questionnaireId = @questionnaireId AND questionAlias = @questionAlias AND status = @status  AND actionCommand = @actionCommand";

			VxDbClient systemDbClient = CreateSystemDbClient();
			VxDbParameter[] parameters = new VxDbParameter[4]
			{
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@status", (int)TransactionStatus.Pending),
				new VxDbParameter(VxDbType.Int32, "@actionCommand", TransactionCommand.AddNewCode.ToString())
			};

			DataSet set = systemDbClient.ExecuteQuery(_strQuery, parameters);
			foreach (DataRow row in set.Tables[0].Rows)
			{
				DataRow newRow = _choiceTable.NewRow();
				newRow["Code"] = row["Code"];
				newRow["Label"] = row["Label"];
				newRow["Language"] = row["Language"];
				// Marks the row so callers can tell pending new codes apart from stored ones.
				newRow["IsNewCode"] = true;
				_choiceTable.Rows.Add(newRow);
			}
		}

		/// <summary>
		/// Returns the stored codes of this question in one language, with Label replaced by a
		/// pending ChangeCodeLabel value when one exists.
		/// </summary>
		internal System.Data.DataTable GetPendingChoices(int questionnaireId, string questAlias, string language)
		{
			DataTable _choiceTable = null;
			// IsNull falls back to LabelContent.Text when no pending ChangeCodeLabel (status 0)
			// matches the code and language. For example, code 3 stored as "Yes" with a pending
			// change to "Oui" in the same language comes back as "Oui".
			string _strQuery = @"SELECT QuestionCode.Code, LabelContent.Language, 
                                        IsNull((SELECT TOP 1 labelParam.parameterValue as Label
                                                FROM[QuestionnaireTransaction] AS qt
                                                INNER JOIN [QuestionnaireTransactionParam] AS langParam ON qt.transactionId = langParam.transactionId AND langParam.parameterName = 'Language'
                                                INNER JOIN QuestionnaireTransactionParam labelParam ON qt.transactionId = labelParam.transactionId AND labelParam.parameterName = 'Label'
                                                INNER JOIN QuestionnaireTransactionParam idParam ON qt.transactionId = idParam.transactionId AND idParam.parameterName = 'Id'
                                                WHERE (qt.questionAlias = @questionAlias)
                                                    AND (qt.questionnaireId = @QuestionnaireId)
                                                    AND (qt.actionCommand LIKE N'ChangeCodeLabel')
                                                    AND qt.status = 0
                                                    AND langParam.parameterValue LIKE LabelContent.Language
                                                    AND idParam.parameterValue LIKE QuestionCode.Code
                                                ), LabelContent.Text) AS Label
                                FROM QuestionCode
                                INNER JOIN LabelContent ON QuestionCode.Questionnaire = LabelContent.Questionnaire AND QuestionCode.Label = LabelContent.Id
                                WHERE QuestionCode.Questionnaire = @QuestionnaireId
                                    AND QuestionCode.Alias = @questionAlias
                                    AND LabelContent.Language = @language";


			VxDbClient client = CreateSystemDbClient();
			VxDbParameter[] parameters = new VxDbParameter[]
			{
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@language", language)
			};

			DataSet dsTemp = client.ExecuteQuery(_strQuery, parameters);
			// With no matching rows the method returns null rather than an empty table, so callers
			// must check for null.
			if (dsTemp != null)
			{
				if (dsTemp.Tables[0] != null)
				{
					if (dsTemp.Tables[0].Rows.Count > 0)
					{
						_choiceTable = dsTemp.Tables[0];
						// Keying on Code and Language lets callers look rows up with Rows.Find
						// using both values.
						_choiceTable.PrimaryKey = new DataColumn[]
							{ _choiceTable.Columns["Code"] , _choiceTable.Columns["Language"]};
					}
				}
			}
			return _choiceTable;

		}


		/// <summary>
		/// Adds the number of pending AddNewCode transactions to the count passed in. For
		/// example, 5 actual choices with 2 pending new codes returns 7.
		/// </summary>
		internal int GetPendingChoiceCount(int _actualChoiceCount)
		{
			int newCodes = _actualChoiceCount;

			string _strQuery = "SELECT   COUNT(*) AS NewCodeCount FROM     QuestionnaireTransaction WHERE (questionnaireId = @questionnaireId) AND       (questionAlias = @questionAlias) AND       (status = @status) AND       (actionCommand = @actionCommand)";

			VxDbClient client = CreateSystemDbClient();
			VxDbParameter[] parameters = new VxDbParameter[]
			{
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@status", TransactionStatus.Pending),
				new VxDbParameter(VxDbType.Int32, "@actionCommand", TransactionCommand.AddNewCode.ToString())
			};

			DataSet dsTemp = client.ExecuteQuery(_strQuery, parameters);

			// COUNT(*) returns exactly one row even when nothing matches, so zero pending codes
			// leave the input count unchanged.
			newCodes += Convert.ToInt32(dsTemp.Tables[0].Rows[0][0]);
			return newCodes;
		}

		internal string GetShortLabel(string _language)
		{
			return GetLabel(_language, TransactionCommand.ChangeShortLabel);
		}
		internal string GetLongLabel(string _language)
		{
			return GetLabel(_language, TransactionCommand.ChangeLongLabel);
		}

		internal string GetMessage(string _language)
		{
			return GetLabel(_language, TransactionCommand.ChangeMessage);
		}

		/// <summary>
		/// Returns the label of the newest pending transaction for the command whose Language
		/// parameter equals _language, or null when none matches.
		/// </summary>
		private string GetLabel(string _language, TransactionCommand _labelcommand)
		{
			VxDbClient client = CreateSystemDbClient();
			VxDbParameter[] parameters = new VxDbParameter[] {
				new VxDbParameter(VxDbType.Int32, "@actionCommand", _labelcommand.ToString()),
				new VxDbParameter(VxDbType.Int32, "@questionAlias", questionAlias),
				new VxDbParameter(VxDbType.Int32, "@questionnaireId", questionBdId),
				new VxDbParameter(VxDbType.Int32, "@status", TransactionStatus.Pending)
			};
			// Rows come back newest transaction first, with each transaction's parameter rows
			// adjacent because of the ORDER BY on transactionId.
			DataSet set = client.ExecuteQuery(LABEL_QUERY, parameters);
			if (set.Tables[0].Rows.Count == 0)
			{
				return null;
			}
			string _parameterName = string.Empty;
			string _labelValue = string.Empty;
			string _languageValue = string.Empty;
			// Seeded from the first row so the first iteration is not taken as a transaction
			// boundary.
			int _lastTransId = (int)set.Tables[0].Rows[0]["transactionId"];
			int rowCount = 0;
			foreach (DataRow row in set.Tables[0].Rows)
			{
				int _currenttransId = (int)row["transactionId"];
				_parameterName = (string)row["parameterName"];
				// Enum.Parse throws ArgumentException for a parameter name that is not a
				// TransactionParametere member.
				TransactionParametere tp = (TransactionParametere)Enum.Parse(typeof(TransactionParametere), _parameterName);
				// A transaction's values are judged only once all its rows are read: at the first
				// row of the next transaction, or at the very last row.
				if ((_currenttransId != _lastTransId) || rowCount == set.Tables[0].Rows.Count - 1)
				{
					// Trace with rows (9, Language, en), (9, Label, Hello), (7, Language, fr), (7,
					// Label, Salut). Asking for en returns Hello at the first row of transaction
					// 7. Asking for fr returns Salut at the last row through the branch below.
					if (_languageValue == _language)
					{
						// On the last row the current Label has not yet gone through the switch,
						// so its value is read straight from the row.
						if (tp == TransactionParametere.Label && _currenttransId == _lastTransId)
						{
							return (string)row["parameterValue"];
						}
						else
						{
							return _labelValue;
						}
					}
				}
				// Gathers the current transaction's Language and Label so they can be judged at
				// the next boundary; other parameter names are ignored.
				switch (tp)
				{
					case TransactionParametere.Label:
						_labelValue = (string)row["parameterValue"];
						break;
					case TransactionParametere.Language:
						_languageValue = (string)row["parameterValue"];
						break;
				}
				_lastTransId = _currenttransId;
				rowCount++;
			}
			// No transaction carried the requested language.
			return null;
		}

		#region LABEL QUERIES
		/// <summary>
		/// Joins each matching transaction with all its parameter rows, newest transaction id
		/// first, which GetLabel's boundary logic depends on.
		/// </summary>
		const string LABEL_QUERY = @"SELECT        QuestionnaireTransaction.transactionId,    QuestionnaireTransaction.actionCommand,    QuestionnaireTransaction.questionAlias,    QuestionnaireTransaction.questionnaireId,    QuestionnaireTransactionParam.parameterName,    QuestionnaireTransactionParam.parameterValue,    QuestionnaireTransaction.status FROM         QuestionnaireTransaction INNER JOIN              QuestionnaireTransactionParam ON QuestionnaireTransaction.transactionId = QuestionnaireTransactionParam.transactionId WHERE    (QuestionnaireTransaction.actionCommand = @actionCommand) AND    (QuestionnaireTransaction.questionAlias = @questionAlias) AND    (QuestionnaireTransaction.questionnaireId = @questionnaireId) AND    (QuestionnaireTransaction.status = @status) ORDER BY QuestionnaireTransaction.transactionId DESC";
		/// <summary>
		/// Selects transactions through two joins, one matching the Language parameter and one
		/// matching the Id parameter. Only status 0 rows of this question are removed, whatever
		/// their actionCommand.
		/// </summary>
		const string DELETE_EXISTING_PENDING = "DELETE T FROM questionnaireTransaction T JOIN questionnaireTransactionParam P" +
			"\ton\tP.transactionId = T.transactionId " +
			"\t\t\t\t\t\t\t\t\t\tand P.parameterName = 'Language' " +
			"\t\t\t\t\t\t\t\t\t\tand P.parameterValue = @Language JOIN questionnaireTransactionParam PP" +
			"\ton  PP.transactionId = T.transactionId " +
			"\t\t\t\t\t\t\t\t\t\tand PP.parameterName = 'Id' " +
			"\t\t\t\t\t\t\t\t\t\tand PP.parameterValue = @choiceCode WHERE" +
			"\tT.questionAlias = @questionAlias AND" +
			"\tT.questionnaireId= @questionnaireId AND" +
			"\tT.status = 0";
		/// <summary>
		/// Uses the same joins as DELETE_EXISTING_PENDING but counts only AddNewCode transactions;
		/// ChangeChoiceLabel uses the count to choose its branch.
		/// </summary>
		const string COUNT_PENDING_ADD = "SELECT COUNT(*) FROM questionnaireTransaction T JOIN questionnaireTransactionParam P" +
			" on P.transactionId = T.transactionId and P.parameterName = 'Language' and P.parameterValue = @Language" +
			" JOIN questionnaireTransactionParam PP on PP.transactionId = T.transactionId and PP.parameterName = 'Id' and PP.parameterValue = @choiceCode" +
			" WHERE T.questionAlias = @questionAlias AND T.questionnaireId = @questionnaireId AND T.status = 0 AND T.actionCommand = 'AddNewCode'";

		#endregion

	}
}
