/*
 * Keeps a project's call-back rules, extended rules and rule-related installation settings in step
 * between caller-supplied DataSet tables and the project database. The Fill methods reuse or
 * create a named table, load rows, add default rows for anything missing and set primary keys.
 * FillRules and FillRulesSettings write rows back only when they added or flagged something.
 * UpdateRules and UpdateExtendedRules first validate the table in place, which renumbers rows,
 * fills defaults and rounds delays. They then send the whole table as XML to a stored procedure
 * inside a transaction. Settings are saved by deleting the matching Installation rows and
 * inserting them again from the table.
 */
using Torrira.Common.DataAccessLayer;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;


namespace Torrira.Data
{
#pragma warning disable 1591

    [Serializable]
	public  class CallBackRule : BaseBusinessClass
	{
		#region Sql 

		/// <summary>
		/// Used only as the command text given to dbClient.Update in FillRules; rule rows are read
		/// through the stored procedure SqlSelectRules instead.
		/// </summary>
		private const string SqlSelectRules2 =
			@" SELECT Id,RulNumber, RulResult, RulCount, RulConsecutive, RulCallback,  RulInterviewer, RulDelay, RulUnit, RulPriority, RulPriorityType, DialingMode, RulWaveInc,projectId,modifiedBy,modified, SynchResult,deleted,RestrictionOverride, UploadToA4S,PhoneCyclingBehavior  FROM  Rules order by rulresult,rulcount";

        private const string SqlSelectRules = "vx_SP_GetCallBackRules";

        private const string SqlSelectExtendedRules = "vx_sp_GetCallBackExtendedRules";

		/// <summary>
		/// Covers every RULES setting plus the two OPTIONS entries for telephone cycling;
		/// FillRulesSettings uses it both to load and as the command for writing rows back.
		/// </summary>
		private const string SqlInstallation =
			@" SELECT INSSECTION, INSIDENT, INSVALUE,projectId,modifiedBy,modified  FROM Installation  WHERE (INSSECTION = 'RULES') OR (INSSECTION = 'OPTIONS' AND INSIDENT = 'CYCLE TEL NUMBER') OR (INSSECTION = 'OPTIONS' AND INSIDENT = 'CIRCULAR TEL CYCLE')";

		private const string Prefix = " INSERT Installation VALUES (";


        private const string SqlInsertExtendedRule = "vx_sp_UpdateCallBackExtendedRules";

        private const string SqlInsertCallbackRule = "vx_sp_UpdateCallBackRules";

		/// <summary>
		/// Only respondents never called yet (ResCallCount = 0) receive the new priority;
		/// respondents already in progress keep theirs.
		/// </summary>
		private const string SqlUpdateRespondent =
			@" UPDATE Respondent SET ResPriority = @ResPriority WHERE ResCallCount = 0 ";

		#endregion

		#region Methods
		public CallBackRule()
		{
		}

		/// <summary>
		/// Appends an unsaved default rule for one result code, numbered one past the highest live
		/// RulNumber (for example 4 becomes 5). DialingMode -1 is the same default that Validate
		/// gives to null dialing modes.
		/// </summary>
		private void InsertRules(uint _projectID, int _userID, string _code, DataTable _dataTable)
		{
			DataRow dataRow = _dataTable.NewRow();
			dataRow["RulNumber"] = GetIndex(_dataTable) + 1;
			dataRow["RulResult"] = _code;
			dataRow["RulInterviewer"] = "";
			dataRow["RulCount"] = 1;
			dataRow["RulConsecutive"] = 0;
			dataRow["RulCallback"] = 0;
			dataRow["SynchResult"] = 0;
			dataRow["RulUnit"] = 0;
			dataRow["RulDelay"] = 0;
			dataRow["RulWaveInc"] = 0;
            dataRow["DialingMode"] = -1;
            dataRow["PhoneCyclingBehavior"] = 0;

			VxDataTools.StampRow(_projectID, _userID, dataRow);

			_dataTable.Rows.Add(dataRow);
		}
		
		/// <summary>
		/// Appends an unsaved setting row whose value is empty; the caller decides whether to write
		/// it to the database.
		/// </summary>
		private void InsertInstallation(uint _projectID, int _userID, string _InsSection, string _InsIdent, DataTable _dataTable)
		{
			DataRow dataRow = _dataTable.NewRow();
			dataRow["INSSECTION"] = _InsSection;
			dataRow["INSIDENT"] = _InsIdent;
			dataRow["INSVALUE"] = "";

			VxDataTools.StampRow(_projectID, _userID, dataRow);

			_dataTable.Rows.Add(dataRow);

		}

