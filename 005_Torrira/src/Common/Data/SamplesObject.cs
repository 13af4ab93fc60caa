/*
 * Holds one row read by SamplesDB.GetListInfos: project, interviewer initials, last access date
 * and a stratum's status, to-send, quota, done and sent counts. Each setter calls MarkUpdated
 * before storing.
 */
using System;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	[Serializable]
	public class SamplesObject : DataObject
	{
		/// <summary>
		/// Text form of the project column; its numeric form sits in the PrimaryKey's Project
		/// field.
		/// </summary>
		protected string saproject;
		/// <summary>
		/// Holds the Initials column, which is also part of the key.
		/// </summary>
		protected string sainterviewer;
		protected DateTime salastaccessdate;
		protected int sastatus;
		protected int satosend;
		/// <summary>
		/// Same value as the Stratum key field.
		/// </summary>
		protected int sastratum;
		protected int saquota;
		protected int sadone;
		protected int sasent;


		public SamplesObject()
		{
		}

		public override void Delete(IDbTransaction transaction)
		{
		}

		public override void Insert(IDbTransaction transaction)
		{
		}

		public override void Update(IDbTransaction transaction)
		{
		}


		public string saProject
		{
			get
			{
				return saproject;
			}
			set
			{
				MarkUpdated();
				saproject = value;
			}
		}

		public string saInterviewer
		{
			get
			{
				return sainterviewer;
			}
			set
			{
				MarkUpdated();
				sainterviewer = value;
			}
		}

		public DateTime saLastAccessDate
		{
			get
			{
				return salastaccessdate;
			}
			// Assigning through this property, as GetListInfos does, marks the object updated even
			// right after loading.
			set
			{
				MarkUpdated();
				salastaccessdate = value;
			}
		}

		public int saStatus
		{
			get
			{
				return sastatus;
			}
			set
			{
				MarkUpdated();
				sastatus = value;
			}
		}

		public int saStratum
		{
			get
			{
				return sastratum;
			}
			set
			{
				MarkUpdated();
				sastratum = value;
			}
		}

		public int saToSend
		{
			get
			{
				return satosend;
			}
			set
			{
				MarkUpdated();
				satosend = value;
			}
		}

		public int saQuota
		{
			get
			{
				return saquota;
			}
			set
			{
				MarkUpdated();
				saquota = value;
			}
		}

		public int saDone
		{
			get
			{
				return sadone;
			}
			set
			{
				MarkUpdated();
				sadone = value;
			}
		}

		public int saSent
		{
			get
			{
				return sasent;
			}
			set
			{
				MarkUpdated();
				sasent = value;
			}
		}
	}
}
