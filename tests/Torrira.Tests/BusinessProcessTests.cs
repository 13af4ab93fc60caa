using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Torrira.Data.BusinessProcess;
using Torrira.Resources.ResourceManager;
using Xunit;

namespace Torrira.Tests
{
    public class BusinessProcessTests
    {
        // Module 22 of the stand-in directory keeps its database on the SQL server at 127.0.0.1,
        // where nothing listens.
        private const int ProjectId = 22;

        [Fact]
        public void ThreadedListingIsFoundWhileItRunsThenKeepsItsConnectionError()
        {
            string reports = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports");
            RespondentListingGenerator.ThreadedGenerateRespondentListing(13, ProjectId, reports, new ResourceManager(null), new RespondentListingOptions(), 27);
            BusinessTask task = RespondentListingGenerator.GetRespondentListingGenerationTask(ProjectId);
            Assert.NotNull(task);

            Stopwatch watch = Stopwatch.StartNew();
            while (RespondentListingGenerator.GetRespondentListingGenerationTaskIsAlive(ProjectId) && watch.Elapsed < TimeSpan.FromSeconds(60))
                Thread.Sleep(50);

            Assert.Null(RespondentListingGenerator.GetRespondentListingGenerationTask(ProjectId));
            Assert.False(task.Success);
            // The layout loaded: the listing stopped at the database.
            Assert.IsType<SqlException>(task.ExecutionError);
        }

        [Fact]
        public void CallBackAssignmentFailingOnItsConnectionUpdatesNothingAndEnds()
        {
            int updated = CallBackUpdater.ApplyCallBackAssignment(13, ProjectId, null, null, false, "0000000001", "15", false, null, true, "10:30",
                1, 5, -1, 27, -1, -1, 0);

            Assert.Equal(0, updated);
            Assert.False(CallBackUpdater.GetCallBackAssignmentIsAlive(ProjectId));
            Assert.Null(CallBackUpdater.GetCallBackAssignmentTask(ProjectId));
        }
    }
}