		/// <summary>
		/// Loads the rules and reconciles them with the questionnaire's interruption codes. Each
		/// code without a rule gets a default rule, and each rule whose code is gone is flagged
		/// deleted. When either happens, the table is written to the database and loaded again. The
		/// table is reused if it exists, so rows left from a previous call are cleared first.
		/// </summary>
		public void FillRules(uint _projectID, int _userID, DataSet _dataset, string _tablename)
		{
			VxDbClient dbClient = null;
			DataTable dtCodes;
			bool insert = false;
			string sqlCondition = "";

			dbClient = CreateProjectDbClient((int)_projectID);

			if (_dataset.Tables[_tablename] == null)
			{
				_dataset.Tables.Add(_tablename);
			}
			else
			{
				_dataset.Tables[_tablename].Rows.Clear();
			}

			dbClient.ExecuteQuery(SqlSelectRules, _dataset.Tables[_tablename], true);

			// Get the project's interruption codes
			dtCodes = QuestionnaireManager.GetProjectInterruptionCodes((int)_projectID);

			// Add the missing interruption codes to the rules
			foreach (DataRow row in dtCodes.Rows)
			{
				// A code that already has one or more rules (for example several RulCount levels)
				// is left alone; only codes with no rule at all get a default row.
				if (_dataset.Tables[_tablename].Select("RulResult = '" + row["Code"].ToString() + "'").Length == 0)
				{
					InsertRules(_projectID, _userID, row["Code"].ToString(), _dataset.Tables[_tablename]);
					insert = true;
				}
			}

			// Mark the rules with code not existing in the questionnaire as deleted
			foreach (DataRow row in _dataset.Tables[_tablename].Rows)
			{
				// Rules are flagged with deleted = 1 instead of being removed, so the row stays in
				// the table as a modification and the rule is kept in the database.
				if (row["RulResult"] != null && dtCodes != null)
				{
					sqlCondition = "CODE = '" + row["RulResult"].ToString() + "'";
					if (dtCodes.Select(sqlCondition).Length == 0)
					{
						row["deleted"] = 1;
						insert = true;
					}
				}
			}

			// Constraint checking is switched off for the whole DataSet before Id is made the key,
			// so this step does not validate the rows already in the set.
			_dataset.EnforceConstraints = false;
			DataColumn[] keys = new DataColumn[1];
			keys[0] = _dataset.Tables[_tablename].Columns["Id"];
			_dataset.Tables[_tablename].PrimaryKey = keys;

			if (insert)
			{
				dbClient.Update(_dataset.Tables[_tablename],
				                SqlSelectRules2);

				// After the write, the table is emptied and loaded again so that it reflects what
				// was actually stored, including values the database assigns.
				_dataset.Tables[_tablename].Rows.Clear();
				dbClient.ExecuteQuery(SqlSelectRules,
				                      _dataset.Tables[_tablename],
				                      false);

				DataView dtView = new DataView(_dataset.Tables[_tablename], "", "RulResult ASC,RulCount ASC", DataViewRowState.CurrentRows);
				DataTable newTable = dtView.Table;
				newTable.TableName = _tablename;
				_dataset.Tables.Remove(_dataset.Tables[_tablename]);
				_dataset.Tables.Add(newTable);
			}
		}

		public DataSet GetRules(uint _projectID, bool returnDeleted = true)
		{
			DataSet ds = CreateProjectDbClient((int)_projectID).ExecuteStoredProc(SqlSelectRules, new VxDbParameter(VxDbType.String, "@ReturnDeleted", returnDeleted));
			ds.Tables[0].Columns.Add("BindableResult");
			ds.Tables[0].Columns.Add("BindableFrequency");
			ds.Tables[0].Columns.Add("BindableConsecutive");
			ds.Tables[0].Columns.Add("BindableCaseResult");
			ds.Tables[0].Columns.Add("BindableResultSequence");
			ds.Tables[0].Columns.Add("BindableDelay");
			ds.Tables[0].Columns.Add("BindableCallBack");
			ds.Tables[0].Columns.Add("BindableUnit");
			ds.Tables[0].Columns.Add("BindablePriority");
			ds.Tables[0].Columns.Add("BindableWaveInc");

			ds.Tables[0].Columns.Add("BindableDialingMode");
			ds.Tables[0].Columns.Add("BindableExtended");
			return ds;
		}


