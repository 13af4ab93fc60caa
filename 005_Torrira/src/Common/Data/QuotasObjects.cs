/*
 * A DataCollection of QuotasObject items; GetAll fills it through QuotasDB.GetAll, which adds the
 * rows with a positive stratum.
 */
namespace Torrira.Common.Data
{
    using Torrira.Common.DataLayer;
    using System.Data;
    using System;


    /// <summary>
    /// Summary description for QuotasObjects.
    /// </summary>
    [Serializable]
    public class QuotasObjects : DataCollection
	{
		public QuotasObjects()
		{
			ObjectType = typeof(QuotasObject);
		}

        public void GetAll(IDbConnection connection, int projectid)
        {
            QuotasDB.GetAll(connection, this, projectid);
        }
    }
}
