/*
 * Fetches a questionnaire's error messages as a DataSet, lets the user edit its first table in a
 * grid bound straight to it, and sends the DataSet back only when it has changes and the user
 * chose to save. Execute runs the whole sequence: fetch, mark the fetched rows unchanged, show the
 * grid, decide whether to save, then update.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;

namespace Torrira.WebService.DataManager.Client
{
    /// <summary>
    /// Edits the error messages of a questionnaire (0: the system's messages) on the server.
    /// </summary>
    public class ErrorMessagesDialog : Form
    {
        public ErrorMessagesDialog(DataTable _messages)
        {
            this.Text = ResourceProvider.GetString("ErrorMessages_Title");
            this.ClientSize = new Size(560, 360);
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;

            DataGridView grid = new DataGridView();
            grid.Location = new Point(8, 8);
            grid.Size = new Size(544, 312);
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Binding edits the table in place, so the DataSet later passed to UpdateErrorMessages
            // already holds the grid's edits.
            grid.DataSource = _messages;
            this.Controls.Add(grid);
            OkCancelButtons.Add(this, 326);
        }

        /// <summary>
        /// Shows the messages; saves them on OK, or on Cancel when the user wants the changes kept.
        /// </summary>
        public static void Execute(QuestionnaireManagerService _proxy, int _questionnaireId)
        {
            MethodResult webResult;
            DataSet messages = _proxy.GetErrorMessages(_questionnaireId, out webResult);
            // When the error handler says not to go on, no dialog is shown.
            if (!webResult.HandleWebServiceResult())
            {
                return;
            }
            // Fetched rows now count as unchanged, so HasChanges afterwards reflects only the
            // user's edits.
            messages.AcceptChanges();
            using (ErrorMessagesDialog dialog = new ErrorMessagesDialog(messages.Tables[0]))
            {
                bool save = dialog.ShowDialog() == DialogResult.OK;
                // Cancel or close with pending edits asks the user; Yes is treated like OK.
                if (!save && messages.HasChanges())
                {
                    save = MessageBox.Show(ResourceProvider.GetString("ErrorMessageDialog_SavePendingModificationsPrompt"), ResourceProvider.GetString("Global_Confirmation"),
                                           MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                }
                // OK without edits sends nothing; the update's result goes to the error handler
                // and its return value is not used.
                if (save && messages.HasChanges())
                {
                    _proxy.UpdateErrorMessages(_questionnaireId, messages).HandleWebServiceResult();
                }
            }
        }
    }
}