        /// <summary>
        /// Same shape as GetRules but for extended rules, adding the identical set of empty
        /// Bindable string columns to the first result table.
        /// </summary>
        public DataSet GetExtendedRules(uint _projectID, bool returnDeleted = true)
        {
            DataSet ds = CreateProjectDbClient((int)_projectID).ExecuteStoredProc(SqlSelectExtendedRules, new VxDbParameter(VxDbType.String, "@ReturnDeleted", returnDeleted));
            ds.Tables[0].Columns.Add("BindableResult");
            ds.Tables[0].Columns.Add("BindableFrequency");
            ds.Tables[0].Columns.Add("BindableConsecutive");
            ds.Tables[0].Columns.Add("BindableCaseResult");
            ds.Tables[0].Columns.Add("BindableResultSequence");
            ds.Tables[0].Columns.Add("BindableDelay");
            ds.Tables[0].Columns.Add("BindableCallBack");
            ds.Tables[0].Columns.Add("BindableUnit");
            ds.Tables[0].Columns.Add("BindablePriority");
            ds.Tables[0].Columns.Add("BindableWaveInc");

            ds.Tables[0].Columns.Add("BindableDialingMode");
			ds.Tables[0].Columns.Add("BindableExtended");
			return ds;
        }

        /// <summary>
        /// Returns the first row whose ExtNumber equals position, or null when no row has that
        /// number.
        /// </summary>
        private DataRow GetExtendedRule(DataTable dataTable, int position)
        {
            return dataTable.Select(string.Format("ExtNumber = {0}", position)).FirstOrDefault();
        }

        /// <summary>
        /// Moves one extended rule to a new position and shifts the rows in between by one, so the
        /// numbering stays contiguous. For example, with numbers 1 to 5 and a move from 2 to 4,
        /// rows 3 and 4 become 2 and 3, and the moved row becomes 4. A move from 4 to 2 shifts rows
        /// 2 and 3 up to 3 and 4. A row numbered from must exist.
        /// </summary>
        public void MoveExtendedRule(DataTable dataTable, int from, int to)
        {
            // The moved row is fetched before the others are renumbered, because afterwards
            // another row may carry the same number.
            DataRow row = GetExtendedRule(dataTable, from);

            if (from < to)
            {
                foreach (DataRow item in dataTable.Select(string.Format("ExtNumber > {0} AND ExtNumber <= {1}", from, to)))
                {
                    if (item.RowState != DataRowState.Deleted && !item.IsNull("ExtNumber"))
                    {
                        item["ExtNumber"] = (int)item["ExtNumber"] - 1;
                    }
                }
            }
            else
            {
                foreach (DataRow item in dataTable.Select(string.Format("ExtNumber < {0} AND ExtNumber >= {1}", from, to)))
                {
                    if (item.RowState != DataRowState.Deleted && !item.IsNull("ExtNumber"))
                    {
                        item["ExtNumber"] = (int)item["ExtNumber"] + 1;
                    }
                }
            }

            row["ExtNumber"] = to;
        }


        /// <summary>
        /// Loads extended rules into the named table and keys them by ExtNumber. Unlike FillRules,
        /// it adds no default rows and writes nothing back.
        /// </summary>
        public void FillExtendedRules(uint _projectID, int _userID, DataSet _dataset, string _tablename)
        {
            VxDbClient dbClient = CreateProjectDbClient((int)_projectID);

            if (_dataset.Tables[_tablename] == null)
            {
                _dataset.Tables.Add(_tablename);
            }
            else
            {
                _dataset.Tables[_tablename].Rows.Clear();
            }

            dbClient.ExecuteQuery(SqlSelectExtendedRules, _dataset.Tables[_tablename], true);

            _dataset.EnforceConstraints = false;
            DataColumn[] keys = new DataColumn[1];
            keys[0] = _dataset.Tables[_tablename].Columns["ExtNumber"];
            _dataset.Tables[_tablename].PrimaryKey = keys;
        }



