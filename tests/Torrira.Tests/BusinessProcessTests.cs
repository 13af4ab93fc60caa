using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Torrira.Business.Respondents.BatchChange;
using Torrira.Data.BusinessProcess;
using Torrira.Resources.ResourceManager;
using Xunit;

namespace Torrira.Tests
{
    /// <summary>
    /// Tests whose tasks fail on the project database: they run after the others, one at a time,
    /// so that their failed connections don't make those of other tests fail at once.
    /// </summary>
    [CollectionDefinition("Project database", DisableParallelization = true)]
    public class ProjectDatabaseCollection
    {
    }

    [Collection("Project database")]
    public class BusinessProcessTests
    {
        // Module 22 of the stand-in directory keeps its database on the SQL server at 127.0.0.1,
        // where nothing listens.
        private const int ProjectId = 22;

        [Fact]
        public void ThreadedListingIsFoundWhileItRunsThenKeepsItsConnectionError()
        {
            SilentSqlServer.Start();
            SqlConnection.ClearAllPools();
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

        [Fact]
        public void SynchronousManagersRethrowTheErrorOfTheirTaskAndEnd()
        {
            DataSet roles = new DataSet();
            roles.Tables.Add("Role");
            Exception error = Assert.Throws<Exception>(() => ProjectUpdater.UpdateRole(13, ProjectId, roles));
            Assert.IsType<SqlException>(error.InnerException);
            Assert.False(ProjectUpdater.GetProjectUpdaterIsAlive(ProjectId));
            Assert.Null(ProjectUpdater.GetProjectUpdaterTask(ProjectId));

            Assert.Throws<Exception>(() => RespondentUpdater.AddRespondentToDNC(13, 10, ProjectId, "0000000001"));
        }

        [Fact]
        public void UnflaggingOneRespondentAndChangingEveryRespondentGoToTheProjectDatabase()
        {
            RespondentUnflagTask unflag = new RespondentUnflagTask(null, 13, ProjectId, "0000000001", false);
            unflag.Execute();
            Assert.IsType<SqlException>(unflag.ExecutionError);

            RespondentBatchChange change = new RespondentBatchChange(ProjectId, 13);
            change.NewChanges.Add("ResActive", false);
            Assert.Throws<SqlException>(() => change.Execute());
        }

        [Fact]
        public void CounterRecomputeAsksTheWebInterviewingServerToCloseIdleSessionsFirst()
        {
            using (HttpListener listener = new HttpListener())
            {
                // The address of the test configuration's IntWebServerUrl.
                listener.Prefixes.Add("http://127.0.0.1:18461/");
                listener.Start();
                Task<Uri> request = listener.GetContextAsync().ContinueWith(delegate(Task<HttpListenerContext> _context)
                {
                    _context.Result.Response.Close();
                    return _context.Result.Request.Url;
                });

                // A web-service proxy of the client tests switches Mono's configuration system of
                // the domain to the web one, which has no IntWebServerUrl: a domain of its own
                // reads the test configuration.
                AppDomain domain = AppDomain.CreateDomain("recompute", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.DoCallBack(RecomputeCounters);
                }
                finally
                {
                    AppDomain.Unload(domain);
                }

                Assert.True(request.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("/intweb.dll?iaction=QuotaTrackingStep1&ProjectId=22", request.Result.PathAndQuery);
            }
        }

        private static void RecomputeCounters()
        {
            QuotasCalculator.RecomputeCounters(13, ProjectId, false);
            Assert.False(QuotasCalculator.GetQuotaCalculationTaskIsAlive(ProjectId));
        }
    }
}
