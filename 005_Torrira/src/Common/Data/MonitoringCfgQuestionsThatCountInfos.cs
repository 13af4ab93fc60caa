/*
 * A collection of MonitoringCfgQuestionsThatCountInfo; GetByProjectID appends that project's
 * aliases to this instance, ordered by alias.
 */
using System;

namespace Torrira.Common.Data
{
	[Serializable()]
    public class MonitoringCfgQuestionsThatCountInfos : Torrira.Common.DataLayer.DataCollection
	{         
		public MonitoringCfgQuestionsThatCountInfos()
		{
			this.ObjectType = typeof(MonitoringCfgQuestionsThatCountInfo);
		}

        public void GetByProjectID(int projectID)
        {
            MonitoringCfgQuestionsThatCountInfoDB.GetByProjectID(this, projectID);
        }
	}
}
