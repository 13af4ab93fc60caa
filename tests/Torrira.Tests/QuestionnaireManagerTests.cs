/*
 * Drives the questionnaire manager window from tests: it calls the window's private menu handlers
 * by reflection and checks the results on the server. Each test creates its folders and
 * questionnaires through a separate SOAP session signed in as demo. It then signs in through the
 * form creator, selects a tree node and a grid row, and runs a command. Dialogs that open during
 * the command are answered by the callback in Run, which collects message-box texts and uses
 * m_name and m_dialog. These fields must be set before Run is called. The window is a shared
 * static instance, so Dispose hides it, disconnects and resets the UI culture before the next
 * test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using Torrira.WebService.DataManager.Client;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Xunit;

namespace Torrira.Tests
{
    /// <summary>
    /// The commands of the questionnaire manager, run as its menus run them on the window a host
    /// opens, against the stand-in server; the dialogs they open are answered as a user would.
    /// </summary>
    [Collection("Questionnaire client")]
    public class QuestionnaireManagerTests : IClassFixture<QuestionnaireServerFixture>, IDisposable
    {
        /// <summary>
        /// The class fixture is shared by every test in this class; it provides the server's Url
        /// and its DataFolder on disk.
        /// </summary>
        private readonly QuestionnaireServerFixture m_server;
        /// <summary>
        /// A session that is separate from the window's own, used to set up data and to read back
        /// what the server holds.
        /// </summary>
        private readonly QuestionnaireManagerService m_demo;
        /// <summary>
        /// Forms already handled by Run's callback; HashSet.Add returns false for a form seen
        /// before, so each dialog is answered once.
        /// </summary>
        private readonly HashSet<Form> m_answered = new HashSet<Form>();
        /// <summary>
        /// The texts of the message boxes in the order they appeared; the tests assert the whole
        /// list.
        /// </summary>
        private readonly List<string> m_messages = new List<string>();
        private QuestionnaireManagementForm m_manager;
        private string m_name;
        /// <summary>
        /// By default, any other dialog is answered with OK.
        /// </summary>
        private Func<Form, bool> m_dialog = _form => true;

        public QuestionnaireManagerTests(QuestionnaireServerFixture _server)
        {
            m_server = _server;
            m_demo = Session("demo");
        }

        public void Dispose()
        {
            QuestionnaireServerFixture.RunAsHost(() =>
            {
                m_manager?.Hide();
                QMService.Disconnect(false);
                // Resets the thread's UI culture to English, so a language passed to SignIn does
                // not carry over into the next test.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            });
        }

        private QuestionnaireManagerService Session(string _user)
        {
            // Each proxy gets its own CookieContainer so that its ASMX session cookie is kept
            // between calls and demo and guest sessions stay apart.
            QuestionnaireManagerService proxy = new QuestionnaireManagerService { Url = m_server.Url + "/QuestionnaireManagerService.asmx", CookieContainer = new CookieContainer() };
            // The user name is also used as the password.
            Assert.True(proxy.LoginEx(_user, _user, "Default"));
            return proxy;
        }

        /// <summary>A top folder with questionnaires, made on the server; gives their ids.</summary>
        private int[] Folder(string _name, params string[] _questionnaires)
        {
            MethodResult result;
            // Parent 0 creates a top-level folder, which is where Open starts its search; the
            // method returns the ids of the questionnaires, not of the folder.
            int folder = m_demo.CreateQuestionnaireGroup(0, _name, out result);
            // ToArray forces the lazy Select to run here, so the questionnaires exist on the
            // server before the method returns.
            return _questionnaires.Select(_q => m_demo.CreateQuestionnaire(folder, _q, out result)).ToArray();
        }

        private DataTable List(string _table)
        {
            MethodResult result;
            // The list is fetched fresh on every call, so assertions see the server's state rather
            // than the window's.
            return m_demo.GetQuestionnaireList(out result).Tables[_table];
        }

        private string Status
        {
            // Private controls are read by their field names; renaming a field in the window
            // breaks these properties.
            get { return QuestionnaireServerFixture.Field<ToolStripStatusLabel>(m_manager, "toolStripStatusLabelConnectionStatus").Text; }
        }

        private UltraGrid Grid
        {
            get { return QuestionnaireServerFixture.Field<UltraGrid>(m_manager, "grdQuestionnaires"); }
        }

        /// <summary>Signs in as a host does: the login window signs in by itself and opens the manager.</summary>
        private void SignIn(string _language = "en")
        {
            QuestionnaireServerFixture.RunAsHost(() =>
            {
                using (Form host = new Form())
                {
                    // The host form is shown so it has a window handle to pass as the manager's
                    // owner; the using block disposes it once the call returns.
                    host.Show();
                    new QuestionnaireManagementFormCreator().ShowQuestionnaireManagementForm(m_server.Url, "demo", "demo", "Default", Path.GetTempPath(), _language, host.Handle.ToInt32());
                }
            });
            // The creator leaves its window in the static Instance, which is where the tests pick
            // it up.
            m_manager = QuestionnaireManagementForm.Instance;
        }

        /// <summary>Selects a folder ("Top/Sub") in the tree and a questionnaire of it in the grid.</summary>
        private void Open(string _folder, string _questionnaire = null)
        {
            QuestionnaireServerFixture.RunAsHost(() =>
            {
                UltraTree tree = QuestionnaireServerFixture.Field<UltraTree>(m_manager, "ultraTreeGroups");
                UltraTreeNode node = null;
                foreach (string name in _folder.Split('/'))
                {
                    // Walks the path one name at a time from the tree's root, so "Folders/New"
                    // finds the top node "Folders" and then its child "New"; First throws, failing
                    // the test, if a name is missing.
                    node = (node == null ? tree.Nodes : node.Nodes).Cast<UltraTreeNode>().First(_node => _node.Text == name);
                }
                tree.ActiveNode = node;
                if (_questionnaire != null)
                {
                    this.Grid.ActiveRow = this.Grid.Rows.Cast<UltraGridRow>().First(_row => (string)_row.Cells["Name"].Value == _questionnaire);
                }
            });
        }

        /// <summary>
        /// Runs a command of the manager as its menu does; message boxes are answered OK (their texts
        /// kept), name dialogs get m_name, other dialogs go to m_dialog (true: answer OK).
        /// </summary>
        private void Run(string _command, params object[] _args)
        {
            // Handlers are looked up by name among private instance methods; if the name is wrong
            // the result is null and the Invoke below throws.
            MethodInfo command = typeof(QuestionnaireManagementForm).GetMethod(_command, BindingFlags.Instance | BindingFlags.NonPublic);
            // The callback sees each form that appears while the command runs; returning false
            // leaves that form alone.
            QuestionnaireServerFixture.RunAsHost(() => command.Invoke(m_manager, _args), _form =>
            {
                // Skips the manager itself and any form already answered.
                if (_form == m_manager || !m_answered.Add(_form))
                {
                    return false;
                }
                if (QuestionnaireServerFixture.MessageBoxText(_form) != null)
                {
                    m_messages.Add(QuestionnaireServerFixture.MessageBoxText(_form));
                }
                else if (_form is EditNameDialog || _form is NewQuestionnaireDialog)
                {
                    // The first text box of a name dialog gets m_name; an empty m_name is how a
                    // test asks for an empty name.
                    _form.Controls.OfType<TextBox>().First().Text = m_name;
                }
                else if (!m_dialog(_form))
                {
                    // When m_dialog returns false, the form is counted as handled but given no
                    // DialogResult, so it has to close itself, as the login test relies on.
                    return true;
                }
                // Setting DialogResult on a modal form closes it with OK.
                _form.DialogResult = DialogResult.OK;
                return true;
            });
        }

        [Fact]
        public void FoldersAreCreatedRenamedAndDeleted()
        {
            Folder("Folders");
            SignIn();
            Open("Folders");

            m_name = "New";
            Run("toolStripMenuItemNewGroup_Click", null, EventArgs.Empty);
            // ParentId IS NOT NULL shows that the new folder was created under the selected
            // "Folders" and not at the top level.
            Assert.Single(List("Groups").Select("Name='New' AND ParentId IS NOT NULL"));

            Open("Folders/New");
            m_name = "Renamed";
            Run("RenameSelectedGroup");
            Assert.Single(List("Groups").Select("Name='Renamed'"));

            Open("Folders/Renamed");
            Run("DeleteSelectedGroup");
            Assert.Empty(List("Groups").Select("Name='Renamed'"));
            // The delete confirmation is the only message box; Run answers it OK, so the deletion
            // goes ahead.
            Assert.Equal(new[] { "Are you sure you want to delete the folder  and all its content?" }, m_messages);
        }

        [Fact]
        public void QuestionnairesAreCreatedRenamedAndDeleted()
        {
            Folder("Questionnaires");
            SignIn();
            Open("Questionnaires");

            m_name = "Visitors";
            Run("CreateNewQuestionnaire", "");
            Open("Questionnaires", "Visitors");

            m_name = "Guests";
            Run("RenameSelectedQuestionnaire");
            Assert.Equal("Guests", this.Grid.ActiveRow.Cells["Name"].Value);
            Assert.Single(List("Questionnaires").Select("Name='Guests'"));

            Run("DeleteSelectedQuestionnaire");
            Assert.Empty(List("Questionnaires").Select("Name='Guests'"));
            // The folder held only this questionnaire, so the grid is empty once it is deleted.
            Assert.Equal(0, this.Grid.Rows.Count);
        }

        [Theory]
        [InlineData("CreateNewGroup", "Names", "The folder already holds a folder of that name")]
        [InlineData("RenameSelectedQuestionnaire", "", "Specify name.")]
        public void EmptyOrUsedNameIsRefusedWithTheServersMessage(string _command, string _name, string _message)
        {
            Folder("Names", "Named");
            SignIn();
            Open("Names", "Named");

            m_name = _name;
            // Invoke needs exactly the handler's parameter count: CreateNewGroup takes one
            // argument, 0 here, and the rename takes none.
            Run(_command, _command == "CreateNewGroup" ? new object[] { 0 } : new object[0]);

            Assert.Equal(new[] { _message }, m_messages);
            // The folder and questionnaire made at setup are still there exactly once, so the
            // refused name changed nothing.
            Assert.Single(List("Groups").Select("Name='Names'"));
            Assert.Single(List("Questionnaires").Select("Name='Named'"));
        }

        [Fact]
        public void LockAndUnlockShowInTheLockColumn()
        {
            Folder("Locks", "Locked");
            SignIn();
            Open("Locks", "Locked");

            Run("ChangeSelectedQuestionnaireLockStatus", true, false);
            Assert.NotNull(this.Grid.ActiveRow.Cells["LockStatus"].Value);
            Assert.True((bool)List("Questionnaires").Select("Name='Locked'")[0]["Locked"]);

            Run("ChangeSelectedQuestionnaireLockStatus", false, false);
            Assert.Null(this.Grid.ActiveRow.Cells["LockStatus"].Value);
            Assert.False((bool)List("Questionnaires").Select("Name='Locked'")[0]["Locked"]);
        }

        [Fact]
        public void LockOfAnotherUserStopsDeleteAndUnlock()
        {
            int questionnaire = Folder("Others", "Theirs")[0];
            // The guest session takes the lock before demo signs in, so the window loads the
            // questionnaire as locked by someone else.
            Assert.True(Session("guest").LockQuestionnaire(questionnaire).Success);
            SignIn();
            Open("Others", "Theirs");

            Run("DeleteSelectedQuestionnaire");
            Run("ChangeSelectedQuestionnaireLockStatus", false, false);

            // The first message is the delete being refused; the last is the unlock being refused,
            // and the lock stays set on the server.
            Assert.Equal("This questionnaire is locked, please unlock it before proceding.", m_messages.First());
            Assert.Equal("The questionnaire is locked by guest", m_messages.Last());
            Assert.Single(List("Questionnaires").Select("Name='Theirs' AND Locked=true"));
        }

        [Fact]
        public void ProjectsUsingTheQuestionnaireShowWithTheirStatus()
        {
            int questionnaire = Folder("Projects", "Used")[0];
            // Two projects point at the questionnaire and one points at 0; only the first two
            // should be listed.
            File.WriteAllText(Path.Combine(m_server.DataFolder, "Default", "Projects.xml"), "<Projects>"
                + "<Project><ID>21</ID><Name>Live</Name><Path>/p</Path><Status>3</Status><QuestionnaireId>" + questionnaire + "</QuestionnaireId></Project>"
                + "<Project><ID>22</ID><Name>Pilot</Name><Path>/p</Path><Status>2</Status><QuestionnaireId>" + questionnaire + "</QuestionnaireId></Project>"
                + "<Project><ID>23</ID><Name>Other</Name><Path>/p</Path><Status>1</Status><QuestionnaireId>0</QuestionnaireId></Project></Projects>");
            SignIn();
            Open("Projects", "Used");

            List<string> shown = new List<string>();
            m_dialog = _form =>
            {
                foreach (ListViewItem item in _form.Controls.OfType<ListView>().Single().Items)
                {
                    shown.Add(item.Text + " " + item.SubItems[1].Text + " " + item.ImageIndex);
                }
                return true;
            };
            Run("toolStripMenuItem9_Click_1", null, EventArgs.Empty);

            // Expected rows are id, name and image index: Live with Status 3 shows image 2, and
            // Pilot with Status 2 shows image 1.
            Assert.Equal(new[] { "21 Live 2", "22 Pilot 1" }, shown);
        }

        [Fact]
        public void IncludeFilesAreListedAndTheChosenOnesDeleted()
        {
            int questionnaire = Folder("Includes", "With files")[0];
            string folder = Path.Combine(m_server.DataFolder, "Default", "Questionnaires", questionnaire.ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "intro.html"), "<p>Hello</p>");
            File.WriteAllText(Path.Combine(folder, "survey.css"), "body {}");
            SignIn();
            Open("Includes", "With files");

            List<string> listed = new List<string>();
            m_dialog = _form =>
            {
                foreach (ListViewItem item in _form.Controls.OfType<ListView>().Single().Items)
                {
                    listed.Add(item.Text);
                    // Only survey.css is checked, so it is the only file that should be deleted.
                    item.Checked = item.Text == "survey.css";
                }
                return true;
            };
            Run("DeleteIncludeFiles");
            QuestionnaireServerFixture.RunAsHost(() =>
            {
                // Pumps the host's message loop until survey.css is gone or 10 seconds pass, so
                // the test does not assume the file is already deleted when Run returns.
                for (DateTime end = DateTime.Now.AddSeconds(10); File.Exists(Path.Combine(folder, "survey.css")) && DateTime.Now < end; )
                {
                    Application.DoEvents();
                }
            });

            // The listed names are sorted first, so the test does not depend on the order the
            // dialog shows them in.
            Assert.Equal(new[] { "intro.html", "survey.css" }, listed.OrderBy(_name => _name));
            Assert.Equal(new[] { "intro.html" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }

        [Theory]
        [InlineData("toolStripMenuItemEditErrorMessages_Click", true)]
        [InlineData("toolStripMenuItem9_Click", false)]
        public void ErrorMessagesAreReadChangedAndSaved(string _command, bool _ofQuestionnaire)
        {
            // Naming the folder and questionnaire after the command gives each theory case its own
            // items.
            int questionnaire = Folder(_command, _command)[0];
            DataSet messages = new DataSet();
            DataTable table = messages.Tables.Add("ErrorMessage");
            table.Columns.Add("ErrorId");
            table.Columns.Add("Language");
            table.Columns.Add("ErrorText");
            table.Rows.Add("REQUIRED", "EN", "Please answer.");
            // Id 0 holds the global messages, which both commands read at first.
            Assert.True(m_demo.UpdateErrorMessages(0, messages).Success);
            SignIn();
            Open(_command, _command);

            List<string> read = new List<string>();
            m_dialog = _form =>
            {
                // The dialog's grid is bound to a DataTable; editing its row changes the data the
                // command saves when the dialog gets OK.
                DataTable shown = (DataTable)_form.Controls.OfType<DataGridView>().Single().DataSource;
                read.Add((string)shown.Rows[0]["ErrorText"]);
                shown.Rows[0]["ErrorText"] = "Answer, please.";
                return true;
            };
            Run(_command, null, EventArgs.Empty);

            MethodResult result;
            Assert.Equal(new[] { "Please answer." }, read);
            // The questionnaire command saves under the questionnaire's id and leaves id 0 at
            // "Please answer."; the global command changes id 0 itself.
            Assert.Equal("Answer, please.", m_demo.GetErrorMessages(_ofQuestionnaire ? questionnaire : 0, out result).Tables[0].Rows[0]["ErrorText"]);
            Assert.Equal(_ofQuestionnaire ? "Please answer." : "Answer, please.", m_demo.GetErrorMessages(0, out result).Tables[0].Rows[0]["ErrorText"]);
        }

        [Fact]
        public void DroppedSessionSignsInAgainAndGoesOn()
        {
            Folder("Dropped", "Kept");
            SignIn();
            Open("Dropped");
            // Ends the window's session on the server while the window still holds it as
            // connected.
            QMService.Proxy.Logout();

            Run("RefreshData");

            // No message box appears: the refresh signs in again on its own.
            Assert.Empty(m_messages);
            Assert.True(QMService.Proxy.IsUserStillConnected());
            Assert.Equal("Kept", this.Grid.Rows[0].Cells["Name"].Value);
            Assert.Equal("Connected to 127.0.0.1 as demo", this.Status);
        }

        [Fact]
        public void ClosingSignsOutAndConnectSignsInAgain()
        {
            Folder("Again", "Back");
            SignIn();

            // Close leaves the same window object in m_manager, hidden and disconnected; the login
            // command below shows it again.
            QuestionnaireServerFixture.RunAsHost(() => m_manager.Close());
            Assert.False(m_manager.Visible);
            Assert.Equal("Disconnected", this.Status);

            m_dialog = _form =>
            {
                ((LoginForm)_form).Login();
                // Login signs in from the dialog; returning false keeps Run from setting a
                // DialogResult on it.
                return false;
            };
            Run("loginToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.True(m_manager.Visible);
            Assert.Equal("Connected to 127.0.0.1 as demo", this.Status);
            Assert.Contains("Again", QuestionnaireServerFixture.Field<UltraTree>(m_manager, "ultraTreeGroups").Nodes.Cast<UltraTreeNode>().Select(_node => _node.Text));
        }

        [Fact]
        public void TheHostsLanguageGivesTheWindowsTexts()
        {
            SignIn("fr");

            // With "fr" passed by the host, the status text comes out in French.
            Assert.Equal("Connecté à 127.0.0.1 en tant que demo", this.Status);
        }
    }
}
