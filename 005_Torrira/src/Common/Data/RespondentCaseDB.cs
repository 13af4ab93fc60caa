/*
 * Writes a new respondent case as rows in one caller-supplied transaction: one Respondent row, one
 * Response row per stored answer and one Historic row for the last interview. Insert is the entry
 * point. It picks the next id if none is set, inserts the Respondent row, then calls
 * InsertRespondentCaseAnswers and InsertRespondentCaseHistory in that order. All three tables take
 * the id as a ten-digit zero-padded string, so 42 is written as "0000000042", while ResSeed keeps
 * the plain number.
 */
using System;
using System.Collections;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	[Serializable]
	public class RespondentCaseDB
	{
		public RespondentCaseDB()
		{
		}
		/// <summary>
		/// Returns the largest numeric respondent key in the table, or 0 when it is empty; Insert
		/// adds 1 to get the next id.
		/// </summary>
		public static Int32 GetLastRespondentKey(IDbTransaction transaction)
		{
			IProviderFactory provider = ProviderFactory.Instance;
			IDbConnection connection = transaction.Connection;

			// The key column is cast to int because it is stored as a zero-padded string. An empty
			// table yields NULL, which maps to 0, so the first id is 1.
			// The range lock is held until the transaction ends, so concurrent inserts read the max in turn.
			string sqlquery = "Select Max(cast(ResRespondent as int)) From respondent WITH (UPDLOCK, HOLDLOCK)";
			IDbCommand command = provider.GetSqlCommand(connection, sqlquery);
			command.Transaction = transaction;

			object result = provider.ExecuteScalar(command);
			if (result == DBNull.Value)
				return 0;
			else
				return (Int32)result;
		}

		public static void InsertRespondentCaseAnswers(IDbTransaction transaction, RespondentCase respondentcase)
		{
			IProviderFactory provider = ProviderFactory.Instance;
			IDbConnection connection = transaction.Connection;

			// Same padding as Insert, so every Response row carries exactly the string stored in
			// its Respondent row.
			string RespondentString = respondentcase.Id.ToString().PadLeft(10, '0');

			//Create the command
			IDbCommand command = provider.GetSqlCommand(connection,
			  "INSERT INTO Response " +
			  "(RpsRespondent,RpsQuestion,RpsMatrix,RpsMention,"
			+"RpsContent,RpsOpened,RpsType)"
			+" VALUES "
			+ "(@RpsRespondent,@RpsQuestion,@RpsMatrix,@RpsMention,"
			+ "@RpsContent,@RpsOpened,0)"
			);

			//Setup the parameter sources
			command.Parameters.Add(provider.GetParameterSource("RpsRespondent", DbType.AnsiString));
			command.Parameters.Add(provider.GetParameterSource("RpsQuestion", System.Data.DbType.AnsiString));
			command.Parameters.Add(provider.GetParameterSource("RpsMatrix", System.Data.DbType.Int32));
			command.Parameters.Add(provider.GetParameterSource("RpsMention", System.Data.DbType.Int32));
			command.Parameters.Add(provider.GetParameterSource("RpsContent", System.Data.DbType.AnsiString));
			command.Parameters.Add(provider.GetParameterSource("RpsOpened", System.Data.DbType.AnsiString));

			//Link this to our existing transaction
			command.Transaction = transaction;

			//Answers
			IDictionaryEnumerator enumerator = respondentcase.Answers.GetEnumerator();

			// One command is reused for every entry, with its parameter values overwritten each
			// pass. An empty Answers table inserts nothing, and Hashtable order is unspecified, so
			// rows arrive in no set order.
			while (enumerator.MoveNext())
			{
				//Split the Key
				string alias = "", row = "", mention = "";
				// Keys from GetHashKey split into a numeric row and mention; a key without them
				// leaves "" parts, which Convert.ToInt32 rejects with a FormatException below.
				RespondentCase.SplitHashKey((string)enumerator.Key, ref alias, ref row, ref mention);

				//Get the value
				RespondentCase.Answer a = (RespondentCase.Answer)enumerator.Value;

				//Set parameters accordingly
				((IDataParameter)command.Parameters["@RpsRespondent"]).Value = RespondentString;
				((IDataParameter)command.Parameters["@RpsQuestion"]).Value = alias;
				((IDataParameter)command.Parameters["@RpsMatrix"]).Value = Convert.ToInt32(row);
				((IDataParameter)command.Parameters["@RpsMention"]).Value = Convert.ToInt32(mention);
				((IDataParameter)command.Parameters["@RpsContent"]).Value = a.content;
				// An answer whose open-ended text was never set still holds "" and is written as
				// NULL rather than an empty string.
				if (a.openend == "")
					((IDataParameter)command.Parameters["@RpsOpened"]).Value = DBNull.Value;
				else
					((IDataParameter)command.Parameters["@RpsOpened"]).Value = a.openend;

				// Each row runs inside the caller's transaction, so a failure here leaves the
				// Respondent row uncommitted along with it.
				provider.ExecuteNonQuery(command);
			}
		}

		public static void InsertRespondentCaseHistory(IDbTransaction transaction, RespondentCase respondentcase)
		{
			IProviderFactory provider = ProviderFactory.Instance;
			IDbConnection connection = transaction.Connection;

			// create respondent string for primary key
			string RespondentString = respondentcase.Id.ToString().PadLeft(10, '0');

			// create time duration string
			TimeSpan duration = respondentcase.LastInterviewEndDateTime - respondentcase.LastInterviewStartDateTime;
			// Whole seconds of the last interview, rounded to nearest with ties to even by
			// Convert.ToInt32: a start of 10:00:00 and an end of 10:02:30.6 give 150.6, written as
			// 151. With both times left at their default the duration is 0, and an end before the
			// start gives a negative value.
			Int32 cduration = Convert.ToInt32(duration.TotalSeconds);

			//Create the command
			IDbCommand command = provider.GetSqlCommand(connection,
				"INSERT INTO Historic " +
				"(HisRespondent,HisCallNumber,HisInterviewer,HisResult,"
				+"HisCallDate,HisCallDuration,HisWait,HisPause)" +
				" VALUES "
				+ "(@HisRespondent,@HisCallNumber,@HisInterviewer,@HisResult,"
				+ "@HisCallDate,@HisCallDuration,0,0)"
				);

			command.Parameters.Add(provider.GetParameterValue("HisRespondent", System.Data.DbType.AnsiString, RespondentString));
			// The call number is the case's CallCount as set by the caller; HisWait and HisPause
			// are written as the constant 0 in the SQL.
			command.Parameters.Add(provider.GetParameterValue("HisCallNumber", System.Data.DbType.Int32, respondentcase.CallCount));
			command.Parameters.Add(provider.GetParameterValue("HisInterviewer", System.Data.DbType.AnsiString, respondentcase.AgentId.ToString()));
			command.Parameters.Add(provider.GetParameterValue("HisResult", System.Data.DbType.AnsiString, respondentcase.LastInterviewResultCode));
			command.Parameters.Add(provider.GetParameterValue("HisCallDate", System.Data.DbType.DateTime, respondentcase.LastInterviewStartDateTime));
			command.Parameters.Add(provider.GetParameterValue("HisCallDuration", System.Data.DbType.Int32, cduration));
			command.Transaction = transaction;

			provider.ExecuteNonQuery(command);
		}


		/// <summary>
		/// An Id of 0 means unassigned: the next id is the current maximum plus 1, so a highest
		/// stored key of "0000000041" gives 42. A non-zero Id is used exactly as given.
		/// </summary>
		public static DataPrimaryKey Insert(IDbTransaction transaction, RespondentCase respondentcase)
		{
			IProviderFactory provider = ProviderFactory.Instance;
			IDbConnection connection = transaction.Connection;

			//Get next respondent-id
			if (respondentcase.Id == 0)
				respondentcase.Id = GetLastRespondentKey(transaction) + 1;

			string RespondentString = respondentcase.Id.ToString().PadLeft(10, '0');

			IDbCommand command = provider.GetSqlCommand(connection,
				"INSERT INTO Respondent " +
				"(ResRespondent,ResSeed,ResIntervCall,ResLastCallDate,ResCall," +
				"ResCodeResult,ResCallCount)" +
				" VALUES " +
				"(@ResRespondent, @ResSeed, @ResIntervCall,@ResLastCallDate,@ResCall," +
				"@ResCodeResult,@ResCallCount)"
				);

			//Link this to our existing transaction
			command.Transaction = transaction;

			//Add the parameters
			//note - make sure, the order is exactly the same as it is in the sql
			//of .net command object
			command.Parameters.Add(provider.GetParameterValue("ResRespondent", System.Data.DbType.AnsiString, RespondentString));
			// ResSeed stores the same id as a number alongside the padded string in ResRespondent.
			command.Parameters.Add(provider.GetParameterValue("ResSeed", System.Data.DbType.Int32, respondentcase.Id));
			// AgentId is written as its decimal text, not as a number.
			command.Parameters.Add(provider.GetParameterValue("ResIntervCall", System.Data.DbType.AnsiString, respondentcase.AgentId.ToString()));
			command.Parameters.Add(provider.GetParameterValue("ResLastCallDate", System.Data.DbType.DateTime, respondentcase.LastInterviewStartDateTime));
			// Touched is stored in ResCall as a boolean.
			command.Parameters.Add(provider.GetParameterValue("ResCall", System.Data.DbType.Boolean, respondentcase.Touched));
			command.Parameters.Add(provider.GetParameterValue("ResCodeResult", System.Data.DbType.AnsiString, respondentcase.LastInterviewResultCode));
			command.Parameters.Add(provider.GetParameterValue("ResCallCount", System.Data.DbType.Int32, respondentcase.CallCount));

			// The Respondent row goes in before its answers and history, which carry the same
			// padded id.
			provider.ExecuteNonQuery(command);

			//Create datakeys to be returned
			DataPrimaryKey primarykey = new DataPrimaryKey();
			// The returned key holds only the padded string, which RespondentCase.Insert stores as
			// its PrimaryKey.
			primarykey.Fields.Add("ResRespondent", RespondentString);

			//Set the according answers
			InsertRespondentCaseAnswers(transaction, respondentcase);

			//Finally insert the historic item
			InsertRespondentCaseHistory(transaction, respondentcase);

			return primarykey;
		}
	}
}
