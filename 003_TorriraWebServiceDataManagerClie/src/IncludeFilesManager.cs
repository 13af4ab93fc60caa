/*
 * Dialog that turns the first table of a DataSet into a checkable list view, with one column per
 * table column and one item per row, and returns the FileName values of the rows the user checked.
 * Execute builds and shows it, then on OK walks the checked items, whose tags hold those names.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Torrira.WebService.DataManager.Client
{
    /// <summary>
    /// Lists the include files of a questionnaire (first table of the server's list) and lets the
    /// user pick some of them.
    /// </summary>
    public class IncludeFilesManager : Form
    {
        private readonly ListView m_files = new ListView();

        public IncludeFilesManager(DataSet _includeFiles, string _prompt)
        {
            this.Text = ResourceProvider.GetString("IncludeFiles_Title");
            this.ClientSize = new Size(480, 320);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            Label prompt = new Label();
            prompt.Text = _prompt;
            prompt.Location = new Point(8, 8);
            prompt.Size = new Size(464, 20);
            m_files.Location = new Point(8, 32);
            m_files.Size = new Size(464, 246);
            m_files.View = View.Details;
            m_files.CheckBoxes = true;
            m_files.FullRowSelect = true;
            this.Controls.Add(prompt);
            this.Controls.Add(m_files);
            OkCancelButtons.Add(this, 286);

            // Only the first table is shown, and it needs a FileName column: row["FileName"]
            // throws while the dialog is built if that column is absent.
            DataTable files = _includeFiles.Tables[0];
            foreach (DataColumn column in files.Columns)
            {
                // The first column is 200 pixels wide and every other column 120.
                m_files.Columns.Add(column.ColumnName, column.Ordinal == 0 ? 200 : 120);
            }
            foreach (DataRow row in files.Rows)
            {
                // Column 0 becomes the item text and the rest become subitems in table order, so
                // they line up under the headers added above.
                ListViewItem item = m_files.Items.Add(row[0].ToString());
                for (int i = 1; i < files.Columns.Count; i++)
                {
                    item.SubItems.Add(row[i].ToString());
                }
                // The tag, not the displayed text, is what Execute returns, so FileName need not
                // be the first column.
                item.Tag = row["FileName"].ToString();
            }
        }

        /// <summary>
        /// True on OK, with the names (FileName) of the files checked.
        /// </summary>
        public static bool Execute(DataSet _includeFiles, string _prompt, out IList<string> _selectedFiles)
        {
            List<string> selected = new List<string>();
            // Assigned before the dialog shows, so on Cancel the caller gets an empty list rather
            // than null.
            _selectedFiles = selected;
            using (IncludeFilesManager dialog = new IncludeFilesManager(_includeFiles, _prompt))
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                foreach (ListViewItem item in dialog.m_files.CheckedItems)
                {
                    selected.Add((string)item.Tag);
                }
                return true;
            }
        }
    }
}
