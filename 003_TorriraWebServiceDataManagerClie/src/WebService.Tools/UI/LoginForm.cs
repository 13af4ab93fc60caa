/*
 * Builds a fixed-size login dialog in code, with a label and text box for the user name and
 * another for the masked password, followed by a login button and a cancel button. Clicking login
 * or pressing Enter passes both texts to the overridable Login, and the dialog gets the OK result
 * only when Login returns true, so it stays open after a refusal. Cancel or Escape closes it with
 * Cancel. All visible texts come from resource keys through ResourceProvider.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client;

namespace Torrira.WebService.Tools.UI
{
    /// <summary>
    /// Asks a user name and a password and hands them to Login; the form closes when Login
    /// accepts them.
    /// </summary>
    public class LoginForm : Form
    {
        protected TextBox txtUserName = new TextBox();
        protected TextBox txtPassword = new TextBox();

        public LoginForm()
        {
            this.ClientSize = new Size(257, 188);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Text = ResourceProvider.GetString("Login");

            // Field tops of 12 and 64 leave 52 pixels per row, which is room for a label and its
            // box 20 pixels below.
            AddField("Login_UserName", txtUserName, 12);
            AddField("Login_Password", txtPassword, 64);
            txtPassword.UseSystemPasswordChar = true;

            Button okButton = new Button();
            okButton.Text = ResourceProvider.GetString("Login");
            okButton.Location = new Point(89, 150);
            okButton.Click += okButton_Click;
            Button cancelButton = new Button();
            cancelButton.Text = ResourceProvider.GetString("Global_Cancel");
            cancelButton.Location = new Point(170, 150);
            // Cancel needs no handler, because a button's DialogResult closes the modal form by
            // itself.
            cancelButton.DialogResult = DialogResult.Cancel;
            this.Controls.Add(okButton);
            this.Controls.Add(cancelButton);
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }

        /// <summary>
        /// Places the label at _top and its text box 20 pixels lower, both at the left margin and
        /// with the box 233 pixels wide.
        /// </summary>
        private void AddField(string _labelKey, TextBox _textBox, int _top)
        {
            Label label = new Label();
            label.Text = ResourceProvider.GetString(_labelKey);
            label.Location = new Point(12, _top);
            label.AutoSize = true;
            _textBox.Location = new Point(12, _top + 20);
            _textBox.Width = 233;
            this.Controls.Add(label);
            this.Controls.Add(_textBox);
        }

        private void okButton_Click(object _sender, EventArgs _e)
        {
            if (Login(txtUserName.Text, txtPassword.Text))
            {
                // Setting DialogResult is what closes the modal form. Without it, an accepted
                // login would leave the dialog open.
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Signs in; true when the form may close.
        /// </summary>
        protected virtual bool Login(string _username, string _password)
        {
            // The base form refuses every attempt, so it never closes with OK. A subclass
            // overrides this to check the user name and password.
            return false;
        }
    }
}
