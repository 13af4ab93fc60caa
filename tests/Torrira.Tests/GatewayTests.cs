/*
 * Runs the survey gateway end to end against a separate SurveyPlatform.exe process on a loopback
 * port. The test method picks a free port and writes a configuration copy whose appSettings point
 * the proxy at that port and the directory setting at a temporary copy of directory.xml. It then
 * starts the process, waits for its first output line, and runs RunGateway in a new application
 * domain built on that configuration. RunGateway drives one proxy through users, groups, a
 * module's survey, respondent upload and questionnaire sync, and checks that a second context is
 * refused. The finally block unloads the domain, kills the process and deletes both temporary
 * files.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using Torrira.Business;
using Torrira.Business.Acuity;
using Torrira.Business.Acuity.DTO;
using Torrira.Data;
using Torrira.Service.IntegrationService;
using Torrira.Service.IntegrationService.Data;
using Torrira.Service.IntegrationService.Proxies;
using Torrira.Service.IntegrationService.Proxies.Acuity4DTO;
using Torrira.Service.IntegrationService.Tasks;
using Xunit;

namespace Torrira.Tests
{
    /// <summary>
    /// The survey-platform gateway against the stand-in platform, started on a free port. The
    /// calls run in an application domain of their own, whose settings point the proxy at it and
    /// the directory at a copy of the example one (a survey-platform module in project 21).
    /// </summary>
    public class GatewayTests
    {
        /// <summary>
        /// Passed to the platform process on its command line and stored as A4SProxy_APIKey; the
        /// A4SProxy_OTHER_APIKey setting gets a different value, and the last check expects the
        /// context "other" to be refused.
        /// </summary>
        private const string Key = "client-key-1";

        /// <summary>
        /// Minimal ISurvey handed to CreateSurvey; the test sets only Name and FolderId.
        /// </summary>
        private class Survey : ISurvey
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public int FolderId { get; set; }
            public bool PendingChanges { get; set; }
        }

        [Fact]
        public void GatewaySyncsUsersAndGroupsAndRunsASurveyOfAProjectsModule()
        {
            // Binding to port 0 lets the OS pick a free loopback port; the listener is stopped at
            // once so the platform process can bind the same number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Both temp files start empty: the first is overwritten by the copy of directory.xml
            // and the second by settings.Save, and both are deleted in the finally block.
            string directory = Path.GetTempFileName(), config = Path.GetTempFileName();

            File.Copy(Path.Combine(folder, "directory.xml"), directory, true);
            // Starts from the test domain's own configuration file so the new domain keeps its
            // other settings; only the appSettings entries below are added.
            XDocument settings = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            Func<string, string, XElement> add = (k, v) => new XElement("add", new XAttribute("key", k), new XAttribute("value", v));
            // A configuration without an appSettings section gets an empty one first, so the Add
            // below has an element to append to.
            if (settings.Root.Element("appSettings") == null)
                settings.Root.AddFirst(new XElement("appSettings"));
            // The service URL carries the port found above and DirectoryServerFile names the
            // temporary copy, so the gateway domain works on that copy and not on directory.xml in
            // the test folder.
            settings.Root.Element("appSettings").Add(add("A4SProxy_ServiceUrl", "http://127.0.0.1:" + port), add("A4SProxy_APIKey", Key),
                add("A4SProxy_OTHER_APIKey", "not-" + Key), add("DirectoryServerFile", directory));
            settings.Save(config);

            // The port and the key are the process's two arguments; standard output is redirected
            // so the test can read its ready line.
            Process platform = Process.Start(new ProcessStartInfo(Path.Combine(folder, "SurveyPlatform.exe"), port + " " + Key) { UseShellExecute = false, RedirectStandardOutput = true });
            // Same application base but the written configuration file, so the proxy and directory
            // settings apply only to code run through DoCallBack in this domain.
            AppDomain domain = AppDomain.CreateDomain("gateway", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = config });
            try
            {
                // ReadLine blocks until the process prints its first line, so no gateway call
                // starts before the platform listens; any other first line fails the test before a
                // call is made.
                Assert.StartsWith("Survey platform listening", platform.StandardOutput.ReadLine());
                // RunGateway is static, so DoCallBack can run it in the other domain without
                // carrying this test instance across.
                domain.DoCallBack(RunGateway);
            }
            finally
            {
                // The gateway domain is unloaded before the process it talks to is killed; the
                // temp files are removed even when an assertion failed.
                AppDomain.Unload(domain);
                platform.Kill();
                File.Delete(directory);
                File.Delete(config);
            }
        }

        private static void RunGateway()
        {
            try
            {
                // The directory facade is set up before any proxy is made; its Current instance is
                // read later for the survey id stored in the module settings.
                DirectoryServerFacade.Initialize();
                IProxy proxy = ProxyFactory.Create(ProxyType.Acuity4, "Demo");
                // A second Create for the same type and context must return the very same
                // instance.
                Assert.Same(proxy, ProxyFactory.Create(ProxyType.Acuity4, "Demo"));

                User jdoe = new User { Id = 15, Username = "jdoe", Email = "jdoe@example.org", Active = true };
                // CreateUsers returns one id per user passed; Single also checks that exactly one
                // came back.
                int linkedId = proxy.CreateUsers(new[] { jdoe }).Single();
                Assert.True(linkedId > 0);
                // The call is expected to write the platform's id back into the passed User's
                // LinkedId.
                Assert.Equal(linkedId, jdoe.LinkedId);
                // Looking up JDOE must find the user created as jdoe, and the returned user
                // carries the local Id 15 as ExternalUserId.
                Assert.Equal(15, ((User)proxy.GetUser("JDOE")).ExternalUserId);
                // An unknown user name gives null rather than an exception.
                Assert.Null(proxy.GetUser("nobody"));

                IUserGroup group = proxy.CreateGroup("Interviewers");
                proxy.LinkUsersToGroup(group.Id, new[] { linkedId });
                Assert.Equal("jdoe", proxy.GetGroup("Interviewers").Users.Single().Username);
                // A missing group and a second group with an existing name both come back with Id
                // 0 instead of throwing.
                Assert.Equal(0, proxy.GetGroup("Supervisors").Id);
                Assert.Equal(0, proxy.CreateGroup("Interviewers").Id);

                // Once the platform user is deleted, UpdateUsers is expected to reset jdoe's
                // LinkedId to 0.
                Assert.True(proxy.DeleteUser(linkedId));
                proxy.UpdateUsers(new[] { jdoe });
                Assert.Equal(0, jdoe.LinkedId);

                // Project 21 is expected to resolve to module 24 in the copied directory.
                int moduleId = proxy.GetModuleId(21);
                Assert.Equal(24, moduleId);
                // The survey goes into the user's single folder; CreateSurvey returns no id, so
                // the id is read back from the module's settings in the directory.
                proxy.CreateSurvey(new UserInfoDTO { Context = "Demo" }, moduleId, new Survey { Name = "Customer survey", FolderId = proxy.GetUserFolders().Folders.Single().Id });
                int surveyId = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId).SurveyId.Value;
                // A created survey is NotOnline, and is Active only after DeploySurvey and then
                // StartSurvey.
                Assert.Equal(SurveyStatus.NotOnline, proxy.GetSurvey(surveyId).Status);
                proxy.DeploySurvey(surveyId);
                proxy.StartSurvey(surveyId);
                Assert.Equal(SurveyStatus.Active, proxy.GetSurvey(surveyId).Status);
                Assert.Equal("Customer survey", proxy.GetUserSurveys().Surveys.Single(s => s.Id == surveyId).Name);
                // Three rewards for the same panelist and survey must leave the survey Active.
                for (int reward = 0; reward < 3; reward++)
                    proxy.GivePanelistReward(7, PointsSource.SurveyCompletion, surveyId, PointsOperation.Credit, 10, "Thank you");
                Assert.Equal(SurveyStatus.Active, proxy.GetSurvey(surveyId).Status);

                // A row of the respondent upload task's query whose ManualDialing is still null goes up as
                // read by the task; the project's languages are set as if read from the system database.
                DataTable languages = new DataTable();
                languages.Columns.Add("LangCode");
                languages.Columns.Add("LangId", typeof(int));
                languages.Rows.Add("EN", 1);
                // The project's DBQuestionnaire gets its private languages field set by
                // reflection, so the upload finds language EN with id 1 without a system database.
                typeof(DBQuestionnaire).GetField("languages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(QuestionnaireManager.GetQuestionnaireForProject(21), languages);
                DataTable respondents = new DataTable();
                respondents.Columns.AddRange(new[] { "ResRespondent", "ResCodeResult", "RspPIN" }.Select(c => new DataColumn(c)).ToArray());
                respondents.Columns.AddRange(new[] { "ResLanguage", "ResTimeZone", "ManualDialing", "panelistid", "ResLastCompQuest" }.Select(c => new DataColumn(c, typeof(int))).ToArray());
                respondents.Columns.AddRange(new[] { "ResCallBackDate", "ResLastCallDate" }.Select(c => new DataColumn(c, typeof(DateTime))).ToArray());
                respondents.Columns.Add("ResActive", typeof(bool));
                // Values in column order: respondent 1001, result CO, PIN 4711, language 1, time
                // zone 0, then nulls for ManualDialing, panelistid, ResLastCompQuest and both
                // dates, and ResActive true.
                respondents.Rows.Add("1001", "CO", "4711", 1, 0, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, true);
                // Each DataRow is wrapped as the upload task wraps its query rows; the single
                // mapping returned must carry the row's respondent 1001 as its CCID.
                RespondentBatchResult uploaded = proxy.UploadRespondents(21, moduleId, respondents.Rows.Cast<DataRow>().Select(r => new UploadRespondentsTask.RespondentDataRow(r)).ToArray(), DateTime.MinValue);
                Assert.Equal("1001", uploaded.RespondentIdsMapping.Single().CCID);

                DataTable questionnaire = new DataTable();
                questionnaire.Columns.AddRange(new[] { "Item", "Name", "Text" }.Select(c => new DataColumn(c)).ToArray());
                questionnaire.Rows.Add("BLOCK", "B1", "");
                questionnaire.Rows.Add("QUESTION", "AGE", "Your age, in \"years\"");
                // A block row and a question row whose text holds quotes; only the question name
                // AGE is expected back from the sync in Append mode.
                Assert.Equal(new[] { "AGE" }, proxy.SynchronizeSurvey(new UserInfoDTO(), moduleId, surveyId, questionnaire, "##Extracted##", ImportQuestionnaireOptions.Append));

                // A proxy for the context "other" is expected to be refused with HTTP 401, which
                // surfaces as a WebException whose Response is an HttpWebResponse.
                WebException refused = Assert.Throws<WebException>(() => ProxyFactory.Create(ProxyType.Acuity4, "other").GetUser("jdoe"));
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
            }
            catch (Exception ex)
            {
                // The assertion's own exception can't cross to the test's domain.
                throw new Exception(ex.ToString());
            }
        }
    }
}
