using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using Torrira.Data.BusinessProcess;
using Xunit;

namespace Torrira.Tests
{
    public class BusinessTaskTests
    {
        // Module 22 of the stand-in directory keeps its database on the SQL server at 127.0.0.1,
        // where nothing listens.
        private const int ProjectId = 22;

        [Fact]
        public void ThreadedTaskFailingOnItsConnectionKeepsTheErrorAndIsNoLongerActive()
        {
            SampleSorterTask task = new SampleSorterTask(ActiveBusinessTasks.Instance, 13, ProjectId, null, true);
            task.ExecuteThreaded();
            Assert.False(SampleSorter.ThreadedSortSample(13, ProjectId, null, true));

            Stopwatch watch = Stopwatch.StartNew();
            while (SampleSorter.GetSampleSorterTaskIsAlive(ProjectId) && watch.Elapsed < TimeSpan.FromSeconds(60))
                Thread.Sleep(50);

            Assert.False(SampleSorter.GetSampleSorterTaskIsAlive(ProjectId));
            Assert.Null(SampleSorter.GetSampleSorterTask(ProjectId));
            Assert.False(task.Success);
            Assert.IsType<SqlException>(task.ExecutionError);
        }

        [Fact]
        public void TaskReportingItsOwnFailureKeepsItAndEndsAtFullProgress()
        {
            QuotasRecomputeCountersTask task = new QuotasRecomputeCountersTask(null, 13, ProjectId, true);

            task.Execute();

            Assert.False(task.Success);
            Assert.IsType<SqlException>(task.ExecutionError);
            Assert.Equal(100, task.Progress);
        }
    }
}
