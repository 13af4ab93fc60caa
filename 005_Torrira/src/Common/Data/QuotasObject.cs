/*
 * Holds one quota stratum number and its criterion text as a DataObject. Each setter calls
 * MarkUpdated before storing the value, so any assignment, even of the same value, flags the
 * object as changed.
 */
namespace Torrira.Common.Data
{
    using System;
    using Torrira.Common.DataLayer;

	/// <summary>
	/// Summary description for QuotasObject.
	/// </summary>
	[Serializable]
	public class QuotasObject  : DataObject
	{
		protected int qtstratum;
	    protected string qtcriterion;
	    public QuotasObject()
        {
        }

	    public override void Delete(System.Data.IDbTransaction transaction)
		{
	    }

	    public override void Insert(System.Data.IDbTransaction transaction)
		{
	    }

	    public override void Update(System.Data.IDbTransaction transaction)
		{
	    }

		public  int qtStratum
		{
			get { return qtstratum; }
            set{ MarkUpdated(); qtstratum = value; }

		}
		public  string  qtCriterion
        {
            get { return qtcriterion; }
            set { MarkUpdated(); qtcriterion = value; }
		}
    }
}
