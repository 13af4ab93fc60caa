/*
 * A collection of MonitoringCfgInfo whose ObjectType is set when it is constructed; GetByProjectID
 * fills it by appending the rows read for that project.
 */
using System;

namespace Torrira.Common.Data
{
    [Serializable()]
    public class MonitoringCfgInfos : Torrira.Common.DataLayer.DataCollection
    {         
        public MonitoringCfgInfos()
        {
            this.ObjectType = typeof(MonitoringCfgInfo);
        }

        public void GetByProjectID(int projectID)
        {
            MonitoringCfgInfoDB.GetByProjectID(this, projectID);
        }
        
    }
}
