/*
 * Drives the questionnaire management client against the server that QuestionnaireServerFixture
 * hosts: a sign-in through QMService that opens the manager form, failed sign-ins with their
 * status texts, and the login window's reaction to an empty context. QMService keeps static state
 * shared by all these tests, which is why the class sits in the "Questionnaire client" collection
 * and why the first test disconnects at its end.
 */
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using Torrira.WebService.DataManager.Client;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Xunit;

namespace Torrira.Tests
{
    [Collection("Questionnaire client")]
    public class ClientSignInTests : IClassFixture<QuestionnaireServerFixture>
    {
        private readonly QuestionnaireServerFixture m_server;

        public ClientSignInTests(QuestionnaireServerFixture _server)
        {
            m_server = _server;
        }

        [Fact]
        public void CreatorSignsInAndTheManagerShowsFoldersAndQuestionnaires()
        {
            // a folder with a subfolder and a questionnaire, made as the manager's commands do
            Assert.True(QMService.Connect(m_server.Url, "demo", "demo", "Default", true));
            MethodResult result;
            // Parent id 0 makes a top-level folder; the id it returns is the parent of both the
            // subfolder and the questionnaire made next.
            int surveys = QMService.Proxy.CreateQuestionnaireGroup(0, "Surveys", out result);
            QMService.Proxy.CreateQuestionnaireGroup(surveys, "2024", out result);
            QMService.Proxy.CreateQuestionnaire(surveys, "Customers", out result);
            Assert.True(result.Success);

            // as a host window does: the login form signs in by itself, then shows the manager
            using (Form host = new Form())
            {
                host.Show();
                // The host form's window handle is passed as the owner, and the whole call runs on
                // the fixture's host thread, which has a message loop for the forms.
                QuestionnaireServerFixture.RunAsHost(() => new QuestionnaireManagementFormCreator().ShowQuestionnaireManagementForm(
                    m_server.Url, "demo", "demo", "Default", Path.GetTempPath(), "en", host.Handle.ToInt32()));
            }
            // The manager is reached through its static Instance, and its tree and grid through
            // their private field names, so renaming those fields breaks this test.
            QuestionnaireManagementForm manager = QuestionnaireManagementForm.Instance;
            UltraTree folders = QuestionnaireServerFixture.Field<UltraTree>(manager, "ultraTreeGroups");
            UltraGrid questionnaires = QuestionnaireServerFixture.Field<UltraGrid>(manager, "grdQuestionnaires");

            Assert.True(manager.Visible);
            // The status text names the host taken from the server URL and the user that signed
            // in.
            Assert.Equal("Connected to 127.0.0.1 as demo", QMService.ConnectionStatusText);
            Assert.Equal("Surveys", folders.Nodes[0].Text);
            Assert.Equal("2024", folders.Nodes[0].Nodes[0].Text);
            Assert.Equal(1, questionnaires.Rows.Count);
            Assert.Equal("Customers", questionnaires.Rows[0].Cells["Name"].Value);
            // Hiding and disconnecting on the host thread leaves QMService disconnected for the
            // next test of the collection.
            QuestionnaireServerFixture.RunAsHost(() =>
            {
                manager.Hide();
                QMService.Disconnect(false);
            });
        }

        /// <summary>
        /// A wrong password reaches the server and is refused by it; port 1 on the local machine
        /// has no listener, so that case fails before any login.
        /// </summary>
        [Theory]
        [InlineData("demo", "bad", true, "Login failed. Login Failed - unknown user or bad password")]
        [InlineData("demo", "demo", false, "Login failed. Login Failed - Server is down/inaccessible")]
        public void FailedSignInTellsTheReason(string _user, string _password, bool _serverUrl, string _status)
        {
            // connected starts as true, so the assertion proves that Connect returned false and
            // not that the lambda never ran.
            bool connected = true;
            string url = _serverUrl ? m_server.Url : "http://127.0.0.1:1";
            QuestionnaireServerFixture.RunAsHost(() => connected = QMService.Connect(url, _user, _password, "Default", true));

            Assert.False(connected);
            Assert.False(QMService.IsConnected);
            Assert.Equal(_status, QMService.ConnectionStatusText);
        }

        [Fact]
        public void LoginWindowReportsAnEmptyContextAndTakesTheLoginAgain()
        {
            string message = null;
            bool loginEnabled = false;
            // The second delegate sees the forms opened during the action; message ?? keeps the
            // text of the first message box only, and returning false leaves the form to the
            // fixture.
            QuestionnaireServerFixture.RunAsHost(() =>
            {
                using (LoginForm login = new LoginForm())
                {
                    login.Show();
                    login.txtServerAddress.Text = m_server.Url;
                    login.txtContext.Text = "";
                    login.txtUSerName.Text = "demo";
                    login.txtPassword.Text = "demo";
                    // Login() is called directly; with an empty context it fails as an invalid URL
                    // and enables the login button again, so the user can retry.
                    login.Login();
                    loginEnabled = QuestionnaireServerFixture.Field<Button>(login, "m_loginButton").Enabled;
                }
            }, _form =>
            {
                message = message ?? QuestionnaireServerFixture.MessageBoxText(_form);
                return false;
            });

            Assert.Equal("Login failed. Login Failed - Invalid Url", message);
            Assert.Equal(ConnectionState.LoginFailed, QMService.Instance.ConnectionStatus);
            Assert.True(loginEnabled);
        }
    }
}
