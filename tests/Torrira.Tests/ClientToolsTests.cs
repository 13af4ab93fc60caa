/*
 * Drives two client tools against the fixture's server: the appearance scheme window, which lists
 * a context's schemes and saves one to a file, and the question editor's web tool browser, which
 * picks a tool from a catalogue tree. The UI runs on the fixture's host thread, and the dialogs it
 * opens are answered by a callback that looks at each form and returns true when it has acted on
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torrira.QLib.DataModel;
using Torrira.WebService.DataManager.Client;
using Torrira.WebTools.Tools;
using Xunit;

namespace Torrira.Tests
{
    [Collection("Questionnaire client")]
    public class ClientToolsTests : IClassFixture<QuestionnaireServerFixture>
    {
        private readonly QuestionnaireServerFixture m_server;

        public ClientToolsTests(QuestionnaireServerFixture _server)
        {
            m_server = _server;
        }

        /// <summary>
        /// Searches all nested controls and takes the first match; a name with no match throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static T Find<T>(Control _parent, string _name) where T : Control
        {
            return (T)_parent.Controls.Find(_name, true)[0];
        }

        /// <summary>
        /// Opens the schemes window on the sign-in that the login window keeps in the settings,
        /// saves the scheme at _save (if any) and gives the names listed and the message box shown.
        /// </summary>
        private string[] ManageSchemes(string _password, string _folder, int _save, out string _message)
        {
            // KeepSignIn stores the user and password where the login window reads them, which is
            // why every sign-in argument of ManageAppearanceSchemes is left empty.
            m_server.KeepSignIn("demo", _password);
            string[] names = null;
            string message = null;
            // The callback can be called many times for the same form, so it keeps its progress in
            // names and message between calls.
            QuestionnaireServerFixture.RunAsHost(() => new AppearanceSchemeServiceClient().ManageAppearanceSchemes("", "", "", "", _folder, "en", 0), _form =>
            {
                if (_form is AppearanceSchemeManagementForm)
                {
                    ListView list = Find<ListView>(_form, "listViewSchemeList");
                    // The list is read once, when it is enabled and filled and its first item has
                    // a Tag or a message box has already shown; a failed sign-in lists only an
                    // untagged item, so there the message is the sign that loading is done.
                    if (names == null && list.Enabled && list.Items.Count > 0 && (list.Items[0].Tag != null || message != null))
                    {
                        names = list.Items.Cast<ListViewItem>().Select(_item => _item.Text).ToArray();
                        if (_save < 0)
                            return false;
                        list.Items[_save].Selected = true;
                        // BeginInvoke lets this callback return before the Save As click opens its
                        // dialog, which the callback has to answer on a later call.
                        _form.BeginInvoke((Action)Find<Button>(_form, "buttonSaveAs").PerformClick);
                        return true;
                    }
                    // Keeps waiting while the list is unread or, when saving, until the saved file
                    // appears in _folder; after that the window is closed.
                    if (names == null || (_save >= 0 && Directory.GetFiles(_folder).Length == 0))
                        return false;
                    Find<Button>(_form, "buttonClose").PerformClick();
                    return true;
                }
                // A message box is recognised by MessageBoxText returning text; its text is kept
                // and the box closed.
                if (QuestionnaireServerFixture.MessageBoxText(_form) != null)
                {
                    message = QuestionnaireServerFixture.MessageBoxText(_form);
                    _form.Close();
                    return true;
                }
                // Any other modal form here is the save dialog, accepted with its default button
                // so it keeps the name it proposed.
                if (_form.Modal)
                {
                    _form.AcceptButton.PerformClick();
                    return true;
                }
                return false;
            });
            _message = message;
            return names;
        }

        [Fact]
        public void SchemesAreListedAndSaveAsWritesTheChosenOne()
        {
            // Writes two schemes into the Default context's AppearanceSchemes.xml in the server's
            // data folder; the second, Blue.v2, is the one saved below.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(m_server.DataFolder, "Default")).FullName, "AppearanceSchemes.xml"), "<AppearanceSchemes>"
                + "<Scheme><Id>1</Id><Name>Classic</Name><Text>body { color: black; }</Text></Scheme>"
                + "<Scheme><Id>2</Id><Name>Blue.v2</Name><Text>body { color: blue; }</Text></Scheme></AppearanceSchemes>");
            string folder = Directory.CreateDirectory(Path.Combine(m_server.DataFolder, "schemes")).FullName;
            string message;

            // Index 1 selects Blue.v2, and the file must hold exactly that scheme's Text.
            Assert.Equal(new[] { "Classic", "Blue.v2" }, ManageSchemes("demo", folder, 1, out message));
            Assert.Null(message);
            // the dialog proposes the name up to its last dot and the extension que
            Assert.Equal("body { color: blue; }", File.ReadAllText(Path.Combine(folder, "Blue.que")));
        }

        [Fact]
        public void FailedSignInIsReportedAndListsNoScheme()
        {
            string message;
            // With a wrong password nothing is saved (-1), so the data folder is given only as a
            // place for the window to use.
            string[] names = ManageSchemes("bad", m_server.DataFolder, -1, out message);

            Assert.Equal("User not authenticated", message);
            // A failed sign-in still lists one item, with an empty name, rather than an empty
            // list.
            Assert.Equal(new[] { "" }, names);
        }

        [Fact]
        public void BrowseButtonPicksAToolFromTheCatalogue()
        {
            // The question starts on tool id 1, which the editor shows as "Horizontal slider".
            QLibQuestion question = new QLibQuestion(1, "Q1");
            question.WebToolID = 1;
            string[] listed = null;
            string before = null, after = null;
            QuestionnaireServerFixture.RunAsHost(() =>
            {
                using (Form editor = new Form())
                using (QuestionCtrl control = new QuestionCtrl())
                {
                    editor.Controls.Add(control);
                    editor.Show();
                    control.LoadQLibItem(question, "en");
                    control.EditMode = true;
                    TextBox toolName = Find<TextBox>(control, "textBox_WebToolName");
                    before = toolName.Text;
                    Find<Button>(control, "button_BrowseWebTools").PerformClick();
                    after = toolName.Text;
                    // SaveChanges writes the picked tool back into question, which the assertions
                    // on WebToolID check afterwards.
                    control.SaveChanges("en");
                }
            }, _form =>
            {
                // The browse dialog is the form holding a TreeView: its top nodes are tool types
                // and their children are tools, flattened in that order into listed.
                TreeView tree = _form.Controls.OfType<TreeView>().FirstOrDefault();
                if (tree == null)
                    return false;
                listed = tree.Nodes.Cast<TreeNode>().SelectMany(_type => new[] { _type.Text }.Concat(_type.Nodes.Cast<TreeNode>().Select(_tool => _tool.Text))).ToArray();
                // The second tool under the first type is "Vertical slider", whose id 2 is
                // expected in the question after the dialog is accepted.
                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                _form.AcceptButton.PerformClick();
                return true;
            });

            Assert.Equal("Horizontal slider", before);
            Assert.Equal(new[] { "Slider", "Horizontal slider", "Vertical slider" }, listed);
            Assert.Equal("Vertical slider", after);
            // the chosen id goes into the question, and the tool's parameters and script follow from it
            Assert.Equal(2, question.WebToolID);
            Assert.Equal("<script type=\"text/javascript\" src=\"js/torrira.slider.js\" ></script>", WebToolsTests.CatalogueManager().GetToolScriptsHtml(question.WebToolID));
            Assert.IsType<TorriraSliderParams>(WebToolsTests.CatalogueManager().CreateWebToolParamsInstance(question.WebToolID));
        }
    }
}
