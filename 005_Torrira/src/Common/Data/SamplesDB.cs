/*
 * Reads per-stratum sample figures for interviewers from the ProjectInformation stored procedure
 * into SamplesObject entries, and runs other named stored procedures that return no rows. GetAll
 * builds the command, and GetListInfos reads every row into the caller's SamplesObjects list.
 */
using System;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	[Serializable]
	public class SamplesDB
	{
		public SamplesDB()
		{
		}

		/// <summary>
		/// Column ordinals are looked up once by name, so the procedure's result must include all
		/// nine named columns, and GetInt32 and GetDateTime need non-null values of those types.
		/// </summary>
		private static void GetListInfos(SamplesObjects list, IDbCommand command)
		{
			IDataReader dr = ProviderFactory.Instance.GetReader(command);

			try
			{
				SamplesObject so;
				DataPrimaryKey dp;

				int stratumindex = dr.GetOrdinal("Stratum");
				int initialsindex = dr.GetOrdinal("Initials");
				int projectindex = dr.GetOrdinal("Project");
				int lastaccessdateindex = dr.GetOrdinal("LastAccessDate");
				int statusindex = dr.GetOrdinal("Status");
				int tosendindex = dr.GetOrdinal("ToSend");
				int quotaindex = dr.GetOrdinal("Quota");
				int doneindex = dr.GetOrdinal("Done");
				int sentindex = dr.GetOrdinal("Sent");

				while (dr.Read())
				{
					so = new SamplesObject();
					dp = new DataPrimaryKey();

					// The key combines stratum, initials and project, so an entry is identified by
					// all three together.
					dp.Fields.Add("Stratum", dr.GetInt32(stratumindex));
					dp.Fields.Add("Initials", dr.GetString(initialsindex));
					dp.Fields.Add("Project", Convert.ToInt32(dr.GetValue(projectindex)));

					so.PrimaryKey = dp;

					// The project column is read by value and converted, so the key and the
					// text form both come from it whatever its type at run time.
					so.saProject = Convert.ToString(dr.GetValue(projectindex));
					so.saInterviewer = dr.GetString(initialsindex);
					so.saLastAccessDate = dr.GetDateTime(lastaccessdateindex);
					so.saStatus = dr.GetInt32(statusindex);
					so.saToSend = dr.GetInt32(tosendindex);
					so.saStratum = dr.GetInt32(stratumindex);
					so.saQuota = dr.GetInt32(quotaindex);
					so.saDone = dr.GetInt32(doneindex);
					so.saSent = dr.GetInt32(sentindex);

					list.Add(so);
				}
			}
			finally
			{
				// Closed in finally, even when a row fails to read.
				dr.Close();
			}
		}

		public static void GetAll(IDbConnection connection, SamplesObjects list, int projectid)
		{
			IDbCommand command = ProviderFactory.Instance.GetStoredProcCommand("ProjectInformation", connection);
			GetListInfos(list, command);
		}

		public static void ExecuteQuery(IDbConnection connection, string sqlquery, int projectid)
		{
			IDbCommand command = ProviderFactory.Instance.GetStoredProcCommand(sqlquery, connection);
			// Open is called unconditionally, so the connection must be closed on entry; sqlquery
			// is taken as a stored procedure name, not as SQL text.
			connection.Open();
			command.ExecuteNonQuery();
			connection.Close();
		}
	}
}
