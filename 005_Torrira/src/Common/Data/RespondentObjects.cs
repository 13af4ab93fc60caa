/*
 * Loads RespondentObject entries into this collection by building a Respondent select from
 * RespondentDB.SelectRespondent and passing it to RespondentDB.GetListInfos.
 */
using System;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	/// <summary>
	/// Generic collection for respondent objects
	/// </summary>
	[Serializable]
	public class RespondentObjects : DataCollection
	{
		public RespondentObjects()
		{
			ObjectType = typeof(RespondentObject);
		}

		public void GetAll(IDbConnection connection, string respondentid)
		{
			string SQLQuery = "";
			IProviderFactory provider = ProviderFactory.Instance;
			IDbCommand Command = null;
			// An empty id loads every respondent. Any other value filters on ResRespondent by
			// equality, so it must be the full padded key, such as "0000000042".
			if (respondentid == "")
			{
				SQLQuery = RespondentDB.SelectRespondent + " ;";
				Command = provider.GetSqlCommand(connection, SQLQuery);
			}
			else
			{
				SQLQuery = RespondentDB.SelectRespondent + " WHERE Res.ResRespondent = @respondent;";
				Command = provider.GetSqlCommand(connection, SQLQuery);
				Command.Parameters.Add(provider.GetParameterValue("respondent", DbType.String, respondentid));
			}
			RespondentDB.GetListInfos(this, Command);
		}
	}
}