		/// <summary>
		/// Loads the installation settings and makes sure the four settings used by the rules
		/// screen exist. Any missing setting is added with an empty value, and the table is written
		/// back only when a row was added.
		/// </summary>
		public void FillRulesSettings(uint _projectID, int _userID, DataSet _dataset, string _tablename)
		{
			VxDbClient dbClient = null;
			bool insert = false;
			dbClient = CreateProjectDbClient((int)_projectID);

            if (_dataset.Tables[_tablename] == null)
            {
                _dataset.Tables.Add(_tablename);
            }
            else
            {
                _dataset.Tables[_tablename].Rows.Clear();
            }


			dbClient.ExecuteQuery(SqlInstallation, _dataset.Tables[_tablename], false);

			if (_dataset.Tables[_tablename].Select("INSSECTION = 'OPTIONS' AND INSIDENT = 'CYCLE TEL NUMBER'").Length == 0)
			{
				InsertInstallation(_projectID, _userID, "OPTIONS", "CYCLE TEL NUMBER", _dataset.Tables[_tablename]);
				insert = true;
			}

			if (_dataset.Tables[_tablename].Select("INSSECTION = 'OPTIONS' AND INSIDENT = 'CIRCULAR TEL CYCLE'").Length == 0)
			{
				InsertInstallation(_projectID, _userID, "OPTIONS", "CIRCULAR TEL CYCLE", _dataset.Tables[_tablename]);
				insert = true;
			}

			if (_dataset.Tables[_tablename].Select("INSSECTION = 'RULES' AND INSIDENT = 'MAX WAVES'").Length == 0)
			{
				InsertInstallation(_projectID, _userID, "RULES", "MAX WAVES", _dataset.Tables[_tablename]);
				insert = true;
			}

			if (_dataset.Tables[_tablename].Select("INSSECTION = 'RULES' AND INSIDENT = 'PRIORITY OF FRESH'").Length == 0)
			{
				InsertInstallation(_projectID, _userID, "RULES", "PRIORITY OF FRESH", _dataset.Tables[_tablename]);
				insert = true;
			}

			_dataset.EnforceConstraints = false;

			// A setting is identified by its section and identifier together, for example RULES +
			// MAX WAVES.
			DataColumn[] _keys = new DataColumn[2];
			_keys[0] = _dataset.Tables[_tablename].Columns["INSSECTION"];
			_keys[1] = _dataset.Tables[_tablename].Columns["INSIDENT"];
			_dataset.Tables[_tablename].PrimaryKey = _keys;

			if (insert)
			{
				dbClient.Update(_dataset.Tables[_tablename],
				                SqlInstallation);
			}
		}

		/// <summary>
		/// Replaces the target table's rows with copies of the project's rules, renumbered 1, 2, 3
		/// in the order they were loaded. Id and projectId are not copied. Because FillRules is
		/// used, loading may itself add or flag rules in the project database first. Rows.Clear
		/// drops existing rows outright instead of marking them Deleted.
		/// </summary>
		public void CopyFrom(uint _projectID, int _userID, DataTable _dataTable)
		{
			DataSet ds = new DataSet();
			DataRow row = null;

			FillRules(_projectID, _userID, ds, "CopyFrom");

			_dataTable.Rows.Clear();
			foreach (DataRow _row in ds.Tables["CopyFrom"].Rows)
			{
				row = _dataTable.NewRow();
				// The target was just cleared, so GetIndex + 1 yields 1, 2, 3 and so on as rows
				// are appended.
				row["RulNumber"] = GetIndex(_dataTable) + 1;
				row["RulResult"] = _row["RulResult"];
				row["RulCount"] = _row["RulCount"];
				row["RulConsecutive"] = _row["RulConsecutive"];
				row["RulCallback"] = _row["RulCallback"];
				row["RulInterviewer"] = _row["RulInterviewer"];
				row["RulDelay"] = _row["RulDelay"];
				row["RulUnit"] = _row["RulUnit"];
				row["RulPriority"] = _row["RulPriority"];
				row["RulPriorityType"] = _row["RulPriorityType"];
				row["RulWaveInc"] = _row["RulWaveInc"];
				row["SynchResult"] = _row["SynchResult"];
				row["DialingMode"] = _row["DialingMode"];
				row["RestrictionOverride"] = _row["RestrictionOverride"];
				row["UploadToA4S"] = _row["UploadToA4S"];
				row["PhoneCyclingBehavior"] = _row["PhoneCyclingBehavior"];

				_dataTable.Rows.Add(row);
			}
		}


        /// <summary>
        /// Extended-rule counterpart of CopyFrom: it loads through FillExtendedRules, clears the
        /// target and appends copies renumbered from 1 by ExtNumber.
        /// </summary>
        public void CopyExtendedRulesFrom(uint _projectID, int _userID, DataTable _dataTable)
        {
            DataSet ds = new DataSet();
            DataRow row = null;

            FillExtendedRules(_projectID, _userID, ds, "CopyFrom");

            _dataTable.Rows.Clear();
            foreach (DataRow _row in ds.Tables["CopyFrom"].Rows)
            {
                row = _dataTable.NewRow();
                row["ExtNumber"] = GetIndex(_dataTable) + 1;
                row["ExtNewResult"] = _row["ExtNewResult"];
                row["ExtLifeState"] = _row["ExtLifeState"];

                row["ExtResultsSequence"] = _row["ExtResultsSequence"];
                row["ExtCallback"] = _row["ExtCallback"];
                row["ExtInterviewer"] = _row["ExtInterviewer"];
                row["ExtDelay"] = _row["ExtDelay"];
                row["ExtUnit"] = _row["ExtUnit"];
                row["ExtPriority"] = _row["ExtPriority"];
                row["ExtPriorityType"] = _row["ExtPriorityType"];
                row["ExtWaveInc"] = _row["ExtWaveInc"];
                row["SynchResult"] = _row["SynchResult"];
                row["DialingMode"] = _row["DialingMode"];
                row["RestrictionOverride"] = _row["RestrictionOverride"];
                row["UploadToA4S"] = _row["UploadToA4S"];
                row["PhoneCyclingBehavior"] = _row["PhoneCyclingBehavior"];
                _dataTable.Rows.Add(row);
            }
        }


