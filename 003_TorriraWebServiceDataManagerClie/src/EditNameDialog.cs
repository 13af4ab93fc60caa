/*
 * Modal dialog that shows the caller's prompt above a text box filled with the given name. Execute
 * builds it, shows it, and on OK writes the typed text back through the ref parameter, leaving it
 * unchanged on Cancel or close.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Torrira.WebService.DataManager.Client
{
    /// <summary>
    /// Asks a name (of a new or renamed folder or questionnaire).
    /// </summary>
    public class EditNameDialog : Form
    {
        private readonly TextBox m_name = new TextBox();

        public EditNameDialog(string _prompt, string _name)
        {
            // The title is a fixed resource text; the caller's prompt goes into the label below
            // it.
            this.Text = ResourceProvider.GetString("Global_SpecifyNamePrompt");
            this.ClientSize = new Size(320, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            Label prompt = new Label();
            prompt.Text = _prompt;
            prompt.Location = new Point(8, 8);
            prompt.Size = new Size(304, 20);
            m_name.Location = new Point(8, 32);
            m_name.Width = 304;
            m_name.Text = _name;
            this.Controls.Add(prompt);
            this.Controls.Add(m_name);
            // Top 66 puts the buttons under the text box at 32.
            OkCancelButtons.Add(this, 66);
        }

        /// <summary>
        /// Shows the prompt with the name given; true and the name typed on OK.
        /// </summary>
        public static bool Execute(string _prompt, ref string _name)
        {
            using (EditNameDialog dialog = new EditNameDialog(_prompt, _name))
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                // Read before the using block disposes the dialog; the text comes back as typed,
                // untrimmed and possibly empty.
                _name = dialog.m_name.Text;
                return true;
            }
        }
    }
}
