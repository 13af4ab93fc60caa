/*
 * Carries one row of sample figures in two groups of fields, filled through SamplesInfoObjects.
 * The qa group holds stratum, agent, quota, done and sent values; the ca group holds agent,
 * status, creation mode, to-send count and last access. Each setter calls MarkUpdated before
 * storing.
 */
using System;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	[Serializable]
	public class SamplesInfoObject : DataObject
	{
		protected int qastratum;
		protected int qaagentid;
		protected int qaquota;
		protected int qadone;
		protected int qasent;
		/// <summary>
		/// Kept apart from qaagentid; setting either agent id leaves the other unchanged.
		/// </summary>
		protected int caagentid;
		protected int castatus;
		protected string camodecreate;
		protected int catosend;
		/// <summary>
		/// Holds DateTime.MinValue until set.
		/// </summary>
		protected DateTime calastaccess;

		public SamplesInfoObject()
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


		public int qaStratum
		{
			get
			{
				return qastratum;
			}
			set
			{
				// MarkUpdated runs before the assignment in every setter here, even when the new
				// value equals the old one.
				MarkUpdated();
				qastratum = value;
			}
		}

		public int qaAgentId
		{
			get
			{
				return qaagentid;
			}
			set
			{
				MarkUpdated();
				qaagentid = value;
			}
		}

		public int qaQuota
		{
			get
			{
				return qaquota;
			}
			set
			{
				MarkUpdated();
				qaquota = value;
			}
		}

		public int qaDone
		{
			get
			{
				return qadone;
			}
			set
			{
				MarkUpdated();
				qadone = value;
			}
		}

		public int qaSent
		{
			get
			{
				return qasent;
			}
			set
			{
				MarkUpdated();
				qasent = value;
			}
		}

		public int caAgentId
		{
			get
			{
				return caagentid;
			}
			set
			{
				MarkUpdated();
				caagentid = value;
			}
		}

		public int caStatus
		{
			get
			{
				return castatus;
			}
			set
			{
				MarkUpdated();
				castatus = value;
			}
		}

		public string caModeCreate
		{
			get
			{
				return camodecreate;
			}
			set
			{
				MarkUpdated();
				camodecreate = value;
			}
		}

		public int caToSend
		{
			get
			{
				return catosend;
			}
			set
			{
				MarkUpdated();
				catosend = value;
			}
		}

		public DateTime caLastAccess
		{
			get
			{
				return calastaccess;
			}
			set
			{
				MarkUpdated();
				calastaccess = value;
			}
		}
	}
}
