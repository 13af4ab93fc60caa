/*
 * Typed collection of SamplesInfoObject entries. Each loader passes this collection to the
 * matching SamplesInfoDB method, which does the querying.
 */
using System;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	[Serializable]
	public class SamplesInfoObjects : DataCollection
	{
		public SamplesInfoObjects()
		{
			ObjectType = typeof(SamplesInfoObject);
		}

		public void GetAll(IDbConnection connection)
		{
			SamplesInfoDB.GetAll(connection, this);
		}

		public void GetSamplesPerAgent(IDbConnection connection, int agentid)
		{
			SamplesInfoDB.GetSamplesPerAgent(connection, this, agentid);
		}

		/// <summary>
		/// Takes both a stratum and an agent id to pick the record.
		/// </summary>
		public void GetRecord(IDbConnection connection, int stratum, int agentid)
		{
			SamplesInfoDB.GetRecord(connection, this, stratum, agentid);
		}
	}
}
