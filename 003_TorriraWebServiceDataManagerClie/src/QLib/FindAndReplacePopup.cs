/*
 * Drives a find-and-replace dialog over a rich text box that the caller supplies through
 * TextBoxReference. The mode is set through WindowDisplayMode or the toolbar buttons and is
 * applied by SwitchMode, which shows, hides or enables the replace controls and clears the
 * remembered match. Find Next, Replace and the text-change handlers share _lastIndexFound: a
 * search resumes just after it, Replace rewrites the text at it, and any edit to either box resets
 * it. In find-only mode the dialog only stores the typed text in TextToFind and closes, so the
 * caller reads it from there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Resources;

namespace Torrira.WebService.DataManager.Client.QLib
{
    /// <summary>
    /// Find and replace pop up working on a referenced rich text box. In find-only mode it only
    /// collects the text to find and closes.
    /// </summary>
    public class FindAndReplacePopup : System.Windows.Forms.Form
    {        
        private System.Windows.Forms.RichTextBox m_textBoxRef;
        /// <summary>
        /// Start of the current match in the referenced text, or -1 for none; SelectNext searches
        /// from one past it, so -1 means searching from the start.
        /// </summary>
        private int _lastIndexFound = 0;
        private string m_textToFind;

        /// <summary>
        /// Find leaves the replace controls visible but disabled, FindAndReplace enables them, and
        /// FindOnly hides them along with the toolbar.
        /// </summary>
        public enum WindowMode
        {
            Find = 0,
            FindOnly = 1,
            FindAndReplace = 2
        }

        private WindowMode m_windowMode;
        /// <summary>
        /// Needed because SwitchMode runs more than once, from the WindowDisplayMode setter and
        /// again on Load, and the find-only offsets must not pile up.
        /// </summary>
        private bool m_findOnlyLayoutApplied = false;
        private System.Windows.Forms.Label label_FindWhat;
        private System.Windows.Forms.Label label_ReplaceWith;
        private System.Windows.Forms.TextBox textBox_ReplaceWith;
        private System.Windows.Forms.TextBox textBox_FindWhat;
        private System.Windows.Forms.Button button_FindNext;
        private System.Windows.Forms.Button button_Replace;
        private System.Windows.Forms.Button button_ReplaceAll;
        private System.Windows.Forms.ToolStripButton toolStripButton_Find;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton_FindAndReplace;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.ComponentModel.IContainer components;

        public FindAndReplacePopup()
        {
            InitializeComponent();
            
        }

        public WindowMode WindowDisplayMode
        {
            get { return m_windowMode; }
            // Applies the layout at once; Load applies it again, so setting the mode before
            // showing the form is enough.
            set
            {
                m_windowMode = value;
                SwitchMode();   
            }
        }

        /// <summary>
        /// Must be set before Find Next, Replace or Replace All is clicked, since those handlers
        /// use it without a null check.
        /// </summary>
        public RichTextBox TextBoxReference
        {
            get { return m_textBoxRef; }
            set
            {
                m_textBoxRef = value;
            }
        }

        public string TextToFind
        {
            get { return m_textToFind; }
            set { m_textToFind = value; }
        }

        private void FindAndReplacePopup_Load(object sender, EventArgs e)
        {
            SwitchMode(); 
        } 

        private void SwitchMode()
        {
            // Dropping the remembered match makes the next Find Next start from the top of the
            // text.
            _lastIndexFound = -1;

            if (this.m_windowMode == WindowMode.FindOnly)
            {
                this.textBox_ReplaceWith.Visible = false;
                this.button_Replace.Visible = false;
                this.button_ReplaceAll.Visible = false;
                this.toolStrip1.Visible = false;
                this.label_ReplaceWith.Visible = false;
                // These offsets are relative to the current layout, so they are applied only once.
                if (!m_findOnlyLayoutApplied)
                {
                    this.button_FindNext.Left = this.button_FindNext.Left + 50;
                    this.button_FindNext.Top = this.button_FindNext.Top - 15;
                    this.Height = this.Height - 20;
                    m_findOnlyLayoutApplied = true;
                }
                this.button_FindNext.Text = ResourceProvider.GetString("QLib_Find");
                this.Text = ResourceProvider.GetString("QLib_FindItem");
            } else
            {
                // Outside find-only mode the replace controls stay visible and are only enabled or
                // disabled, and the two toolbar buttons are checked to match the mode.
                this.textBox_ReplaceWith.Enabled = (m_windowMode == WindowMode.FindAndReplace);
                this.button_Replace.Enabled = (m_windowMode == WindowMode.FindAndReplace);
                this.button_ReplaceAll.Enabled = (m_windowMode == WindowMode.FindAndReplace);
                this.toolStripButton_Find.Checked = (m_windowMode == WindowMode.Find);
                this.toolStripButton_FindAndReplace.Checked = (m_windowMode == WindowMode.FindAndReplace);
            }
        }

        private void toolStripButton_Find_Click(object sender, EventArgs e)
        {
            m_windowMode = WindowMode.Find;
            SwitchMode(); 
        }

        private void toolStripButton_FindAndReplace_Click(object sender, EventArgs e)
        {
            m_windowMode = WindowMode.FindAndReplace;
            SwitchMode(); 
        }

        private void SelectNext()
        {
            m_textBoxRef.Focus();
            if (!String.IsNullOrEmpty(m_textBoxRef.Text) && !String.IsNullOrEmpty(textBox_FindWhat.Text))
            {
                // Both strings are lower-cased, so matching ignores case. Starting at
                // _lastIndexFound + 1 skips the current match: a match at 4 makes the next search
                // begin at 5, and -1 begins at 0.
                _lastIndexFound = m_textBoxRef.Text.ToLower().IndexOf(textBox_FindWhat.Text.ToLower(), _lastIndexFound + 1); 
                if (_lastIndexFound != -1)
                {
                    m_textBoxRef.Select(_lastIndexFound, textBox_FindWhat.Text.Length);
                } else
                {
                    MessageBox.Show(ResourceProvider.GetString("QLib_CannotFind") + " '" + textBox_FindWhat.Text + "'", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Resetting to -1 makes the next click after the message wrap around to the
                    // start of the text.
                    _lastIndexFound = -1;
                }      
            }
        }

        private void button_FindNext_Click(object sender, EventArgs e)
        {
            // Stored before either branch so a caller can read TextToFind after the find-only
            // dialog closes.
            TextToFind = textBox_FindWhat.Text;  

            if (m_windowMode == WindowMode.FindOnly)
            {
                this.Close();
            } else
            {
                SelectNext();
            }
        }

        private void button_Replace_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(m_textBoxRef.Text) && !String.IsNullOrEmpty(textBox_FindWhat.Text)) 
            {
                // Replace acts only on a match found by an earlier Find Next. With no match it
                // only searches, so the first click finds a match and the next click replaces it.
                if (_lastIndexFound > -1)
                {
                    string thetext = m_textBoxRef.Text;
                    thetext = thetext.Remove(_lastIndexFound, textBox_FindWhat.Text.Length);
                    thetext = thetext.Insert(_lastIndexFound, textBox_ReplaceWith.Text);
                    // Assigning Text rewrites the whole box, so the match index is shifted below
                    // by the length difference.
                    m_textBoxRef.Text = thetext;
                    // Example: "cat" (3) at 10 replaced by "tiger" (5) gives 10 - (3 - 5) = 12, so
                    // the next search starts at 13; it never starts before the top of the text.
                    _lastIndexFound = Math.Max(-1, _lastIndexFound - (textBox_FindWhat.Text.Length - textBox_ReplaceWith.Text.Length));
                }
                
                // Finds and selects the next match after the inserted text.
                SelectNext();    
            }
        }

        private void button_ReplaceAll_Click(object sender, EventArgs e)
        {
            // Both boxes must be non-empty, so an empty replacement makes this click do nothing.
            if (!String.IsNullOrEmpty(textBox_FindWhat.Text) && !String.IsNullOrEmpty(textBox_ReplaceWith.Text))
            {                
                // String.Replace is ordinal and case-sensitive, unlike Find Next, and the match
                // position is dropped afterwards.
                m_textBoxRef.Text = m_textBoxRef.Text.Replace(textBox_FindWhat.Text, textBox_ReplaceWith.Text);               
                _lastIndexFound = -1;
            }
        }

        private void textBox_FindWhat_TextChanged(object sender, EventArgs e)
        {
            // Editing either box drops the remembered match, so Replace cannot rewrite a position
            // that was found for different text.
            _lastIndexFound = -1;
        }

        private void textBox_ReplaceWith_TextChanged(object sender, EventArgs e)
        {
            _lastIndexFound = -1;
        }

        /// <summary>
        /// Releases the designer-created components container before the base form cleanup.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindAndReplacePopup));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_Find = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_FindAndReplace = new System.Windows.Forms.ToolStripButton();
            this.label_FindWhat = new System.Windows.Forms.Label();
            this.label_ReplaceWith = new System.Windows.Forms.Label();
            this.textBox_ReplaceWith = new System.Windows.Forms.TextBox();
            this.textBox_FindWhat = new System.Windows.Forms.TextBox();
            this.button_ReplaceAll = new System.Windows.Forms.Button();
            this.button_Replace = new System.Windows.Forms.Button();
            this.button_FindNext = new System.Windows.Forms.Button();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.AccessibleDescription = null;
            this.toolStrip1.AccessibleName = null;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.BackgroundImage = null;
            this.toolStrip1.Font = null;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_Find,
            this.toolStripSeparator1,
            this.toolStripButton_FindAndReplace});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButton_Find
            // 
            this.toolStripButton_Find.AccessibleDescription = null;
            this.toolStripButton_Find.AccessibleName = null;
            resources.ApplyResources(this.toolStripButton_Find, "toolStripButton_Find");
            this.toolStripButton_Find.BackgroundImage = null;
            this.toolStripButton_Find.Checked = true;
            this.toolStripButton_Find.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButton_Find.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.find;
            this.toolStripButton_Find.Name = "toolStripButton_Find";
            this.toolStripButton_Find.Click += new System.EventHandler(this.toolStripButton_Find_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.AccessibleDescription = null;
            this.toolStripSeparator1.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // toolStripButton_FindAndReplace
            // 
            this.toolStripButton_FindAndReplace.AccessibleDescription = null;
            this.toolStripButton_FindAndReplace.AccessibleName = null;
            resources.ApplyResources(this.toolStripButton_FindAndReplace, "toolStripButton_FindAndReplace");
            this.toolStripButton_FindAndReplace.BackgroundImage = null;
            this.toolStripButton_FindAndReplace.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.replace;
            this.toolStripButton_FindAndReplace.Name = "toolStripButton_FindAndReplace";
            this.toolStripButton_FindAndReplace.Click += new System.EventHandler(this.toolStripButton_FindAndReplace_Click);
            // 
            // label_FindWhat
            // 
            this.label_FindWhat.AccessibleDescription = null;
            this.label_FindWhat.AccessibleName = null;
            resources.ApplyResources(this.label_FindWhat, "label_FindWhat");
            this.label_FindWhat.Font = null;
            this.label_FindWhat.Name = "label_FindWhat";
            // 
            // label_ReplaceWith
            // 
            this.label_ReplaceWith.AccessibleDescription = null;
            this.label_ReplaceWith.AccessibleName = null;
            resources.ApplyResources(this.label_ReplaceWith, "label_ReplaceWith");
            this.label_ReplaceWith.Font = null;
            this.label_ReplaceWith.Name = "label_ReplaceWith";
            // 
            // textBox_ReplaceWith
            // 
            this.textBox_ReplaceWith.AccessibleDescription = null;
            this.textBox_ReplaceWith.AccessibleName = null;
            resources.ApplyResources(this.textBox_ReplaceWith, "textBox_ReplaceWith");
            this.textBox_ReplaceWith.BackgroundImage = null;
            this.textBox_ReplaceWith.Font = null;
            this.textBox_ReplaceWith.Name = "textBox_ReplaceWith";
            this.textBox_ReplaceWith.TextChanged += new System.EventHandler(this.textBox_ReplaceWith_TextChanged);
            // 
            // textBox_FindWhat
            // 
            this.textBox_FindWhat.AccessibleDescription = null;
            this.textBox_FindWhat.AccessibleName = null;
            resources.ApplyResources(this.textBox_FindWhat, "textBox_FindWhat");
            this.textBox_FindWhat.BackgroundImage = null;
            this.textBox_FindWhat.Font = null;
            this.textBox_FindWhat.Name = "textBox_FindWhat";
            this.textBox_FindWhat.TextChanged += new System.EventHandler(this.textBox_FindWhat_TextChanged);
            // 
            // button_ReplaceAll
            // 
            this.button_ReplaceAll.AccessibleDescription = null;
            this.button_ReplaceAll.AccessibleName = null;
            resources.ApplyResources(this.button_ReplaceAll, "button_ReplaceAll");
            this.button_ReplaceAll.BackgroundImage = null;
            this.button_ReplaceAll.Font = null;
            this.button_ReplaceAll.Name = "button_ReplaceAll";
            this.button_ReplaceAll.UseVisualStyleBackColor = true;
            this.button_ReplaceAll.Click += new System.EventHandler(this.button_ReplaceAll_Click);
            // 
            // button_Replace
            // 
            this.button_Replace.AccessibleDescription = null;
            this.button_Replace.AccessibleName = null;
            resources.ApplyResources(this.button_Replace, "button_Replace");
            this.button_Replace.BackgroundImage = null;
            this.button_Replace.Font = null;
            this.button_Replace.Name = "button_Replace";
            this.button_Replace.UseVisualStyleBackColor = true;
            this.button_Replace.Click += new System.EventHandler(this.button_Replace_Click);
            // 
            // button_FindNext
            // 
            this.button_FindNext.AccessibleDescription = null;
            this.button_FindNext.AccessibleName = null;
            resources.ApplyResources(this.button_FindNext, "button_FindNext");
            this.button_FindNext.BackgroundImage = null;
            this.button_FindNext.Font = null;
            this.button_FindNext.Name = "button_FindNext";
            this.button_FindNext.UseVisualStyleBackColor = true;
            this.button_FindNext.Click += new System.EventHandler(this.button_FindNext_Click);
            // 
            // FindAndReplacePopup
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.button_ReplaceAll);
            this.Controls.Add(this.button_Replace);
            this.Controls.Add(this.button_FindNext);
            this.Controls.Add(this.textBox_FindWhat);
            this.Controls.Add(this.textBox_ReplaceWith);
            this.Controls.Add(this.label_ReplaceWith);
            this.Controls.Add(this.label_FindWhat);
            this.Controls.Add(this.toolStrip1);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindAndReplacePopup";
            this.Load += new System.EventHandler(this.FindAndReplacePopup_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
