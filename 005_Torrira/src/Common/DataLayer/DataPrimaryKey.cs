/*
 * Holds a primary key as a Hashtable that maps column name to value, such as Stratum and AgentId
 * in SamplesInfoDB; a new key starts empty.
 */
using System;
using System.Collections;

namespace Torrira.Common.DataLayer
{

	[Serializable]
	public class DataPrimaryKey
	{
		#region Members

		private System.Collections.Hashtable _fields;
		#endregion

		#region Properties
		public System.Collections.Hashtable Fields
		{
			get { return _fields; }
			set { _fields = value; }
		}
		#endregion

		#region Constructors

		public DataPrimaryKey()
		{
			_fields = new Hashtable();
		}
		#endregion
	}
}