		#region Validations 

		/// <summary>
		/// Returns only the new piece, with a separator added when the message already has text.
		/// For example, "" + AddComma("A", "") gives "A", then "A" + AddComma("B", "A") gives "A ,
		/// B".
		/// </summary>
		private string AddComma(string _value, string _msg)
		{
			if (_msg != "")
			{
				return " ,  " + _value;
			}

			return _value;
		}

		/// <summary>
		/// Works through the live rows: it renumbers RulNumber 1..n, fills default values, rounds
		/// delays and stamps each row. It collects one message line for each row whose RulResult is
		/// missing. The rows are changed even when validation fails. It returns "" on success, or
		/// the header followed by one line per failing row.
		/// </summary>
		private string Validate(uint _projectID, int _userID, DataTable _dataTable)
		{
			bool flag = true;
			string msg = "##Global_FieldRequired_InGrid## :";
			string msginLine = "";

            int rowIndex = 0;

            foreach (DataRow row in _dataTable.Rows)
			{
				msginLine = "";

				if (row.RowState != DataRowState.Deleted)
				{
					rowIndex++;
					row["RulNumber"] = rowIndex;
					#region Mandatory Fields

					// Mandatory Fields
					if (row["RulResult"] == DBNull.Value)
					{
						msginLine = msginLine + AddComma("##CallBackRules_Result##", msginLine);
					}
					#endregion

					#region Nullable values

					if (row["RulConsecutive"] == DBNull.Value)
					{
						row["RulConsecutive"] = false;
					}

					if (row["RulCallback"] == DBNull.Value)
					{
						row["RulCallback"] = false;
					}

                    

					if (row["DialingMode"] == DBNull.Value)
					{
						row["DialingMode"] = -1;
					}

					// A missing or zero unit means no delay, so the delay is reset to 0 as well.
					if (row["RulUnit"] == DBNull.Value || (int)row["RulUnit"] == 0)
					{
						row["RulUnit"] = 0;
                        row["RulDelay"] = 0;
					}

					// With unit 1 the delay is rounded up to a multiple of 5. For example, 12 % 5
					// = 2, so the delay becomes 12 + 3 = 15, while 15 stays as it is.
					if ((int)row["RulUnit"] == 1)
					{
						int value1 = (int)row["RulDelay"];
						int resid = value1 % 5;
						if (resid > 0)
							row["RulDelay"] = value1 + (5 - resid);
					}
					#endregion

					VxDataTools.StampRow((int)_projectID, _userID, (DataRow)row, true, false);


					#region Save

					if (msginLine != "")
					{
						msg = msg + Environment.NewLine + "- ##GridRow## #" + rowIndex + ", ##Field## [" + msginLine + "] ";
						flag = false;
					}
					// A null or non-integer RulCount makes the cast throw; the catch falls back to
					// 1, so every saved rule has a count.
					int _RulCount = 1;
					try
					{
						_RulCount = (int)row["RulCount"];
					}
					catch
					{
						_RulCount = 1;
					}
					row["RulCount"] = _RulCount;

					#endregion
				}
			}
			if (flag)
			{
				return "";
			}
			else
			{
				return msg;
			}
		}

