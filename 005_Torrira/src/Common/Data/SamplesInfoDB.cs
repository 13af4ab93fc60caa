/*
 * Reads and writes agent sample quotas kept in two SQL tables. QuotasAgent holds one row per
 * stratum and agent with Quota, Done and Sent counts, and CapiAgent holds one row per agent with
 * Status, ModeCreate, ToSend and LastAccess. The record and list readers join both tables on
 * AgentId and map each row into a SamplesInfoObject keyed by Stratum and AgentId. GetDSSamples
 * builds a wide reporting table with one row per active agent and four columns per stratum.
 * SaveDSSamples reads that same column layout back to update or add rows in both tables, and both
 * derive ToSend as total Quota minus total Done, floored at zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Torrira.Common.DataLayer;

using Torrira.Common.Collections;

using Torrira.Service;
using Torrira.Common.DataSecurity;

namespace Torrira.Common.Data
{
	/// <summary>
	///  Fetch the SamplesInfo in the DB.
	/// </summary>
	[Serializable]
	public class SamplesInfoDB
	{

		#region Constructor

		public SamplesInfoDB()
		{
		}

		#endregion

		#region Methods
		/// <summary>
		/// Fills a DataSet through a SqlDataAdapter, so the command must wrap a SqlCommand. Only
		/// the first row is mapped and any further rows are ignored. An empty result gives null,
		/// which GetDSSamples treats as a stratum with no quota.
		/// </summary>
		private static SamplesInfoObject GetSamplesInfoObject(IDbCommand command)
		{
			SqlDataAdapter adapterSamples = new SqlDataAdapter((SqlCommand)command);
			DataSet dsSamples = new DataSet();
			adapterSamples.Fill(dsSamples, "SamplesInfo");

			foreach (DataRow rowSamples in dsSamples.Tables["SamplesInfo"].Rows)
			{
				SamplesInfoObject sampleObject = new SamplesInfoObject();

				DataPrimaryKey pk = new DataPrimaryKey();
				// Unboxing with (int) needs these columns to hold Int32 values; a DBNull in any of
				// them throws InvalidCastException.
				pk.Fields.Add("Stratum", (int)rowSamples["Stratum"]);
				pk.Fields.Add("AgentId", (int)rowSamples["AgentId"]);
				sampleObject.PrimaryKey = pk;

				sampleObject.qaQuota = (int)rowSamples["Quota"];
				sampleObject.qaDone = (int)rowSamples["Done"];
				sampleObject.qaSent = (int)rowSamples["Sent"];

				sampleObject.caStatus = (int)rowSamples["Status"];
				sampleObject.caModeCreate = (string)rowSamples["ModeCreate"];
				sampleObject.caToSend = (int)rowSamples["ToSend"];
				sampleObject.caLastAccess = (DateTime)rowSamples["LastAccess"];

				return sampleObject;
			}

			return null;
		}

		/// <summary>
		/// Streams rows with a data reader and appends one SamplesInfoObject per row, so entries
		/// already in list stay. The reader is closed in finally even when a column read throws.
		/// Unlike TransfertDB.GetListInfos, this method doesn't open or close command.Connection
		/// itself.
		/// </summary>
		private static void GetListInfos(SamplesInfoObjects list, IDbCommand command)
		{
			IDataReader reader = ProviderFactory.Instance.GetReader(command);
			try
			{

				while (reader.Read())
				{
					SamplesInfoObject sampleObject = new SamplesInfoObject();
					DataPrimaryKey pk = new DataPrimaryKey();

					pk.Fields.Add("Stratum", (int)reader.GetInt32(reader.GetOrdinal("Stratum")));
					pk.Fields.Add("AgentId", (int)reader.GetInt32(reader.GetOrdinal("AgentId")));

					sampleObject.PrimaryKey = pk;
					sampleObject.qaQuota = reader.GetInt32(reader.GetOrdinal("Quota"));
					sampleObject.qaDone = reader.GetInt32(reader.GetOrdinal("Done"));
					sampleObject.qaSent = reader.GetInt32(reader.GetOrdinal("Sent"));

					sampleObject.caStatus = reader.GetInt32(reader.GetOrdinal("Status"));
					sampleObject.caModeCreate = reader.GetString(reader.GetOrdinal("ModeCreate"));
					sampleObject.caToSend = reader.GetInt32(reader.GetOrdinal("ToSend"));
					sampleObject.caLastAccess = reader.GetDateTime(reader.GetOrdinal("LastAccess"));

					list.Add(sampleObject);
				}

			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Returns the joined row for one stratum and agent. It returns null when QuotasAgent has
		/// no such pair, or when CapiAgent has no row for the agent, because the inner join drops
		/// it.
		/// </summary>
		public static SamplesInfoObject GetRecord(IDbConnection connection, int stratum, int agentid)
		{
			IProviderFactory factory = ProviderFactory.Instance;
			IDbCommand command = factory.GetSqlCommand(connection,
			 "SELECT "
			 + " Stratum, QA.AgentId, Sent, Done, Quota, Status, ModeCreate, ToSend, LastAccess"
			 + " FROM QuotasAgent AS QA, CapiAgent AS CA"
			 + " WHERE (QA.Stratum = @Stratum AND QA.AgentId = @AgentId AND QA.AgentId = CA.AgentId)");

			command.Parameters.Add(factory.GetParameterValue("Stratum", DbType.Int32, stratum));
			command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));

			return GetSamplesInfoObject(command);
		}

		/// <summary>
		/// Runs the same query as the single-record overload, but appends the matches to list
		/// instead of returning one object.
		/// </summary>
		public static void GetRecord(IDbConnection connection, SamplesInfoObjects list, int stratum, int agentid)
		{
			IProviderFactory factory = ProviderFactory.Instance;
			IDbCommand command = factory.GetSqlCommand(connection,
			 "SELECT "
			 + " Stratum, QA.AgentId, Sent, Done, Quota, Status, ModeCreate, ToSend, LastAccess"
			 + " FROM QuotasAgent AS QA, CapiAgent AS CA"
			 + " WHERE (QA.Stratum = @Stratum AND QA.AgentId = @AgentId AND QA.AgentId = CA.AgentId)");

			command.Parameters.Add(factory.GetParameterValue("Stratum", DbType.Int32, stratum));
			command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));

			GetListInfos(list, command);
		}

		/// <summary>
		/// Appends one object for each stratum that has a QuotasAgent row for the agent; an agent
		/// with no CapiAgent row adds nothing.
		/// </summary>
		public static void GetSamplesPerAgent(IDbConnection connection, SamplesInfoObjects list, int agentid)
		{
			IProviderFactory factory = ProviderFactory.Instance;
			IDbCommand command = factory.GetSqlCommand(connection,
			"SELECT "
			+ " Stratum, QA.AgentId, Sent, Done, Quota, Status, ModeCreate, ToSend, LastAccess"
			+ " FROM QuotasAgent AS QA, CapiAgent AS CA"
			+ " WHERE (QA.AgentId = @AgentId AND QA.AgentId = CA.AgentId)");

			command.Parameters.Add(factory.GetParameterValue("AgentId", DbType.Int32, agentid));
			GetListInfos(list, command);
		}

		/// <summary>
		/// Builds the reporting grid: eight fixed columns, then four columns for each stratum with
		/// QtStratum above zero, in the order the Quota query returns them. Each agent row takes
		/// Mode and Status from CapiAgent and its per-stratum counts from GetRecord. The connection
		/// is opened at the start, so it must be closed on entry, and it stays open for every query
		/// run here.
		/// </summary>
		public static DataSet GetDSSamples(IDbConnection _dbConnection, IVoxDataList _activeProjectAgents)
		{
			_dbConnection.Open();
			// Creation du dataset agentSamples qui contient le reporting.

			DataSet dsAgentSamples = new DataSet();
			// The first eight columns, RowID through Total Done, must stay in this order because
			// SaveDSSamples starts reading stratum groups at index 8.
			DataTable dtAgentSamples = new DataTable("AgentSamples");
			dtAgentSamples.Columns.Clear();
			dtAgentSamples.Columns.Add("RowID", System.Type.GetType("System.Int32"));
			dtAgentSamples.Columns.Add("Agent", System.Type.GetType("System.String"));
			dtAgentSamples.Columns.Add("IdAgent", System.Type.GetType("System.Int32"));
			dtAgentSamples.Columns.Add("Mode", System.Type.GetType("System.String"));
			dtAgentSamples.Columns.Add("Status", System.Type.GetType("System.Int32"));
			dtAgentSamples.Columns.Add("ToSend", System.Type.GetType("System.Int32"));
			dtAgentSamples.Columns.Add("Total Quotas", System.Type.GetType("System.Int32"));
			dtAgentSamples.Columns.Add("Total Done", System.Type.GetType("System.Int32"));

			IDbCommand cmdStrats = _dbConnection.CreateCommand();
			cmdStrats.CommandText = "SELECT QtStratum, QtLabel FROM Quota WHERE QtStratum > 0;";

			SqlDataAdapter adapterStrats = new SqlDataAdapter((SqlCommand)cmdStrats);
			DataSet dsStrats = new DataSet();

			adapterStrats.Fill(dsStrats, "Quota");

			foreach (DataRow rowStrat in dsStrats.Tables["Quota"].Rows)
			{
				int strat = (int)rowStrat["QtStratum"];
				// Column names embed the stratum number; for example, stratum 3 gives
				// "strat(3)<br> Quota". The per-agent loop below rebuilds the same names to
				// address these columns, so both places must change together.
				string stratColName = "strat(" + strat.ToString() + ")<br> StratID";
				string quotaColName = "strat(" + strat.ToString() + ")<br> Quota";
				string doneColName = "strat(" + strat.ToString() + ")<br> Done";
				string sentColName = "strat(" + strat.ToString() + ")<br> Sent";

				dtAgentSamples.Columns.Add(stratColName, System.Type.GetType("System.Int32")).Caption = "";
				// Only the Quota column carries the stratum number and label in its caption, as
				// "Quota|3|label"; the StratID column gets an empty caption.
				dtAgentSamples.Columns.Add(quotaColName, System.Type.GetType("System.Int32")).Caption = "Quota|" + strat.ToString() + "|" + rowStrat["QtLabel"]?.ToString();
				dtAgentSamples.Columns.Add(doneColName, System.Type.GetType("System.Int32")).Caption = "Done";
				dtAgentSamples.Columns.Add(sentColName, System.Type.GetType("System.Int32")).Caption = "Sent";
			}

			int nbrow = 0;

			foreach (DataRow rowAgent in _activeProjectAgents.GetDataTable().Rows)
			{
				// Unboxing to uint requires the agent table's ID column to hold UInt32 values. The
				// value is widened to long for the BigInt parameter and narrowed to int for the
				// grid and for GetRecord.
				uint idAgent = (uint)rowAgent["ID"];
				SqlCommand cmdSamples = new SqlCommand("SELECT AgentId, Status, ModeCreate, ToSend, LastAccess FROM CapiAgent WHERE AgentId = @AgentId", (SqlConnection)_dbConnection);
				cmdSamples.Parameters.Add("@AgentId", SqlDbType.BigInt).Value = (long)idAgent;
				SqlDataAdapter adapterSamples = new SqlDataAdapter(cmdSamples);
				DataSet dsSamples = new DataSet();
				adapterSamples.Fill(dsSamples, "CapiAgent");

				DataRow agentsampleRow = dtAgentSamples.NewRow();
				// An agent with no CapiAgent row still gets a grid row, with Mode "1" and Status
				// and the counts set to zero.
				if (dsSamples.Tables["CapiAgent"].Rows.Count > 0)
				{
					DataRow rowSamples = dsSamples.Tables["CapiAgent"].Rows[0];

					agentsampleRow["RowID"] = nbrow;
					agentsampleRow["Agent"] = (string)rowAgent["Name"];
					agentsampleRow["IdAgent"] = (int)idAgent;
					agentsampleRow["Mode"] = (string)rowSamples["ModeCreate"];
					agentsampleRow["Status"] = (int)rowSamples["Status"];
					agentsampleRow["ToSend"] = (int)rowSamples["ToSend"];
					// ToSend and both totals are overwritten after the stratum loop with the
					// values computed from QuotasAgent.
					agentsampleRow["Total Quotas"] = 0;
					agentsampleRow["Total Done"] = 0;
				}
				else
				{
					agentsampleRow["RowID"] = nbrow;
					agentsampleRow["Agent"] = (string)rowAgent["Name"];
					agentsampleRow["IdAgent"] = (int)idAgent;
					agentsampleRow["Mode"] = "1";
					agentsampleRow["Status"] = 0;
					agentsampleRow["ToSend"] = 0;
					agentsampleRow["Total Quotas"] = 0;
					agentsampleRow["Total Done"] = 0;
				}

				int toSend = 0;
				int done = 0;
				int quontaTotal = 0;
				foreach (object row in dsStrats.Tables["Quota"].Rows)
				{
					int strat = (int)((DataRow)row)["QtStratum"];
					// Runs one query per stratum for each agent. A null result means there is no
					// QuotasAgent row or no CapiAgent row, so that stratum shows zeros and adds
					// nothing to the totals.
					SamplesInfoObject so = GetRecord(_dbConnection, strat, (int)idAgent);

					string stratColName = "strat(" + strat.ToString() + ")<br> StratID";
					string quotaColName = "strat(" + strat.ToString() + ")<br> Quota";
					string doneColName = "strat(" + strat.ToString() + ")<br> Done";
					string sentColName = "strat(" + strat.ToString() + ")<br> Sent";
					if (so == null)
					{
						agentsampleRow[stratColName] = strat;
						agentsampleRow[quotaColName] = 0;
						agentsampleRow[doneColName] = 0;
						agentsampleRow[sentColName] = 0;
					}
					else
					{
						agentsampleRow[stratColName] = strat;
						agentsampleRow[quotaColName] = so.qaQuota;
						agentsampleRow[doneColName] = so.qaDone;
						agentsampleRow[sentColName] = so.qaSent;
						quontaTotal = quontaTotal + so.qaQuota;
						done = done + so.qaDone;
					}
				}

				// For example, quotas of 10 and 5 with 12 and 0 done give 15 - 12 = 3; with 20
				// done, the result of -5 is floored to 0.
				toSend = quontaTotal - done;
				if (toSend < 0)
				{
					toSend = 0;
				}

				agentsampleRow["ToSend"] = toSend;
				agentsampleRow["Total Quotas"] = quontaTotal;
				agentsampleRow["Total Done"] = done;

				nbrow = nbrow + 1;
				dtAgentSamples.Rows.Add(agentsampleRow);

			}

			dsAgentSamples.Tables.Add(dtAgentSamples);

			return dsAgentSamples;
		}

		/// <summary>
		/// Writes an edited grid from GetDSSamples back to the database. Both tables are loaded
		/// whole, each grid row's records are found by primary key and changed or added, and then
		/// each adapter pushes its changes. Only Mode, Status and each stratum's Quota come from
		/// the grid. Done comes from the stored row, or is 0 for a new row, and the grid's
		/// per-stratum Done and Sent columns are not read.
		/// </summary>
		public static void SaveDSSamples(IDbConnection _connection, DataSet _gridInfos)
		{
			// Index of the first stratum column, which follows the eight fixed columns that
			// GetDSSamples adds.
			int firstColonneQuota = 8;

			// Mise à jour de la table CapiAgent
			string strSqlCapiAgent = "SELECT * FROM CapiAgent;";
			SqlDataAdapter adapterCapiAgent = new SqlDataAdapter();
			adapterCapiAgent.SelectCommand = new SqlCommand(strSqlCapiAgent, (SqlConnection)_connection);
			// The command builder derives INSERT and UPDATE commands from the SELECT * query for
			// the Update calls below, which needs the table to have a primary key or unique
			// column.
			SqlCommandBuilder cmdBuilderCapiAgent = new SqlCommandBuilder(adapterCapiAgent);
			DataSet dsCapiAgent = new DataSet();
			adapterCapiAgent.Fill(dsCapiAgent, "CapiAgent");
			DataColumn[] primaryKeyCapiAgent = new DataColumn[1];
			primaryKeyCapiAgent[0] = dsCapiAgent.Tables["CapiAgent"].Columns["AgentId"];
			// Setting the DataTable key is what lets Rows.Contains and Rows.Find look up agents by
			// AgentId.
			dsCapiAgent.Tables["CapiAgent"].PrimaryKey = primaryKeyCapiAgent;

			// Mise à jour de la table QuotasAgent
			string strSqlQuotasAgent = "SELECT * FROM QuotasAgent;";
			SqlDataAdapter adapterQuotasAgent = new SqlDataAdapter();
			adapterQuotasAgent.SelectCommand = new SqlCommand(strSqlQuotasAgent, (SqlConnection)_connection);
			SqlCommandBuilder cmdBuilderQuotasAgent = new SqlCommandBuilder(adapterQuotasAgent);
			DataSet dsQuotasAgent = new DataSet();
			adapterQuotasAgent.Fill(dsQuotasAgent, "QuotasAgent");
			DataColumn[] primaryKeyQuotasAgent = new DataColumn[2];
			primaryKeyQuotasAgent[0] = dsQuotasAgent.Tables["QuotasAgent"].Columns["Stratum"];
			primaryKeyQuotasAgent[1] = dsQuotasAgent.Tables["QuotasAgent"].Columns["AgentId"];
			// Find and Contains take key values in this order, Stratum then AgentId, as
			// primaryKeyVal does below.
			dsQuotasAgent.Tables["QuotasAgent"].PrimaryKey = primaryKeyQuotasAgent;

			int toSend = 0;
			foreach (DataRow rowAgentSample in _gridInfos.Tables["AgentSamples"].Rows)
			{
				int idAgent = (int)rowAgentSample["IdAgent"];
				string agentsampleMode = (string)rowAgentSample["Mode"];
				int agentsampleStatus = (int)rowAgentSample["Status"];
				int totalNbrQuotas = (int)rowAgentSample["Total Quotas"];
				int totalNbrDone = (int)rowAgentSample["Total Done"];

				DataRow rowCapiAgent = null;
				if (dsCapiAgent.Tables["CapiAgent"].Rows.Contains(idAgent))
				{
					rowCapiAgent = dsCapiAgent.Tables["CapiAgent"].Rows.Find(idAgent);
					rowCapiAgent["ModeCreate"] = agentsampleMode;
					rowCapiAgent["Status"] = agentsampleStatus;
				}
				else
				{
					// A new agent gets ToSend 0 and LastAccess set to the local current time;
					// ToSend is recalculated in the stratum loop.
					rowCapiAgent = dsCapiAgent.Tables["CapiAgent"].NewRow();
					rowCapiAgent["AgentId"] = idAgent;
					rowCapiAgent["ModeCreate"] = agentsampleMode;
					rowCapiAgent["Status"] = agentsampleStatus;
					rowCapiAgent["ToSend"] = 0;
					rowCapiAgent["LastAccess"] = DateTime.Now;

					dsCapiAgent.Tables["CapiAgent"].Rows.Add(rowCapiAgent);
				}

				int row = rowAgentSample.ItemArray.Length;
				int total_Nbr_Quota = 0;
				int total_Nbr_Done = 0;

				// Walks the stratum groups four columns at a time: col is StratID and col + 1 is
				// Quota, while Done and Sent at col + 2 and col + 3 are skipped. With two strata
				// the row has 16 items, so col takes the values 8 and 12.
				for (int col = firstColonneQuota; col < row; col = col + 4)
				{
					int strat = (int)rowAgentSample[col];
					int quotaValue = (int)rowAgentSample[col + 1];

					object[] primaryKeyVal = new object[2];
					primaryKeyVal[0] = strat;
					primaryKeyVal[1] = idAgent;

					if (dsQuotasAgent.Tables["QuotasAgent"].Rows.Contains(primaryKeyVal))
					{
						DataRow rowQuotaAgent = dsQuotasAgent.Tables["QuotasAgent"].Rows.Find(primaryKeyVal);
						rowQuotaAgent["Quota"] = quotaValue;

						// The running totals use the stored Done, so ToSend compares the new
						// quotas with the work already recorded.
						total_Nbr_Quota = total_Nbr_Quota + (int)rowQuotaAgent["Quota"];
						total_Nbr_Done = total_Nbr_Done + (int)rowQuotaAgent["Done"];
					}
					else
					{
						DataRow rowQuotaAgent = dsQuotasAgent.Tables["QuotasAgent"].NewRow();
						rowQuotaAgent["Stratum"] = strat;
						rowQuotaAgent["AgentId"] = idAgent;
						rowQuotaAgent["Quota"] = quotaValue;
						rowQuotaAgent["Done"] = 0;
						rowQuotaAgent["Sent"] = 0;

						total_Nbr_Quota = total_Nbr_Quota + (int)rowQuotaAgent["Quota"];
						total_Nbr_Done = total_Nbr_Done + (int)rowQuotaAgent["Done"];
						dsQuotasAgent.Tables["QuotasAgent"].Rows.Add(rowQuotaAgent);
					}

					// ToSend is reassigned after every stratum, so the row ends with the total
					// over all strata. With no stratum columns, an existing agent keeps its stored
					// ToSend.
					toSend = total_Nbr_Quota - total_Nbr_Done;
					if (toSend < 0)
					{
						toSend = 0;
					}

					rowCapiAgent["ToSend"] = toSend;
				}
			}

			// CapiAgent is written before QuotasAgent, and each Update runs on its own without a
			// shared transaction.
			adapterCapiAgent.Update(dsCapiAgent, "CapiAgent");
			adapterQuotasAgent.Update(dsQuotasAgent, "QuotasAgent");
		}

		/// <summary>
		/// Returns every joined row unmapped; because Fill is given no table name, the rows land in
		/// a table named "Table".
		/// </summary>
		public static DataSet GetDSSamples(IDbConnection connection)
		{
			SqlDataAdapter adapter = new SqlDataAdapter((SqlCommand)ProviderFactory.Instance.GetSqlCommand(connection,
			"SELECT "
			+ " Stratum, QA.AgentId, Sent, Done, Quota, Status, ModeCreate, ToSend, LastAccess"
			+ " FROM QuotasAgent AS QA, CapiAgent AS CA"
			+ " WHERE QA.AgentId = CA.AgentId"));

			DataSet ds = new DataSet();
			adapter.Fill(ds);

			return ds;
		}

		/// <summary>
		/// Appends every joined QuotasAgent and CapiAgent row to list through GetListInfos.
		/// </summary>
		public static void GetAll(IDbConnection connection, SamplesInfoObjects list)
		{
			IDbCommand command = ProviderFactory.Instance.GetSqlCommand(connection,
			 "SELECT "
			 + " Stratum, QA.AgentId, Sent, Done, Quota, Status, ModeCreate, ToSend, LastAccess"
			 + " FROM QuotasAgent AS QA, CapiAgent AS CA"
			 + " WHERE QA.AgentId = CA.AgentId");

			GetListInfos(list, command);
		}

		/// <summary>
		/// Runs a statement that returns no rows, opening the connection before it and closing it
		/// after, so the connection is expected to be closed when this is called.
		/// </summary>
		public static void ExecuteQuery(IDbConnection connection, string sqlquery)
		{
			IProviderFactory factory = ProviderFactory.Instance;
			IDbCommand command = factory.GetSqlCommand(connection, sqlquery);

			connection.Open();
			command.ExecuteNonQuery();
			connection.Close();

		}
		#endregion
	}
}
