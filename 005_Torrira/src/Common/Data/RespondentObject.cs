/*
 * Holds one respondent's id string, filled by RespondentDB.GetListInfos; setting RespondentId
 * calls MarkUpdated before storing.
 */
using System;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	[Serializable]
	public class RespondentObject : DataObject
	{
		/// <summary>
		/// Same padded value as the ResRespondent key field.
		/// </summary>
		protected string respondentid;

		public RespondentObject()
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

		public string RespondentId
		{
			get
			{
				return respondentid;
			}
			set
			{
				MarkUpdated();

				respondentid = value;
			}
		}
	}
}
