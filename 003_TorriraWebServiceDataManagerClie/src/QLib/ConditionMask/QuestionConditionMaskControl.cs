/*
 * Provides a user control for editing a mask string in a text box, with a menu of ready-made
 * templates to fill it in. The designer code builds a context menu tree, attaches it to the text
 * box for right-click, and wires each leaf item's Click to a handler here. A button opens the same
 * menu just below and to the right of itself. Each leaf handler passes one literal template to
 * SetTextMask, which overwrites the text box, and the Mask property reads and writes that same
 * text, so a caller reads back whatever the user typed or last picked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Torrira.WebService.DataManager.Client.QLib.ConditionMask
{
    public partial class QuestionConditionMaskControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// InitializeComponent must run first: it creates the text box, button and menu items and
        /// wires the Click handlers that the members below depend on.
        /// </summary>
        public QuestionConditionMaskControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// No copy or check is kept: the getter returns the live text box content, and setting it
        /// replaces any template picked earlier.
        /// </summary>
        public string Mask
        {
            get { return this.textBox_Mask.Text; }
            set { this.textBox_Mask.Text = value; }
        }
        #endregion

        /// <summary>
        /// Replaces the whole text rather than inserting at the caret, so choosing a second menu
        /// item discards anything typed or picked before; it has the same effect as the Mask
        /// setter.
        /// </summary>
        private void SetTextMask(string _mask)
        {
            textBox_Mask.Text = _mask;
        }

        private void button_ShowContext_Click(object sender, EventArgs e)
        {
            // The button is a child of this control, so its Location is in this control's client
            // coordinates, and converting through this (not the button) gives the button's
            // top-left on screen.
            Point menuPos = this.PointToScreen(button_ShowContext.Location);
            // Example: control client origin at screen (500, 300), button at (200, 4) sized 24 by
            // 24, gives (724, 304) after this line.
            menuPos.X += button_ShowContext.Width;//Right to button
            // Continuing the example, Y becomes 328, so the menu opens at (724, 328), below and to
            // the right of the button.
            menuPos.Y += button_ShowContext.Height;//Under  button

            // Show(Point) takes screen coordinates, which is why the position was converted above.
            contextMenuStripMask.Show(menuPos);
        }

        private void contextMenuStripMask_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            
        }

        /// <summary>
        /// Parent items such as the input mask, postal code, execute and image groups have no Click
        /// handler and only open their submenus; each leaf item writes one fixed template like
        /// this.
        /// </summary>
        private void realRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$R.0 0 0");
        }

        private void integerEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$E 0 0");
        }

        private void dateDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$D 19991231 19991231");
        }

        private void calendarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$C 19991231 19991231");
        }

        private void callBackCHToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$CH");
        }

        private void acceptLowerCaseLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$L");
        }

        private void capitalizeFirstCharacterFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$P");
        }

        private void creditCardZToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$Z");
        }

        private void franceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("99999");
        }

        private void canadaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("A9A9A9");
        }

        private void uSAShortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("99999");
        }

        private void uSALongToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("99999-9999");
        }

        private void emailAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$@");
        }


        private void selectionSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$S");
        }

        private void sendEmailToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$SENDMAIL TO=someone@email.com CC=someone@email.com BCC=someone@email.com FROM=someone@email.com IMP=NORMAL");
        }

        private void agendaAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$A");
        }

        private void noWaitXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The escaped quotes and backslash leave the path wrapped in double quotes with a
            // single backslash in the text box; the wait variant below differs only by the /W
            // flag.
            SetTextMask("$X \"C:\\Program.exe\"");
        }

        private void waitXWToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$X /W \"C:\\Program.exe\"");
        }

        private void ajustedIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The fixed variant below differs only by the /F flag placed before the path.
            SetTextMask("$I C:\\Image.gif");
        }

        private void fixedIFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$I /F C:\\Image.gif");
        }

        private void dialNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$N");
        }

        private void hangUpNHToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$N /H");
        }

        private void dialAnotherNumberNNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$N N=");
        }

        private void dIALPhoneNoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Templates ending in "=" leave the value for the user to type after the inserted
            // text.
            SetTextMask("$PRONTO DIAL phoneno=");   
        }

        private void hANGUPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$PRONTO HANGUP");   
        }

        private void sENDDtmfToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$PRONTO SEND dtmf=");   
        }

        private void rECORDFilenameFileformatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The filename value is left empty before the semicolon, and the file format is
            // pre-filled; the play variant below uses the same layout.
            SetTextMask("$PRONTO RECORD filename=; fileformat=WAVE_6");   
        }

        private void pLAYFilenameFileformatWAVE6ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$PRONTO PLAY filename=; fileformat=WAVE_6");   
        }

        private void sTOPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$PRONTO STOP");   
        }

        private void rESERVEEXPERTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$PRONTO RESERVE_EXPERT");   
        }

        private void tALKSENIORToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$PRONTO TALK_SENIOR");   
        }

        private void tALKCALLERToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$PRONTO TALK_CALLER");   
        }

        private void voiceCaptureVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$V");   
        }

        private void addToDoNotCallListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$DNC");   
        }

        private void updateRewardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$PANEL UPDATEREWARD AMOUNT=");   
        }

        private void lookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The doubled backslash in the literal yields one backslash between the two name
            // parts.
            SetTextMask("$T DatabaseName\\TableName");
        }

        private void webWithAssistantSQLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$SQL");
        }

        private void webWithoutAssistantSQLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetTextMask("$SQL"); 
        }
    }
}
