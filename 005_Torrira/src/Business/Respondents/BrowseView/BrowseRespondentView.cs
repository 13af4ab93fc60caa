/*
 * Builds and runs SQL Server queries for browsing one project's respondents: paged lists, counts,
 * and first/previous/next/last navigation over a filtered and sorted set. Every list or navigation
 * query starts from the filtered-respondent SQL produced by
 * RespondentSqlStatementGeneratorFromFilter. The code swaps that SQL's leading select clause for a
 * header that numbers rows with ROW_NUMBER over the sort field and adds display and
 * selected-question columns, then wraps the result and appends quick-search and RowNum range
 * conditions. The constructor fixes the project, time zone, filter, selected questions and
 * quick-search clause, while row counts stay cached in fields until ResetRowCounts.
 * GetRespondentsForDataTable rebuilds the recording map that GetSelectedQuestion reads before it
 * builds its query.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using Torrira.Data;
using Torrira.Common;
using Torrira.Common.DataAccessLayer;
using System.Collections.Generic;
using Torrira.Common.FilterLib;
using Torrira.Parser;
using Torrira.Business.IntegrationService.Data;
using System.Data.SqlClient;

namespace Torrira.Business.Respondents.BrowseView
{
	/// <summary>
	/// Holds the browse settings for one project and user, plus cached row counts, so one instance
	/// can serve repeated page, count and navigation requests.
	/// </summary>
	[Serializable]
	public class BrowseRespondentView
	{
		private int projectId;
		private int userTimeZone;
		private FilterDefinition filterDefinition;
		private System.Collections.ArrayList selectedQuestions;
		/// <summary>
		/// Maps a question alias to whether its mask marks it as recordable. It stays empty until
		/// GetRespondentsForDataTable fills it, so queries built before that emit an empty
		/// recording column for every question.
		/// </summary>
		private Dictionary<string, bool> selectedQuestionHasRecording = new Dictionary<string, bool>();
		private bool isCapiEnabled;
		/// <summary>
		/// -1 means not counted yet; TotalRowCount fills it on first use and ResetRowCounts sets it
		/// back.
		/// </summary>
		private int totalRowCount = -1;
		/// <summary>
		/// Shared by RowCount and RowCountForDataTable: whichever runs first caches its value and
		/// the other then returns that same number until ResetRowCounts.
		/// </summary>
		private int filteredRowCount = -1;
		/// <summary>
		/// Either empty or a clause starting with "WHERE", appended after the wrapped respondent
		/// query by the paged, count and navigation builders.
		/// </summary>
		private string quickSearchString = "";
		private bool isA4SEnabled;

		public bool IsCapiEnabled
		{
			set { this.isCapiEnabled = value; }
			get { return this.isCapiEnabled; }
		}

		public BrowseRespondentView(int _projectId, int _userTimeZone, FilterDefinition _filterDefinition, System.Collections.ArrayList _selectedQuestions, string _quickSearchKey, string _quickSearchText, bool isA4SEnabled = false)
		{
			this.projectId = _projectId;
			this.userTimeZone = _userTimeZone;
			this.filterDefinition = _filterDefinition;
			this.selectedQuestions = _selectedQuestions;
			// CAPI columns default to on; the IsCapiEnabled setter can turn them off before a
			// header is built.
			isCapiEnabled = true;
			this.isA4SEnabled = isA4SEnabled;
			// Both key and text must be non-empty for a quick search to be set; a null for either
			// throws here because of the Length access.
			if (_quickSearchKey.Length > 0 && _quickSearchText.Length > 0)
			{
				GenerateQuickSearchString(_quickSearchKey, _quickSearchText);
			}
		}

		/// <summary>
		/// Returns the filter definition the object was initialized with.
		/// </summary>
		public FilterDefinition FilterDefinition
		{
			get
			{
				return this.filterDefinition;
			}
		}

		/// <summary>
		/// Turns a quick-search key and text into a WHERE clause held in quickSearchString. Key "1"
		/// matches respondent ids, "2" phone numbers and "3" PINs through the RespondentPIN table;
		/// any other key leaves the field as it was.
		/// </summary>
		private void GenerateQuickSearchString(string _quickSearchKey, string _quickSearchText)
		{
			if (_quickSearchText.Trim().Length == 0)
			{
				quickSearchString = "";
			}
			// A user's "*" becomes the LIKE wildcard "%", and each single quote is doubled so the
			// text stays inside the SQL string literal it is concatenated into.
			_quickSearchText = _quickSearchText.Replace("*", "%");
			_quickSearchText = _quickSearchText.Replace("'", "''");
			if (_quickSearchKey == "1") // Respondent Id
			{
				string id = "";
				if (id.Length < 10)
				{
					// PadLeft fills to 10 characters with leading zeros and leaves text of 10 or
					// more characters unchanged; for example "12*" becomes "12%" and then
					// "000000012%".
					id = _quickSearchText.PadLeft(10, '0');
				}
				else
				{
					id = _quickSearchText;
				}
				// With the padding above, "000000012%" matches every id beginning with those nine
				// characters, while text without "*" matches one padded id exactly.
				quickSearchString = "WHERE ResRespondent like '" + id + "'";
			}
			if (_quickSearchKey == "2") // Resphone
			{
				quickSearchString = "WHERE ResPhone like '" + _quickSearchText + "'";
			}
			if (_quickSearchKey == "3") // PIN
			{
				// PINs live in a separate table, so the match goes through a subquery on
				// RespondentPIN and keeps the respondents whose id appears there.
				quickSearchString = "WHERE ResRespondent IN (SELECT RspRespondent FROM RespondentPIN WHERE rsppin like '" + _quickSearchText + "')";
			}
		}

		/// <summary>
		/// Clears both cached counts so the next RowCount, RowCountForDataTable or TotalRowCount
		/// call queries the database again.
		/// </summary>
		public void ResetRowCounts()
		{
			filteredRowCount = -1;
			totalRowCount = -1;
		}
		/// <summary>
		/// Counts respondents matching the filter and quick search with the count header; the
		/// result is cached in filteredRowCount, so later calls skip the database.
		/// </summary>
		public int RowCount()
		{
			if (filteredRowCount == -1)
			{
				// Create a connection to the database
				VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);

				// Execute the query and return the number of Respondents
				filteredRowCount = (int)(dbClient.RetrieveScalar(GetRowCountQuery()));
			}
			return filteredRowCount;
		}
		/// <summary>
		/// Counts the data-table rows for the filter, search parameters and dataTableFilter. The
		/// cache is not keyed on those arguments, so a later call with a different filter returns
		/// the earlier count until ResetRowCounts is called.
		/// </summary>
		public int RowCountForDataTable(string dataTableFilter, string search)
		{
			if (filteredRowCount == -1)
			{
				// Create a connection to the database
				VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);

				// The search text reaches SQL as parameters built by RespondentQueryHelper, not by
				// concatenation into the query text.
				var param = RespondentQueryHelper.GetQueryRespondentsIdsParams(this.filterDefinition, search);

				// Execute the query and return the number of Respondents
				filteredRowCount = (int)(dbClient.RetrieveScalar(GetExtractionQueryForDataTable(0, 0, "", dataTableFilter, true), param));
			}
			return filteredRowCount;
		}
		/// <summary>
		/// Counts every row in Respondent, ignoring the filter and quick search; NOLOCK reads
		/// without waiting on other transactions' locks.
		/// </summary>
		public int TotalRowCount()
		{
			if (totalRowCount == -1)
			{
				// Create a connection to the database
				VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);

				// Execute the query and return the total number of Respondents
				totalRowCount = (int)(dbClient.RetrieveScalar("SELECT COUNT(ResRespondent) FROM Respondent WITH (NOLOCK)"));
			}
			return totalRowCount;
		}

		#region "Memory leak fix. Send the reader back to caller and allow that 'using' to be closed and disposed properly."
		/// <summary>
		/// Returns rows _currentRowCount+1 through _currentRowCount+_dataPortionSize in sort order;
		/// for example 20 and 10 give rows 21 to 30, and a size of 0 returns all matching rows.
		/// </summary>
		public SqlDataReader GetRespondentPage(int _currentRowCount, int _dataPortionSize, String _sortedField)
		{
			VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
			// The connection is not wrapped in using because it must stay open while the caller
			// reads; CloseConnection ties its lifetime to the returned reader.
			SqlConnection conn = new SqlConnection(dbClient.ConnectionString);
			SqlCommand respondentCmd = new SqlCommand("", conn);
			respondentCmd.CommandText = GetExtractionQuery(_currentRowCount, _dataPortionSize, _sortedField);
			respondentCmd.CommandTimeout = dbClient.CommandTimeout;
			conn.Open();
			// Execute the reader and return it; the caller must dispose the reader, which also closes the connection
			return respondentCmd.ExecuteReader(CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// Returns every matching respondent with the full paged header columns but without RowNum
		/// paging and without the quick-search clause.
		/// </summary>
		public DataSet GetRespondents(String sortedField)
		{
			return BaseBusinessClass.CreateProjectDbClient(projectId).ExecuteQuery(GetExtractionQuery(sortedField));
		}
		#endregion

		/// <summary>
		/// Returns one page for the data table, applying the filter definition, the search
		/// parameters and dataTableFilter.
		/// </summary>
		public DataSet GetRespondentsForDataTable(int startPos, int pageSize, String sortedField, string dataTableFilter, DBQuestionnaire questionnaire, string search)
		{
			//Logic to define whether to show the recording button

			VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
			// A new map is built on each call, so questions no longer selected do not keep stale
			// recording flags.
			selectedQuestionHasRecording = new Dictionary<string, bool>();

			foreach (DBQuestion selectedQuestion in this.selectedQuestions)
			{
				string mask = selectedQuestion.Mask.ToUpper();
				// A question counts as recordable when its upper-cased mask starts with "$PRONTO"
				// and contains "RECORD" anywhere.
				bool isRecordableQuestion = mask.StartsWith("$PRONTO") && mask.Contains("RECORD");
				// Duplicate aliases share one entry; the last question read decides its flag.
				selectedQuestionHasRecording[selectedQuestion.Alias] = isRecordableQuestion;
			}

			var param = RespondentQueryHelper.GetQueryRespondentsIdsParams(this.filterDefinition, search);

			return dbClient.ExecuteQuery(GetExtractionQueryForDataTable(startPos, pageSize, sortedField, dataTableFilter, false), param);
		}

		/// <summary>
		/// Runs two separate query sets: one for the neighbours of the current row and one for the
		/// ends of the list, each on its own connection.
		/// </summary>
		public BrowseRespondentPositions GetRespondentPosition(String _currentRespondentId, int _currentRespondentPos, String _sortedField)
		{
			BrowseRespondentPositions positions = new BrowseRespondentPositions();
			GetNextAndPrevRespondentIdsAndPositions(_currentRespondentId, _currentRespondentPos, _sortedField, positions);
			GetFirstAndLastRespondentIdsAndPositions(_sortedField, positions);
			return positions;
		}
		/// <summary>
		/// Reads the rows at RowNum pos-1, pos and pos+1 and scans them in the order returned. The
		/// row read just before the one matching _currentRespondentId becomes previous, and the row
		/// read just after it becomes next. For example, with rows 4:A, 5:B, 6:C and current B,
		/// previous is 4/A and next is 6/C.
		/// </summary>
		public void GetNextAndPrevRespondentIdsAndPositions(String _currentRespondentId, int _currentRespondentPos, String _sortedField, BrowseRespondentPositions _positions)
		{
			VxDbClient dbClient = null;
			SqlConnection myConnection = null;
			try
			{
				// Create a connection to the database
				dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
				myConnection = new SqlConnection(dbClient.ConnectionString);
				SqlCommand respondentCmd = new SqlCommand(GetNextPrevExtractionQuery(_currentRespondentPos, _sortedField), myConnection);
				respondentCmd.CommandTimeout = dbClient.CommandTimeout;
				myConnection.Open();

				bool found = false;
				// Starts from the current row, so if the match is the first row read, previous
				// reports the current id and position.
				string tempId = _currentRespondentId;
				long position = _currentRespondentPos;
				using (IDataReader reader = respondentCmd.ExecuteReader())
				{
					while (reader.Read())
					{
						// The row after the match supplies next and stops the scan; if no row
						// follows, the next values are left as they were.
						if (found == true)
						{
							_positions.NextPosition = reader.GetInt64(0);
							_positions.NextRespondentId = reader.GetString(1);
							break;
						}
						// Ids are compared case-insensitively; if none matches, no positions are
						// set at all.
						if (String.Compare(_currentRespondentId, reader.GetString(1), true) == 0)
						{
							found = true;

							_positions.PreviousPosition = position;
							_positions.PreviousRespondentId = tempId;
						}
						else
						{
							// Rows before the match only update the candidate for previous.
							position = reader.GetInt64(0);
							tempId = reader.GetString(1);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Keeps the original message on the outer exception and the original exception two
				// levels down as the inner exception's inner exception.
				throw new Exception(ex.Message, new Exception("Exception in BrowseRespondentView::GetNextRespondentId", ex));
			}
			finally
			{
				// Runs on success and failure alike; the reader has already been closed by its
				// using block.
				if (dbClient != null)
				{
					dbClient.Dispose();
					dbClient = null;
				}
				if (myConnection != null)
				{
					myConnection.Close();
					myConnection = null;
				}
			}
		}

		/// <summary>
		/// Fills the first and last rows of the sorted, filtered list. Both commands share one
		/// connection and run one after the other; each reader is closed by its using block before
		/// the next command executes, because SqlClient allows only one open reader per connection
		/// unless MARS is enabled.
		/// </summary>
		public void GetFirstAndLastRespondentIdsAndPositions(String _sortedField, BrowseRespondentPositions _positions)
		{
			VxDbClient dbClient = null;
			SqlConnection myConnection = null;
			try
			{
				// Create a connection to the database
				dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
				myConnection = new SqlConnection(dbClient.ConnectionString);
				myConnection.Open();

				string[] queries = GetFirstLastExtractionQueries(_sortedField);

				// First record
				SqlCommand firstCom = new SqlCommand(queries[0], myConnection);
				firstCom.CommandTimeout = dbClient.CommandTimeout;

				// last record
				SqlCommand lastCom = new SqlCommand(queries[1], myConnection);
				lastCom.CommandTimeout = dbClient.CommandTimeout;

				using (IDataReader reader = firstCom.ExecuteReader())
				{
					// TOP(1) returns at most one row; on an empty result set these position fields
					// are left as they were.
					while (reader.Read())
					{
						_positions.FirstPosition = reader.GetInt64(0);
						_positions.FirstRespondentId = reader.GetString(1);
					}
				}

				using (IDataReader reader = lastCom.ExecuteReader())
				{
					while (reader.Read())
					{
						_positions.LastPosition = reader.GetInt64(0);
						_positions.LastRespondentId = reader.GetString(1);
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message, new Exception("Exception in BrowseRespondentView::GetNextRespondentId", ex));
			}
			finally
			{
				if (dbClient != null)
				{
					dbClient.Dispose();
					dbClient = null;
				}
				if (myConnection != null)
				{
					myConnection.Close();
					myConnection = null;
				}
			}
		}

		/// <summary>
		/// Builds two queries over the same numbered set: element 0 selects the first row and
		/// element 1 the last row by RowNum.
		/// </summary>
		private string[] GetFirstLastExtractionQueries(String _sortedField)
		{
			RespondentSqlStatementGeneratorFromFilter generator = new RespondentSqlStatementGeneratorFromFilter(projectId, filterDefinition, userTimeZone, 0, false);

			String tempFormat1 = "select resps.ResRespondent";
			String tempFormat2 = "select distinct ResRespondent";
			String selectPartQuery = GetNavigationSqlHeader(_sortedField);
			String tempRespondentFilter = generator.GetFilteredRespondentQuery(true);
			// String.Replace substitutes every occurrence of the select text in the generated SQL,
			// not only the leading one.
			if (tempRespondentFilter.StartsWith(tempFormat1))
			{
				tempRespondentFilter = tempRespondentFilter.Replace(tempFormat1, selectPartQuery);
			}
			else
			{
				tempRespondentFilter = tempRespondentFilter.Replace(tempFormat2, selectPartQuery);
			}

			// The navigation header opens a derived table that the trailing ") resp" closes, and
			// "SELECT * FROM (" is closed by ") source". The sync join is added only when the sort
			// key, with ASC and DESC removed, is A4SRESPONDENTID.
			tempRespondentFilter = "SELECT * FROM ( " + tempRespondentFilter + ((_sortedField.ToUpper().Replace("ASC", " ").Replace("DESC", " ").Trim() == "A4SRESPONDENTID") ? " LEFT JOIN IS_RespondentSync on IS_RespondentSync.CCRespondentId = resps.ResRespondent" : " ") + ") resp " + quickSearchString + " ) source ";
			// Ascending RowNum with TOP(1) yields row 1; descending yields the highest RowNum, the
			// last row.
			string firstQuery = "SELECT TOP(1) RowNum, ResRespondent FROM ( " + tempRespondentFilter + " ) first ORDER BY RowNum ASC ";
			string lastQuery = "SELECT TOP(1) RowNum, ResRespondent FROM ( " + tempRespondentFilter + " ) last ORDER BY RowNum DESC ";

			string[] result = new string[2];
			result[0] = firstQuery;
			result[1] = lastQuery;
			return result;
		}
		/// <summary>
		/// Uses the count header with paging and quick search appended, so the count matches what
		/// the paged list shows.
		/// </summary>
		private string GetRowCountQuery()
		{
			return GetExtractionQuery(0, 0, "", true);
		}

		/// <summary>
		/// Builds either the data-table page query or its count query. For counts without a
		/// dataTableFilter it only strips "distinct" from the generator's count query. With a
		/// filter it swaps in the count header and injects the filter before ") Respondent". For
		/// pages it swaps in the data-table header, appends the filter, closes ") source" and adds
		/// the RowNum range.
		/// </summary>
		private string GetExtractionQueryForDataTable(int currentRowCount, int dataPortionSize, String sortedField, String dataTableFilter, bool forCount)
		{
			// This generator takes RespondentQueryHelper.Options and the A4S flag, while the
			// search values arrive separately as the parameters built by
			// GetQueryRespondentsIdsParams.
			RespondentSqlStatementGeneratorFromFilter generator = new RespondentSqlStatementGeneratorFromFilter(projectId, filterDefinition, RespondentQueryHelper.Options, userTimeZone, 0, isA4SEnabled);

			String tempRespondentFilter = string.Empty;
			String tempFormat1 = "select resps.ResRespondent";
			String tempFormat2 = "select distinct ResRespondent";

			if (forCount)
			{
				tempRespondentFilter = generator.GetFilteredRespondentQueryForCount();

				if (string.IsNullOrEmpty(dataTableFilter))
				{
					// Removes every "distinct" in the count SQL, not only the first.
					tempRespondentFilter = tempRespondentFilter.Replace("distinct", "");
				}
				else
				{
					string pagedSQLSelectedHeader = GetPagedSqlHeaderForDataTableCount(true);
					// The expected prefix includes a CRLF line break, so it matches only if the
					// generator emits exactly that text.
					if (tempRespondentFilter.StartsWith("SELECT COUNT(*) FROM (\r\nselect resps.ResRespondent"))
					{
						tempRespondentFilter = tempRespondentFilter.Replace(tempFormat1, pagedSQLSelectedHeader);
					}
					else
					{
						tempRespondentFilter = tempRespondentFilter.Replace(tempFormat2, pagedSQLSelectedHeader);
					}
					// An empty filter definition means the inner query has no WHERE yet, so the
					// dataTableFilter must start one; otherwise it is joined with AND.
					tempRespondentFilter = tempRespondentFilter.Replace(") Respondent", (filterDefinition.IsEmpty ? " WHERE " : " AND ") + dataTableFilter + " ) Respondent");
				}
			}
			else
			{
				tempRespondentFilter = generator.GetFilteredRespondentQuery(true);
				string pagedSQLSelectedHeader = GetPagedSqlHeaderForDataTable(sortedField, true);
				if (tempRespondentFilter.StartsWith(tempFormat1))
				{
					tempRespondentFilter = tempRespondentFilter.Replace(tempFormat1, pagedSQLSelectedHeader);
				}
				else
				{
					tempRespondentFilter = tempRespondentFilter.Replace(tempFormat2, pagedSQLSelectedHeader);
				}
				if (!string.IsNullOrEmpty(dataTableFilter))
				{
					// The closing ") source" ends the "SELECT * FROM (" opened by
					// GetPagedSqlHeaderForDataTable, letting the RowNum range apply outside the
					// numbered subquery.
					tempRespondentFilter = tempRespondentFilter + (filterDefinition.IsEmpty ? " WHERE " : " AND ") + dataTableFilter + ") source";
				}
				else
				{
					tempRespondentFilter += ") source";
				}
				tempRespondentFilter += GetPagedSqlWhere(currentRowCount, dataPortionSize, "source");
			}
			return tempRespondentFilter;
		}

		/// <summary>
		/// Paged form: header swap, quick search and RowNum range.
		/// </summary>
		private string GetExtractionQuery(int _currentRowCount, int _dataPortionSize, String _sortedField)
		{
			return GetExtractionQuery(_currentRowCount, _dataPortionSize, _sortedField, false, true);
		}
		/// <summary>
		/// Keeps paging on; with _isForCount true it yields the count query used by
		/// GetRowCountQuery.
		/// </summary>
		private string GetExtractionQuery(int _currentRowCount, int _dataPortionSize, String _sortedField, bool _isForCount)
		{
			return GetExtractionQuery(_currentRowCount, _dataPortionSize, _sortedField, _isForCount, true);
		}

		/// <summary>
		/// Unpaged list query that closes the derived table with ") resp" and adds no quick-search
		/// clause.
		/// </summary>
		private string GetExtractionQuery(String sortedField)
		{
			RespondentSqlStatementGeneratorFromFilter generator = new RespondentSqlStatementGeneratorFromFilter(projectId, filterDefinition, userTimeZone, 0, isA4SEnabled);

			String tempRespondentFilter = generator.GetFilteredRespondentQuery(true);
			String tempFormat1 = "select resps.ResRespondent";
			String tempFormat2 = "select distinct ResRespondent";
			String pagedSqlHeader = GetPagedSqlHeader(sortedField, true);


			if (tempRespondentFilter.StartsWith(tempFormat1))
			{
				tempRespondentFilter = tempRespondentFilter.Replace(tempFormat1, pagedSqlHeader);
			}
			else
			{
				tempRespondentFilter = tempRespondentFilter.Replace(tempFormat2, pagedSqlHeader);
			}
			tempRespondentFilter += ") resp ";
			return tempRespondentFilter;
		}

		/// <summary>
		/// Uses the default generator options; only GetSelectRespondentWithNoPagingSQL passes its
		/// own.
		/// </summary>
		private string GetExtractionQuery(int currentRowCount, int dataPortionSize, String sortedField, bool isForCount, bool addPaging)
		{
			return GetExtractionQuery(RespondentFilterGeneratorOptions.Default, currentRowCount, dataPortionSize, sortedField, isForCount, addPaging);
		}
		/// <summary>
		/// Central builder: the filter SQL gets either the count header or the paged header. Then,
		/// when addPaging is set, it is wrapped and limited by RowNum for lists, or extended by the
		/// quick-search clause for counts. Without addPaging the derived table is left open for the
		/// caller to close.
		/// </summary>
		private string GetExtractionQuery(RespondentFilterGeneratorOptions options, int currentRowCount, int dataPortionSize, String sortedField, bool isForCount, bool addPaging)
		{
			RespondentSqlStatementGeneratorFromFilter generator = new RespondentSqlStatementGeneratorFromFilter(projectId, filterDefinition, options, userTimeZone, 0, isA4SEnabled);

			String tempRespondentFilter = generator.GetFilteredRespondentQuery(true);
			String tempFormat1 = "select resps.ResRespondent";
			String tempFormat2 = "select distinct ResRespondent";

			string pagedSQLSelectedHeader = string.Empty;
			if (isForCount)
			{
				pagedSQLSelectedHeader = GetCountSqlHeader();
			}
			else
			{
				pagedSQLSelectedHeader = GetPagedSqlHeader(sortedField, true);
			}
			if (tempRespondentFilter.StartsWith(tempFormat1))
			{
				tempRespondentFilter = tempRespondentFilter.Replace(tempFormat1, pagedSQLSelectedHeader);
			}
			else
			{
				tempRespondentFilter = tempRespondentFilter.Replace(tempFormat2, pagedSQLSelectedHeader);
			}

			if (addPaging)
			{
				if (!isForCount)
				{
                    // Wraps the numbered rows so quick search and the RowNum range filter the
                    // result after numbering; RowNum therefore counts rows before quick search
                    // removes any.
                    tempRespondentFilter = "SELECT * FROM ( " + tempRespondentFilter + ") resp " + quickSearchString + " ) source ";
                    tempRespondentFilter += GetPagedSqlWhere(currentRowCount, dataPortionSize, "source");
				}
				else
				{
					// A count query is not wrapped, so the quick-search clause must join any
					// existing condition. If "where" appears anywhere in the SQL, the first WHERE
					// becomes AND; for example "WHERE ResPhone like '555%'" becomes "AND ResPhone
					// like '555%'".
					if (!this.filterDefinition.IsEmpty)
					{
						tempRespondentFilter += (tempRespondentFilter.ToLower().Contains("where") ? ReplaceFirst(quickSearchString, "WHERE", "AND") : quickSearchString);
					}
					else
					{
						tempRespondentFilter += quickSearchString;
					}
				}
			}
			return tempRespondentFilter;
		}

		/// <summary>
		/// Numbers the filtered rows in the requested sort order and keeps only the current row and
		/// its two neighbours, the input for GetNextAndPrevRespondentIdsAndPositions.
		/// </summary>
		private string GetNextPrevExtractionQuery(int _currentRowPos, String _sortedField)
		{
			RespondentSqlStatementGeneratorFromFilter generator = new RespondentSqlStatementGeneratorFromFilter(projectId, filterDefinition, userTimeZone, 0, false);

			String tempRespondentFilter = generator.GetFilteredRespondentQuery(true);
			String tempFormat1 = "select resps.ResRespondent";
			String tempFormat2 = "select distinct ResRespondent";
			String navigationPagedSQLSelectedHeader = GetNavigationSqlHeader(_sortedField);

			if (tempRespondentFilter.StartsWith(tempFormat1))
			{
				tempRespondentFilter = tempRespondentFilter.Replace(tempFormat1, navigationPagedSQLSelectedHeader);
			}
			else
			{
				tempRespondentFilter = tempRespondentFilter.Replace(tempFormat2, navigationPagedSQLSelectedHeader);
			}

			tempRespondentFilter = "SELECT * FROM ( " + tempRespondentFilter + ((_sortedField.ToUpper().Replace("ASC", " ").Replace("DESC", " ").Trim() == "A4SRESPONDENTID") ? " LEFT JOIN IS_RespondentSync on IS_RespondentSync.CCRespondentId = resps.ResRespondent" : " ") + ") resp " + quickSearchString + " ) source ";
			// With position 1 the list is (0, 1, 2); ROW_NUMBER starts at 1, so 0 matches nothing
			// and only the current and next rows come back.
			tempRespondentFilter = tempRespondentFilter + " WHERE source.RowNum in ( " + (_currentRowPos - 1).ToString() + ", " + (_currentRowPos).ToString() + "," + (_currentRowPos + 1).ToString() + " )";
			return tempRespondentFilter;
		}

		private static string GetCountSqlHeader()
		{
			// Counts distinct ids, so a respondent joined to several matching rows is counted
			// once.
			return "SELECT COUNT(distinct ResRespondent) as respondentCount";
		}

		/// <summary>
		/// ROW_NUMBER is computed in the outer SELECT over the derived table, so the sort column
		/// has to be a column of that table. Each case therefore selects the sort column first,
		/// with phone, PIN and usually the do-not-call flag; an unknown sort key gets only phone
		/// and PIN.
		/// </summary>
		private string GetNavigationSqlHeader(String _sortedField)
		{
			String selctQuestPart = "";

			// The key is the upper-cased sort text with ASC and DESC replaced by spaces and
			// trimmed; for example "ResSeed desc" becomes "RESSEED".
			switch (_sortedField.ToUpper().Replace("ASC", " ").Replace("DESC", " ").Trim())
			{
				case "BASERSPPIN":
					selctQuestPart = "( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin \r\n,ResPhone,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "RESPHONE":
					selctQuestPart = "ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "RESCODERESULT":
					selctQuestPart = "ResCodeResult,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "RESBLOCKED":
					selctQuestPart = "ResBlocked,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "RESSEED":
					selctQuestPart = "ResSeed,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "CB":
					selctQuestPart = "CASE WHEN [ResCallbackDate] > 0 THEN CASE WHEN YEAR([ResCallbackDate]) > 1950 THEN 1 ELSE 0 END ELSE 0 END  as CB \r\n,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "DNC":
					selctQuestPart = "CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC \r\n,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin";
					break;
				case "RESCOMPLETED":
					selctQuestPart = "ResCompleted,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "RESINTERVCALL":
					selctQuestPart = "IsNull(CASE WHEN (ISNUMERIC(ResIntervCall) = 1) THEN (SELECT [Name] FROM tblObjects_View tblobj   WITH(NOLOCK) WHERE k_id = ResIntervCall) ELSE '' END,'') as ResIntervCall \r\n,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "RESNEXTINTERVCALL":
					selctQuestPart = "IsNull(CASE WHEN (ISNUMERIC(ResNextIntervCall) = 1) THEN (SELECT [Name] FROM tblObjects_View tblobj   WITH(NOLOCK) WHERE k_id = ResNextIntervCall) ELSE '' END,'') as ResNextIntervCall \r\n,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "RESCALLBACKDATE":
					// The callback date is converted into the user's time zone in SQL, keeping the
					// ResCallbackDate name so the ORDER BY still finds it.
					String tempCallbackDate = Torrira.Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ResCallbackDate", "ResCallbackDate", true, userTimeZone);
					selctQuestPart = tempCallbackDate + " \r\n" + ",ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "LOCATION":
					selctQuestPart = "Location,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "RESACTIVE":
					selctQuestPart = "ResActive,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "ISRESPONDENTONLINE":
					selctQuestPart = "CASE WHEN (SELECT COUNT(*) FROM [IntWeb_ActiveSessions] iwas   WITH(NOLOCK) WHERE iwas.CurrentRecord = [ResRespondent] AND iwas.ProjectId = " + projectId.ToString() + ") > 0 then 1 else 0 end as IsRespondentOnline \r\n,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin,CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as DNC";
					break;
				case "A4SRESPONDENTID":
					selctQuestPart = "ISNULL(sync.A4SRESPONDENTID,0) AS A4SRESPONDENTID,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin";
					break;
			}
			string sqlString = "";
			if (!String.IsNullOrEmpty(selctQuestPart))
			{
				// The raw sort text, direction included, goes into ORDER BY; the derived table's
				// SELECT is left open for selected questions and the generator's FROM and WHERE.
				sqlString = String.Format("SELECT ROW_NUMBER() OVER( ORDER BY {0} ) as RowNum, * FROM \r\n ( SELECT \r\n distinct ResRespondent, \r\n {1} \r\n", _sortedField, selctQuestPart);
			}
			else
			{
				sqlString = String.Format("SELECT ROW_NUMBER() OVER( ORDER BY {0} ) as RowNum, * FROM \r\n ( SELECT \r\n distinct ResRespondent,ResPhone,( select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent] ) as BaseRspPin                                                                                    \r\n", _sortedField);
			}
			// Selected-question columns come after the fixed ones, separated by a comma;
			// GetSelectedQuestion returns an empty string when no questions are selected.
			string selectedQuestionExpr = GetSelectedQuestion();
			if (selectedQuestionExpr.Length > 0)
			{
				sqlString = sqlString + ",\r\n " + selectedQuestionExpr;
			}

			return sqlString;
		}

		/// <summary>
		/// Adds ResRespondent as a tie-breaker so rows with equal sort values get a stable RowNum
		/// order; for example "ResPhone DESC" becomes "ResPhone DESC, ResRespondent" and an empty
		/// sort becomes "ResRespondent". If the text already mentions ResRespondent anywhere, it is
		/// left alone.
		/// </summary>
		private string GetPagedSqlHeaderSortedField(string sortedField)
		{
			string sField = sortedField;
			if (String.IsNullOrWhiteSpace(sortedField))
			{
				sField = "ResRespondent";
			}
			else
			{
				if (sortedField.IndexOf("ResRespondent", StringComparison.OrdinalIgnoreCase) == -1)
				{
					sField = sortedField + ", ResRespondent";
				}
			}
			return sField;
		}

		/// <summary>
		/// Selects the real A4S id unless the filter is null or excludes linked respondents; then
		/// the constant 0 keeps the column in the result.
		/// </summary>
		private string GetA4SIdField()
		{
			if (this.filterDefinition != null && this.filterDefinition.LinkedToA4S != RespondentFilterParameters.LinkedToA4SEnum.Exclude)
			{
				return "A4SRespondentId";
			}
			else
			{
				return "0 as A4SRespondentId";
			}
		}

		/// <summary>
		/// Prefixes the question columns with a comma so they can follow the fixed header columns
		/// directly; with no questions selected it adds nothing.
		/// </summary>
		private string GetPagedSqlSelectedQuestions(bool isWebAPI)
		{
			string selectedQuestionExpr = GetSelectedQuestion(isWebAPI);
			if (selectedQuestionExpr.Length > 0)
				return ", \r\n " + selectedQuestionExpr;
			else
				return string.Empty;
		}

		/// <summary>
		/// Header for the full respondent list: a numbered outer SELECT over an open derived table
		/// with status flags, PIN, do-not-call, online state, A4S id and selected questions. With
		/// CAPI off the interviewer columns become empty strings, while the callback date is
		/// converted to the user's time zone in both cases.
		/// </summary>
		private string GetPagedSqlHeader(String sortedField,bool isWebAPI=false)
		{
			string callBackDate = Torrira.Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ResCallbackDate", "ResCallbackDate", true, this.userTimeZone);
			string nextIntervCall = IsCapiEnabled ? @"IsNull(CASE WHEN (ISNUMERIC(ResIntervCall) = 1) THEN (SELECT [Name] FROM tblObjects_View tblobj   WITH(NOLOCK) WHERE k_id = ResIntervCall) ELSE '' END,'') as [ResIntervCall],
                     IsNull(CASE WHEN (ISNUMERIC(ResNextIntervCall) = 1) THEN (SELECT [Name] FROM tblObjects_View tblobj   WITH(NOLOCK) WHERE k_id = ResNextIntervCall) ELSE '' END,'') as [ResNextIntervCall], " + callBackDate + " " : "'' as [ResIntervCall], '' as [ResNextIntervCall], " + callBackDate;
			return string.Format(@"SELECT ROW_NUMBER() OVER( ORDER BY {0} ) as [RowNum], * FROM
                (SELECT distinct [ResRespondent],
                (select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent]) as [BaseRspPin],
                [ResPhone], [ResCodeResult], [ResBlocked], [ResSeed], 
                CASE WHEN [ResCallbackDate] > 0 THEN CASE WHEN YEAR([ResCallbackDate]) > 1950 THEN 1 ELSE 0 END ELSE 0 END  as [CB], 
                CASE WHEN (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as [DNC],
                [ResCompleted],
                {1},
                [Location], [ResActive], 
                CASE WHEN (SELECT COUNT(*) FROM [IntWeb_ActiveSessions] iwas WITH(NOLOCK) WHERE iwas.CurrentRecord = [ResRespondent] AND iwas.ProjectId = {2}) > 0 then 1 else 0 end as [IsRespondentOnline],
                {3},[IsAnonymized]{4}",
				  GetPagedSqlHeaderSortedField(sortedField), nextIntervCall, projectId, GetA4SIdField(), GetPagedSqlSelectedQuestions(isWebAPI));
		}

		/// <summary>
		/// Data-table variant: columns get short lower-case aliases, and RowNum is computed inside
		/// an extra "SELECT * FROM (" that the caller closes with ") source" before paging on
		/// RowNum.
		/// </summary>
		private String GetPagedSqlHeaderForDataTable(String sortedField, bool isWebAPI = false) {
			string callBackDate = Torrira.Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ResCallbackDate", "ResCallbackDate", true, this.userTimeZone);
			string nextIntervCall = IsCapiEnabled ? @"IsNull(CASE WHEN (ISNUMERIC(ResNextIntervCall) = 1) THEN (SELECT [Name] FROM tblObjects_View tblobj WITH(NOLOCK) WHERE k_id = ResNextIntervCall) ELSE '' END,'') as [NextIntervCall], " + callBackDate + " " : "'' as [NextIntervCall], " + callBackDate;
			return string.Format(@"SELECT * FROM
                    (SELECT  ROW_NUMBER() OVER( ORDER BY {0} ) as [RowNum], [ResRespondent] as id,
                        (select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent]) as [pin],
                        [ResPhone] as phone, [ResCodeResult] as coderesult, [ResBlocked] as blocked, [ResSeed], 
                        CASE WHEN [ResCallbackDate] > 0 THEN CASE WHEN YEAR([ResCallbackDate]) > 1950 THEN 1 ELSE 0 END ELSE 0 END  as [callback], 
                        CASE WHEN ResPhone = '' or (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as [donotcall],
                        [ResCompleted] as completed,
                        IsNull(CASE WHEN(ISNUMERIC(ResIntervCall) = 1) THEN(SELECT[Name] FROM tblObjects_View tblobj   WITH(NOLOCK) WHERE k_id = ResIntervCall) ELSE ResIntervCall END, '') as [IntervCall],
                        CASE WHEN (SELECT COUNT(*) FROM [IntWeb_ActiveSessions] iwas WITH(NOLOCK) WHERE iwas.CurrentRecord = [ResRespondent] AND iwas.ProjectId = {1}) > 0 then 1 else 0 end as [online],
                        {2},
                        [Location], [ResActive] as active,                                     
                        {3},[IsAnonymized]{4}",
				  GetPagedSqlHeaderSortedField(sortedField), projectId, nextIntervCall, GetA4SIdField(), GetPagedSqlSelectedQuestions(isWebAPI));
		}

		/// <summary>
		/// Count variant of the data-table header: same aliases but no ROW_NUMBER, and online is
		/// the constant 0, so counting does not query the active-sessions table for each row.
		/// </summary>
		private String GetPagedSqlHeaderForDataTableCount(bool isWebAPI = false) {
			string callBackDate = Torrira.Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ResCallbackDate", "ResCallbackDate", true, this.userTimeZone);
			string nextIntervCall = IsCapiEnabled ? @"IsNull(CASE WHEN (ISNUMERIC(ResNextIntervCall) = 1) THEN (SELECT [Name] FROM tblObjects_View tblobj   WITH(NOLOCK) WHERE k_id = ResNextIntervCall) ELSE '' END,'') as [NextIntervCall], " + callBackDate : "'' as [NextIntervCall], " + callBackDate;
			return @"SELECT [ResRespondent] as id,
                        (select rsppin from respondentpin  WITH(NOLOCK) where rsprespondent=[ResRespondent]) as [pin],
                        [ResPhone] as phone, [ResCodeResult] as coderesult, [ResBlocked] as blocked, [ResSeed], 
                        CASE WHEN [ResCallbackDate] > 0 THEN CASE WHEN YEAR([ResCallbackDate]) > 1950 THEN 1 ELSE 0 END ELSE 0 END  as [callback], 
                        CASE WHEN ResPhone = '' or (SELECT phone FROM DoNotCallList  WITH(NOLOCK) where Phone = Resphone) is null then 0 else 1 end as [donotcall],
                        [ResCompleted] as completed,
                        IsNull(CASE WHEN(ISNUMERIC(ResIntervCall) = 1) THEN(SELECT[Name] FROM tblObjects_View tblobj   WITH(NOLOCK) WHERE k_id = ResIntervCall) ELSE ResIntervCall END, '') as [IntervCall],
                        0 as [online],
                        " + nextIntervCall + @",
                        [Location], [ResActive] as active,                                     
                        " + GetA4SIdField() + ",[IsAnonymized]" + GetPagedSqlSelectedQuestions(isWebAPI);
		}


		/// <summary>
		/// Turns a zero-based offset and page size into a RowNum range; for example 20 and 10 give
		/// " WHERE source.RowNum between 21 AND 30". A size of 0 or less adds no condition.
		/// </summary>
		private static string GetPagedSqlWhere(int _currentRowCount, int _dataPortionSize, string sourceName)
		{
			if (_dataPortionSize > 0)
			{
				int upperBound = _currentRowCount + _dataPortionSize;
				return " WHERE " + sourceName + ".RowNum between " + (_currentRowCount + 1).ToString() + " AND " + upperBound.ToString();
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Emits two columns per selected question: the answer text, from the Response table with
		/// matrix 1 and type 0, and recording file info. Multi-answer questions concatenate each
		/// mention from 1 to MaxAnswers.
		/// </summary>
		private String GetSelectedQuestion(bool isWebAPI = false)
		{
			StringBuilder sBuilder = new StringBuilder();

			// --- This query is written to ensure the ability to handle a non-dictinct set of regular text question aliases only ---
			if (selectedQuestions != null && selectedQuestions.Count > 0)
			{
				for (int i = 0; i < selectedQuestions.Count; i++)
				{
					var question = (DBQuestion)selectedQuestions[i];

					sBuilder.Append("\r\n");
					sBuilder.Append("(");
					sBuilder.Append("\r\n");
					if (question.MaxAnswers > 0)
					{
						for (int loopCnt = 1; loopCnt <= question.MaxAnswers; loopCnt++)
						{
							// Each mention becomes ISNULL(...,'') + ' ', so a missing mention adds
							// an empty string instead of turning the whole sum NULL.
							sBuilder.AppendLine("     ISNULL(( SELECT RpsContent FROM Response where RpsRespondent = ResRespondent AND RpsQuestion='" + question.Alias + "' AND RpsMatrix = 1 AND RpsMention = " + loopCnt.ToString() + " AND RpsType=0 ),'') + ' '   +");
						}
						// Drops the "+" and line break ending the last mention; with MaxAnswers 2
						// the column is mention1 + ' ' + mention2 + ' '.
						sBuilder.Length = sBuilder.Length - 3;
					}
					else
					{
						sBuilder.AppendLine("     ISNULL(( SELECT RpsContent FROM Response where RpsRespondent = ResRespondent AND RpsQuestion='" + question.Alias + "' AND RpsMatrix = 1 AND RpsMention = 1 AND RpsType=0 ),'')");
					}
					sBuilder.Append("\r\n");

					if (isWebAPI)
					{
						// Web API callers get an "_Q" suffix so the question column cannot collide
						// with a fixed column of the same name.
						sBuilder.Append(") as ["+question.Alias+"_Q] ,");
					}
					else
					{
						sBuilder.Append(") as [" + question.Alias + "] ,");
					}
					
					sBuilder.Append("\r\n");

					//if recording button is to shown then add recording directory 
					if (selectedQuestionHasRecording.ContainsKey(question.Alias) && selectedQuestionHasRecording[question.Alias])
					{
						// Takes the latest Recording row with RecordResult 0 for this question and
						// respondent and formats its id and file name as text in the form
						// {Id:n,Name:"file"}.
						sBuilder.Append(" (select top 1 '{Id:' + cast(RecordId as varchar) + ',Name:\"' + RealFileName + '\"}' " +
										"from [Recording] where RecordResult=0 AND rpsquestion='" + question.Alias + "' and respondent = ResRespondent order by RecordDate desc) as [" + question.Alias + "_RECORDINGFILEINFO]  ,");
					}
					else
					{
						// A non-recordable question still gets the column, empty, so every
						// question yields the same pair of columns.
						sBuilder.Append(" '' as [" + question.Alias + "_RECORDINGFILEINFO] ,");
					}
					sBuilder.Append("\r\n");
				}
				// Removes the comma and line break after the final column so the generator's FROM
				// clause can follow.
				sBuilder.Length = sBuilder.Length - 3;
			}
			return sBuilder.ToString();
		}

		/// <summary>
		/// Reads ResCompleted for one id through a parameter; a null id is sent as an empty string.
		/// If no row matches, ExecuteScalar returns null and the cast to bool throws.
		/// </summary>
		public bool IsRespondentCaseCompleted(string _resRespondent)
		{
			VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
			using (SqlConnection conn = new SqlConnection(dbClient.ConnectionString))
			using (SqlCommand respondentCmd = new SqlCommand("select rescompleted from respondent where resrespondent=@resRespondent", conn))
			{
				respondentCmd.Parameters.AddWithValue("@resRespondent", (object)_resRespondent ?? string.Empty);
				respondentCmd.CommandTimeout = dbClient.CommandTimeout;
				conn.Open();
				return (bool)respondentCmd.ExecuteScalar();
			}
		}

		/// <summary>
		/// Returns a sql statement that selects all Respondent ids for the interview, filtered and without paging.
		/// </summary>
		public string GetSelectRespondentWithNoPagingSQL(RespondentFilterGeneratorOptions options, String _sortedField)
		{
			// Takes the paged header without wrapping or paging, so the derived table is still
			// open.
			string sqlString = GetExtractionQuery(options, 0, 0, _sortedField, false, false);

			// Closes the open derived table and names it browseRespSelect so callers can select
			// from it or join to it.
			return string.Format("{0}) browseRespSelect", sqlString);
		}

		public DataSet GetNotesQuestionLabel(string _caseId)
		{
			VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(projectId);
			// The case id is passed as a Char parameter to sp_GetNotesQuestionLabel, whose result
			// sets come back as a DataSet.
			VxDbParameter[] dbparams = {	new VxDbParameter(VxDbType.Char, "@caseId", _caseId)};
			return dbClient.ExecuteStoredProc("sp_GetNotesQuestionLabel", dbparams);
		}

		//Custom Replace function to replace first occurence of _search 
		private string ReplaceFirst(string _text, string _search, string replace)
		{
			// Replaces only the first match and returns the text unchanged when there is none; for
			// example ReplaceFirst("WHERE a WHERE b", "WHERE", "AND") gives "AND a WHERE b".
			int pos = _text.IndexOf(_search);
			if (pos < 0)
			{
				return _text;
			}
			return _text.Substring(0, pos) + replace + _text.Substring(pos + _search.Length);
		}
	}
}
