/*
 * Reorders a project's respondent sample by rewriting each respondent's ResSeed.
 * ThreadedSortSample starts a background SampleSorterTask, or returns false when one is already
 * alive for the project. The task turns the sort keys into one SQL string expression and inserts
 * respondents in that order into a table variable, whose IDENTITY column numbers them from 1. It
 * then writes those numbers back as ResSeed, stamped with the project, the user and the UTC time.
 */
using System;

using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    

    public class SampleSorter : BaseBusinessClass
    {
        public static BusinessTask GetSampleSorterTask(int _projectID)
        {
            // Running tasks are looked up by the task's type name together with the project id.
            return ActiveBusinessTasks.Instance.GetActiveTask(typeof(SampleSorterTask).ToString(), _projectID);
        }
        
        public static bool GetSampleSorterTaskIsAlive(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(SampleSorterTask).ToString(), _projectID);
        }

        public static bool ThreadedSortSample(int _userID, int _projectID, string[] _sortKeys, bool _sortAscending)
        {
            // A request made while a sort is still alive is refused, not queued, and the caller
            // learns this from the false result.
            if (GetSampleSorterTaskIsAlive(_projectID)) return false;
            SampleSorterTask task = new SampleSorterTask(ActiveBusinessTasks.Instance,
                                                         _userID, _projectID,
                                                         _sortKeys, _sortAscending);
            task.ExecuteThreaded();

            return true;
        }

    }

    [Serializable]
    public class SampleSorterTask : BusinessTask
    {
        private string[] sortKeys;
        private bool sortAscending;

        override protected void TaskProcess()
        {
            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(ProjectId);

            String strOrderby="";
            // With no keys, every respondent gets a new NEWID() as its key, so the sample is
            // shuffled.
            if (sortKeys==null)
            {
                strOrderby="CAST(newid() as varchar(50))";
            }
            else
            {
                for (int i = 0; i < sortKeys.Length;++i)
                {
                    // Keys are joined with + into a single string expression, so each part must be
                    // text; this is why numeric columns are cast to varchar.
                    if (strOrderby.Length>0) strOrderby+=" + ";
                    // Keys are upper-cased before matching, so "$a" and "$A" select the same
                    // column.
                    string strColumnName=sortKeys[i].ToUpper();
                    switch (strColumnName)
                    {
                    case "$A":
                        // Padding to ten digits makes text order match numeric order. For example,
                        // 7 becomes 0000000007, which sorts before 0000000012.
                        strOrderby+="RIGHT('0000000000'+cast([ResCallCount] AS varchar(10)),10)";
                        break;

                    case "$I":
                        strOrderby+="[ResIntervCall]";
                        break;
                    
                    case "$N":
                        strOrderby+="[Resphone]";
                        break;
                    
                    case "$Q":
                        strOrderby+="[ResRespondent]";
                        break;
                    
                    case "$Z":
                        strOrderby+="CAST([ResTimeZone] as varchar)";
                        break;
                    
                    default:
                        // Any other key is taken as a question code. The key is one matching
                        // response's content for that respondent, with single quotes doubled
                        // inside the literal.
                        strOrderby+="(SELECT TOP 1 [RpsContent] FROM [Response] WHERE [RpsQuestion]='"+strColumnName.Replace("'", "''")+"' AND [RpsRespondent]=[ResRespondent] AND [RpsMention]=1 AND [RpsMatrix]=1 AND [RpsType]=0)";
                        break;
                    }
                }
            }

            String strOrder;
            if (sortAscending)
                strOrder="ASC";
            else
                strOrder="DESC";

            // ProjectId and UserId are the values given to the constructor; they fill {2} and {3}
            // of the batch.
            client.ExecuteQuery(String.Format(SQL_SortSample,strOrderby,strOrder, ProjectId, UserId));

        }

        public SampleSorterTask(ActiveBusinessTasks _owner, int _userId, int _projectId, string[] _sortKeys, bool _sortAscending)
            : base(_owner, _userId, _projectId)
        {
            sortKeys=_sortKeys;
            sortAscending=_sortAscending;
        }


        public override string Title
        {
            get
            {
                return "##BusinessProcess_SortSample##";
            }
        }

        /// <summary>
        /// {0} is the sort expression and {1} is ASC or DESC. Because rows are inserted in sort
        /// order and sortseed is an IDENTITY starting at 1, the first respondent in that order gets
        /// ResSeed 1, the next gets 2, and so on.
        /// </summary>
        private static string SQL_SortSample =
            @"DECLARE @respondentsortingtable TABLE (sortseed INT IDENTITY,respondentid varchar(10));INSERT INTO @respondentsortingtable (respondentid) SELECT [ResRespondent] FROM (SELECT [ResRespondent],{0} AS sortkey FROM [Respondent]) AS resids ORDER BY sortkey {1};UPDATE [Respondent] SET [ResSeed]=sortseed,[projectId]={2},[modifiedBy]={3},[modified]=GETUTCDATE() FROM @respondentsortingtable WHERE [ResRespondent]=respondentid ";


    }
}
