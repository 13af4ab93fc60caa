/*
 * Reads and writes one campaign row per project in the campaign store over OleDb, keyed by a name
 * built from the project id. Create inserts that row with fixed settings and then its companion
 * tblCampaigns2 row, Update rewrites only its SELECT statement, and GetCurrentAliases reads the
 * statement back and recovers the alias list from its quoted literals. GetFullSQLStatement is the
 * one place the statement is built, so the alias format it writes is the format GetCurrentAliases
 * parses. Every database method opens its own connection and closes it in finally.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using Torrira.Service;
using Torrira.Common.DataAccessLayer;
using DirectoryServer;

namespace Torrira.Business.EmailCampaign
{
	/// <summary>
	/// Summary description for ArialCampaignDatabaseBridge.
	/// </summary>
	[Serializable]
	public class ArialCampaignDatabaseBridge
	{
		/// <summary>
		/// Prefix of the per-project campaign name; with the project id appended it is the lookup
		/// key in tblCampaigns.
		/// </summary>
		private const string CAMPAIGN_NAME = "TorriraCampaign_Project_";

		private int projectId;
		/// <summary>
		/// Store connection string; when it is empty, GetConnection returns null instead of a
		/// connection.
		/// </summary>
		private string connectionString = "";

		public ArialCampaignDatabaseBridge(string _connectionString, int _projectId)
		{
			this.connectionString = _connectionString;
			this.projectId = _projectId;
		}

		/// <summary>
		/// Name the campaign row is stored and found under, e.g. project 42 gives
		/// "TorriraCampaign_Project_42".
		/// </summary>
		public string CampaignName
		{
			get {
				return CAMPAIGN_NAME + projectId.ToString();
			}
		}

        /// <summary>
        /// Returns a new, unopened connection on each call; the caller opens and closes it.
        /// </summary>
        public OleDbConnection GetConnection()
        {
			if (String.IsNullOrEmpty(connectionString)) {
                return null;
            } else {
                return  new OleDbConnection(connectionString);
            }
        }

		public void Create( int _pdsId, string [] _aliases )
		{
			// Build SQL Insert Command
			string insertCmd = "INSERT INTO tblCampaigns (" +
				"CampaignName, "+
				"CharacterSet, "+
				"AttachmentType, "+
				"EmailField, "+
				"SetField, "+
				"SetFieldOperator, "+
				"SMTPServerType, "+
				"EnableSchedule, "+
				"RepeatInterval, "+
				"FullSQLStatement, "+
				"DisableEmailFilter, "+
				"SetFieldUniqueID1, "+
				"UID, "+
				"EnableUnsubscribeEmail, "+
				"UnsubscribeEmailUpdateField, "+
				"EnableBouncedEmail, " +
				"BouncedEmailUpdateField, " +
				"BadEmailFormatUpdateField, "+
				"EnableSubscribeEmail, "+
				"EmailFieldPreviewColumn2, "+
				"LockedByUID, "+
				"OpenedEmailUpdateField, "+
				"EnableOpenedEmail, "+
				"SetFieldOperator2, " +
				"SetFieldOperator3, " +
				"ResponseUpdateTable, " +
				"ResponseUniqueField, " +
				"SoftBouncedEmailUpdateField, " +
				"UnsubscribeConfirmationYESURL, " +
				"DatasourceFeatureSetSelector, " +
				"MessageFeatureSetSelector, " +
				"SendingFeatureSetSelector, " +
				"ClickThruFeatureSetSelector, " +
				"MiscFeatureSetSelector, " +
				"UseAlternateWriteBackTable, " +
				"UnsubscribeMethod, " +
				"UseWYSWYG, " +
				"PDSID, " +
				"EnableClickThruTab	) VALUES " +
				"(@CampaignName, "+
				"@CharacterSet, "+
				"@AttachmentType, "+
				"@EmailField, "+
				"@SetField, "+
				"@SetFieldOperator, "+
				"@SMTPServerType, "+
				"@EnableSchedule, "+
				"@RepeatInterval, "+
				"@FullSQLStatement, "+
				"@DisableEmailFilter, "+
				"@SetFieldUniqueID1, "+
				"@UID, "+
				"@EnableUnsubscribeEmail, "+
				"@UnsubscribeEmailUpdateField, "+
				"@EnableBouncedEmail, "+
				"@BouncedEmailUpdateField, "+
				"@BadEmailFormatUpdateField, "+
				"@EnableSubscribeEmail, "+
				"@EmailFieldPreviewColumn2, "+
				"@LockedByUID, "+
				"@OpenedEmailUpdateField, "+
				"@EnableOpenedEmail, "+
				"@SetFieldOperator2,"+
				"@SetFieldOperator3,"+
				"@ResponseUpdateTable,"+
				"@ResponseUniqueField,"+
				"@SoftBouncedEmailUpdateField,"+
				"@UnsubscribeConfirmationYESURL,"+
				"@DatasourceFeatureSetSelector," +
				"@MessageFeatureSetSelector," +
				"@SendingFeatureSetSelector," +
				"@ClickThruFeatureSetSelector," +
				"@MiscFeatureSetSelector," +
				"@UseAlternateWriteBackTable," +
				"@UnsubscribeMethod," +
				"@UseWYSWYG," +
				"@PDSID," +
				"@EnableClickThruTab)";

			// parameters
			OleDbParameter [] insertParameters = new OleDbParameter[] {				
																		  new System.Data.OleDb.OleDbParameter("@CampaignName", CampaignName),
																		  new System.Data.OleDb.OleDbParameter("@CharacterSet", "ISO-8859-1"),
																		  new System.Data.OleDb.OleDbParameter("@AttachmentType", "No Attachment"),
																		  new System.Data.OleDb.OleDbParameter("@EmailField", "EmailAddress"),
																		  new System.Data.OleDb.OleDbParameter("@SetField", "DateSent"),
																		  new System.Data.OleDb.OleDbParameter("@SetFieldOperator", "Increment 1"),
																		  new System.Data.OleDb.OleDbParameter("@SMTPServerType", "SMTP Server"),
																		  new System.Data.OleDb.OleDbParameter("@EnableSchedule", true),
																		  new System.Data.OleDb.OleDbParameter("@RepeatInterval", "Day(s)"),
																		  new System.Data.OleDb.OleDbParameter("@FullSQLStatement", this.GetFullSQLStatement( _aliases )),
																		  new System.Data.OleDb.OleDbParameter("@DisableEmailFilter", true),
																		  new System.Data.OleDb.OleDbParameter("@SetFieldUniqueID1", "TorriraId"),
																		  new System.Data.OleDb.OleDbParameter("@UID", "7"),
																		  new System.Data.OleDb.OleDbParameter("@EnableUnsubscribeEmail", true),
																		  new System.Data.OleDb.OleDbParameter("@UnsubscribeEmailUpdateField", "Unsubscribe"),
																		  new System.Data.OleDb.OleDbParameter("@EnableBouncedEmail", true),
																		  new System.Data.OleDb.OleDbParameter("@BouncedEmailUpdateField", "BounceBackHard"),
																		  new System.Data.OleDb.OleDbParameter("@BadEmailFormatUpdateField", "BounceBackHard"),
																		  new System.Data.OleDb.OleDbParameter("@EnableSubscribeEmail", true),
																		  new System.Data.OleDb.OleDbParameter("@EmailFieldPreviewColumn2", "DateSent"),
																		  new System.Data.OleDb.OleDbParameter("@LockedByUID", "7"),
																		  new System.Data.OleDb.OleDbParameter("@OpenedEmailUpdateField", "Opened"),
																		  new System.Data.OleDb.OleDbParameter("@EnableOpenedEmail", -1),
																		  new System.Data.OleDb.OleDbParameter("@SetFieldOperator2", "Increment 1"),
																		  new System.Data.OleDb.OleDbParameter("@SetFieldOperator3", "Increment 1"),
																		  new System.Data.OleDb.OleDbParameter("@ResponseUpdateTable", "dbo.EmailCampaignData_"+this.projectId.ToString() ),
																		  new System.Data.OleDb.OleDbParameter("@ResponseUniqueField", "TorriraId"),
																		  new System.Data.OleDb.OleDbParameter("@SoftBouncedEmailUpdateField", "BounceBackSoft"),
																		  new System.Data.OleDb.OleDbParameter("@UnsubscribeConfirmationYESURL", "Unsubscribesuccess.html"),
																		  new System.Data.OleDb.OleDbParameter("@DatasourceFeatureSetSelector", "Advanced"),
																		  new System.Data.OleDb.OleDbParameter("@MessageFeatureSetSelector", "Advanced"),
																		  new System.Data.OleDb.OleDbParameter("@SendingFeatureSetSelector", "Advanced"),
																		  new System.Data.OleDb.OleDbParameter("@ClickThruFeatureSetSelector", "Basic"),
																		  new System.Data.OleDb.OleDbParameter("@MiscFeatureSetSelector", "Basic"),
																		  new System.Data.OleDb.OleDbParameter("@UseAlternateWriteBackTable", -1),
																		  new System.Data.OleDb.OleDbParameter("@UnsubscribeMethod", "Email-Based"),
																		  new System.Data.OleDb.OleDbParameter("@UseWYSWYG", -1),
																		  new System.Data.OleDb.OleDbParameter("@PDSID", _pdsId),
																		  new System.Data.OleDb.OleDbParameter("@EnableClickThruTab", -1)
																	  };
			// Create Connection
			OleDbConnection oConn = GetConnection();

			// Create Command
			OleDbCommand oComm = new OleDbCommand(insertCmd, oConn);
			// OleDb binds parameters by position, not by name, so the array order must match the
			// column list one for one; add or move a column in both places together.
			oComm.Parameters.AddRange( insertParameters );

			try
			{
				oConn.Open();

				// Add Campaign Record
				oComm.ExecuteNonQuery();

				// Get Campaign ID
				oComm = new OleDbCommand("SELECT @@IDENTITY", oConn);
				// The identity produced by the insert just run on this connection becomes the
				// CampaignID of the tblCampaigns2 row.
				int campaignId = (int)oComm.ExecuteScalar();

				// Add tblCampaigns2 BaseRecord
				oComm = new OleDbCommand( "INSERT INTO tblCampaigns2 (CampaignID, UnsubscribeMailServerType, BouncedMailServerType) VALUES ("+campaignId+", 'POP3', 'POP3')", oConn);
				oComm.ExecuteNonQuery();
				
			}
			catch (Exception ex)
			{	throw ex;	}
			finally
			{	if (oConn.State != ConnectionState.Closed) oConn.Close();	}
		}

		/// <summary>
		/// Builds the campaign's SELECT: fixed columns from the project's EmailCampaignData table,
		/// plus one RpsContent column per alias. Each alias column comes from its own LEFT JOIN on
		/// the project's Response table, matched by respondent and by the alias as the question.
		/// Each alias therefore appears twice as a quoted literal, once as the column name and once
		/// in the join condition, which GetCurrentAliases relies on. E.g. alias Q1 adds ",
		/// [Q1].RpsContent 'Q1'" to the columns and "LEFT JOIN ... [Q1] ON [Q1].RpsRespondent =
		/// emails.TorriraId AND [Q1].RpsQuestion = 'Q1'" after FROM.
		/// </summary>
		private string GetFullSQLStatement( string[] _aliases )
		{
			string result = "SELECT "+
				"[TorriraId], " +
				"[EmailAddress], " +
				"[TorriraProjectId], " +
				"[DateSent], " +
				"[Opened], " +
				"[TorriraClickThru_1], " +
				"[TorriraClickThru_2], " +
				"[TorriraClickThru_3], " +
				"[TorriraClickThru_4], " +
				"[TorriraClickThru_5], " +
				"[TorriraClickThru_6], " +
				"[TorriraClickThru_7], " +
				"[TorriraClickThru_8], " +
				"[TorriraClickThru_9], " +
				"[TorriraClickThru_10], "+
				"[BounceBackSoft], " +
				"[BounceBackHard], " +
				"[Unsubscribe]";
			// The separator after [Unsubscribe] is added only when at least one alias column
			// follows.
			if( _aliases.Length > 0 )
			{
				result += ", ";
			}

			// With no aliases, the column list ends with "[Unsubscribe]" and is followed
			// directly by FROM.
			for( int index = 0; index < _aliases.Length;index++ )
			{
				result += QuoteIdentifier( _aliases[ index ] )+".RpsContent " + QuoteLiteral( _aliases[ index ] );
				// Commas go between alias columns only, never after the last one.
				if( index < _aliases.Length-1 )
				{
					result += ",";
				}
			}

			// The data table is named by project id in the TorriraSystem database and aliased as
			// emails for the joins below.
			result += " FROM [TorriraSystem].[dbo].[EmailCampaignData_"+projectId.ToString() + "]" + " emails ";

			foreach( string tableAlias in _aliases )
			{
				string quotedAlias = QuoteIdentifier( tableAlias );
				// Joins are appended one after another; the same alias names the joined table,
				// quoted as an identifier, and the question it matches, quoted as a literal.
				result += "LEFT JOIN [Torrira_Project_" + projectId +"].[dbo].[Response]" +" " + quotedAlias + " ON " + 
					quotedAlias + ".RpsRespondent = emails.TorriraId AND "+ quotedAlias +".RpsQuestion = " + QuoteLiteral( tableAlias );
			}

			return result;
		}

		/// <summary>
		/// Wraps a name in square brackets and doubles any closing bracket inside it, e.g. a]b
		/// becomes [a]]b].
		/// </summary>
		private static string QuoteIdentifier( string _name )
		{
			return "[" + _name.Replace( "]", "]]" ) + "]";
		}

		/// <summary>
		/// Wraps a value in single quotes and doubles any quote inside it, e.g. O'Neil becomes
		/// 'O''Neil'.
		/// </summary>
		private static string QuoteLiteral( string _value )
		{
			return "'" + _value.Replace( "'", "''" ) + "'";
		}

		/// <summary>
		/// Reads the stored statement for this project's campaign and recovers its aliases from the
		/// quoted literals in it.
		/// </summary>
		public string[] GetCurrentAliases( )
		{
			// Create Connection
			OleDbConnection oConn = GetConnection();

			// Create Command
			OleDbCommand oComm = new OleDbCommand( "SELECT FullSQLStatement FROM tblCampaigns WHERE CampaignName = @CampaignName", oConn );
			oComm.Parameters.AddWithValue( "@CampaignName", CampaignName );

			try
			{
				oConn.Open();
				string fullSql = (string)oComm.ExecuteScalar();

				
				// Match all table aliases
				MatchCollection matches = Regex.Matches( fullSql, @"['].*?[']" );
				// Stays null when the statement holds no quoted literal, as for a campaign saved
				// with no aliases; EmailCampaignThread.CampaignExist marks the campaign as
				// existing only when this is not null.
				string [] aliases = null;

				// To fetch them out
				if( matches.Count > 0 )
				{
					// Each alias yields two literals, and the column-list ones come first, so the
					// first half of the matches are the aliases in order; e.g. aliases Q1 and Q2
					// give the matches 'Q1', 'Q2', 'Q1', 'Q2' and a two-item array.
					aliases = new string[ matches.Count/2 ];
					for( int index = 0; index < aliases.Length; index++ )
					{
						aliases[ index ] = matches[ index ].Value.Replace( "'", "" );
					}
				}

				return aliases;
			}
			finally
			{	if (oConn.State != ConnectionState.Closed) oConn.Close();	}
		}


		/// <summary>
		/// Rewrites only the stored SELECT of this project's campaign row; every other setting
		/// written by Create stays as it was. No row changes when no campaign has this name.
		/// </summary>
		public void Update( string [] _aliases )
		{
			// Create Connection
			OleDbConnection oConn = GetConnection();

			try
			{
				OleDbCommand oComm = new OleDbCommand( "UPDATE tblCampaigns SET FullSQLStatement = @FullSQLStatement WHERE CampaignName = @Name", oConn );
				oComm.Parameters.AddWithValue( "@FullSQLStatement", this.GetFullSQLStatement( _aliases ) );
				oComm.Parameters.AddWithValue( "@Name", CampaignName );

				oConn.Open();
				oComm.ExecuteNonQuery();
			}
			catch (Exception ex)
			{	throw ex;	}
			finally
			{	if (oConn.State != ConnectionState.Closed) oConn.Close();	}
		}

		public bool Exist()
		{
			OleDbConnection conn = new OleDbConnection( this.connectionString );
               
			try
			{
				// Create Command
				OleDbCommand comm = new OleDbCommand( "SELECT COUNT(CampaignID) FROM tblCampaigns WHERE CampaignName = @CampaignName", conn );
				comm.Parameters.AddWithValue( "@CampaignName", CampaignName );

				conn.Open();

				// COUNT returns a single row even when nothing matches, so the result is 0 rather
				// than missing, and any match counts as existing.
				return (int)comm.ExecuteScalar( ) > 0 ? true : false;
			}
			finally
			{	if (conn.State != ConnectionState.Closed) conn.Close();	}
		}

		/// <summary>
		/// Returns the id of the data source row described as "TorriraSysDb", and creates that row
		/// first if it is missing.
		/// </summary>
		public int GetPDSID()
		{
			OleDbConnection conn = new OleDbConnection( connectionString );

			try
			{
				// Create Command
				OleDbCommand comm = new OleDbCommand( "SELECT PDSID FROM tblPDS WHERE PDSDescription = @PDSDescription", conn );
				comm.Parameters.AddWithValue( "@PDSDescription", "TorriraSysDb" );

				conn.Open();

				object o = comm.ExecuteScalar( );

				int pdsId = 0;

				// No row (null) or a NULL id both mean the data source is not registered yet. It
				// is then inserted with a source string built from the primary SQL Server's host,
				// system database and login, and its new id is read back with @@IDENTITY on the
				// same connection.
				if( o == null || o == DBNull.Value )
				{
					VxSQLServer primaryServer = (VxSQLServer)DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue).GetPrimarySqlServer();
					string systemDatabaseSource =  "Driver={SQL Native Client};" + string.Format("Server={0};Database={1};Uid={2};Pwd={3};", primaryServer.HostName, primaryServer.SystemDatabase, primaryServer.UserName, primaryServer.Password) ;

					OleDbCommand comm2 = new OleDbCommand( "INSERT INTO tblPDS (DatabaseSource, DatabaseType, PDSDescription) VALUES (@DatabaseSource, @DatabaseType, @PDSDescription)", conn );
					comm2.Parameters.AddWithValue( "@DatabaseSource", systemDatabaseSource );
					comm2.Parameters.AddWithValue( "@DatabaseType", "Microsoft SQL Server" );
					comm2.Parameters.AddWithValue( "@PDSDescription", "TorriraSysDb" );

					comm2.ExecuteNonQuery();

					OleDbCommand comm3 = new OleDbCommand( "SELECT @@IDENTITY", conn );
					pdsId =(int) comm3.ExecuteScalar();
				}
				else
				{
					pdsId = (int)o;
				}			

				return pdsId;
			}
			catch( Exception ex )
			{
				throw ex;			
			}
			finally
			{	if (conn.State != ConnectionState.Closed) conn.Close();	}
		}
	}
}
