/*
 * A collection of InterviewerInfo objects that fills itself by passing itself to
 * InterviewerInfoDB; the constructor sets that element type on the base collection.
 */
using System;

namespace Torrira.Common.Data
{
    [Serializable]
    public class InterviewerInfos : Torrira.Common.DataLayer.DataCollection
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InterviewerInfos()
        {
            ObjectType = typeof(InterviewerInfo);
        }

        public void GetAll(int projectID)
        {
            InterviewerInfoDB.GetAll(this, projectID);
        }


        public void GetByID(int number, string userName, string context, string sessionID, int projectID)
        {
            InterviewerInfoDB.GetByID(this, number, userName, context,sessionID,projectID);
        } 
    }
}
