/*
 * Typed collection of SamplesObject entries, filled from the ProjectInformation stored procedure
 * through SamplesDB.GetAll.
 */
using System;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	[Serializable]
	public class SamplesObjects : DataCollection
	{
		public SamplesObjects()
		{
			ObjectType = typeof(SamplesObject);
		}

		public void GetAll(IDbConnection connection, int projectid)
		{
			SamplesDB.GetAll(connection, this, projectid);
		}
	}
}
