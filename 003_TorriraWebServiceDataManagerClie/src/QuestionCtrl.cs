/*
 * A Windows Forms editor shows one question from the questionnaire library and writes the user's
 * edits back onto it. LoadQLibItem clears the form and keeps the question in m_question. It then
 * fills the language-independent fields, then the texts for one language, and passes the choice
 * list to the embedded choices editor. SaveChanges and LanguageChanged write back onto that same
 * object, so both need a prior LoadQLibItem, because Clear leaves m_question null. The selected
 * web tool is held only as an id; its display name is looked up through a tool manager read from a
 * Tools folder beside the assembly.
 */
namespace Torrira.WebService.DataManager.Client
{
	using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Windows.Forms;
    using Infragistics.Win.UltraWinEditors;
    using Torrira.QLib.DataModel;
	using System.Drawing;
	using Torrira.WebService.DataManager.Client.QLib.ConditionMask;
	using Torrira.Common.Logging;
	using System.Reflection;
	using VxNetString;
	using Torrira.WebTools;
    using Torrira.WebService.DataManager.Client.QuestionnaireLibrary;
    using Infragistics.Win.UltraWinToolbars;

    /// <summary>
    /// Summary description for QuestionCtrl.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class QuestionCtrl : Torrira.WebService.DataManager.Client.QLib.QLibBaseControl
	{
		/// <summary>
		/// Language passed to the tool picker in button_BrowseWebTools_Click; it does not depend on
		/// the language being edited.
		/// </summary>
		private const string DEFAULT_LANGUAGE = "en";

		///////////////////////////////////////////////
		// Private members
		///////////////////////////////////////////////
		private QLibQuestion m_question;
		/// <summary>
		/// Id of the chosen web tool, where 0 means none. It is copied to the question only in
		/// SaveChanges.
		/// </summary>
		private int m_webToolId;
		/// <summary>
		/// One client serves both the picker dialog and the creation of tool managers.
		/// </summary>
		private WebToolsClient m_webToolsClient = new WebToolsClient();
		private System.ComponentModel.IContainer components;
		private ContextMenuStrip contextMenuStripQuestionnaire;
		private ToolStripMenuItem toolStripMenuItemNewQuestionnaire2;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem toolStripMenuItemEditQuestionnaire;
		private ToolStripMenuItem ToolStripMenuItemClose;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem downloadSelectedQuestionnaireToolStripMenuItem;
		private ToolStripMenuItem publishSelectedQuestionnaireToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem deleteQuestionnaireToolStripMenuItem;

		private Panel panel1;
		private DataSet dsChoices;
		private DataTable tblChoice;
		private DataColumn dataColumn1;//choice number
		private DataColumn dataColumn2;//choice code
		private DataColumn dataColumn3;//choice label
		private DataColumn dataColumn4;//is openend
		private DataColumn dataColumn5;//is default
		private DataColumn dataColumn6;//is invisible
		private DataColumn dataColumn7;//is not available
		private Panel panel4;
		private TextBox textBox_QuestionShortLabel;
		private Label label_QuestionShortLabel;
		private TextBox textBox_QuestionLongLabel;
		private Label label_QuestionLongLabel;
		private TextBox textBox_MessageInterviewer;
		private Label label_MessageInterviewer;
		private DataColumn dataColumn9;
		private DataColumn dataColumn8;
		private SplitContainer splitContainer1;
		private GroupBox groupBox_Condition;
		private GroupBox groupBox_WebTool;
		
		private Button button_BrowseWebTools;
		private TextBox textBox_WebToolName;
		private Label label_WebToolName;
		private ToolStripMenuItem toolStripMenuItemEditErrorMessages;
		private ToolStripSeparator toolStripSeparator4;
		private DataColumn dataColumn10;
		private GroupBox groupBox_Choices;
		private SplitContainer splitContainer2;
		private GroupBox groupBox_NumberOfResponses;
		private UltraNumericEditor ultraNumericEditor_NumberResponsesMin;
		private UltraNumericEditor ultraNumericEditor_NumberResponsesMax;
		private Label label_Min;
		private Label label_Max;
		private GroupBox groupBox_Display;
		private UltraNumericEditor ultraNumericEditor_Columns;
		private CheckBox checkBox_VerticalLayout;
		private Label label3;
		private Label label_Description;
		private TextBox textBox_Description;
		private ChoicesCtrl choicesEditorControl;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem toolStripMenuItemLock;
		private ToolStripMenuItem toolStripMenuItemUnlock;
		private ToolStripSeparator toolStripMenuItem5;
		private ToolStripMenuItem toolStripMenuItem6;
		private ToolStripMenuItem toolStripMenuItem7;
		private ToolStripMenuItem toolStripMenuItem8;
		private QuestionConditionMaskControl questionConditionMaskControl1;

		///////////////////////////////////////////////
		// Constructors
		///////////////////////////////////////////////
		public QuestionCtrl()
		{
			// Only builds the controls; m_question stays null until LoadQLibItem is called.
			InitializeComponent();
		}

		///////////////////////////////////////////////
		// Implemented virtual methods
		///////////////////////////////////////////////
		public override void LoadQLibItem(QLibItem _item, string _langId)
		{
			// Items of any other type are ignored, and the form and m_question keep whatever they
			// held before.
			if(_item is QLibQuestion)
			{
				// Clearing first stops values of the previously loaded question from surviving.
				// For example, when ChoiceList is null below, the choices editor stays empty
				// instead of showing the old choices.
				this.Clear();

				m_question = (QLibQuestion) _item;

				FillFieds(m_question);

				// Runs after FillFieds. If the question has no text for _langId, the three text
				// boxes are emptied.
				FillLanguageDependantFields(m_question, _langId);

				// fill the choices fields
				if(m_question.ChoiceList != null)
                {
					choicesEditorControl.LoadQLibItem(m_question.ChoiceList, _langId);
                }
			}
		}

		/// <summary>
		/// Writes the control values onto the instance given to LoadQLibItem. Texts go only under
		/// _langId, so texts stored for other languages are left as they are.
		/// </summary>
		public override QLibItem SaveChanges(string _langId)
		{
			// web tool
			m_question.WebToolID = m_webToolId;
			// number min and max
			m_question.MinAnswers = (int)(ultraNumericEditor_NumberResponsesMin.Value);
			// Min and max are copied as entered; the check that min is not above max is made only
			// in IsUserInputValid.
			m_question.MaxAnswers = (int)(ultraNumericEditor_NumberResponsesMax.Value);
			// columns en layout
			m_question.ChoicesColumnCount = (int)(ultraNumericEditor_Columns.Value);
			m_question.ChoicesVerticalLayout = checkBox_VerticalLayout.Checked;
			m_question.Mask = questionConditionMaskControl1.Mask;
			// description
			m_question.Description = textBox_Description.Text;
			// set the questiontexts by language id
			m_question.SetQuestionTextsByLanguageId(
				_langId, 
				textBox_QuestionShortLabel.Text,
				textBox_QuestionLongLabel.Text,
				textBox_MessageInterviewer.Text);

			//save choices
			m_question.ChoiceList = (QLibChoiceList)choicesEditorControl.SaveChanges(_langId);

			// Returns the same object that was loaded, not a copy.
			return (m_question);
		}

		/// <summary>
		/// The old language's texts must be stored before the new ones are shown; in the other
		/// order the edits made in the old language would be overwritten and lost.
		/// </summary>
		public override void LanguageChanged(string _oldLangId, string _newLangId)
		{
			// SetQuestionTextsByLanguageId takes short label, long label, message, which is the
			// reverse of SetQuestionTexts.
			m_question.SetQuestionTextsByLanguageId(_oldLangId, textBox_QuestionShortLabel.Text,
				textBox_QuestionLongLabel.Text, textBox_MessageInterviewer.Text);
			this.FillLanguageDependantFields(m_question, _newLangId);

			choicesEditorControl.LanguageChanged(_oldLangId, _newLangId);
		}

        /// <summary>
        /// The setter switches every input, including the nested choices editor. The web tool name
        /// box stays read-only, so enabling it only lets it take focus and receive the Backspace
        /// handled in textBox_WebToolName_KeyPress.
        /// </summary>
        public override bool EditMode
        {
            get
            {
                return (base.EditMode);
            }
            set
            {
                base.EditMode = value;
                textBox_Description.Enabled = value;
                textBox_MessageInterviewer.Enabled = value;
                textBox_QuestionLongLabel.Enabled = value;
                textBox_QuestionShortLabel.Enabled = value;
                textBox_WebToolName.Enabled = value;
                ultraNumericEditor_NumberResponsesMin.Enabled = value;
                ultraNumericEditor_NumberResponsesMax.Enabled = value;
                ultraNumericEditor_Columns.Enabled = value;
                checkBox_VerticalLayout.Enabled = value;
                questionConditionMaskControl1.Enabled = value;
                button_BrowseWebTools.Enabled = value;
                choicesEditorControl.EditMode = value;
            }
        }

		/// <summary>
		/// Min and max go back to 1 and columns to 0. m_webToolId is not touched here; FillFieds
		/// sets it on the next load.
		/// </summary>
		public override void Clear()
		{
			m_question = null;
			textBox_Description.Text = "";
			questionConditionMaskControl1.Mask = "";
			textBox_WebToolName.Text = "";
			ultraNumericEditor_NumberResponsesMax.Value = 1;
			ultraNumericEditor_NumberResponsesMin.Value = 1;
			ultraNumericEditor_Columns.Value = 0;
			checkBox_VerticalLayout.Checked = false;
			this.SetQuestionTexts("", "", "");
			choicesEditorControl.Clear();
		}

        #region IQControl Members

        /// <summary>
        /// Reading this property can change the form. When there are choices and either count is 0,
        /// both min and max are forced to 1. For example, min 0 and max 3 with two choices becomes
        /// 1 and 1.
        /// </summary>
        public override bool IsUserInputValid
        {
            get
            {
                string messageboxText = "";
                // This check runs before the reset below. With min 5, max 0 and some choices, the
                // message is still shown and false returned, but the editors are left at 1 and 1.
                if ((int)ultraNumericEditor_NumberResponsesMin.Value > (int)ultraNumericEditor_NumberResponsesMax.Value)
                {
                    messageboxText = ResourceProvider.GetString("QLib_NumberHigherMax");
                }
                if (choicesEditorControl.NumberOfChoices>0)
                {
                    if ((int)ultraNumericEditor_NumberResponsesMin.Value == 0 || (int)ultraNumericEditor_NumberResponsesMax.Value == 0)
                    {
                        ultraNumericEditor_NumberResponsesMin.Value = 1;
                        ultraNumericEditor_NumberResponsesMax.Value = 1;
                    }
                }
                // The base class validation is consulted only when this control's own check found
                // nothing.
                if (String.IsNullOrEmpty(messageboxText))
                {
                    return base.IsUserInputValid;
                }
                else
                {
                    MessageBox.Show(messageboxText, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
            }
        }

        #endregion

        ///////////////////////////////////////////////
		// Private Methods
		///////////////////////////////////////////////
		private void FillFieds(QLibQuestion _question)
		{
			// condition mask
			questionConditionMaskControl1.Mask = _question.Mask;
			// number min and max
			ultraNumericEditor_NumberResponsesMax.Value = _question.MaxAnswers;
			ultraNumericEditor_NumberResponsesMin.Value = _question.MinAnswers;
			// columns and vertical layout
			ultraNumericEditor_Columns.Value = _question.ChoicesColumnCount;
			checkBox_VerticalLayout.Checked = _question.ChoicesVerticalLayout;
			// description
			textBox_Description.Text = _question.Description;
			// show webtool
			m_webToolId = _question.WebToolID;
			// Each call goes through GetWebToolManager, which asks the client for a new manager
			// instance.
			textBox_WebToolName.Text = GetWebToolName();
		}

		private void FillLanguageDependantFields(QLibQuestion _question, string _langId)
		{
			// language dependant fields
			QLibQuestionText questText = _question.GetTextByLangId(_langId);
            if (questText != null)
            {
                // Arguments are passed in the order message, long label, short label, to match
                // SetQuestionTexts.
                SetQuestionTexts(questText.Message, questText.LongLabel, 
                    questText.ShortLabel);
            }
            else
            {
                SetQuestionTexts("", "", "");
            }
		}

        private void SetQuestionTexts(string _message, string _longLabel, 
            string _shortLabel)
        {
            textBox_MessageInterviewer.Text = _message;
            textBox_QuestionLongLabel.Text = _longLabel;
            textBox_QuestionShortLabel.Text = _shortLabel;
        }

		private void button_BrowseWebTools_Click(object sender, System.EventArgs e)
		{
			// The current id goes in by ref. It is copied back only when SelectTool returns true,
			// so a cancelled picker keeps the previous tool.
			int selectedToolId = m_webToolId;
			bool selectionHasBeenMade = m_webToolsClient.SelectTool(this.GetWebToolManager(), 
				ref selectedToolId, DEFAULT_LANGUAGE, this.Handle.ToInt32());

			if(selectionHasBeenMade)
			{
				m_webToolId = selectedToolId;
				textBox_WebToolName.Text = GetWebToolName();
			}
		}

		private WebToolManager GetWebToolManager()
		{
			// The DLL file name is cut from the assembly path to get its folder, e.g.
			// "C:\App\Torrira.WebService.DataManager.Client.dll" gives "C:\App\", so the
			// catalogue is read from "C:\App\Tools\Tools.xml". The match is case-sensitive, and if
			// it fails the folders are built on the full DLL path.
			string dataManagerLocation =
				Assembly.GetExecutingAssembly().Location
				.Replace(@"Torrira.WebService.DataManager.Client.dll", "");
			
			// The catalogue, image folder and script folder all sit under the same Tools
			// subfolder.
			return m_webToolsClient.CreateToolManagerInstance(
				System.IO.Path.Combine(dataManagerLocation, "Tools", "Tools.xml"), System.IO.Path.Combine(dataManagerLocation, "Tools", "imgs"), System.IO.Path.Combine(dataManagerLocation, "Tools", "Javascripts"));
		}

		private string GetWebToolName()
		{
			// Id 0 skips the lookup. An id the manager does not know also yields an empty name,
			// while m_webToolId keeps that id.
			if(m_webToolId != 0)
			{
				WebTool tool = GetWebToolManager().GetTool(m_webToolId);
				if(tool != null)
				{
					return tool.Name;
				}
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Because the box is read-only, Backspace is the only way to remove the tool; the id reset
		/// to 0 is saved by the next SaveChanges.
		/// </summary>
		private void textBox_WebToolName_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if((int)e.KeyChar == (int)Keys.Back)
			{
				textBox_WebToolName.Text = String.Empty;
				m_webToolId = 0;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// components holds the non-control parts such as the context menu strip. Child
			// controls are disposed by the base call.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuestionCtrl));
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.groupBox_NumberOfResponses = new System.Windows.Forms.GroupBox();
            this.ultraNumericEditor_NumberResponsesMin = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.ultraNumericEditor_NumberResponsesMax = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.label_Min = new System.Windows.Forms.Label();
            this.label_Max = new System.Windows.Forms.Label();
            this.groupBox_Display = new System.Windows.Forms.GroupBox();
            this.ultraNumericEditor_Columns = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.checkBox_VerticalLayout = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox_Condition = new System.Windows.Forms.GroupBox();
            this.questionConditionMaskControl1 = new Torrira.WebService.DataManager.Client.QLib.ConditionMask.QuestionConditionMaskControl();
            this.groupBox_WebTool = new System.Windows.Forms.GroupBox();
            this.button_BrowseWebTools = new System.Windows.Forms.Button();
            this.textBox_WebToolName = new System.Windows.Forms.TextBox();
            this.label_WebToolName = new System.Windows.Forms.Label();
            this.contextMenuStripQuestionnaire = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemNewQuestionnaire2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemEditQuestionnaire = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.downloadSelectedQuestionnaireToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.publishSelectedQuestionnaireToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemEditErrorMessages = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemLock = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemUnlock = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteQuestionnaireToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemClose = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox_Choices = new System.Windows.Forms.GroupBox();
            this.choicesEditorControl = new Torrira.WebService.DataManager.Client.QuestionnaireLibrary.ChoicesCtrl();
            this.panel4 = new System.Windows.Forms.Panel();
            this.textBox_Description = new System.Windows.Forms.TextBox();
            this.label_Description = new System.Windows.Forms.Label();
            this.textBox_QuestionShortLabel = new System.Windows.Forms.TextBox();
            this.label_QuestionShortLabel = new System.Windows.Forms.Label();
            this.label_MessageInterviewer = new System.Windows.Forms.Label();
            this.textBox_QuestionLongLabel = new System.Windows.Forms.TextBox();
            this.textBox_MessageInterviewer = new System.Windows.Forms.TextBox();
            this.label_QuestionLongLabel = new System.Windows.Forms.Label();
            this.dsChoices = new System.Data.DataSet();
            this.tblChoice = new System.Data.DataTable();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataColumn2 = new System.Data.DataColumn();
            this.dataColumn3 = new System.Data.DataColumn();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
            this.dataColumn6 = new System.Data.DataColumn();
            this.dataColumn7 = new System.Data.DataColumn();
            this.dataColumn9 = new System.Data.DataColumn();
            this.dataColumn8 = new System.Data.DataColumn();
            this.dataColumn10 = new System.Data.DataColumn();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.groupBox_NumberOfResponses.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericEditor_NumberResponsesMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericEditor_NumberResponsesMax)).BeginInit();
            this.groupBox_Display.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericEditor_Columns)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox_Condition.SuspendLayout();
            this.groupBox_WebTool.SuspendLayout();
            this.contextMenuStripQuestionnaire.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox_Choices.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dsChoices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tblChoice)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer2
            // 
            this.splitContainer2.AccessibleDescription = null;
            this.splitContainer2.AccessibleName = null;
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.BackgroundImage = null;
            this.splitContainer2.Font = null;
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.AccessibleDescription = null;
            this.splitContainer2.Panel1.AccessibleName = null;
            resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
            this.splitContainer2.Panel1.BackgroundImage = null;
            this.splitContainer2.Panel1.Controls.Add(this.groupBox_NumberOfResponses);
            this.splitContainer2.Panel1.Font = null;
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.AccessibleDescription = null;
            this.splitContainer2.Panel2.AccessibleName = null;
            resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
            this.splitContainer2.Panel2.BackgroundImage = null;
            this.splitContainer2.Panel2.Controls.Add(this.groupBox_Display);
            this.splitContainer2.Panel2.Font = null;
            // 
            // groupBox_NumberOfResponses
            // 
            this.groupBox_NumberOfResponses.AccessibleDescription = null;
            this.groupBox_NumberOfResponses.AccessibleName = null;
            resources.ApplyResources(this.groupBox_NumberOfResponses, "groupBox_NumberOfResponses");
            this.groupBox_NumberOfResponses.BackgroundImage = null;
            this.groupBox_NumberOfResponses.Controls.Add(this.ultraNumericEditor_NumberResponsesMin);
            this.groupBox_NumberOfResponses.Controls.Add(this.ultraNumericEditor_NumberResponsesMax);
            this.groupBox_NumberOfResponses.Controls.Add(this.label_Min);
            this.groupBox_NumberOfResponses.Controls.Add(this.label_Max);
            this.groupBox_NumberOfResponses.Font = null;
            this.groupBox_NumberOfResponses.Name = "groupBox_NumberOfResponses";
            this.groupBox_NumberOfResponses.TabStop = false;
            // 
            // ultraNumericEditor_NumberResponsesMin
            // 
            this.ultraNumericEditor_NumberResponsesMin.AccessibleDescription = null;
            this.ultraNumericEditor_NumberResponsesMin.AccessibleName = null;
            resources.ApplyResources(this.ultraNumericEditor_NumberResponsesMin, "ultraNumericEditor_NumberResponsesMin");
            this.ultraNumericEditor_NumberResponsesMin.BackgroundImage = null;
            this.ultraNumericEditor_NumberResponsesMin.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button;
            this.ultraNumericEditor_NumberResponsesMin.Font = null;
            this.ultraNumericEditor_NumberResponsesMin.MaskInput = "nnn";
            this.ultraNumericEditor_NumberResponsesMin.MaxValue = 999;
            this.ultraNumericEditor_NumberResponsesMin.MinValue = 0;
            this.ultraNumericEditor_NumberResponsesMin.Name = "ultraNumericEditor_NumberResponsesMin";
            this.ultraNumericEditor_NumberResponsesMin.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
            // 
            // ultraNumericEditor_NumberResponsesMax
            // 
            this.ultraNumericEditor_NumberResponsesMax.AccessibleDescription = null;
            this.ultraNumericEditor_NumberResponsesMax.AccessibleName = null;
            resources.ApplyResources(this.ultraNumericEditor_NumberResponsesMax, "ultraNumericEditor_NumberResponsesMax");
            this.ultraNumericEditor_NumberResponsesMax.BackgroundImage = null;
            this.ultraNumericEditor_NumberResponsesMax.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button;
            this.ultraNumericEditor_NumberResponsesMax.Font = null;
            this.ultraNumericEditor_NumberResponsesMax.MaskInput = "nnn";
            this.ultraNumericEditor_NumberResponsesMax.MaxValue = 999;
            this.ultraNumericEditor_NumberResponsesMax.MinValue = 0;
            this.ultraNumericEditor_NumberResponsesMax.Name = "ultraNumericEditor_NumberResponsesMax";
            this.ultraNumericEditor_NumberResponsesMax.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
            // 
            // label_Min
            // 
            this.label_Min.AccessibleDescription = null;
            this.label_Min.AccessibleName = null;
            resources.ApplyResources(this.label_Min, "label_Min");
            this.label_Min.Font = null;
            this.label_Min.Name = "label_Min";
            // 
            // label_Max
            // 
            this.label_Max.AccessibleDescription = null;
            this.label_Max.AccessibleName = null;
            resources.ApplyResources(this.label_Max, "label_Max");
            this.label_Max.Font = null;
            this.label_Max.Name = "label_Max";
            // 
            // groupBox_Display
            // 
            this.groupBox_Display.AccessibleDescription = null;
            this.groupBox_Display.AccessibleName = null;
            resources.ApplyResources(this.groupBox_Display, "groupBox_Display");
            this.groupBox_Display.BackgroundImage = null;
            this.groupBox_Display.Controls.Add(this.ultraNumericEditor_Columns);
            this.groupBox_Display.Controls.Add(this.checkBox_VerticalLayout);
            this.groupBox_Display.Controls.Add(this.label3);
            this.groupBox_Display.Font = null;
            this.groupBox_Display.Name = "groupBox_Display";
            this.groupBox_Display.TabStop = false;
            // 
            // ultraNumericEditor_Columns
            // 
            this.ultraNumericEditor_Columns.AccessibleDescription = null;
            this.ultraNumericEditor_Columns.AccessibleName = null;
            resources.ApplyResources(this.ultraNumericEditor_Columns, "ultraNumericEditor_Columns");
            this.ultraNumericEditor_Columns.BackgroundImage = null;
            this.ultraNumericEditor_Columns.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button;
            this.ultraNumericEditor_Columns.Font = null;
            this.ultraNumericEditor_Columns.MaskInput = "nnn";
            this.ultraNumericEditor_Columns.MaxValue = 999;
            this.ultraNumericEditor_Columns.MinValue = 0;
            this.ultraNumericEditor_Columns.Name = "ultraNumericEditor_Columns";
            this.ultraNumericEditor_Columns.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
            // 
            // checkBox_VerticalLayout
            // 
            this.checkBox_VerticalLayout.AccessibleDescription = null;
            this.checkBox_VerticalLayout.AccessibleName = null;
            resources.ApplyResources(this.checkBox_VerticalLayout, "checkBox_VerticalLayout");
            this.checkBox_VerticalLayout.BackgroundImage = null;
            this.checkBox_VerticalLayout.Font = null;
            this.checkBox_VerticalLayout.Name = "checkBox_VerticalLayout";
            this.checkBox_VerticalLayout.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // splitContainer1
            // 
            this.splitContainer1.AccessibleDescription = null;
            this.splitContainer1.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.BackgroundImage = null;
            this.splitContainer1.Font = null;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AccessibleDescription = null;
            this.splitContainer1.Panel1.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.BackgroundImage = null;
            this.splitContainer1.Panel1.Controls.Add(this.groupBox_Condition);
            this.splitContainer1.Panel1.Font = null;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AccessibleDescription = null;
            this.splitContainer1.Panel2.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.BackgroundImage = null;
            this.splitContainer1.Panel2.Controls.Add(this.groupBox_WebTool);
            this.splitContainer1.Panel2.Font = null;
            // 
            // groupBox_Condition
            // 
            this.groupBox_Condition.AccessibleDescription = null;
            this.groupBox_Condition.AccessibleName = null;
            resources.ApplyResources(this.groupBox_Condition, "groupBox_Condition");
            this.groupBox_Condition.BackgroundImage = null;
            this.groupBox_Condition.Controls.Add(this.questionConditionMaskControl1);
            this.groupBox_Condition.Font = null;
            this.groupBox_Condition.Name = "groupBox_Condition";
            this.groupBox_Condition.TabStop = false;
            // 
            // questionConditionMaskControl1
            // 
            this.questionConditionMaskControl1.AccessibleDescription = null;
            this.questionConditionMaskControl1.AccessibleName = null;
            resources.ApplyResources(this.questionConditionMaskControl1, "questionConditionMaskControl1");
            this.questionConditionMaskControl1.BackgroundImage = null;
            this.questionConditionMaskControl1.Font = null;
            this.questionConditionMaskControl1.Mask = "";
            this.questionConditionMaskControl1.Name = "questionConditionMaskControl1";
            // 
            // groupBox_WebTool
            // 
            this.groupBox_WebTool.AccessibleDescription = null;
            this.groupBox_WebTool.AccessibleName = null;
            resources.ApplyResources(this.groupBox_WebTool, "groupBox_WebTool");
            this.groupBox_WebTool.BackgroundImage = null;
            this.groupBox_WebTool.Controls.Add(this.button_BrowseWebTools);
            this.groupBox_WebTool.Controls.Add(this.textBox_WebToolName);
            this.groupBox_WebTool.Controls.Add(this.label_WebToolName);
            this.groupBox_WebTool.Font = null;
            this.groupBox_WebTool.Name = "groupBox_WebTool";
            this.groupBox_WebTool.TabStop = false;
            // 
            // button_BrowseWebTools
            // 
            this.button_BrowseWebTools.AccessibleDescription = null;
            this.button_BrowseWebTools.AccessibleName = null;
            resources.ApplyResources(this.button_BrowseWebTools, "button_BrowseWebTools");
            this.button_BrowseWebTools.BackgroundImage = null;
            this.button_BrowseWebTools.Font = null;
            this.button_BrowseWebTools.Name = "button_BrowseWebTools";
            this.button_BrowseWebTools.UseVisualStyleBackColor = true;
            this.button_BrowseWebTools.Click += new System.EventHandler(this.button_BrowseWebTools_Click);
            // 
            // textBox_WebToolName
            // 
            this.textBox_WebToolName.AccessibleDescription = null;
            this.textBox_WebToolName.AccessibleName = null;
            resources.ApplyResources(this.textBox_WebToolName, "textBox_WebToolName");
            this.textBox_WebToolName.BackgroundImage = null;
            this.textBox_WebToolName.Font = null;
            this.textBox_WebToolName.Name = "textBox_WebToolName";
            this.textBox_WebToolName.ReadOnly = true;
            this.textBox_WebToolName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_WebToolName_KeyPress);
            // 
            // label_WebToolName
            // 
            this.label_WebToolName.AccessibleDescription = null;
            this.label_WebToolName.AccessibleName = null;
            resources.ApplyResources(this.label_WebToolName, "label_WebToolName");
            this.label_WebToolName.Font = null;
            this.label_WebToolName.Name = "label_WebToolName";
            // 
            // contextMenuStripQuestionnaire
            // 
            this.contextMenuStripQuestionnaire.AccessibleDescription = null;
            this.contextMenuStripQuestionnaire.AccessibleName = null;
            resources.ApplyResources(this.contextMenuStripQuestionnaire, "contextMenuStripQuestionnaire");
            this.contextMenuStripQuestionnaire.BackgroundImage = null;
            this.contextMenuStripQuestionnaire.Font = null;
            this.contextMenuStripQuestionnaire.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemNewQuestionnaire2,
            this.toolStripSeparator2,
            this.toolStripMenuItemEditQuestionnaire,
            this.toolStripMenuItem3,
            this.downloadSelectedQuestionnaireToolStripMenuItem,
            this.publishSelectedQuestionnaireToolStripMenuItem,
            this.toolStripMenuItem5,
            this.toolStripMenuItem6,
            this.toolStripMenuItem7,
            this.toolStripMenuItem8,
            this.toolStripSeparator4,
            this.toolStripMenuItemEditErrorMessages,
            this.toolStripMenuItem4,
            this.toolStripMenuItemLock,
            this.toolStripMenuItemUnlock,
            this.toolStripMenuItem2,
            this.deleteQuestionnaireToolStripMenuItem});
            this.contextMenuStripQuestionnaire.Name = "contextMenuStripGroups";
            // 
            // toolStripMenuItemNewQuestionnaire2
            // 
            this.toolStripMenuItemNewQuestionnaire2.AccessibleDescription = null;
            this.toolStripMenuItemNewQuestionnaire2.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItemNewQuestionnaire2, "toolStripMenuItemNewQuestionnaire2");
            this.toolStripMenuItemNewQuestionnaire2.BackgroundImage = null;
            this.toolStripMenuItemNewQuestionnaire2.Name = "toolStripMenuItemNewQuestionnaire2";
            this.toolStripMenuItemNewQuestionnaire2.ShortcutKeyDisplayString = null;
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.AccessibleDescription = null;
            this.toolStripSeparator2.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // toolStripMenuItemEditQuestionnaire
            // 
            this.toolStripMenuItemEditQuestionnaire.AccessibleDescription = null;
            this.toolStripMenuItemEditQuestionnaire.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItemEditQuestionnaire, "toolStripMenuItemEditQuestionnaire");
            this.toolStripMenuItemEditQuestionnaire.BackgroundImage = null;
            this.toolStripMenuItemEditQuestionnaire.Name = "toolStripMenuItemEditQuestionnaire";
            this.toolStripMenuItemEditQuestionnaire.ShortcutKeyDisplayString = null;
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.AccessibleDescription = null;
            this.toolStripMenuItem3.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            // 
            // downloadSelectedQuestionnaireToolStripMenuItem
            // 
            this.downloadSelectedQuestionnaireToolStripMenuItem.AccessibleDescription = null;
            this.downloadSelectedQuestionnaireToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.downloadSelectedQuestionnaireToolStripMenuItem, "downloadSelectedQuestionnaireToolStripMenuItem");
            this.downloadSelectedQuestionnaireToolStripMenuItem.BackgroundImage = null;
            this.downloadSelectedQuestionnaireToolStripMenuItem.Name = "downloadSelectedQuestionnaireToolStripMenuItem";
            this.downloadSelectedQuestionnaireToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // publishSelectedQuestionnaireToolStripMenuItem
            // 
            this.publishSelectedQuestionnaireToolStripMenuItem.AccessibleDescription = null;
            this.publishSelectedQuestionnaireToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.publishSelectedQuestionnaireToolStripMenuItem, "publishSelectedQuestionnaireToolStripMenuItem");
            this.publishSelectedQuestionnaireToolStripMenuItem.BackgroundImage = null;
            this.publishSelectedQuestionnaireToolStripMenuItem.Name = "publishSelectedQuestionnaireToolStripMenuItem";
            this.publishSelectedQuestionnaireToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.AccessibleDescription = null;
            this.toolStripMenuItem5.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.AccessibleDescription = null;
            this.toolStripMenuItem6.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            this.toolStripMenuItem6.BackgroundImage = null;
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.ShortcutKeyDisplayString = null;
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.AccessibleDescription = null;
            this.toolStripMenuItem7.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
            this.toolStripMenuItem7.BackgroundImage = null;
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.ShortcutKeyDisplayString = null;
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.AccessibleDescription = null;
            this.toolStripMenuItem8.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
            this.toolStripMenuItem8.BackgroundImage = null;
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.ShortcutKeyDisplayString = null;
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.AccessibleDescription = null;
            this.toolStripSeparator4.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // toolStripMenuItemEditErrorMessages
            // 
            this.toolStripMenuItemEditErrorMessages.AccessibleDescription = null;
            this.toolStripMenuItemEditErrorMessages.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItemEditErrorMessages, "toolStripMenuItemEditErrorMessages");
            this.toolStripMenuItemEditErrorMessages.BackgroundImage = null;
            this.toolStripMenuItemEditErrorMessages.Name = "toolStripMenuItemEditErrorMessages";
            this.toolStripMenuItemEditErrorMessages.ShortcutKeyDisplayString = null;
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.AccessibleDescription = null;
            this.toolStripMenuItem4.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            // 
            // toolStripMenuItemLock
            // 
            this.toolStripMenuItemLock.AccessibleDescription = null;
            this.toolStripMenuItemLock.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItemLock, "toolStripMenuItemLock");
            this.toolStripMenuItemLock.BackgroundImage = null;
            this.toolStripMenuItemLock.Name = "toolStripMenuItemLock";
            this.toolStripMenuItemLock.ShortcutKeyDisplayString = null;
            // 
            // toolStripMenuItemUnlock
            // 
            this.toolStripMenuItemUnlock.AccessibleDescription = null;
            this.toolStripMenuItemUnlock.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItemUnlock, "toolStripMenuItemUnlock");
            this.toolStripMenuItemUnlock.BackgroundImage = null;
            this.toolStripMenuItemUnlock.Name = "toolStripMenuItemUnlock";
            this.toolStripMenuItemUnlock.ShortcutKeyDisplayString = null;
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.AccessibleDescription = null;
            this.toolStripMenuItem2.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // deleteQuestionnaireToolStripMenuItem
            // 
            this.deleteQuestionnaireToolStripMenuItem.AccessibleDescription = null;
            this.deleteQuestionnaireToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.deleteQuestionnaireToolStripMenuItem, "deleteQuestionnaireToolStripMenuItem");
            this.deleteQuestionnaireToolStripMenuItem.BackgroundImage = null;
            this.deleteQuestionnaireToolStripMenuItem.Name = "deleteQuestionnaireToolStripMenuItem";
            this.deleteQuestionnaireToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // ToolStripMenuItemClose
            // 
            this.ToolStripMenuItemClose.AccessibleDescription = null;
            this.ToolStripMenuItemClose.AccessibleName = null;
            resources.ApplyResources(this.ToolStripMenuItemClose, "ToolStripMenuItemClose");
            this.ToolStripMenuItemClose.BackgroundImage = null;
            this.ToolStripMenuItemClose.Name = "ToolStripMenuItemClose";
            this.ToolStripMenuItemClose.ShortcutKeyDisplayString = null;
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = null;
            this.panel1.AccessibleName = null;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackgroundImage = null;
            this.panel1.Controls.Add(this.groupBox_Choices);
            this.panel1.Controls.Add(this.splitContainer1);
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Font = null;
            this.panel1.Name = "panel1";
            // 
            // groupBox_Choices
            // 
            this.groupBox_Choices.AccessibleDescription = null;
            this.groupBox_Choices.AccessibleName = null;
            resources.ApplyResources(this.groupBox_Choices, "groupBox_Choices");
            this.groupBox_Choices.BackgroundImage = null;
            this.groupBox_Choices.Controls.Add(this.choicesEditorControl);
            this.groupBox_Choices.Controls.Add(this.splitContainer2);
            this.groupBox_Choices.Font = null;
            this.groupBox_Choices.Name = "groupBox_Choices";
            this.groupBox_Choices.TabStop = false;
            // 
            // choicesEditorControl
            // 
            this.choicesEditorControl.AccessibleDescription = null;
            this.choicesEditorControl.AccessibleName = null;
            resources.ApplyResources(this.choicesEditorControl, "choicesEditorControl");
            this.choicesEditorControl.BackgroundImage = null;
            this.choicesEditorControl.EditMode = false;
            this.choicesEditorControl.Font = null;
            this.choicesEditorControl.Name = "choicesEditorControl";
            // 
            // panel4
            // 
            this.panel4.AccessibleDescription = null;
            this.panel4.AccessibleName = null;
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.BackgroundImage = null;
            this.panel4.Controls.Add(this.textBox_Description);
            this.panel4.Controls.Add(this.label_Description);
            this.panel4.Controls.Add(this.textBox_QuestionShortLabel);
            this.panel4.Controls.Add(this.label_QuestionShortLabel);
            this.panel4.Controls.Add(this.label_MessageInterviewer);
            this.panel4.Controls.Add(this.textBox_QuestionLongLabel);
            this.panel4.Controls.Add(this.textBox_MessageInterviewer);
            this.panel4.Controls.Add(this.label_QuestionLongLabel);
            this.panel4.Font = null;
            this.panel4.Name = "panel4";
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
            // label_Description
            // 
            this.label_Description.AccessibleDescription = null;
            this.label_Description.AccessibleName = null;
            resources.ApplyResources(this.label_Description, "label_Description");
            this.label_Description.Font = null;
            this.label_Description.Name = "label_Description";
            // 
            // textBox_QuestionShortLabel
            // 
            this.textBox_QuestionShortLabel.AccessibleDescription = null;
            this.textBox_QuestionShortLabel.AccessibleName = null;
            resources.ApplyResources(this.textBox_QuestionShortLabel, "textBox_QuestionShortLabel");
            this.textBox_QuestionShortLabel.BackgroundImage = null;
            this.textBox_QuestionShortLabel.Font = null;
            this.textBox_QuestionShortLabel.Name = "textBox_QuestionShortLabel";
            // 
            // label_QuestionShortLabel
            // 
            this.label_QuestionShortLabel.AccessibleDescription = null;
            this.label_QuestionShortLabel.AccessibleName = null;
            resources.ApplyResources(this.label_QuestionShortLabel, "label_QuestionShortLabel");
            this.label_QuestionShortLabel.Font = null;
            this.label_QuestionShortLabel.Name = "label_QuestionShortLabel";
            // 
            // label_MessageInterviewer
            // 
            this.label_MessageInterviewer.AccessibleDescription = null;
            this.label_MessageInterviewer.AccessibleName = null;
            resources.ApplyResources(this.label_MessageInterviewer, "label_MessageInterviewer");
            this.label_MessageInterviewer.Font = null;
            this.label_MessageInterviewer.Name = "label_MessageInterviewer";
            // 
            // textBox_QuestionLongLabel
            // 
            this.textBox_QuestionLongLabel.AccessibleDescription = null;
            this.textBox_QuestionLongLabel.AccessibleName = null;
            resources.ApplyResources(this.textBox_QuestionLongLabel, "textBox_QuestionLongLabel");
            this.textBox_QuestionLongLabel.BackgroundImage = null;
            this.textBox_QuestionLongLabel.Font = null;
            this.textBox_QuestionLongLabel.Name = "textBox_QuestionLongLabel";
            // 
            // textBox_MessageInterviewer
            // 
            this.textBox_MessageInterviewer.AccessibleDescription = null;
            this.textBox_MessageInterviewer.AccessibleName = null;
            resources.ApplyResources(this.textBox_MessageInterviewer, "textBox_MessageInterviewer");
            this.textBox_MessageInterviewer.BackgroundImage = null;
            this.textBox_MessageInterviewer.Font = null;
            this.textBox_MessageInterviewer.Name = "textBox_MessageInterviewer";
            // 
            // label_QuestionLongLabel
            // 
            this.label_QuestionLongLabel.AccessibleDescription = null;
            this.label_QuestionLongLabel.AccessibleName = null;
            resources.ApplyResources(this.label_QuestionLongLabel, "label_QuestionLongLabel");
            this.label_QuestionLongLabel.Font = null;
            this.label_QuestionLongLabel.Name = "label_QuestionLongLabel";
            // 
            // dsChoices
            // 
            this.dsChoices.DataSetName = "dsChoices";
            this.dsChoices.Tables.AddRange(new System.Data.DataTable[] {
            this.tblChoice});
            // 
            // tblChoice
            // 
            this.tblChoice.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn1,
            this.dataColumn2,
            this.dataColumn3,
            this.dataColumn4,
            this.dataColumn5,
            this.dataColumn6,
            this.dataColumn7,
            this.dataColumn9,
            this.dataColumn8,
            this.dataColumn10});
            this.tblChoice.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "Column_Id"}, true)});
            this.tblChoice.PrimaryKey = new System.Data.DataColumn[] {
        this.dataColumn10};
            this.tblChoice.TableName = "tblChoice";
            // 
            // dataColumn1
            // 
            this.dataColumn1.Caption = "#";
            this.dataColumn1.ColumnName = "Column_Number";
            this.dataColumn1.DataType = typeof(int);
            // 
            // dataColumn2
            // 
            this.dataColumn2.Caption = "Code";
            this.dataColumn2.ColumnName = "Column_Code";
            // 
            // dataColumn3
            // 
            this.dataColumn3.Caption = "Label";
            this.dataColumn3.ColumnName = "Column_Label";
            // 
            // dataColumn4
            // 
            this.dataColumn4.Caption = "O";
            this.dataColumn4.ColumnName = "Column_isOpenEnd";
            this.dataColumn4.DataType = typeof(bool);
            // 
            // dataColumn5
            // 
            this.dataColumn5.Caption = "D";
            this.dataColumn5.ColumnName = "Column_isDefault";
            this.dataColumn5.DataType = typeof(bool);
            // 
            // dataColumn6
            // 
            this.dataColumn6.Caption = "I";
            this.dataColumn6.ColumnName = "Column_isInvisible";
            this.dataColumn6.DataType = typeof(bool);
            // 
            // dataColumn7
            // 
            this.dataColumn7.Caption = "N";
            this.dataColumn7.ColumnName = "Column_isNotAvailable";
            this.dataColumn7.DataType = typeof(bool);
            // 
            // dataColumn9
            // 
            this.dataColumn9.Caption = "X";
            this.dataColumn9.ColumnName = "Column_isExclusive";
            this.dataColumn9.DataType = typeof(bool);
            // 
            // dataColumn8
            // 
            this.dataColumn8.Caption = "F";
            this.dataColumn8.ColumnName = "Column_isFixed";
            this.dataColumn8.DataType = typeof(bool);
            // 
            // dataColumn10
            // 
            this.dataColumn10.AllowDBNull = false;
            this.dataColumn10.Caption = "Id";
            this.dataColumn10.ColumnName = "Column_Id";
            this.dataColumn10.DataType = typeof(int);
            // 
            // QuestionCtrl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.panel1);
            this.Font = null;
            this.Name = "QuestionCtrl";
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.groupBox_NumberOfResponses.ResumeLayout(false);
            this.groupBox_NumberOfResponses.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericEditor_NumberResponsesMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericEditor_NumberResponsesMax)).EndInit();
            this.groupBox_Display.ResumeLayout(false);
            this.groupBox_Display.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericEditor_Columns)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.groupBox_Condition.ResumeLayout(false);
            this.groupBox_WebTool.ResumeLayout(false);
            this.groupBox_WebTool.PerformLayout();
            this.contextMenuStripQuestionnaire.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox_Choices.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dsChoices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tblChoice)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