		/// <summary>
		/// Requires the live rows' ExtNumber values to be exactly 1..n with no gaps or repeats. For
		/// example, three rows numbered 1, 2, 4 fail because 4 &gt; 3. A numbering failure returns
		/// that message as a string. Field problems and any exception are thrown as
		/// CBMissingResultSequenceException. Success returns an empty string.
		/// </summary>
		private string ValidateExtendedRules(uint _projectID, int _userID, DataTable _dataTable, DataTable _dtCodes)
		{
			bool flag = true;
			string msg = "##Global_FieldRequired_InGrid## :";
			string msginLine = "";
			ArrayList arrayListExtNumber = null;
			int ruleRowCount = 0;
			int rowIndex = 0;

			try
			{
				arrayListExtNumber = new ArrayList();
				ruleRowCount = new DataView(_dataTable, "", "", DataViewRowState.CurrentRows).Count;

				foreach (DataRow row in _dataTable.Rows)
				{
					msginLine = "";

					if (row.RowState != DataRowState.Deleted)
					{
						rowIndex++;

						// ArrayList.IndexOf compares boxed values with Equals, so two rows holding
						// the same number are caught as duplicates.
						if (row.IsNull("ExtNumber")
						    || arrayListExtNumber.IndexOf(row["ExtNumber"]) >= 0
						    || (int)row["ExtNumber"] > ruleRowCount
						    || (int)row["ExtNumber"] <= 0)
						{
							return "##CallBackRules_InvalidRuleNumbering##";
						}
						arrayListExtNumber.Add(row["ExtNumber"]);

						#region Mandatory Fields

						// Mandatory Fields
						object o = row["ExtResultsSequence"];
						if (o == DBNull.Value)
						{
							msginLine = msginLine + AddComma("##CallBackRules_ResultSequence##", msginLine);
						}

						// The sequence is split on spaces and brackets; for example "[12] * [15]"
						// gives "12", "*" and "15". Every token other than "*" must match a [code]
						// in _dtCodes. When no code table is given, only the null check above
						// applies.
						if (_dtCodes != null)
						{
							var ch = new[] {' ', '[', ']'};
							string space = o.ToString();
							string[] arrResults = space.Split(ch,StringSplitOptions.RemoveEmptyEntries);

							if (arrResults.Length == 0)
							{
								msginLine = msginLine + AddComma("##CallBackRules_ResultSequence##", msginLine);
							}
							else
							{
								//sequence can't start or end with *
								if ("*" == arrResults[0] || "*" == arrResults[arrResults.Length - 1])
								{
									msginLine = msginLine + AddComma("##CallBackRules_InvalidStarPosition##", msginLine);
								}

								for (int i = 0; i < arrResults.Length; i++)
								{
									string strTmp = arrResults[i].Trim();
									if (strTmp != "*")
									{
										DataRow[] dr = _dtCodes.Select("[code]='" + strTmp + "'");

										if (dr.Length == 0)
											msginLine = msginLine + AddComma("##Global_InvalidResultCode## ( " + strTmp + " )", msginLine);
									}
								}
							}
						}

						if (row["ExtNewResult"] == DBNull.Value)
						{
							row["ExtNewResult"] = "";
						}
						#endregion

						#region Nullable values

						if (row["ExtCallback"] == DBNull.Value)
						{
							row["ExtCallback"] = false;
						}

						if (row["ExtUnit"] == DBNull.Value || (int)row["ExtUnit"] == 0)
						{
							row["ExtUnit"] = 0;
							row["ExtDelay"] = 0;
						}

						if (row["DialingMode"] == DBNull.Value)
						{
							row["DialingMode"] = -1;
						}
												
						if ((int)row["ExtUnit"] == 1)
						{
							int value1 = (int)row["ExtDelay"];
							int resid = value1 % 5;
							if (resid > 0)
								row["ExtDelay"] = value1 + (5 - resid);
						}

						// A priority default of 0 is applied only to rules that trigger a
						// callback; rules without a callback keep a null priority.
						if ((bool)row["ExtCallback"] && row["ExtPriority"] == DBNull.Value)
						{
							row["ExtPriority"] = 0;
						}
						#endregion

						VxDataTools.StampRow((int)_projectID, _userID, (DataRow)row, true, false);


						#region Save

						if (msginLine != "")
						{
                            msg = msg + Environment.NewLine + "- ##GridRow## #" + rowIndex + ", ##Field## [" + msginLine + "] ";
                            flag = false;
						}


                        #endregion
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure inside the loop, such as a bad cast, replaces the collected message
				// with the exception text and goes out through the throw below.
				flag = false;
				msg = ex.Message;
			}

			if (flag)
			{
				return string.Empty;
			}
            else
            {
				throw new CBMissingResultSequenceException(msg);
			}
		}

		#endregion

		/// <summary>
		/// Doubles single quotes so the value can sit inside a SQL string literal; a null value
		/// becomes an empty string.
		/// </summary>
		private static string EscapeSql(object _value)
		{
			return Convert.ToString(_value).Replace("'", "''");
		}

		/// <summary>
		/// Builds one positional INSERT from the first matching row only, or "" when nothing
		/// matched. The values are, in order, section, identifier, value, project, user, the UTC
		/// time and null. The trailing semicolon lets several statements be joined into one batch.
		/// </summary>
		private string BuildInsert(uint _projectID, int _userID, DataRow[] _rows)
		{
			string sql = "";

			if (_rows.Length != 0)
			{
				sql = " INSERT Installation VALUES ('" + EscapeSql(_rows[0]["INSSECTION"]) + "', '" + EscapeSql(_rows[0]["INSIDENT"]) + "', '" + EscapeSql(_rows[0]["INSVALUE"]) + "'," + _projectID + "," + _userID + ",GETUTCDATE(),null);";
			}

			return sql;
		}

		/// <summary>
		/// Selects the stored copy of one setting for this project, or returns "" when the dataset
		/// has no matching row.
		/// </summary>
		private string BuildSelect(uint _projectID, int _userID, DataRow[] _rows)
		{
			string sql = "";

			if (_rows.Length != 0)
			{
				sql = "SELECT * FROM [Installation]  WHERE [projectId]=" + _projectID + " AND [INSSECTION]='" + EscapeSql(_rows[0]["INSSECTION"]) + "' AND [INSIDENT]='" + EscapeSql(_rows[0]["INSIDENT"]) + "';";
			}

			return sql;
		}

		/// <summary>
		/// Validates the table, then sends the whole table as XML to the rules procedure in one
		/// transaction, rolling back and rethrowing on any error. The value returned is the table's
		/// row count, which includes rows marked deleted; it is not a count of rows the database
		/// changed.
		/// </summary>
		public int UpdateRules(uint _projectID, int _userID, DataSet _dataset, string _tablename)
		{
			string msg = Validate(_projectID, _userID, _dataset.Tables[_tablename]);

			if (msg == "")
			{
				VxDbClient dbClient = null;
				dbClient = CreateProjectDbClient((int)_projectID);

				dbClient.BeginTransaction();

				try
				{
					string sXML;
					using (var sw = new System.IO.StringWriter())
					{
						_dataset.Tables[_tablename].WriteXml(sw);
						sXML = sw.ToString();
					}

					dbClient.ExecuteStoredProc(SqlInsertCallbackRule,
						new VxDbParameter(VxDbType.String, "@NewRules", sXML));


					dbClient.CommitTransaction();

					return _dataset.Tables[_tablename].Rows.Count;
				}
				catch
				{
					dbClient.RollBackTransaction();
					throw;
				}
			}
			else
			{
				throw new System.Exception(msg);
			}
		}

		/// <summary>
		/// The code table is optional; without it, result sequences are only checked for null. A
		/// bad numbering comes back as a message and is thrown below as a plain Exception. Field
		/// errors come back as CBMissingResultSequenceException.
		/// </summary>
		public int UpdateExtendedRules(uint _projectID, int _userID, DataSet _dataset, string _tablename, string _codeTableName)
		{
			string msg = "";
			try
			{
				DataTable dtCodes = null;

				if (!string.IsNullOrEmpty(_codeTableName))
				{
					dtCodes = _dataset.Tables[_codeTableName];
				}

				msg = ValidateExtendedRules(_projectID, _userID, _dataset.Tables[_tablename], dtCodes);
			}
			catch (CBMissingResultSequenceException ex)
			{
				throw new CBMissingResultSequenceException(ex.Message);
			}

			if (msg == "")
			{
				VxDbClient dbClient = null;
				
				dbClient = CreateProjectDbClient((int) _projectID);

				dbClient.BeginTransaction();

				try
				{
					string sXML;
					using (var sw = new System.IO.StringWriter())
					{
						_dataset.Tables[_tablename].WriteXml(sw);
						sXML = sw.ToString();
					}

					var param = new VxDbParameter[]
					            	{
					            		new VxDbParameter(VxDbType.String, "@NewExtendedRules", sXML)

					            	};
					dbClient.ExecuteStoredProc(SqlInsertExtendedRule, param);

					dbClient.CommitTransaction();

					return _dataset.Tables[_tablename].Rows.Count;
				}
				catch
				{
					dbClient.RollBackTransaction();
					throw;
				}
			}
            else
            {
	            throw new System.Exception(msg);
            }
        }

		/// <summary>
		/// Soft-deletes one extended rule, then loads the rules again with returnDeleted set to
		/// false and rewrites ExtNumber as 1, 2, 3 in the order returned. Each statement runs
		/// separately, with no surrounding transaction.
		/// </summary>
		public void DeleteExtendedRule(int _projectID, int _userID, int _ruleId)
		{
			VxDbClient dbClient = null;
			dbClient = CreateProjectDbClient((int)_projectID);

			dbClient.ExecuteNonQuery(string.Format("UPDATE ExtendedRules SET Deleted=1, Modified=GETUTCDATE(), modifiedBy={0} WHERE Id={1}", _userID, _ruleId));
			
			CallBackRule c = new CallBackRule();
			var rules = c.GetExtendedRules((uint)_projectID, false);
			int showOrder = 1;

			foreach (DataRow row in rules.Tables[0].Rows)
			{
				dbClient.ExecuteNonQuery(string.Format("UPDATE ExtendedRules SET ExtNumber={0}, Modified=GETUTCDATE(), modifiedBy={1} WHERE Id={2}", showOrder++, _userID, (int)row["Id"]));
			}
		}


		/// <summary>
		/// In SQL, AND binds tighter than OR, so the DELETE removes every RULES row plus the two
		/// OPTIONS cycling rows. Only four settings are then inserted again from the table, and a
		/// setting with no row in the table is simply not inserted. All the inserts are sent to the
		/// database as one batch.
		/// </summary>
		public bool UpdateRulesSettings(uint _projectID, int _userID, DataSet _dataset, string _tablename)
		{
			string sql = null;

			VxDbClient dbClient = null;
			dbClient = CreateProjectDbClient((int)_projectID);


			dbClient.ExecuteNonQuery("DELETE FROM Installation WHERE (INSSECTION = 'RULES') OR  (INSSECTION = 'OPTIONS') AND ((INSIDENT = 'CYCLE TEL NUMBER') or (INSIDENT = 'CIRCULAR TEL CYCLE'))");
			sql = BuildInsert(_projectID, _userID, _dataset.Tables[_tablename].Select("INSSECTION = 'OPTIONS' AND INSIDENT = 'CYCLE TEL NUMBER'"));
			sql += BuildInsert(_projectID, _userID, _dataset.Tables[_tablename].Select("INSSECTION = 'OPTIONS' AND INSIDENT = 'CIRCULAR TEL CYCLE'"));
			sql += BuildInsert(_projectID, _userID, _dataset.Tables[_tablename].Select("INSSECTION = 'RULES' AND INSIDENT = 'MAX WAVES'"));
			sql += BuildInsert(_projectID, _userID, _dataset.Tables[_tablename].Select("INSSECTION = 'RULES' AND INSIDENT = 'PRIORITY OF FRESH'"));
			return dbClient.ExecuteNonQuery(sql);
		}
		/// <summary>
		/// When asked, this compares the stored PRIORITY OF FRESH value before and after the save.
		/// If both exist and they differ, respondents not yet called are given the new value, for
		/// example "3" changed to "5" sets ResPriority = 5. If no value existed before, respondents
		/// are not touched. A non-numeric new value makes int.Parse throw.
		/// </summary>
		public bool UpdateRulesSettings(uint _projectID, int _userID, DataSet _dataset, string _tablename, bool _updateRespondentPriority)
		{
			if (_updateRespondentPriority)
			{
				VxDbClient dbClient = null;
				string sqlRespPriority = null;

				dbClient = CreateProjectDbClient((int)_projectID);

				sqlRespPriority = BuildSelect(_projectID, _userID, _dataset.Tables[_tablename].Select("INSSECTION = 'RULES' AND INSIDENT = 'PRIORITY OF FRESH'"));

				DataTable dtbPriorityOld = dbClient.ExecuteQuery(sqlRespPriority).Tables[0];

				string strOldPriorityOfFresh = null;
				if (dtbPriorityOld.Rows.Count > 0)
				{
					strOldPriorityOfFresh = Convert.ToString(dtbPriorityOld.Rows[0]["INSVALUE"]);
				}

				bool blUpdated = UpdateRulesSettings(_projectID, _userID, _dataset, _tablename);

				if (blUpdated)
				{
					DataTable dtbPriorityNew = dbClient.ExecuteQuery(sqlRespPriority).Tables[0];
					string strNewPriorityOfFresh = null;
					if (dtbPriorityNew.Rows.Count > 0)
					{
						strNewPriorityOfFresh = Convert.ToString(dtbPriorityNew.Rows[0]["INSVALUE"]);
					}

					if (strOldPriorityOfFresh != null
						&& strNewPriorityOfFresh != null
						&& strNewPriorityOfFresh.Equals(strOldPriorityOfFresh) == false)
					{
						var param = new[]
			            	{
			            		new VxDbParameter(VxDbType.String, "@ResPriority", int.Parse(strNewPriorityOfFresh))
			            	};

						dbClient.ExecuteNonQuery(SqlUpdateRespondent, param);
					}
				}

				return blUpdated;
			}

			return UpdateRulesSettings(_projectID, _userID, _dataset, _tablename);
		}

		/// <summary>
		/// Returns the highest RulNumber, or ExtNumber when the table has no RulNumber column,
		/// among rows not marked deleted. It returns 0 for an empty table. For example, numbers 1,
		/// 3 and 2 give 3, so the caller's next number is 4. A null number makes the cast throw.
		/// </summary>
		public static int GetIndex(DataTable _dataTable)
		{
			int index = 0;

		    string columnName;

		    if (_dataTable.Columns.Contains("RulNumber"))
                columnName = "RulNumber";
		    else
                columnName = "ExtNumber";


            foreach (DataRow row in _dataTable.Rows)
			{
				if (row.RowState != DataRowState.Deleted && (int)row[columnName] > index)
				{
					index = (int)row[columnName];
				}
			}

			return index;
		}

		#endregion
	}
}
#pragma warning restore 1591
