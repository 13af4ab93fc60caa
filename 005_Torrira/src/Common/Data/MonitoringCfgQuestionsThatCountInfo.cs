/*
 * Holds one question alias that counts for a project's monitoring, identified by the pair
 * ProjectID and QuestionAlias. Setters call MarkUpdated. Insert stores the two-part key returned
 * by the DB class, and Delete removes the row that matches that key.
 */
using System;
using System.Data;
using Torrira.Service;

namespace Torrira.Common.Data
{

	[Serializable()]
	public class MonitoringCfgQuestionsThatCountInfo : Torrira.Common.DataLayer.DataObject
	{

		private int _projectID;
		private string _questionAlias;


		public MonitoringCfgQuestionsThatCountInfo()
		{
		}

		public int ProjectID 
		{
			get
			{		
				return this._projectID;
			}
			set
			{		
				this.MarkUpdated();
				this._projectID = value;
			}
		}

		public string QuestionAlias 
		{
			get
			{		
				return this._questionAlias;
			}
			set
			{		
				this.MarkUpdated();
				this._questionAlias = value;
			}
		}

		public override void Delete(IDbTransaction transaction)
		{
			MonitoringCfgQuestionsThatCountInfoDB.Delete(transaction, this.PrimaryKey);
		}

		public override void Insert(IDbTransaction transaction)
		{
			this.PrimaryKey = MonitoringCfgQuestionsThatCountInfoDB.Insert(transaction, this.ProjectID, this.QuestionAlias);
		}

		public override void Update(IDbTransaction transaction)
		{
                
		}

	}
}
