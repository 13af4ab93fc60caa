namespace Torrira.WebService.DataManager.Client.QuestionnaireLibrary
{
    partial class ChoicesCtrl
    {

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Data.DataSet dsChoices;
        private System.Data.DataTable tblChoice;
        private System.Data.DataColumn dataColumn1;
        private System.Data.DataColumn dataColumn2;
        private System.Data.DataColumn dataColumn3;
        private System.Data.DataColumn dataColumn4;
        private System.Data.DataColumn dataColumn5;
        private System.Data.DataColumn dataColumn6;
        private System.Data.DataColumn dataColumn7;
        private System.Data.DataColumn dataColumn9;
        private System.Data.DataColumn dataColumn8;
        private System.Data.DataColumn dataColumn10;
        private System.Windows.Forms.Panel panel_Description;
        private System.Windows.Forms.TextBox textBox_Description;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel_Choices;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid_Choices;
        private System.Windows.Forms.ToolStrip toolStrip_Choices;
        private System.Windows.Forms.ToolStripButton toolStripButton_AddChoice;
        private System.Windows.Forms.ToolStripButton toolStripButton_RemoveChoice;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChoicesCtrl));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("tblChoice", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_Number");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_Code", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_Label");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_isOpenEnd");
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_isDefault");
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_isInvisible");
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_isNotAvailable");
            Infragistics.Win.Appearance appearance42 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_isExclusive");
            Infragistics.Win.Appearance appearance53 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn9 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_isFixed");
            Infragistics.Win.Appearance appearance64 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn10 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_Id");
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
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
            this.panel_Description = new System.Windows.Forms.Panel();
            this.textBox_Description = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel_Choices = new System.Windows.Forms.Panel();
            this.ultraGrid_Choices = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.toolStrip_Choices = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_AddChoice = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_RemoveChoice = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.dsChoices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tblChoice)).BeginInit();
            this.panel_Description.SuspendLayout();
            this.panel_Choices.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid_Choices)).BeginInit();
            this.toolStrip_Choices.SuspendLayout();
            this.SuspendLayout();
            // 
            // dsChoices
            // 
            this.dsChoices.DataSetName = "dsChoices";
            this.dsChoices.Tables.AddRange(new System.Data.DataTable[] {
            this.tblChoice});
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
            // panel_Description
            // 
            this.panel_Description.AccessibleDescription = null;
            this.panel_Description.AccessibleName = null;
            resources.ApplyResources(this.panel_Description, "panel_Description");
            this.panel_Description.BackgroundImage = null;
            this.panel_Description.Controls.Add(this.textBox_Description);
            this.panel_Description.Controls.Add(this.label1);
            this.panel_Description.Font = null;
            this.panel_Description.Name = "panel_Description";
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
            // panel_Choices
            // 
            this.panel_Choices.AccessibleDescription = null;
            this.panel_Choices.AccessibleName = null;
            resources.ApplyResources(this.panel_Choices, "panel_Choices");
            this.panel_Choices.BackgroundImage = null;
            this.panel_Choices.Controls.Add(this.ultraGrid_Choices);
            this.panel_Choices.Controls.Add(this.toolStrip_Choices);
            this.panel_Choices.Font = null;
            this.panel_Choices.Name = "panel_Choices";
            // 
            // ultraGrid_Choices
            // 
            this.ultraGrid_Choices.AccessibleDescription = null;
            this.ultraGrid_Choices.AccessibleName = null;
            resources.ApplyResources(this.ultraGrid_Choices, "ultraGrid_Choices");
            this.ultraGrid_Choices.BackgroundImage = null;
            this.ultraGrid_Choices.DataMember = "tblChoice";
            this.ultraGrid_Choices.DataSource = this.dsChoices;
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(appearance1, "appearance1");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Appearance = appearance1;
            ultraGridColumn1.AutoEdit = false;
            ultraGridColumn1.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn2.Width = 132;
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridColumn3.Width = 227;
            resources.ApplyResources(appearance25, "appearance25");
            appearance25.ForceApplyResources = "";
            ultraGridColumn4.Header.Appearance = appearance25;
            ultraGridColumn4.Header.VisiblePosition = 3;
            resources.ApplyResources(appearance16, "appearance26");
            appearance16.ForceApplyResources = "";
            ultraGridColumn5.Header.Appearance = appearance16;
            ultraGridColumn5.Header.VisiblePosition = 4;
            resources.ApplyResources(appearance31, "appearance27");
            appearance31.ForceApplyResources = "";
            ultraGridColumn6.Header.Appearance = appearance31;
            ultraGridColumn6.Header.VisiblePosition = 5;
            resources.ApplyResources(appearance42, "appearance28");
            appearance42.ForceApplyResources = "";
            ultraGridColumn7.Header.Appearance = appearance42;
            ultraGridColumn7.Header.VisiblePosition = 6;
            resources.ApplyResources(appearance53, "appearance29");
            appearance53.ForceApplyResources = "";
            ultraGridColumn8.Header.Appearance = appearance53;
            ultraGridColumn8.Header.VisiblePosition = 7;
            resources.ApplyResources(appearance64, "appearance30");
            appearance64.ForceApplyResources = "";
            ultraGridColumn9.Header.Appearance = appearance64;
            ultraGridColumn9.Header.VisiblePosition = 8;
            ultraGridColumn10.Header.VisiblePosition = 9;
            ultraGridColumn10.Hidden = true;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7,
            ultraGridColumn8,
            ultraGridColumn9,
            ultraGridColumn10});
            this.ultraGrid_Choices.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGrid_Choices.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGrid_Choices.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance17.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance17.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance17.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance17.BorderColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(appearance17, "appearance8");
            resources.ApplyResources(appearance17.FontData, "appearance8.FontData");
            appearance17.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.GroupByBox.Appearance = appearance17;
            appearance18.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance18, "appearance9");
            resources.ApplyResources(appearance18.FontData, "appearance9.FontData");
            appearance18.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.GroupByBox.BandLabelAppearance = appearance18;
            this.ultraGrid_Choices.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance2.BackColor2 = System.Drawing.SystemColors.Control;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance2.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance2, "appearance10");
            resources.ApplyResources(appearance2.FontData, "appearance10.FontData");
            appearance2.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.GroupByBox.PromptAppearance = appearance2;
            this.ultraGrid_Choices.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGrid_Choices.DisplayLayout.MaxRowScrollRegions = 1;
            appearance3.BackColor = System.Drawing.SystemColors.Window;
            appearance3.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(appearance3, "appearance11");
            resources.ApplyResources(appearance3.FontData, "appearance11.FontData");
            appearance3.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Override.ActiveCellAppearance = appearance3;
            appearance4.BackColor = System.Drawing.SystemColors.Highlight;
            appearance4.ForeColor = System.Drawing.SystemColors.HighlightText;
            resources.ApplyResources(appearance4, "appearance12");
            resources.ApplyResources(appearance4.FontData, "appearance12.FontData");
            appearance4.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Override.ActiveRowAppearance = appearance4;
            this.ultraGrid_Choices.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.Yes;
            this.ultraGrid_Choices.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
            this.ultraGrid_Choices.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
            this.ultraGrid_Choices.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.True;
            this.ultraGrid_Choices.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
            this.ultraGrid_Choices.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ultraGrid_Choices.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(appearance5, "appearance13");
            resources.ApplyResources(appearance5.FontData, "appearance13.FontData");
            appearance5.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Override.CardAreaAppearance = appearance5;
            appearance6.BorderColor = System.Drawing.Color.Silver;
            resources.ApplyResources(appearance6, "appearance14");
            appearance6.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            resources.ApplyResources(appearance6.FontData, "appearance14.FontData");
            appearance6.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Override.CellAppearance = appearance6;
            this.ultraGrid_Choices.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ultraGrid_Choices.DisplayLayout.Override.CellPadding = 0;
            appearance7.BackColor = System.Drawing.SystemColors.Control;
            appearance7.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance7.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance7.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance7.BorderColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(appearance7, "appearance15");
            resources.ApplyResources(appearance7.FontData, "appearance15.FontData");
            appearance7.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Override.GroupByRowAppearance = appearance7;
            resources.ApplyResources(appearance8, "appearance16");
            resources.ApplyResources(appearance8.FontData, "appearance16.FontData");
            appearance8.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Override.HeaderAppearance = appearance8;
            this.ultraGrid_Choices.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ultraGrid_Choices.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.XPThemed;
            appearance9.BackColor = System.Drawing.SystemColors.Window;
            appearance9.BorderColor = System.Drawing.Color.Silver;
            resources.ApplyResources(appearance9, "appearance17");
            resources.ApplyResources(appearance9.FontData, "appearance17.FontData");
            appearance9.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Override.RowAppearance = appearance9;
            this.ultraGrid_Choices.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid_Choices.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            appearance10.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(appearance10, "appearance18");
            resources.ApplyResources(appearance10.FontData, "appearance18.FontData");
            appearance10.ForceApplyResources = "FontData|";
            this.ultraGrid_Choices.DisplayLayout.Override.TemplateAddRowAppearance = appearance10;
            this.ultraGrid_Choices.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGrid_Choices.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGrid_Choices.Name = "ultraGrid_Choices";
            this.ultraGrid_Choices.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid_Choices_InitializeLayout);
            this.ultraGrid_Choices.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ultraGrid_Choices_KeyDown);
            // 
            // toolStrip_Choices
            // 
            this.toolStrip_Choices.AccessibleDescription = null;
            this.toolStrip_Choices.AccessibleName = null;
            resources.ApplyResources(this.toolStrip_Choices, "toolStrip_Choices");
            this.toolStrip_Choices.BackgroundImage = null;
            this.toolStrip_Choices.Font = null;
            this.toolStrip_Choices.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_AddChoice,
            this.toolStripButton_RemoveChoice});
            this.toolStrip_Choices.Name = "toolStrip_Choices";
            // 
            // toolStripButton_AddChoice
            // 
            this.toolStripButton_AddChoice.AccessibleDescription = null;
            this.toolStripButton_AddChoice.AccessibleName = null;
            resources.ApplyResources(this.toolStripButton_AddChoice, "toolStripButton_AddChoice");
            this.toolStripButton_AddChoice.BackgroundImage = null;
            this.toolStripButton_AddChoice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_AddChoice.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.row_add;
            this.toolStripButton_AddChoice.Name = "toolStripButton_AddChoice";
            this.toolStripButton_AddChoice.Click += new System.EventHandler(this.toolStripButton_AddChoice_Click);
            // 
            // toolStripButton_RemoveChoice
            // 
            this.toolStripButton_RemoveChoice.AccessibleDescription = null;
            this.toolStripButton_RemoveChoice.AccessibleName = null;
            resources.ApplyResources(this.toolStripButton_RemoveChoice, "toolStripButton_RemoveChoice");
            this.toolStripButton_RemoveChoice.BackgroundImage = null;
            this.toolStripButton_RemoveChoice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_RemoveChoice.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.row_delete;
            this.toolStripButton_RemoveChoice.Name = "toolStripButton_RemoveChoice";
            this.toolStripButton_RemoveChoice.Click += new System.EventHandler(this.toolStripButton_RemoveChoice_Click);
            // 
            // ChoicesCtrl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.panel_Choices);
            this.Controls.Add(this.panel_Description);
            this.Font = null;
            this.Name = "ChoicesCtrl";
            ((System.ComponentModel.ISupportInitialize)(this.dsChoices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tblChoice)).EndInit();
            this.panel_Description.ResumeLayout(false);
            this.panel_Description.PerformLayout();
            this.panel_Choices.ResumeLayout(false);
            this.panel_Choices.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid_Choices)).EndInit();
            this.toolStrip_Choices.ResumeLayout(false);
            this.toolStrip_Choices.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
