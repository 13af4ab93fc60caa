/*
 * Drives the questionnaire library's client windows against the server run by
 * QuestionnaireServerFixture. Each test seeds items through a signed-in
 * QuestionnaireLibraryService and calls a QLibServiceClient entry point through Host, which
 * answers the windows that open with queued actions. Controls are reached by private field name
 * and clicked through PerformClick by reflection; message box texts collect in m_messages for the
 * checks. Results are then read back from the service with Stored. The Collection attribute keeps
 * these tests from running in parallel with others of the same collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using Torrira.QLib.DataModel;
using Torrira.WebService.DataManager.Client;
using Torrira.WebService.DataManager.Client.QLib;
using Torrira.WebService.DataManager.Client.QuestionnaireLibraryManager;
using Vx_Common;
using Xunit;
using static Torrira.Tests.QuestionnaireServerFixture;

namespace Torrira.Tests
{
    /// <summary>
    /// The questionnaire library through the host's calls (QLibServiceClient) against the stand-in
    /// server, its windows driven as a user would.
    /// </summary>
    [Collection("Questionnaire client")]
    public class QLibClientTests : IClassFixture<QuestionnaireServerFixture>
    {
        /// <summary>
        /// Shared by all tests of the class; it supplies the server URL and stores the sign-in the
        /// client reads.
        /// </summary>
        private readonly QuestionnaireServerFixture m_server;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test sees only its own message texts
        /// and answer failures.
        /// </summary>
        private readonly List<string> m_messages = new List<string>();

        public QLibClientTests(QuestionnaireServerFixture _server)
        {
            m_server = _server;
        }

        #region Helpers
        /// <summary>
        /// Reads the named field and calls its public PerformClick through reflection, so buttons
        /// and menu items are clicked the same way a user would.
        /// </summary>
        private static void Click(object _owner, string _name)
        {
            object item = Field<object>(_owner, _name);
            item.GetType().GetMethod("PerformClick").Invoke(item, null);
        }

        /// <summary>The library calls read the server and the user from the client's saved settings.</summary>
        private QLibServiceClient SignedIn(string _user)
        {
            // The user name doubles as the password; a client made afterwards uses that sign-in.
            m_server.KeepSignIn(_user, _user);
            return new QLibServiceClient();
        }

        private QuestionnaireLibraryService Library()
        {
            // A fresh cookie container keeps the login session across this service object's calls;
            // demo/demo on Default must log in, and each test logs out at its end.
            QuestionnaireLibraryService library = new QuestionnaireLibraryService { CookieContainer = new CookieContainer(), Url = m_server.Url + "/QuestionnaireLibraryService.asmx" };
            Assert.True(library.LoginEx("demo", "demo", "Default"));
            return library;
        }

        /// <summary>
        /// Wraps a typed answer, so the queue holds the form type and an untyped action that casts
        /// the form back.
        /// </summary>
        private static Tuple<Type, Action<Form>> On<T>(Action<T> _answer) where T : Form
        {
            return On(typeof(T), _form => _answer((T)_form));
        }

        /// <summary>
        /// Used directly for form types that can't be named at compile time, such as the file
        /// dialog's inner form.
        /// </summary>
        private static Tuple<Type, Action<Form>> On(Type _type, Action<Form> _answer)
        {
            return Tuple.Create(_type, _answer);
        }

        /// <summary>
        /// Runs the call on the client tests' UI thread, as a host does. Each answer runs, in turn, on the
        /// next window of its type once it is shown (a library window once its sign-in has loaded it);
        /// message boxes are answered OK and their texts kept; after 60 s the modal windows left are closed.
        /// </summary>
        private void Host(Action _call, params Tuple<Type, Action<Form>>[] _answers)
        {
            // Answers are consumed in order, and only the one at the head of the queue can fire,
            // so they must be passed in the order their windows appear.
            Queue<Tuple<Type, Action<Form>>> answers = new Queue<Tuple<Type, Action<Form>>>(_answers);
            DateTime deadline = DateTime.Now.AddSeconds(60);
            // The fixture calls this back while the call runs; each pass handles at most one form
            // and returns.
            QuestionnaireServerFixture.RunAsHost(_call, _first =>
            {
                // Forms owned by other threads and hidden ones are skipped; reversing
                // Application.OpenForms visits later-listed forms first, so a popup is handled
                // before the window beneath it.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(_f => !_f.InvokeRequired && _f.Visible).Reverse())
                {
                    // A message box is answered OK and its text kept before any queued answer is
                    // considered.
                    if (QuestionnaireServerFixture.MessageBoxText(form) != null)
                    {
                        m_messages.Add(QuestionnaireServerFixture.MessageBoxText(form));
                        form.DialogResult = DialogResult.OK;
                        return true;
                    }
                    QLibBaseWindow window = form as QLibBaseWindow;
                    // A library window matches only after its state panel is hidden and its
                    // connect thread has ended; any other form matches on type alone.
                    if (answers.Count > 0 && answers.Peek().Item1.IsInstanceOfType(form)
                        && (window == null || (!Field<Panel>(window, "panel_State").Visible && !Field<System.Threading.Thread>(window, "connectThread").IsAlive)))
                    {
                        Action<Form> answer = answers.Dequeue().Item2;
                        // BeginInvoke queues the answer on the form's message loop instead of
                        // running it inside this pass, so the answer can open modal windows that
                        // later passes handle.
                        form.BeginInvoke((MethodInvoker)(() =>
                        {
                            try
                            {
                                answer(form);
                            }
                            catch (Exception x)
                            {
                                m_messages.Add(x.ToString());
                                form.Close();
                            }
                        }));
                        return true;
                    }
                    // After the deadline only modal forms are closed, so a dialog nobody answers
                    // ends the call instead of hanging the test.
                    if (form.Modal && DateTime.Now > deadline)
                    {
                        form.Close();
                        return true;
                    }
                }
                return true;
            });
            // Any answer left unused fails the test, with the collected messages as the reason.
            Assert.True(answers.Count == 0, string.Join("\n", m_messages));
        }

        private static void Raise(Control _control, string _on, EventArgs _e)
        {
            // Invokes a protected On... method of Control by name to raise the event as the
            // framework would; used for drag and drop, which a test can't perform with the mouse.
            typeof(Control).GetMethod(_on, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_control, new object[] { _e });
        }

        private static QLibItem Stored(QuestionnaireLibraryService _library, QLibItemType _type, string _name)
        {
            // Finds the item by type and name in the service's item list; Single fails if there
            // are none or several.
            DataRow row = _library.GetItems().Tables[0].Select("ItemType=" + (int)_type + " AND Name='" + _name + "'").Single();
            // Questions and choice lists have their own getters; the file types go through GetFile
            // with the type's value minus 2 as its second argument.
            DataSet item = _type == QLibItemType.Question ? _library.GetQuestion((int)row["ItemId"])
                : _type == QLibItemType.ChoiceList ? _library.GetChoiceList((int)row["ItemId"]) : _library.GetFile((int)row["ItemId"], (int)_type - 2);
            return QLibItemFactory.Instance.QLibItemsFromDataSet(item).Single();
        }

        private static void Seed(QuestionnaireLibraryService _library, QLibItemType _type, string _name, string _content = "")
        {
            // The factory makes an empty item of the type; only files take the content, and the
            // item is stored through the service.
            QLibItem item = QLibItemFactory.Instance.CreateQLibItem(_type);
            item.Name = _name;
            if (item is QLibFile)
                ((QLibFile)item).FileContent = _content;
            _library.UpdateItem(item.ToDataSet());
        }
        #endregion

        [Fact]
        public void EditorCreatesEditsRenamesMovesAndDeletesItems()
        {
            // Text imported into the include file; deleted at the end.
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "<p>Welcome</p>");
            QuestionnaireLibraryService library = Library();
            Seed(library, QLibItemType.Question, "Age");
            // Set in the editor answer and used by the file dialog answer, which runs after it.
            OpenFileDialog open = null;
            // The four answers fire in the order their windows appear: the editor, the folder
            // popup from New Folder, the web tool dialog, then the file dialog.
            Host(() => SignedIn("demo").ManageQuestionnaireLibrairy("", "", "", "", Path.GetTempPath(), "en", 0),
                On<QLibManagement>(_editor =>
                {
                    ItemTreeView tree = Field<ItemTreeView>(_editor, "itemTreeView1");
                    UltraTreeNode questions = tree.GetRootNodeByType(QLibItemType.Question);
                    questions.Selected = true;
                    // New Folder opens the FolderPopup answered below with the name Demographics,
                    // under the selected question root.
                    Click(_editor, "ToolStripMenuItem_NewFolder");
                    UltraTreeNode folder = questions.Nodes.Single(_n => _n.Text == "Demographics");

                    // a question begun in the folder, then cancelled
                    folder.Selected = true;
                    Click(_editor, "ToolStripMenuItem_NewQuestion");
                    // Cancel hides the save group again without storing the begun question.
                    Click(_editor, "button_Cancel");
                    Assert.False(Field<GroupBox>(_editor, "groupBox_Save").Visible);

                    // a choice list
                    tree.GetRootNodeByType(QLibItemType.ChoiceList).Selected = true;
                    Click(_editor, "ToolStripMenuItem_NewChoiceList");
                    Field<TextBox>(_editor, "textBox_ItemName").Text = "Yes-No";
                    object list = Field<object>(_editor, "choicesCtrl");
                    // AddChoice adds a grid row whose label is then set.
                    Click(list, "toolStripButton_AddChoice");
                    Field<UltraGrid>(list, "ultraGrid_Choices").Rows[0].Cells["Column_Label"].Value = "Yes";
                    Click(_editor, "button_Save");
                    // The list read back from the service has one choice whose English text is
                    // Yes.
                    Assert.Equal("Yes", ((QLibChoiceList)Stored(library, QLibItemType.ChoiceList, "Yes-No")).Choices.Single().GetText("en"));

                    // a question with its texts, choices, condition mask and web tool, then its French texts
                    Click(_editor, "ToolStripMenuItem_NewQuestion");
                    Field<TextBox>(_editor, "textBox_ItemName").Text = "Gender";
                    QuestionCtrl question = Field<QuestionCtrl>(_editor, "questionCtrl");
                    Field<TextBox>(question, "textBox_QuestionShortLabel").Text = "Gender";
                    object choices = Field<object>(question, "choicesEditorControl");
                    UltraGrid grid = Field<UltraGrid>(choices, "ultraGrid_Choices");
                    foreach (string label in new[] { "Male", "Female", "Other" })
                    {
                        Click(choices, "toolStripButton_AddChoice");
                        // After each add the new row's code is the row count, giving codes 1, 2
                        // and 3.
                        grid.Rows[grid.Rows.Count - 1].Cells["Column_Code"].Value = grid.Rows.Count.ToString();
                        grid.Rows[grid.Rows.Count - 1].Cells["Column_Label"].Value = label;
                    }
                    // The condition mask is set through its integer menu item; the stored mask is
                    // expected to be $E 0 0.
                    Click(Field<object>(question, "questionConditionMaskControl1"), "integerEToolStripMenuItem");
                    // Opens the web tool dialog answered below; picking the first tool of the
                    // first group is expected to give the name Horizontal slider and id 1.
                    Click(question, "button_BrowseWebTools");
                    Assert.Equal("Horizontal slider", Field<TextBox>(question, "textBox_WebToolName").Text);
                    Click(_editor, "button_Save");
                    // After saving, the new question is the selected node, directly under the
                    // question root.
                    UltraTreeNode gender = tree.LastSelectedNode;
                    Assert.Same(questions, gender.Parent);
                    gender.Selected = true;
                    Click(_editor, "button_Edit");
                    // Switching to fr edits the French texts of the same question in the same
                    // controls and grid rows.
                    Field<ComboBox>(_editor, "comboBox_Language").SelectedValue = "fr";
                    Field<TextBox>(question, "textBox_QuestionShortLabel").Text = "Sexe";
                    grid.Rows[0].Cells["Column_Label"].Value = "Homme";
                    // Activating the third row, Other, makes RemoveChoice delete it, so the stored
                    // list keeps two choices and Female has no French text.
                    grid.Rows[2].Activate();
                    Click(choices, "toolStripButton_RemoveChoice");
                    Click(_editor, "button_Save");
                    QLibQuestion stored = (QLibQuestion)Stored(library, QLibItemType.Question, "Gender");
                    Assert.Equal(new[] { "Gender", "Sexe" }, new[] { stored.GetTextByLangId("en").ShortLabel, stored.GetTextByLangId("fr").ShortLabel });
                    Assert.Equal(new[] { "Male/Homme", "Female/" }, stored.ChoiceList.Choices.Select(_c => _c.GetText("en") + "/" + _c.GetText("fr")));
                    Assert.Equal("$E 0 0", stored.Mask);
                    Assert.Equal(1, stored.WebToolID);

                    // an include file imported from a text file, renamed in the tree
                    tree.GetRootNodeByType(QLibItemType.IncludeFile).Selected = true;
                    Click(_editor, "ToolStripMenuItem_NewIncludeFile");
                    Field<TextBox>(_editor, "textBox_ItemName").Text = "header";
                    // The file control's OpenFileDialog is kept for the dialog answer below.
                    open = Field<OpenFileDialog>(Field<object>(_editor, "fileControl"), "openFileDialog1");
                    // Mono's dialog would open on the desktop folder, which a server lacks
                    open.InitialDirectory = Path.GetDirectoryName(text);
                    Click(Field<object>(_editor, "fileControl"), "toolStripButton_ImportFromFile");
                    Click(_editor, "button_Save");
                    // The saved include file is the last selected node; Rename puts it into edit
                    // mode, and the edit box is found among the tree's child controls.
                    tree.LastSelectedNode.Selected = true;
                    Click(_editor, "ToolStripMenuItem_Rename");
                    UltraTree nodes = Field<UltraTree>(tree, "ultraTree1");
                    nodes.Controls.OfType<TextBox>().Single().Text = "page header";
                    // EndEdit(false) commits the typed name, which renames the stored item.
                    tree.LastSelectedNode.EndEdit(false);
                    Assert.Equal("<p>Welcome</p>", ((QLibFile)Stored(library, QLibItemType.IncludeFile, "page header")).FileContent);

                    // the questions dragged together into the folder, then the folder deleted with them
                    gender.Selected = true;
                    // Age joins the selection as by a Ctrl+click (Mono's modifier keys can't be held from a test)
                    Field<List<UltraTreeNode>>(nodes.SelectedNodes, "Nodes").Add(questions.Nodes.Single(_n => _n.Text == "Age"));
                    // The drag data carries the selected nodes, as a drag out of the tree would.
                    DataObject dragged = new DataObject(nodes.SelectedNodes);
                    Rectangle bounds = folder.Bounds;
                    // A point near the folder node's left edge at mid-height, in screen
                    // coordinates as DragEventArgs expects.
                    Point target = nodes.PointToScreen(new Point(bounds.Left + 4, bounds.Top + bounds.Height / 2));
                    // DragOver comes first so the tree takes the drop target and the allowed
                    // effect before DragDrop moves the nodes.
                    Raise(nodes, "OnDragOver", new DragEventArgs(dragged, 0, target.X, target.Y, DragDropEffects.Move, DragDropEffects.None));
                    Raise(nodes, "OnDragDrop", new DragEventArgs(dragged, 0, target.X, target.Y, DragDropEffects.Move, DragDropEffects.Move));
                    Assert.Same(folder, gender.Parent);
                    DataTable items = library.GetItems().Tables[0];
                    // Each moved item's ParentId in the service equals the folder node's Key.
                    Assert.Equal(folder.Key, items.Select("Name='Gender'")[0]["ParentId"].ToString());
                    Assert.Equal(folder.Key, items.Select("Name='Age'")[0]["ParentId"].ToString());
                    folder.Selected = true;
                    // Delete asks for confirmation in a message box, which Host answers OK; the
                    // folder goes with the questions it holds.
                    Click(_editor, "toolStripMenuItem_Delete");
                    // A removed node no longer belongs to a tree view.
                    Assert.Null(folder.TreeView);
                    _editor.Close();
                }),
                On<FolderPopup>(_popup =>
                {
                    _popup.FolderName = "Demographics";
                    Click(_popup, "button_Ok");
                }),
                On<Torrira.WebTools.SelectToolDialog>(_tools =>
                {
                    TreeView tools = _tools.Controls.OfType<TreeView>().Single();
                    tools.SelectedNode = tools.Nodes[0].Nodes[0];
                    _tools.AcceptButton.PerformClick();
                }),
                On(typeof(CommonDialog).Assembly.GetType("System.Windows.Forms.CommonDialog+DialogForm"), _dialog =>
                {
                    // The file name is typed into the dialog's combo box and Open is pressed, both
                    // reached as private fields of the dialog.
                    Field<ComboBox>(open, "fileNameComboBox").Text = text;
                    Click(open, "openSaveButton");
                }));

            // The only message expected is the delete confirmation; any other text comes from a
            // failing answer.
            Assert.True(m_messages.Count == 1, string.Join("\n", m_messages));
            Assert.StartsWith("The item 'Demographics' and all its sub-items will be deleted", m_messages.Single());
            // Deleting the folder also removed Gender from the service.
            Assert.Empty(library.GetItems().Tables[0].Select("Name IN ('Demographics', 'Gender')"));
            library.Logout();
            File.Delete(text);
        }

        [Theory]
        [InlineData(QLibItemType.Question)]
        [InlineData(QLibItemType.ChoiceList)]
        [InlineData(QLibItemType.JavascriptFile)]
        [InlineData(QLibItemType.IncludeFile)]
        public void SelectionHandsBackTheChosenItemOrNullOnCancel(QLibItemType _type)
        {
            QuestionnaireLibraryService library = Library();
            // The content x only matters for the two file types; Seed ignores it for the others.
            Seed(library, _type, "chosen " + _type, "x");
            QLibServiceClient client = SignedIn("demo");
            IVoxDataSet chosen = null, cancelled = null;
            // The first call picks the seeded item and imports it; the second passes -1 as the
            // type and closes the selector, which must make it return null.
            Host(() => chosen = client.SelectItemFromLibrary((int)_type, "", "", "", "", Path.GetTempPath(), "en", 0),
                On<QLibItemSelector>(_selector =>
                {
                    ItemTreeView tree = Field<ItemTreeView>(_selector, "itemTreeView1");
                    tree.GetRootNodeByType(_type).Nodes.Single(_n => _n.Text == "chosen " + _type).Selected = true;
                    Click(_selector, "button_Import");
                }));
            Host(() => cancelled = client.SelectItemFromLibrary(-1, "", "", "", "", Path.GetTempPath(), "en", 0),
                On<QLibItemSelector>(_selector => Click(_selector, "button_Close")));

            // The returned data set turns back into exactly one item of the seeded type and name.
            QLibItem item = QLibItemFactory.Instance.QLibItemsFromDataSet(((VoxDataSet)chosen).DataSet).Single();
            Assert.Equal(new object[] { _type, "chosen " + _type }, new object[] { item.GetQItemType(), item.Name });
            Assert.Null(cancelled);
            library.Logout();
        }

        [Fact]
        public void HostsItemGoesIntoTheChosenFolderUnderAUniqueName()
        {
            QuestionnaireLibraryService library = Library();
            Seed(library, QLibItemType.JavascriptFile, "tracker");
            DataTable items = library.GetItems().Tables[0];
            // The folder is made under the root row picked by ParentId 0 and ItemType 3; its id is
            // kept to compare with the added item's ParentId.
            int folder = library.CreateFolder("Analytics", (int)items.Select("ParentId=0 AND ItemType=3")[0]["UniqueItemId"]);

            // the host fills the empty data set of the item type
            QLibServiceClient client = SignedIn("demo");
            DataSet item = ((VoxDataSet)client.CreateItemDataSet((int)QLibItemType.JavascriptFile)).DataSet;
            QLibJavascriptFile script = new QLibJavascriptFile { Name = "tracker", FileContent = "track();" };
            // The row is built from the data set's own table, so its columns match.
            item.Tables[0].Rows.Add(script.ToDataRow(item.Tables[0]));
            Host(() => client.AddItem(new VoxDataSet(item), "", "", "", "", Path.GetTempPath(), "en", 0),
                On<QLibItemSelector>(_selector =>
                {
                    ItemTreeView tree = Field<ItemTreeView>(_selector, "itemTreeView1");
                    tree.GetRootNodeByType(QLibItemType.JavascriptFile).Nodes.Single(_n => _n.Text == "Analytics").Selected = true;
                    // Select puts the item into Analytics; the name tracker is taken, so the
                    // client shows the uniqueness message and stores the item as tracker (2).
                    Click(_selector, "button_Select");
                }));

            Assert.Equal("Object name must be unique across questionnaire.", m_messages.Single());
            DataRow added = library.GetItems().Tables[0].Select("Name='tracker (2)'").Single();
            Assert.Equal(folder, (int)added["ParentId"]);
            Assert.Equal("track();", ((QLibFile)Stored(library, QLibItemType.JavascriptFile, "tracker (2)")).FileContent);
            library.Logout();
        }

        [Fact]
        public void EmptyItemDataSetsHoldTheTablesOfTheirType()
        {
            QLibServiceClient client = new QLibServiceClient();
            // Lists the table names in order and marks a table that has rows with !, so each
            // expected string also shows that the tables are empty.
            Func<QLibItemType, string> tables = _type => string.Join(" ", ((VoxDataSet)client.CreateItemDataSet((int)_type)).DataSet.Tables.Cast<DataTable>()
                .Select(_t => _t.TableName + (_t.Rows.Count > 0 ? "!" : "")));

            Assert.Equal("QLibQuestion QLibQuestionText QLibChoiceList QLibChoice QLibChoiceText", tables(QLibItemType.Question));
            Assert.Equal("QLibChoiceList QLibChoice QLibChoiceText", tables(QLibItemType.ChoiceList));
            Assert.Equal("QLibJavascriptFile", tables(QLibItemType.JavascriptFile));
            Assert.Equal("QLibIncludeFile", tables(QLibItemType.IncludeFile));
            // A folder gets a data set with no tables.
            Assert.Equal("", tables(QLibItemType.Folder));
        }

        [Fact]
        public void GuestMayEditQuestionsOnly()
        {
            QuestionnaireLibraryService library = Library();
            Seed(library, QLibItemType.Question, "guest question");
            Seed(library, QLibItemType.ChoiceList, "guest list");
            Host(() => SignedIn("guest").ManageQuestionnaireLibrairy("", "", "", "", Path.GetTempPath(), "en", 0),
                On<QLibManagement>(_editor =>
                {
                    ItemTreeView tree = Field<ItemTreeView>(_editor, "itemTreeView1");
                    Func<string, bool> enabled = _name => Field<ToolStripItem>(_editor, _name).Enabled;
                    // The guest has all four New commands disabled.
                    Assert.Equal(new[] { false, false, false, false }, new[] { "ToolStripMenuItem_NewQuestion", "ToolStripMenuItem_NewChoiceList",
                        "ToolStripMenuItem_NewJavascriptFile", "ToolStripMenuItem_NewIncludeFile" }.Select(enabled));
                    tree.GetRootNodeByType(QLibItemType.Question).Nodes.Single(_n => _n.Text == "guest question").Selected = true;
                    // On a question, Edit and Rename are enabled but Delete is not; on a choice
                    // list all three are disabled.
                    Assert.Equal(new[] { true, true, false }, new[] { Field<Button>(_editor, "button_Edit").Enabled, enabled("ToolStripMenuItem_Rename"), enabled("toolStripMenuItem_Delete") });
                    tree.GetRootNodeByType(QLibItemType.ChoiceList).Nodes.Single(_n => _n.Text == "guest list").Selected = true;
                    Assert.Equal(new[] { false, false, false }, new[] { Field<Button>(_editor, "button_Edit").Enabled, enabled("ToolStripMenuItem_Rename"), enabled("toolStripMenuItem_Delete") });
                    _editor.Close();
                }));
            // No message box appeared and no answer failed.
            Assert.Empty(m_messages);
            library.Logout();
        }

        [Fact]
        public void FindMarksTheMatchingItemsAndReplaceChangesTheFileText()
        {
            QuestionnaireLibraryService library = Library();
            Seed(library, QLibItemType.IncludeFile, "greeting", "Hello world, world");
            QLibManagement editor = null;
            Host(() => SignedIn("demo").ManageQuestionnaireLibrairy("", "", "", "", Path.GetTempPath(), "en", 0),
                On<QLibManagement>(_editor =>
                {
                    // a folder made in this session has no description
                    editor = _editor;
                    ItemTreeView tree = Field<ItemTreeView>(_editor, "itemTreeView1");
                    tree.GetRootNodeByType(QLibItemType.IncludeFile).Selected = true;
                    // New Folder brings up the FolderPopup answer, which names the folder Pages.
                    Click(_editor, "ToolStripMenuItem_NewFolder");
                    // Find opens the first FindAndReplacePopup, which searches GREET; the one
                    // match reported is greeting, found regardless of case, and it gets a marker
                    // image.
                    Click(_editor, "ToolStripMenuItem_Find");
                    UltraTreeNode greeting = tree.GetRootNodeByType(QLibItemType.IncludeFile).Nodes.Single(_n => _n.Text == "greeting");
                    Assert.Equal(1, greeting.RightImages.Count);
                    greeting.Selected = true;
                    Click(_editor, "button_Edit");
                    // The file control's Find and Replace opens a second FindAndReplacePopup,
                    // handled by the next queued answer.
                    Click(Field<object>(_editor, "fileControl"), "ToolStripMenuItem_FindAndReplace");
                }),
                On<FolderPopup>(_popup =>
                {
                    _popup.FolderName = "Pages";
                    Click(_popup, "button_Ok");
                }),
                On<FindAndReplacePopup>(_find =>
                {
                    // The Find Next button must lie wholly inside the popup's client area.
                    Assert.True(_find.ClientRectangle.Contains(Field<Button>(_find, "button_FindNext").Bounds));
                    Field<TextBox>(_find, "textBox_FindWhat").Text = "GREET";
                    Click(_find, "button_FindNext");
                }),
                On<FindAndReplacePopup>(_replace =>
                {
                    Field<TextBox>(_replace, "textBox_FindWhat").Text = "world";
                    Field<TextBox>(_replace, "textBox_ReplaceWith").Text = "there";
                    // Replace All changes both occurrences; saving stores the new text, and
                    // closing the editor ends the call.
                    Click(_replace, "button_ReplaceAll");
                    _replace.Close();
                    Click(editor, "button_Save");
                    editor.Close();
                }));

            Assert.Equal("Found matching items: 1", m_messages.Single());
            Assert.Equal("Hello there, there", ((QLibFile)Stored(library, QLibItemType.IncludeFile, "greeting")).FileContent);
            library.Logout();
        }

        [Fact]
        public void FindNextAfterTheToolbarFindsTheTopMatchAndReplacingItByAShorterTextSearchesOn()
        {
            QuestionnaireLibraryService library = Library();
            Seed(library, QLibItemType.IncludeFile, "welcome", "Hello world");
            QLibManagement editor = null;
            Host(() => SignedIn("demo").ManageQuestionnaireLibrairy("", "", "", "", Path.GetTempPath(), "en", 0),
                On<QLibManagement>(_editor =>
                {
                    editor = _editor;
                    Field<ItemTreeView>(_editor, "itemTreeView1").GetRootNodeByType(QLibItemType.IncludeFile).Nodes.Single(_n => _n.Text == "welcome").Selected = true;
                    Click(_editor, "button_Edit");
                    Click(Field<object>(_editor, "fileControl"), "ToolStripMenuItem_FindAndReplace");
                }),
                On<FindAndReplacePopup>(_replace =>
                {
                    Field<TextBox>(_replace, "textBox_FindWhat").Text = "Hello";
                    Field<TextBox>(_replace, "textBox_ReplaceWith").Text = "Hi";
                    // The toolbar button is used before Find Next, which must then select the top
                    // match, Hello.
                    Click(_replace, "toolStripButton_FindAndReplace");
                    Click(_replace, "button_FindNext");
                    Assert.Equal("Hello", _replace.TextBoxReference.SelectedText);
                    // Replace substitutes the selected match and searches on; no other Hello
                    // exists, so Cannot find 'Hello' is the only message kept.
                    Click(_replace, "button_Replace");
                    Assert.Equal("Hi world", _replace.TextBoxReference.Text);
                    _replace.Close();
                    editor.Close();
                }));

            Assert.Equal("Cannot find 'Hello'", m_messages.Single());
            library.Logout();
        }

        [Fact]
        public void IncludeFileIsPublishedIntoTheChosenQuestionnaire()
        {
            QuestionnaireLibraryService library = Library();
            Seed(library, QLibItemType.IncludeFile, "footer", "<p>Merci à vous</p>");
            // The questionnaire manager service is signed in with the same demo account to create
            // a group Library holding a questionnaire Survey, which the QuestionnaireTree answer
            // selects.
            Assert.True(QMService.Connect(m_server.Url, "demo", "demo", "Default", true));
            Torrira.WebService.DataManager.Client.QuestionnaireManager.MethodResult result;
            int questionnaire = QMService.Proxy.CreateQuestionnaire(QMService.Proxy.CreateQuestionnaireGroup(0, "Library", out result), "Survey", out result);
            Host(() => SignedIn("demo").ManageQuestionnaireLibrairy("", "", "", "", Path.GetTempPath(), "en", 0),
                On<QLibManagement>(_editor =>
                {
                    Field<ItemTreeView>(_editor, "itemTreeView1").GetRootNodeByType(QLibItemType.IncludeFile).Nodes.Single(_n => _n.Text == "footer").Selected = true;
                    // Publishing opens the QuestionnaireTree answered below; the editor is closed
                    // once the publish call has returned.
                    Click(_editor, "ToolStripMenuItem_PublishIntoQuestionnaire");
                    _editor.Close();
                }),
                On<QuestionnaireTree>(_tree =>
                {
                    UltraTree questionnaires = Field<UltraTree>(_tree, "ultraTreeGroups");
                    questionnaires.Nodes.Single(_n => _n.Text == "Library").Nodes.Single(_n => _n.Text == "Survey").Selected = true;
                    Click(_tree, "button_Select");
                }));

            // The file list is read through the questionnaire service before disconnecting.
            DataSet files = QMService.Proxy.GetIncludeFileList(questionnaire, out result);
            QMService.Disconnect(false);
            // one byte a character: the text goes as ISO-8859-1
            Assert.Equal(new object[] { "footer.html", 19L }, files.Tables[0].Rows.Cast<DataRow>().Single().ItemArray.Take(2));
            Assert.Equal("Finished transfer of the include file.", m_messages.Single());
            library.Logout();
        }
    }
}
