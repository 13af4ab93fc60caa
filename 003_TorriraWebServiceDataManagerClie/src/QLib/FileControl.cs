/*
 * A WinForms control that edits the description and text content of a QLibFile. LoadQLibItem
 * clears both fields, keeps the item in m_file and copies its values into the boxes. SaveChanges
 * writes the box text back onto that same object and returns it. EditMode switches both boxes and
 * the toolbar on or off together with the base flag. The toolbar handlers all act on the content
 * box: undo and clipboard commands, word wrap, find or replace popups, and importing a disk file's
 * full text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Torrira.QLib.DataModel;
using Torrira.DataManager;
using Torrira;

namespace Torrira.WebService.DataManager.Client.QLib
{
    public class FileControl : QLibBaseControl
    {
        /// <summary>
        /// Holds the item from the last successful LoadQLibItem. SaveChanges reads it without a
        /// null check, so a QLibFile must be loaded before saving.
        /// </summary>
        public QLibFile m_file;

        private System.ComponentModel.IContainer components = null;
        private TextBox textBox_Description;
        private Label label1;
        private GroupBox groupBox2;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton_ImportFromFile;
        private OpenFileDialog openFileDialog1;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem ToolStripMenuItem_Undo;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem ToolStripMenuItem_Cut;
        private ToolStripMenuItem ToolStripMenuItem_Copy;
        private ToolStripMenuItem ToolStripMenuItem_Paste;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem ToolStripMenuItem_SelectAll;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem ToolStripMenuItem_WordWrap;
        private ToolStripDropDownButton toolStripDropDownButton_Search;
        private ToolStripMenuItem ToolStripMenuItem_Find;
        private ToolStripMenuItem ToolStripMenuItem_FindAndReplace;
        private RichTextBox textBox_FileContent;
        private Panel panel1;


        public FileControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Items that are not QLibFile are ignored, so the previous m_file and the current field
        /// text stay as they were.
        /// </summary>
        public override void LoadQLibItem(QLibItem _item, string _langId)
        {
            if (_item is QLibFile)
            {
                Clear();

                m_file = (QLibFile)_item;

                FillFields();
            }
        }

        /// <summary>
        /// Changes the loaded object in place, and the returned reference is m_file itself.
        /// Whatever text is in the boxes at call time, including imported content, is what gets
        /// stored.
        /// </summary>
        public override QLibItem SaveChanges(string _langId)
        {
            m_file.Description = textBox_Description.Text;

            m_file.FileContent = textBox_FileContent.Text;

            
            return m_file;
        }


        public override void LanguageChanged(string _oldLangId, string _newLangId)
        {
            base.LanguageChanged(_oldLangId, _newLangId);
        }


        public override bool EditMode
        {
            get
            {
                return base.EditMode;
            }
            set
            {
                // The base flag is set first; the three controls below then follow the same value.
                base.EditMode = value;

                textBox_Description.Enabled = value;

                textBox_FileContent.Enabled = value;

                // Turning off the toolbar also blocks import, the edit menu and search whenever
                // the control is not in edit mode.
                toolStrip1.Enabled = value;
            }
        }

        public override void Clear()
        {
            textBox_Description.Text = "";

            textBox_FileContent.Text = "";
        }


        void FillFields()
        {
            textBox_Description.Text = m_file.Description;

            textBox_FileContent.Text = m_file.FileContent;
        }






        #region Edit-buttons

        /// <summary>
        /// Only runs when the dialog returns OK and a name was chosen. The whole file then replaces
        /// the content box text, not the stored item, until SaveChanges is called.
        /// </summary>
        private void toolStripButton_ImportFromFile_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string filename = openFileDialog1.FileName;

                if (!string.IsNullOrEmpty(filename))
                {
                    try
                    {
                        System.IO.StreamReader sr = new System.IO.StreamReader(filename);

                        textBox_FileContent.Text = sr.ReadToEnd();

                        sr.Close();
                    }
                    catch (Exception exc)
                    {
                        // Shows the exception message and stack trace followed by a localized
                        // text, and leaves the content box unchanged.
                        MessageBox.Show(exc.Message + "\r\n" + exc.StackTrace + "\r\n" + ResourceProvider.GetString("QLib_UnableToReadFile") + exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void ToolStripMenuItem_Undo_Click(object sender, EventArgs e)
        {
            textBox_FileContent.Undo();
        }

        private void ToolStripMenuItem_Cut_Click(object sender, EventArgs e)
        {
            textBox_FileContent.Cut();
        }

        private void ToolStripMenuItem_Copy_Click(object sender, EventArgs e)
        {
            textBox_FileContent.Copy();
        }

        private void ToolStripMenuItem_Paste_Click(object sender, EventArgs e)
        {
            textBox_FileContent.Paste();
        }

        private void ToolStripMenuItem_SelectAll_Click(object sender, EventArgs e)
        {
            textBox_FileContent.SelectAll();
        }

        private void ToolStripMenuItem_WordWrap_Click(object sender, EventArgs e)
        {
            // CheckOnClick flips Checked before Click fires, so this copies the new state. Wrap
            // starts enabled because the item is created checked.
            textBox_FileContent.WordWrap = ToolStripMenuItem_WordWrap.Checked;
        }

        private void ToolStripMenuItem_Find_Click(object sender, EventArgs e)
        {
            // Each click opens a new non-modal popup owned by this control. It is given the
            // content box, so searches run against the unsaved text.
            FindAndReplacePopup popup = new FindAndReplacePopup();

            popup.WindowDisplayMode = FindAndReplacePopup.WindowMode.Find;

            popup.TextBoxReference = textBox_FileContent;

            popup.Show(this);
        }

        private void ToolStripMenuItem_FindAndReplace_Click(object sender, EventArgs e)
        {
            FindAndReplacePopup popup = new FindAndReplacePopup();

            popup.WindowDisplayMode = FindAndReplacePopup.WindowMode.FindAndReplace;

            popup.TextBoxReference = textBox_FileContent;

            popup.Show(this);
        }

        #endregion


        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, text and sizes come from the resource file by each control's name. The
        /// description panel and the content group box are added to this control in that order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileControl));
            this.textBox_Description = new TextBox();
            this.label1 = new Label();
            this.groupBox2 = new GroupBox();
            this.textBox_FileContent = new RichTextBox();
            this.toolStrip1 = new ToolStrip();
            this.toolStripDropDownButton1 = new ToolStripDropDownButton();
            this.ToolStripMenuItem_Undo = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.ToolStripMenuItem_Cut = new ToolStripMenuItem();
            this.ToolStripMenuItem_Copy = new ToolStripMenuItem();
            this.ToolStripMenuItem_Paste = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.ToolStripMenuItem_SelectAll = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.ToolStripMenuItem_WordWrap = new ToolStripMenuItem();
            this.toolStripDropDownButton_Search = new ToolStripDropDownButton();
            this.ToolStripMenuItem_Find = new ToolStripMenuItem();
            this.ToolStripMenuItem_FindAndReplace = new ToolStripMenuItem();
            this.toolStripButton_ImportFromFile = new ToolStripButton();
            this.openFileDialog1 = new OpenFileDialog();
            this.panel1 = new Panel();
            this.groupBox2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox_Description
            // 
            this.textBox_Description.AccessibleDescription = null;
            this.textBox_Description.AccessibleName = null;
            resources.ApplyResources(this.textBox_Description, "textBox_Description");
            this.textBox_Description.BackgroundImage = null;
            this.textBox_Description.Font = null;
            this.textBox_Description.Name = "textBox_Description";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.textBox_FileContent);
            this.groupBox2.Controls.Add(this.toolStrip1);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // textBox_FileContent
            // 
            this.textBox_FileContent.AccessibleDescription = null;
            this.textBox_FileContent.AccessibleName = null;
            resources.ApplyResources(this.textBox_FileContent, "textBox_FileContent");
            this.textBox_FileContent.BackgroundImage = null;
            this.textBox_FileContent.Font = null;
            this.textBox_FileContent.Name = "textBox_FileContent";
            // 
            // toolStrip1
            // 
            this.toolStrip1.AccessibleDescription = null;
            this.toolStrip1.AccessibleName = null;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.BackgroundImage = null;
            this.toolStrip1.Font = null;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripDropDownButton1,
                this.toolStripDropDownButton_Search,
                this.toolStripButton_ImportFromFile});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.AccessibleDescription = null;
            this.toolStripDropDownButton1.AccessibleName = null;
            resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
            this.toolStripDropDownButton1.BackgroundImage = null;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] {
                this.ToolStripMenuItem_Undo,
                this.toolStripSeparator1,
                this.ToolStripMenuItem_Cut,
                this.ToolStripMenuItem_Copy,
                this.ToolStripMenuItem_Paste,
                this.toolStripSeparator2,
                this.ToolStripMenuItem_SelectAll,
                this.toolStripSeparator3,
                this.ToolStripMenuItem_WordWrap});
            this.toolStripDropDownButton1.Image = Properties.Resources.edit;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // ToolStripMenuItem_Undo
            // 
            this.ToolStripMenuItem_Undo.AccessibleDescription = null;
            this.ToolStripMenuItem_Undo.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItem_Undo, "ToolStripMenuItem_Undo");
            this.ToolStripMenuItem_Undo.BackgroundImage = null;
            this.ToolStripMenuItem_Undo.Image = Properties.Resources.undo;
            this.ToolStripMenuItem_Undo.Name = "ToolStripMenuItem_Undo";
            this.ToolStripMenuItem_Undo.ShortcutKeyDisplayString = null;
            this.ToolStripMenuItem_Undo.Click += new EventHandler(this.ToolStripMenuItem_Undo_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.AccessibleDescription = null;
            this.toolStripSeparator1.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // ToolStripMenuItem_Cut
            // 
            this.ToolStripMenuItem_Cut.AccessibleDescription = null;
            this.ToolStripMenuItem_Cut.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItem_Cut, "ToolStripMenuItem_Cut");
            this.ToolStripMenuItem_Cut.BackgroundImage = null;
            this.ToolStripMenuItem_Cut.Image = Properties.Resources.cut;
            this.ToolStripMenuItem_Cut.Name = "ToolStripMenuItem_Cut";
            this.ToolStripMenuItem_Cut.ShortcutKeyDisplayString = null;
            this.ToolStripMenuItem_Cut.Click += new EventHandler(this.ToolStripMenuItem_Cut_Click);
            // 
            // ToolStripMenuItem_Copy
            // 
            this.ToolStripMenuItem_Copy.AccessibleDescription = null;
            this.ToolStripMenuItem_Copy.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItem_Copy, "ToolStripMenuItem_Copy");
            this.ToolStripMenuItem_Copy.BackgroundImage = null;
            this.ToolStripMenuItem_Copy.Image = Properties.Resources.copy;
            this.ToolStripMenuItem_Copy.Name = "ToolStripMenuItem_Copy";
            this.ToolStripMenuItem_Copy.ShortcutKeyDisplayString = null;
            this.ToolStripMenuItem_Copy.Click += new EventHandler(this.ToolStripMenuItem_Copy_Click);
            // 
            // ToolStripMenuItem_Paste
            // 
            this.ToolStripMenuItem_Paste.AccessibleDescription = null;
            this.ToolStripMenuItem_Paste.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItem_Paste, "ToolStripMenuItem_Paste");
            this.ToolStripMenuItem_Paste.BackgroundImage = null;
            this.ToolStripMenuItem_Paste.Image = Properties.Resources.paste;
            this.ToolStripMenuItem_Paste.Name = "ToolStripMenuItem_Paste";
            this.ToolStripMenuItem_Paste.ShortcutKeyDisplayString = null;
            this.ToolStripMenuItem_Paste.Click += new EventHandler(this.ToolStripMenuItem_Paste_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.AccessibleDescription = null;
            this.toolStripSeparator2.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // ToolStripMenuItem_SelectAll
            // 
            this.ToolStripMenuItem_SelectAll.AccessibleDescription = null;
            this.ToolStripMenuItem_SelectAll.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItem_SelectAll, "ToolStripMenuItem_SelectAll");
            this.ToolStripMenuItem_SelectAll.BackgroundImage = null;
            this.ToolStripMenuItem_SelectAll.Name = "ToolStripMenuItem_SelectAll";
            this.ToolStripMenuItem_SelectAll.ShortcutKeyDisplayString = null;
            this.ToolStripMenuItem_SelectAll.Click += new EventHandler(this.ToolStripMenuItem_SelectAll_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.AccessibleDescription = null;
            this.toolStripSeparator3.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // ToolStripMenuItem_WordWrap
            // 
            this.ToolStripMenuItem_WordWrap.AccessibleDescription = null;
            this.ToolStripMenuItem_WordWrap.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItem_WordWrap, "ToolStripMenuItem_WordWrap");
            this.ToolStripMenuItem_WordWrap.BackgroundImage = null;
            this.ToolStripMenuItem_WordWrap.Checked = true;
            this.ToolStripMenuItem_WordWrap.CheckOnClick = true;
            this.ToolStripMenuItem_WordWrap.CheckState = CheckState.Checked;
            this.ToolStripMenuItem_WordWrap.Name = "ToolStripMenuItem_WordWrap";
            this.ToolStripMenuItem_WordWrap.ShortcutKeyDisplayString = null;
            this.ToolStripMenuItem_WordWrap.Click += new EventHandler(this.ToolStripMenuItem_WordWrap_Click);
            // 
            // toolStripDropDownButton_Search
            // 
            this.toolStripDropDownButton_Search.AccessibleDescription = null;
            this.toolStripDropDownButton_Search.AccessibleName = null;
            resources.ApplyResources(this.toolStripDropDownButton_Search, "toolStripDropDownButton_Search");
            this.toolStripDropDownButton_Search.BackgroundImage = null;
            this.toolStripDropDownButton_Search.DropDownItems.AddRange(new ToolStripItem[] {
                this.ToolStripMenuItem_Find,
                this.ToolStripMenuItem_FindAndReplace});
            this.toolStripDropDownButton_Search.Image = Properties.Resources.find;
            this.toolStripDropDownButton_Search.Name = "toolStripDropDownButton_Search";
            // 
            // ToolStripMenuItem_Find
            // 
            this.ToolStripMenuItem_Find.AccessibleDescription = null;
            this.ToolStripMenuItem_Find.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItem_Find, "ToolStripMenuItem_Find");
            this.ToolStripMenuItem_Find.BackgroundImage = null;
            this.ToolStripMenuItem_Find.Image = Properties.Resources.find_text;
            this.ToolStripMenuItem_Find.Name = "ToolStripMenuItem_Find";
            this.ToolStripMenuItem_Find.ShortcutKeyDisplayString = null;
            this.ToolStripMenuItem_Find.Click += new EventHandler(this.ToolStripMenuItem_Find_Click);
            // 
            // ToolStripMenuItem_FindAndReplace
            // 
            this.ToolStripMenuItem_FindAndReplace.AccessibleDescription = null;
            this.ToolStripMenuItem_FindAndReplace.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItem_FindAndReplace, "ToolStripMenuItem_FindAndReplace");
            this.ToolStripMenuItem_FindAndReplace.BackgroundImage = null;
            this.ToolStripMenuItem_FindAndReplace.Image = Properties.Resources.replace;
            this.ToolStripMenuItem_FindAndReplace.Name = "ToolStripMenuItem_FindAndReplace";
            this.ToolStripMenuItem_FindAndReplace.ShortcutKeyDisplayString = null;
            this.ToolStripMenuItem_FindAndReplace.Click += new EventHandler(this.ToolStripMenuItem_FindAndReplace_Click);
            // 
            // toolStripButton_ImportFromFile
            // 
            this.toolStripButton_ImportFromFile.AccessibleDescription = null;
            this.toolStripButton_ImportFromFile.AccessibleName = null;
            resources.ApplyResources(this.toolStripButton_ImportFromFile, "toolStripButton_ImportFromFile");
            this.toolStripButton_ImportFromFile.BackgroundImage = null;
            this.toolStripButton_ImportFromFile.Image = Properties.Resources.import;
            this.toolStripButton_ImportFromFile.Name = "toolStripButton_ImportFromFile";
            this.toolStripButton_ImportFromFile.Click += new EventHandler(this.toolStripButton_ImportFromFile_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = null;
            this.panel1.AccessibleName = null;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackgroundImage = null;
            this.panel1.Controls.Add(this.textBox_Description);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Font = null;
            this.panel1.Name = "panel1";
            // 
            // FileControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.panel1);
            this.Font = null;
            this.Name = "FileControl";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
