namespace Torrira.WebService.DataManager.Client.QLib.ConditionMask
{
    partial class QuestionConditionMaskControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuestionConditionMaskControl));
            this.contextMenuStripMask = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.inputMaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.realRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.integerEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dateDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.calendarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.callBackCHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.acceptLowerCaseLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.capitalizeFirstCharacterFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.creditCardZToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.postalCodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.franceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.canadaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uSAShortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uSALongToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emailAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.selectionSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendEmailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.agendaAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.executeXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noWaitXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.waitXWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.imageIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ajustedIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fixedIFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.telephonyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dialNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hangUpNHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dialAnotherNumberNNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.prontoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dIALPhoneNoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hANGUPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sENDDtmfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.rECORDFilenameFileformatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pLAYFilenameFileformatWAVE6ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sTOPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.rESERVEEXPERTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tALKSENIORToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tALKCALLERToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.voiceCaptureVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addToDoNotCallListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.panelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateRewardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.databaseLinksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webWithAssistantSQLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webWithoutAssistantSQLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textBox_Mask = new System.Windows.Forms.TextBox();
            this.label_Mask = new System.Windows.Forms.Label();
            this.button_ShowContext = new System.Windows.Forms.Button();
            this.contextMenuStripMask.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStripMask
            // 
            resources.ApplyResources(this.contextMenuStripMask, "contextMenuStripMask");
            this.contextMenuStripMask.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.inputMaskToolStripMenuItem,
            this.toolStripSeparator1,
            this.selectionSToolStripMenuItem,
            this.sendEmailToolStripMenuItem,
            this.agendaAToolStripMenuItem,
            this.toolStripSeparator2,
            this.executeXToolStripMenuItem,
            this.toolStripSeparator3,
            this.imageIToolStripMenuItem,
            this.toolStripSeparator4,
            this.telephonyToolStripMenuItem,
            this.toolStripSeparator7,
            this.panelToolStripMenuItem,
            this.toolStripSeparator8,
            this.databaseLinksToolStripMenuItem});
            this.contextMenuStripMask.Name = "contextMenuStripMask";
            this.contextMenuStripMask.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStripMask_ItemClicked);
            // 
            // inputMaskToolStripMenuItem
            // 
            resources.ApplyResources(this.inputMaskToolStripMenuItem, "inputMaskToolStripMenuItem");
            this.inputMaskToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.realRToolStripMenuItem,
            this.integerEToolStripMenuItem,
            this.dateDToolStripMenuItem,
            this.calendarToolStripMenuItem,
            this.callBackCHToolStripMenuItem,
            this.acceptLowerCaseLToolStripMenuItem,
            this.capitalizeFirstCharacterFToolStripMenuItem,
            this.creditCardZToolStripMenuItem,
            this.postalCodeToolStripMenuItem,
            this.emailAddressToolStripMenuItem});
            this.inputMaskToolStripMenuItem.Name = "inputMaskToolStripMenuItem";
            // 
            // realRToolStripMenuItem
            // 
            resources.ApplyResources(this.realRToolStripMenuItem, "realRToolStripMenuItem");
            this.realRToolStripMenuItem.Name = "realRToolStripMenuItem";
            this.realRToolStripMenuItem.Click += new System.EventHandler(this.realRToolStripMenuItem_Click);
            // 
            // integerEToolStripMenuItem
            // 
            resources.ApplyResources(this.integerEToolStripMenuItem, "integerEToolStripMenuItem");
            this.integerEToolStripMenuItem.Name = "integerEToolStripMenuItem";
            this.integerEToolStripMenuItem.Click += new System.EventHandler(this.integerEToolStripMenuItem_Click);
            // 
            // dateDToolStripMenuItem
            // 
            resources.ApplyResources(this.dateDToolStripMenuItem, "dateDToolStripMenuItem");
            this.dateDToolStripMenuItem.Name = "dateDToolStripMenuItem";
            this.dateDToolStripMenuItem.Click += new System.EventHandler(this.dateDToolStripMenuItem_Click);
            // 
            // calendarToolStripMenuItem
            // 
            resources.ApplyResources(this.calendarToolStripMenuItem, "calendarToolStripMenuItem");
            this.calendarToolStripMenuItem.Name = "calendarToolStripMenuItem";
            this.calendarToolStripMenuItem.Click += new System.EventHandler(this.calendarToolStripMenuItem_Click);
            // 
            // callBackCHToolStripMenuItem
            // 
            resources.ApplyResources(this.callBackCHToolStripMenuItem, "callBackCHToolStripMenuItem");
            this.callBackCHToolStripMenuItem.Name = "callBackCHToolStripMenuItem";
            this.callBackCHToolStripMenuItem.Click += new System.EventHandler(this.callBackCHToolStripMenuItem_Click);
            // 
            // acceptLowerCaseLToolStripMenuItem
            // 
            resources.ApplyResources(this.acceptLowerCaseLToolStripMenuItem, "acceptLowerCaseLToolStripMenuItem");
            this.acceptLowerCaseLToolStripMenuItem.Name = "acceptLowerCaseLToolStripMenuItem";
            this.acceptLowerCaseLToolStripMenuItem.Click += new System.EventHandler(this.acceptLowerCaseLToolStripMenuItem_Click);
            // 
            // capitalizeFirstCharacterFToolStripMenuItem
            // 
            resources.ApplyResources(this.capitalizeFirstCharacterFToolStripMenuItem, "capitalizeFirstCharacterFToolStripMenuItem");
            this.capitalizeFirstCharacterFToolStripMenuItem.Name = "capitalizeFirstCharacterFToolStripMenuItem";
            this.capitalizeFirstCharacterFToolStripMenuItem.Click += new System.EventHandler(this.capitalizeFirstCharacterFToolStripMenuItem_Click);
            // 
            // creditCardZToolStripMenuItem
            // 
            resources.ApplyResources(this.creditCardZToolStripMenuItem, "creditCardZToolStripMenuItem");
            this.creditCardZToolStripMenuItem.Name = "creditCardZToolStripMenuItem";
            this.creditCardZToolStripMenuItem.Click += new System.EventHandler(this.creditCardZToolStripMenuItem_Click);
            // 
            // postalCodeToolStripMenuItem
            // 
            resources.ApplyResources(this.postalCodeToolStripMenuItem, "postalCodeToolStripMenuItem");
            this.postalCodeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.franceToolStripMenuItem,
            this.canadaToolStripMenuItem,
            this.uSAShortToolStripMenuItem,
            this.uSALongToolStripMenuItem});
            this.postalCodeToolStripMenuItem.Name = "postalCodeToolStripMenuItem";
            // 
            // franceToolStripMenuItem
            // 
            resources.ApplyResources(this.franceToolStripMenuItem, "franceToolStripMenuItem");
            this.franceToolStripMenuItem.Name = "franceToolStripMenuItem";
            this.franceToolStripMenuItem.Click += new System.EventHandler(this.franceToolStripMenuItem_Click);
            // 
            // canadaToolStripMenuItem
            // 
            resources.ApplyResources(this.canadaToolStripMenuItem, "canadaToolStripMenuItem");
            this.canadaToolStripMenuItem.Name = "canadaToolStripMenuItem";
            this.canadaToolStripMenuItem.Click += new System.EventHandler(this.canadaToolStripMenuItem_Click);
            // 
            // uSAShortToolStripMenuItem
            // 
            resources.ApplyResources(this.uSAShortToolStripMenuItem, "uSAShortToolStripMenuItem");
            this.uSAShortToolStripMenuItem.Name = "uSAShortToolStripMenuItem";
            this.uSAShortToolStripMenuItem.Click += new System.EventHandler(this.uSAShortToolStripMenuItem_Click);
            // 
            // uSALongToolStripMenuItem
            // 
            resources.ApplyResources(this.uSALongToolStripMenuItem, "uSALongToolStripMenuItem");
            this.uSALongToolStripMenuItem.Name = "uSALongToolStripMenuItem";
            this.uSALongToolStripMenuItem.Click += new System.EventHandler(this.uSALongToolStripMenuItem_Click);
            // 
            // emailAddressToolStripMenuItem
            // 
            resources.ApplyResources(this.emailAddressToolStripMenuItem, "emailAddressToolStripMenuItem");
            this.emailAddressToolStripMenuItem.Name = "emailAddressToolStripMenuItem";
            this.emailAddressToolStripMenuItem.Click += new System.EventHandler(this.emailAddressToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // selectionSToolStripMenuItem
            // 
            resources.ApplyResources(this.selectionSToolStripMenuItem, "selectionSToolStripMenuItem");
            this.selectionSToolStripMenuItem.Name = "selectionSToolStripMenuItem";
            this.selectionSToolStripMenuItem.Click += new System.EventHandler(this.selectionSToolStripMenuItem_Click);
            // 
            // sendEmailToolStripMenuItem
            // 
            resources.ApplyResources(this.sendEmailToolStripMenuItem, "sendEmailToolStripMenuItem");
            this.sendEmailToolStripMenuItem.Name = "sendEmailToolStripMenuItem";
            this.sendEmailToolStripMenuItem.Click += new System.EventHandler(this.sendEmailToolStripMenuItem_Click);
            // 
            // agendaAToolStripMenuItem
            // 
            resources.ApplyResources(this.agendaAToolStripMenuItem, "agendaAToolStripMenuItem");
            this.agendaAToolStripMenuItem.Name = "agendaAToolStripMenuItem";
            this.agendaAToolStripMenuItem.Click += new System.EventHandler(this.agendaAToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // executeXToolStripMenuItem
            // 
            resources.ApplyResources(this.executeXToolStripMenuItem, "executeXToolStripMenuItem");
            this.executeXToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noWaitXToolStripMenuItem,
            this.waitXWToolStripMenuItem});
            this.executeXToolStripMenuItem.Name = "executeXToolStripMenuItem";
            // 
            // noWaitXToolStripMenuItem
            // 
            resources.ApplyResources(this.noWaitXToolStripMenuItem, "noWaitXToolStripMenuItem");
            this.noWaitXToolStripMenuItem.Name = "noWaitXToolStripMenuItem";
            this.noWaitXToolStripMenuItem.Click += new System.EventHandler(this.noWaitXToolStripMenuItem_Click);
            // 
            // waitXWToolStripMenuItem
            // 
            resources.ApplyResources(this.waitXWToolStripMenuItem, "waitXWToolStripMenuItem");
            this.waitXWToolStripMenuItem.Name = "waitXWToolStripMenuItem";
            this.waitXWToolStripMenuItem.Click += new System.EventHandler(this.waitXWToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // imageIToolStripMenuItem
            // 
            resources.ApplyResources(this.imageIToolStripMenuItem, "imageIToolStripMenuItem");
            this.imageIToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ajustedIToolStripMenuItem,
            this.fixedIFToolStripMenuItem});
            this.imageIToolStripMenuItem.Name = "imageIToolStripMenuItem";
            // 
            // ajustedIToolStripMenuItem
            // 
            resources.ApplyResources(this.ajustedIToolStripMenuItem, "ajustedIToolStripMenuItem");
            this.ajustedIToolStripMenuItem.Name = "ajustedIToolStripMenuItem";
            this.ajustedIToolStripMenuItem.Click += new System.EventHandler(this.ajustedIToolStripMenuItem_Click);
            // 
            // fixedIFToolStripMenuItem
            // 
            resources.ApplyResources(this.fixedIFToolStripMenuItem, "fixedIFToolStripMenuItem");
            this.fixedIFToolStripMenuItem.Name = "fixedIFToolStripMenuItem";
            this.fixedIFToolStripMenuItem.Click += new System.EventHandler(this.fixedIFToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // telephonyToolStripMenuItem
            // 
            resources.ApplyResources(this.telephonyToolStripMenuItem, "telephonyToolStripMenuItem");
            this.telephonyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dialNToolStripMenuItem,
            this.hangUpNHToolStripMenuItem,
            this.dialAnotherNumberNNToolStripMenuItem,
            this.prontoToolStripMenuItem,
            this.voiceCaptureVToolStripMenuItem,
            this.addToDoNotCallListToolStripMenuItem});
            this.telephonyToolStripMenuItem.Name = "telephonyToolStripMenuItem";
            // 
            // dialNToolStripMenuItem
            // 
            resources.ApplyResources(this.dialNToolStripMenuItem, "dialNToolStripMenuItem");
            this.dialNToolStripMenuItem.Name = "dialNToolStripMenuItem";
            this.dialNToolStripMenuItem.Click += new System.EventHandler(this.dialNToolStripMenuItem_Click);
            // 
            // hangUpNHToolStripMenuItem
            // 
            resources.ApplyResources(this.hangUpNHToolStripMenuItem, "hangUpNHToolStripMenuItem");
            this.hangUpNHToolStripMenuItem.Name = "hangUpNHToolStripMenuItem";
            this.hangUpNHToolStripMenuItem.Click += new System.EventHandler(this.hangUpNHToolStripMenuItem_Click);
            // 
            // dialAnotherNumberNNToolStripMenuItem
            // 
            resources.ApplyResources(this.dialAnotherNumberNNToolStripMenuItem, "dialAnotherNumberNNToolStripMenuItem");
            this.dialAnotherNumberNNToolStripMenuItem.Name = "dialAnotherNumberNNToolStripMenuItem";
            this.dialAnotherNumberNNToolStripMenuItem.Click += new System.EventHandler(this.dialAnotherNumberNNToolStripMenuItem_Click);
            // 
            // prontoToolStripMenuItem
            // 
            resources.ApplyResources(this.prontoToolStripMenuItem, "prontoToolStripMenuItem");
            this.prontoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dIALPhoneNoToolStripMenuItem,
            this.hANGUPToolStripMenuItem,
            this.sENDDtmfToolStripMenuItem,
            this.toolStripSeparator5,
            this.rECORDFilenameFileformatToolStripMenuItem,
            this.pLAYFilenameFileformatWAVE6ToolStripMenuItem,
            this.sTOPToolStripMenuItem,
            this.toolStripSeparator6,
            this.rESERVEEXPERTToolStripMenuItem,
            this.tALKSENIORToolStripMenuItem,
            this.tALKCALLERToolStripMenuItem});
            this.prontoToolStripMenuItem.Name = "prontoToolStripMenuItem";
            // 
            // dIALPhoneNoToolStripMenuItem
            // 
            resources.ApplyResources(this.dIALPhoneNoToolStripMenuItem, "dIALPhoneNoToolStripMenuItem");
            this.dIALPhoneNoToolStripMenuItem.Name = "dIALPhoneNoToolStripMenuItem";
            this.dIALPhoneNoToolStripMenuItem.Click += new System.EventHandler(this.dIALPhoneNoToolStripMenuItem_Click);
            // 
            // hANGUPToolStripMenuItem
            // 
            resources.ApplyResources(this.hANGUPToolStripMenuItem, "hANGUPToolStripMenuItem");
            this.hANGUPToolStripMenuItem.Name = "hANGUPToolStripMenuItem";
            this.hANGUPToolStripMenuItem.Click += new System.EventHandler(this.hANGUPToolStripMenuItem_Click);
            // 
            // sENDDtmfToolStripMenuItem
            // 
            resources.ApplyResources(this.sENDDtmfToolStripMenuItem, "sENDDtmfToolStripMenuItem");
            this.sENDDtmfToolStripMenuItem.Name = "sENDDtmfToolStripMenuItem";
            this.sENDDtmfToolStripMenuItem.Click += new System.EventHandler(this.sENDDtmfToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // rECORDFilenameFileformatToolStripMenuItem
            // 
            resources.ApplyResources(this.rECORDFilenameFileformatToolStripMenuItem, "rECORDFilenameFileformatToolStripMenuItem");
            this.rECORDFilenameFileformatToolStripMenuItem.Name = "rECORDFilenameFileformatToolStripMenuItem";
            this.rECORDFilenameFileformatToolStripMenuItem.Click += new System.EventHandler(this.rECORDFilenameFileformatToolStripMenuItem_Click);
            // 
            // pLAYFilenameFileformatWAVE6ToolStripMenuItem
            // 
            resources.ApplyResources(this.pLAYFilenameFileformatWAVE6ToolStripMenuItem, "pLAYFilenameFileformatWAVE6ToolStripMenuItem");
            this.pLAYFilenameFileformatWAVE6ToolStripMenuItem.Name = "pLAYFilenameFileformatWAVE6ToolStripMenuItem";
            this.pLAYFilenameFileformatWAVE6ToolStripMenuItem.Click += new System.EventHandler(this.pLAYFilenameFileformatWAVE6ToolStripMenuItem_Click);
            // 
            // sTOPToolStripMenuItem
            // 
            resources.ApplyResources(this.sTOPToolStripMenuItem, "sTOPToolStripMenuItem");
            this.sTOPToolStripMenuItem.Name = "sTOPToolStripMenuItem";
            this.sTOPToolStripMenuItem.Click += new System.EventHandler(this.sTOPToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            // 
            // rESERVEEXPERTToolStripMenuItem
            // 
            resources.ApplyResources(this.rESERVEEXPERTToolStripMenuItem, "rESERVEEXPERTToolStripMenuItem");
            this.rESERVEEXPERTToolStripMenuItem.Name = "rESERVEEXPERTToolStripMenuItem";
            this.rESERVEEXPERTToolStripMenuItem.Click += new System.EventHandler(this.rESERVEEXPERTToolStripMenuItem_Click);
            // 
            // tALKSENIORToolStripMenuItem
            // 
            resources.ApplyResources(this.tALKSENIORToolStripMenuItem, "tALKSENIORToolStripMenuItem");
            this.tALKSENIORToolStripMenuItem.Name = "tALKSENIORToolStripMenuItem";
            this.tALKSENIORToolStripMenuItem.Click += new System.EventHandler(this.tALKSENIORToolStripMenuItem_Click);
            // 
            // tALKCALLERToolStripMenuItem
            // 
            resources.ApplyResources(this.tALKCALLERToolStripMenuItem, "tALKCALLERToolStripMenuItem");
            this.tALKCALLERToolStripMenuItem.Name = "tALKCALLERToolStripMenuItem";
            this.tALKCALLERToolStripMenuItem.Click += new System.EventHandler(this.tALKCALLERToolStripMenuItem_Click);
            // 
            // voiceCaptureVToolStripMenuItem
            // 
            resources.ApplyResources(this.voiceCaptureVToolStripMenuItem, "voiceCaptureVToolStripMenuItem");
            this.voiceCaptureVToolStripMenuItem.Name = "voiceCaptureVToolStripMenuItem";
            this.voiceCaptureVToolStripMenuItem.Click += new System.EventHandler(this.voiceCaptureVToolStripMenuItem_Click);
            // 
            // addToDoNotCallListToolStripMenuItem
            // 
            resources.ApplyResources(this.addToDoNotCallListToolStripMenuItem, "addToDoNotCallListToolStripMenuItem");
            this.addToDoNotCallListToolStripMenuItem.Name = "addToDoNotCallListToolStripMenuItem";
            this.addToDoNotCallListToolStripMenuItem.Click += new System.EventHandler(this.addToDoNotCallListToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            // 
            // panelToolStripMenuItem
            // 
            resources.ApplyResources(this.panelToolStripMenuItem, "panelToolStripMenuItem");
            this.panelToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.updateRewardToolStripMenuItem});
            this.panelToolStripMenuItem.Name = "panelToolStripMenuItem";
            // 
            // updateRewardToolStripMenuItem
            // 
            resources.ApplyResources(this.updateRewardToolStripMenuItem, "updateRewardToolStripMenuItem");
            this.updateRewardToolStripMenuItem.Name = "updateRewardToolStripMenuItem";
            this.updateRewardToolStripMenuItem.Click += new System.EventHandler(this.updateRewardToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            // 
            // databaseLinksToolStripMenuItem
            // 
            resources.ApplyResources(this.databaseLinksToolStripMenuItem, "databaseLinksToolStripMenuItem");
            this.databaseLinksToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lookToolStripMenuItem,
            this.webWithAssistantSQLToolStripMenuItem,
            this.webWithoutAssistantSQLToolStripMenuItem});
            this.databaseLinksToolStripMenuItem.Name = "databaseLinksToolStripMenuItem";
            // 
            // lookToolStripMenuItem
            // 
            resources.ApplyResources(this.lookToolStripMenuItem, "lookToolStripMenuItem");
            this.lookToolStripMenuItem.Name = "lookToolStripMenuItem";
            this.lookToolStripMenuItem.Click += new System.EventHandler(this.lookToolStripMenuItem_Click);
            // 
            // webWithAssistantSQLToolStripMenuItem
            // 
            resources.ApplyResources(this.webWithAssistantSQLToolStripMenuItem, "webWithAssistantSQLToolStripMenuItem");
            this.webWithAssistantSQLToolStripMenuItem.Name = "webWithAssistantSQLToolStripMenuItem";
            this.webWithAssistantSQLToolStripMenuItem.Click += new System.EventHandler(this.webWithAssistantSQLToolStripMenuItem_Click);
            // 
            // webWithoutAssistantSQLToolStripMenuItem
            // 
            resources.ApplyResources(this.webWithoutAssistantSQLToolStripMenuItem, "webWithoutAssistantSQLToolStripMenuItem");
            this.webWithoutAssistantSQLToolStripMenuItem.Name = "webWithoutAssistantSQLToolStripMenuItem";
            this.webWithoutAssistantSQLToolStripMenuItem.Click += new System.EventHandler(this.webWithoutAssistantSQLToolStripMenuItem_Click);
            // 
            // textBox_Mask
            // 
            resources.ApplyResources(this.textBox_Mask, "textBox_Mask");
            this.textBox_Mask.ContextMenuStrip = this.contextMenuStripMask;
            this.textBox_Mask.Name = "textBox_Mask";
            // 
            // label_Mask
            // 
            resources.ApplyResources(this.label_Mask, "label_Mask");
            this.label_Mask.Name = "label_Mask";
            // 
            // button_ShowContext
            // 
            resources.ApplyResources(this.button_ShowContext, "button_ShowContext");
            this.button_ShowContext.Image = global::Torrira.WebService.DataManager.Client.Properties.Resources.contextMenu;
            this.button_ShowContext.Name = "button_ShowContext";
            this.button_ShowContext.UseVisualStyleBackColor = true;
            this.button_ShowContext.Click += new System.EventHandler(this.button_ShowContext_Click);
            // 
            // QuestionConditionMaskControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox_Mask);
            this.Controls.Add(this.button_ShowContext);
            this.Controls.Add(this.label_Mask);
            this.Name = "QuestionConditionMaskControl";
            this.contextMenuStripMask.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip contextMenuStripMask;
        private System.Windows.Forms.ToolStripMenuItem inputMaskToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem realRToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem integerEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dateDToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem selectionSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendEmailToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem agendaAToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem executeXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem noWaitXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem waitXWToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem imageIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ajustedIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fixedIFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem calendarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem callBackCHToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem acceptLowerCaseLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem capitalizeFirstCharacterFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem creditCardZToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem postalCodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem franceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem canadaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uSAShortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uSALongToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emailAddressToolStripMenuItem;
        private System.Windows.Forms.TextBox textBox_Mask;
        private System.Windows.Forms.Label label_Mask;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem telephonyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dialNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hangUpNHToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dialAnotherNumberNNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem prontoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dIALPhoneNoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hANGUPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sENDDtmfToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem rECORDFilenameFileformatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pLAYFilenameFileformatWAVE6ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sTOPToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem rESERVEEXPERTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tALKSENIORToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tALKCALLERToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem voiceCaptureVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addToDoNotCallListToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem panelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateRewardToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem databaseLinksToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lookToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem webWithAssistantSQLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem webWithoutAssistantSQLToolStripMenuItem;
        private System.Windows.Forms.Button button_ShowContext;
    }
}
