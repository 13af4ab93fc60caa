/*
 * Dialog with a questionnaire name box and a .que file box with a browse button. A file passed in
 * or picked names the questionnaire after the file name without its extension. Execute reports
 * whether OK was pressed and hands back both texts either way.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Torrira.WebService.DataManager.Client
{
    /// <summary>
    /// Asks the name of a new questionnaire and, optionally, the .que file to publish into it.
    /// </summary>
    public class NewQuestionnaireDialog : Form
    {
        private readonly TextBox m_name = new TextBox();
        private readonly TextBox m_queFile = new TextBox();

        public NewQuestionnaireDialog(string _localQueFileName)
        {
            this.Text = ResourceProvider.GetString("NewQuestionnaire_Title");
            this.ClientSize = new Size(360, 150);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            AddLabel("Global_Questionnaire", 8);
            m_name.Location = new Point(8, 28);
            m_name.Width = 344;
            AddLabel("NewQuestionnaire_QueFile", 60);
            m_queFile.Location = new Point(8, 80);
            m_queFile.Width = 260;
            Button browseButton = new Button();
            browseButton.Text = ResourceProvider.GetString("Global_Browse");
            browseButton.Location = new Point(276, 78);
            browseButton.Click += (_sender, _e) => BrowseQueFile();
            this.Controls.AddRange(new Control[] { m_name, m_queFile, browseButton });
            // Top 116 puts the buttons below the file row at 80.
            OkCancelButtons.Add(this, 116);

            // a file dropped or chosen beforehand names the questionnaire
            if (_localQueFileName.Length > 0)
            {
                m_queFile.Text = _localQueFileName;
                // Expects a non-null string, with empty meaning no file. Any name is set from the
                // file here, before the user can type: Survey.que gives Survey.
                m_name.Text = Path.GetFileNameWithoutExtension(_localQueFileName);
            }
        }

        private void AddLabel(string _textKey, int _top)
        {
            Label label = new Label();
            label.Text = ResourceProvider.GetString(_textKey);
            label.Location = new Point(8, _top);
            label.AutoSize = true;
            this.Controls.Add(label);
        }

        private void BrowseQueFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "*.que|*.que";
                // Opens in the manager form's working directory, and the filter lists only .que
                // files.
                dialog.InitialDirectory = QuestionnaireManagementForm.WorkingDirectory;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_queFile.Text = dialog.FileName;
                    // Unlike the constructor, browsing keeps a name already typed and fills only
                    // an empty one.
                    if (m_name.Text.Length == 0)
                    {
                        m_name.Text = Path.GetFileNameWithoutExtension(dialog.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// True on OK, with the questionnaire name and the .que file (empty when none) given.
        /// </summary>
        public static bool Execute(string _localQueFileName, out string _questionnaireName, out string _queFileName)
        {
            using (NewQuestionnaireDialog dialog = new NewQuestionnaireDialog(_localQueFileName))
            {
                bool ok = dialog.ShowDialog() == DialogResult.OK;
                // Both texts are read even on Cancel, so callers must check the returned flag.
                // Neither is trimmed or validated, and an empty file box means no file.
                _questionnaireName = dialog.m_name.Text;
                _queFileName = dialog.m_queFile.Text;
                return ok;
            }
        }
    }
}
