namespace Torrira.WebService.DataManager.Client.TransferQueue.Presentation
{
    partial class FileTransferManagerUserControl
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;     
        #region Composant Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileTransferManagerUserControl));
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook1 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusBarPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusBarPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusBarPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.gridFileTransfers = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.sbFileTransfersStatus = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.questionnaireManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsTransferTools = new System.Windows.Forms.ToolStrip();
            this.btnClearCompleted = new System.Windows.Forms.ToolStripButton();
            this.btnExploreLocalFolder = new System.Windows.Forms.ToolStripButton();
            this.tooltipStatus = new System.Windows.Forms.ToolTip(this.components);
            this.cmTransfer = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miCancel = new System.Windows.Forms.ToolStripMenuItem();
            this.miRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.miRestart = new System.Windows.Forms.ToolStripMenuItem();
            this.miExploreLocalFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipLocalPath = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridFileTransfers)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.tsTransferTools.SuspendLayout();
            this.cmTransfer.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.gridFileTransfers);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.sbFileTransfersStatus);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.tsTransferTools);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            // 
            // gridFileTransfers
            // 
            appearance25.BackColor = System.Drawing.Color.White;
            appearance25.BorderColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance25, "appearance25");
            appearance25.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            resources.ApplyResources(appearance25.FontData, "appearance25.FontData");
            appearance25.ForceApplyResources = "|FontData";
            this.gridFileTransfers.DisplayLayout.Appearance = appearance25;
            this.gridFileTransfers.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            resources.ApplyResources(appearance8, "appearance8");
            resources.ApplyResources(appearance8.FontData, "appearance8.FontData");
            appearance8.ForceApplyResources = "FontData|";
            ultraGridBand1.Header.Appearance = appearance8;
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            ultraGridBand1.Override.HeaderAppearance = appearance4;
            appearance11.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
            resources.ApplyResources(appearance11, "appearance11");
            appearance11.ForceApplyResources = "FontData|";
            ultraGridBand1.Override.SelectedCellAppearance = appearance11;
            ultraGridBand1.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.gridFileTransfers.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.gridFileTransfers.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.gridFileTransfers.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            this.gridFileTransfers.DisplayLayout.CellHottrackInvalidationStyle = Infragistics.Win.UltraWinGrid.CellHottrackInvalidationStyle.NoEditorsOrRowSelectorsOrBands;
            this.gridFileTransfers.DisplayLayout.ColumnChooserEnabled = Infragistics.Win.DefaultableBoolean.False;
            appearance26.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance26.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance26.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance26.BorderColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(appearance26.FontData, "appearance26.FontData");
            resources.ApplyResources(appearance26, "appearance26");
            appearance26.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.GroupByBox.Appearance = appearance26;
            appearance27.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance27.FontData, "appearance27.FontData");
            resources.ApplyResources(appearance27, "appearance27");
            appearance27.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.GroupByBox.BandLabelAppearance = appearance27;
            this.gridFileTransfers.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance28.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance28.BackColor2 = System.Drawing.SystemColors.Control;
            appearance28.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance28.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance28.FontData, "appearance28.FontData");
            resources.ApplyResources(appearance28, "appearance28");
            appearance28.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.GroupByBox.PromptAppearance = appearance28;
            this.gridFileTransfers.DisplayLayout.MaxColScrollRegions = 1;
            this.gridFileTransfers.DisplayLayout.MaxRowScrollRegions = 1;
            this.gridFileTransfers.DisplayLayout.NewColumnLoadStyle = Infragistics.Win.UltraWinGrid.NewColumnLoadStyle.Hide;
            appearance29.BackColor = System.Drawing.Color.White;
            appearance29.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(appearance29.FontData, "appearance29.FontData");
            resources.ApplyResources(appearance29, "appearance29");
            appearance29.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.ActiveCellAppearance = appearance29;
            appearance30.BackColor = System.Drawing.SystemColors.ActiveCaption;
            appearance30.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(appearance30.FontData, "appearance30.FontData");
            resources.ApplyResources(appearance30, "appearance30");
            appearance30.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.ActiveRowAppearance = appearance30;
            this.gridFileTransfers.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.gridFileTransfers.DisplayLayout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
            this.gridFileTransfers.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.gridFileTransfers.DisplayLayout.Override.AllowMultiCellOperations = Infragistics.Win.UltraWinGrid.AllowMultiCellOperation.None;
            this.gridFileTransfers.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
            this.gridFileTransfers.DisplayLayout.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.Horizontal;
            this.gridFileTransfers.DisplayLayout.Override.AllowRowLayoutCellSpanSizing = Infragistics.Win.Layout.GridBagLayoutAllowSpanSizing.Horizontal;
            this.gridFileTransfers.DisplayLayout.Override.AllowRowLayoutLabelSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.Horizontal;
            this.gridFileTransfers.DisplayLayout.Override.AllowRowLayoutLabelSpanSizing = Infragistics.Win.Layout.GridBagLayoutAllowSpanSizing.Horizontal;
            this.gridFileTransfers.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.gridFileTransfers.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Solid;
            this.gridFileTransfers.DisplayLayout.Override.BorderStyleHeader = Infragistics.Win.UIElementBorderStyle.RaisedSoft;
            this.gridFileTransfers.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Solid;
            this.gridFileTransfers.DisplayLayout.Override.BorderStyleRowSelector = Infragistics.Win.UIElementBorderStyle.None;
            appearance31.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(appearance31.FontData, "appearance31.FontData");
            resources.ApplyResources(appearance31, "appearance31");
            appearance31.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.CardAreaAppearance = appearance31;
            appearance32.BorderColor = System.Drawing.Color.DarkGray;
            appearance32.ForeColor = System.Drawing.Color.Black;
            appearance32.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance32.ImageVAlign = Infragistics.Win.VAlign.Middle;
            resources.ApplyResources(appearance32, "appearance32");
            appearance32.TextTrimming = Infragistics.Win.TextTrimming.Word;
            resources.ApplyResources(appearance32.FontData, "appearance32.FontData");
            appearance32.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.CellAppearance = appearance32;
            this.gridFileTransfers.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.gridFileTransfers.DisplayLayout.Override.CellPadding = 0;
            this.gridFileTransfers.DisplayLayout.Override.ColumnAutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.VisibleRows;
            this.gridFileTransfers.DisplayLayout.Override.ColumnSizingArea = Infragistics.Win.UltraWinGrid.ColumnSizingArea.EntireColumn;
            appearance3.ForeColor = System.Drawing.Color.DarkRed;
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            resources.ApplyResources(appearance3, "appearance3");
            appearance3.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.DataErrorRowAppearance = appearance3;
            appearance33.BackColor = System.Drawing.SystemColors.Control;
            appearance33.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance33.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance33.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance33.BorderColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(appearance33.FontData, "appearance33.FontData");
            resources.ApplyResources(appearance33, "appearance33");
            appearance33.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.GroupByRowAppearance = appearance33;
            appearance34.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance34.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(111)))), ((int)(((byte)(145)))));
            appearance34.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance34.BorderColor = System.Drawing.Color.Black;
            resources.ApplyResources(appearance34.FontData, "appearance34.FontData");
            appearance34.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(appearance34, "appearance34");
            appearance34.ForceApplyResources = "|FontData";
            this.gridFileTransfers.DisplayLayout.Override.HeaderAppearance = appearance34;
            this.gridFileTransfers.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.Select;
            this.gridFileTransfers.DisplayLayout.Override.MaxSelectedRows = 1;
            appearance35.BackColor = System.Drawing.SystemColors.Window;
            appearance35.BorderColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(appearance35.FontData, "appearance35.FontData");
            resources.ApplyResources(appearance35, "appearance35");
            appearance35.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.RowAppearance = appearance35;
            this.gridFileTransfers.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.gridFileTransfers.DisplayLayout.Override.RowSelectorWidth = 30;
            this.gridFileTransfers.DisplayLayout.Override.RowSizingArea = Infragistics.Win.UltraWinGrid.RowSizingArea.EntireRow;
            appearance12.BackColor = System.Drawing.Color.White;
            appearance12.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
            resources.ApplyResources(appearance12, "appearance12");
            appearance12.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.SelectedCellAppearance = appearance12;
            this.gridFileTransfers.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.gridFileTransfers.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.gridFileTransfers.DisplayLayout.Override.SelectTypeGroupByRow = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.gridFileTransfers.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.gridFileTransfers.DisplayLayout.Override.ShowInkButton = Infragistics.Win.ShowInkButton.WhenNeeded;
            this.gridFileTransfers.DisplayLayout.Override.SupportDataErrorInfo = Infragistics.Win.UltraWinGrid.SupportDataErrorInfo.None;
            appearance36.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(appearance36.FontData, "appearance36.FontData");
            resources.ApplyResources(appearance36, "appearance36");
            appearance36.ForceApplyResources = "FontData|";
            this.gridFileTransfers.DisplayLayout.Override.TemplateAddRowAppearance = appearance36;
            this.gridFileTransfers.DisplayLayout.Override.TipStyleCell = Infragistics.Win.UltraWinGrid.TipStyle.Hide;
            this.gridFileTransfers.DisplayLayout.Override.TipStyleHeader = Infragistics.Win.UltraWinGrid.TipStyle.Hide;
            appearance1.BackColor = System.Drawing.Color.Gainsboro;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            scrollBarLook1.Appearance = appearance1;
            this.gridFileTransfers.DisplayLayout.ScrollBarLook = scrollBarLook1;
            this.gridFileTransfers.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.gridFileTransfers.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.gridFileTransfers.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            resources.ApplyResources(this.gridFileTransfers, "gridFileTransfers");
            this.gridFileTransfers.Name = "gridFileTransfers";
            this.gridFileTransfers.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this.gridFileTransfers.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            this.gridFileTransfers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnRowClickSelectTheRow);
            this.gridFileTransfers.MouseLeaveElement += new Infragistics.Win.UIElementEventHandler(this.OnMouveLeaveCell);
            this.gridFileTransfers.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(this.gridFileTransfers_DoubleClickCell);
            this.gridFileTransfers.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.OnMouseEnterCell);
            this.gridFileTransfers.BeforeRowDeactivate += new System.ComponentModel.CancelEventHandler(this.DontActivateRowIfNotSelected);
            // 
            // sbFileTransfersStatus
            // 
            resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
            resources.ApplyResources(appearance7, "appearance7");
            appearance7.ForceApplyResources = "FontData|";
            this.sbFileTransfersStatus.Appearance = appearance7;
            resources.ApplyResources(this.sbFileTransfersStatus, "sbFileTransfersStatus");
            this.sbFileTransfersStatus.Name = "sbFileTransfersStatus";
            this.sbFileTransfersStatus.Padding = new Infragistics.Win.UltraWinStatusBar.UIElementMargins(2, 3, 5, 3);
            appearance6.ImageVAlign = Infragistics.Win.VAlign.Middle;
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            resources.ApplyResources(appearance6, "appearance6");
            appearance6.ForceApplyResources = "FontData|";
            this.sbFileTransfersStatus.PanelAppearance = appearance6;
            statusBarPanel1.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            statusBarPanel1.Width = 475;
            statusBarPanel2.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            statusBarPanel2.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            statusBarPanel2.Width = 0;
            resources.ApplyResources(appearance5, "appearance5");
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            appearance5.ForceApplyResources = "FontData|";
            statusBarPanel3.Appearance = appearance5;
            statusBarPanel3.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            statusBarPanel3.Key = "Counter";
            statusBarPanel3.Width = 175;
            this.sbFileTransfersStatus.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            statusBarPanel1,
            statusBarPanel2,
            statusBarPanel3});
            this.sbFileTransfersStatus.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.sbFileTransfersStatus.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            resources.ApplyResources(this.closeToolStripMenuItem, "closeToolStripMenuItem");
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.questionnaireManagerToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
            // 
            // questionnaireManagerToolStripMenuItem
            // 
            this.questionnaireManagerToolStripMenuItem.Name = "questionnaireManagerToolStripMenuItem";
            resources.ApplyResources(this.questionnaireManagerToolStripMenuItem, "questionnaireManagerToolStripMenuItem");
            this.questionnaireManagerToolStripMenuItem.Click += new System.EventHandler(this.questionnaireManagerToolStripMenuItem_Click);
            // 
            // tsTransferTools
            // 
            resources.ApplyResources(this.tsTransferTools, "tsTransferTools");
            this.tsTransferTools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsTransferTools.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.tsTransferTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnClearCompleted,
            this.btnExploreLocalFolder});
            this.tsTransferTools.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.tsTransferTools.Name = "tsTransferTools";
            this.tsTransferTools.Stretch = true;
            this.tsTransferTools.TabStop = true;
            // 
            // btnClearCompleted
            // 
            resources.ApplyResources(this.btnClearCompleted, "btnClearCompleted");
            this.btnClearCompleted.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.row_delete24x24;
            this.btnClearCompleted.Name = "btnClearCompleted";
            this.btnClearCompleted.Click += new System.EventHandler(this.btnClearCompleted_Click);
            // 
            // btnExploreLocalFolder
            // 
            resources.ApplyResources(this.btnExploreLocalFolder, "btnExploreLocalFolder");
            this.btnExploreLocalFolder.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.folder_view;
            this.btnExploreLocalFolder.Name = "btnExploreLocalFolder";
            this.btnExploreLocalFolder.Click += new System.EventHandler(this.btnOpenContainingFolder_Click);
            // 
            // tooltipStatus
            // 
            this.tooltipStatus.AutomaticDelay = 100;
            this.tooltipStatus.AutoPopDelay = 3500;
            this.tooltipStatus.InitialDelay = 40;
            this.tooltipStatus.ReshowDelay = 40;
            // 
            // cmTransfer
            // 
            this.cmTransfer.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miCancel,
            this.miRemove,
            this.miRestart,
            this.miExploreLocalFolder});
            this.cmTransfer.Name = "cmTransfer";
            resources.ApplyResources(this.cmTransfer, "cmTransfer");
            // 
            // miCancel
            // 
            this.miCancel.Name = "miCancel";
            resources.ApplyResources(this.miCancel, "miCancel");
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            // 
            // miRemove
            // 
            this.miRemove.Name = "miRemove";
            resources.ApplyResources(this.miRemove, "miRemove");
            this.miRemove.Click += new System.EventHandler(this.miRemove_Click);
            // 
            // miRestart
            // 
            this.miRestart.Name = "miRestart";
            resources.ApplyResources(this.miRestart, "miRestart");
            this.miRestart.Click += new System.EventHandler(this.setToPendingToolStripMenuItem_Click);
            // 
            // miExploreLocalFolder
            // 
            this.miExploreLocalFolder.Name = "miExploreLocalFolder";
            resources.ApplyResources(this.miExploreLocalFolder, "miExploreLocalFolder");
            this.miExploreLocalFolder.Click += new System.EventHandler(this.miExploreLocalFolder_Click);
            // 
            // toolTipLocalPath
            // 
            this.toolTipLocalPath.AutomaticDelay = 300;
            this.toolTipLocalPath.AutoPopDelay = 3500;
            this.toolTipLocalPath.InitialDelay = 300;
            this.toolTipLocalPath.ReshowDelay = 100;
            // 
            // FileTransferManagerUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.DoubleBuffered = true;
            this.Name = "FileTransferManagerUserControl";
            this.Load += new System.EventHandler(this.FileTransferManagerUserControl_Load);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridFileTransfers)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tsTransferTools.ResumeLayout(false);
            this.tsTransferTools.PerformLayout();
            this.cmTransfer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private Infragistics.Win.UltraWinGrid.UltraGrid gridFileTransfers;
        private System.Windows.Forms.ToolStrip tsTransferTools;
        private System.Windows.Forms.ToolStripButton btnClearCompleted;
        private System.Windows.Forms.ToolStripButton btnExploreLocalFolder;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar sbFileTransfersStatus;
        private System.Windows.Forms.ToolTip tooltipStatus;
        private System.Windows.Forms.ToolTip toolTipLocalPath;
        private System.Windows.Forms.ContextMenuStrip cmTransfer;
        private System.Windows.Forms.ToolStripMenuItem miCancel;
        private System.Windows.Forms.ToolStripMenuItem miRemove;
        private System.Windows.Forms.ToolStripMenuItem miExploreLocalFolder;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem questionnaireManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem miRestart;
    }
}
