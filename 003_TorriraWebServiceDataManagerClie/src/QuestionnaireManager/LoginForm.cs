/*
 * Sign-in form whose fields start from the saved user settings. Login disables the button,
 * subscribes to QMService's connection status event and starts an asynchronous connect. The
 * handler ignores Connecting; on any other state it unsubscribes and re-enables the button. Only
 * on Connected does it save the typed values and the remember-me choice, show the transfer queue
 * or the manager according to IsFileTransfer, and close with OK. AutoLogin makes OnShown call
 * Login at once, so the fields must hold the credentials before the form is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torrira.WebService.DataManager.Client.Properties;
using Torrira.WebService.DataManager.Client.TransferQueue.Presentation;
using Torrira.WebService.Tools.Common;

namespace Torrira.WebService.DataManager.Client.QuestionnaireManager
{
    /// <summary>
    /// Sign-in window of the questionnaire manager and of the transfer queue: signs in through
    /// QMService, keeps the connection settings, then shows the manager (or the transfer queue).
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>
        /// Public, so code outside the form can set the values that Login reads.
        /// </summary>
        public TextBox txtServerAddress = new TextBox();
        public TextBox txtContext = new TextBox();
        public TextBox txtUSerName = new TextBox();
        public TextBox txtPassword = new TextBox();
        private readonly CheckBox m_rememberMe = new CheckBox();
        private readonly Button m_loginButton = new Button();

        public LoginForm()
        {
            this.Text = ResourceProvider.GetString("Login");
            this.ClientSize = new Size(300, 250);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            // Each field starts from its saved setting. Rows are 44 pixels apart, with the label
            // at the given top and the box 18 pixels below it.
            AddField("Login_ServerAddress", txtServerAddress, Settings.Default.ServerAddress, 12);
            AddField("Login_Context", txtContext, Settings.Default.Context, 56);
            AddField("Login_UserName", txtUSerName, Settings.Default.UserName, 100);
            AddField("Login_Password", txtPassword, Settings.Default.Password, 144);
            txtPassword.UseSystemPasswordChar = true;

            m_rememberMe.Text = ResourceProvider.GetString("Login_RememberMe");
            m_rememberMe.Location = new Point(12, 186);
            m_rememberMe.AutoSize = true;
            // When AllowRememberMe is off, the box is hidden but not removed, and its value is
            // still saved on success.
            m_rememberMe.Visible = Settings.Default.AllowRememberMe;
            m_rememberMe.Checked = Settings.Default.RememberMe;

            m_loginButton.Text = ResourceProvider.GetString("Login");
            m_loginButton.Location = new Point(132, 214);
            m_loginButton.Click += (_sender, _e) => Login();
            Button cancelButton = new Button();
            cancelButton.Text = ResourceProvider.GetString("Global_Cancel");
            cancelButton.Location = new Point(213, 214);
            cancelButton.DialogResult = DialogResult.Cancel;
            // Closes the form with Cancel.
            cancelButton.Click += (_sender, _e) => this.Close();

            this.Controls.AddRange(new Control[] { m_rememberMe, m_loginButton, cancelButton });
            this.AcceptButton = m_loginButton;
            this.CancelButton = cancelButton;
        }

        /// <summary>
        /// Signs in as soon as the form is shown (the host gave the credentials).
        /// </summary>
        public bool AutoLogin { get; set; }

        /// <summary>
        /// Shows the transfer queue instead of the questionnaire manager once signed in.
        /// </summary>
        public bool IsFileTransfer { get; set; }

        private void AddField(string _labelKey, TextBox _textBox, string _value, int _top)
        {
            Label label = new Label();
            label.Text = ResourceProvider.GetString(_labelKey);
            label.Location = new Point(12, _top);
            label.AutoSize = true;
            _textBox.Location = new Point(12, _top + 18);
            _textBox.Width = 276;
            _textBox.Text = _value;
            this.Controls.Add(label);
            this.Controls.Add(_textBox);
        }

        protected override void OnShown(EventArgs _e)
        {
            base.OnShown(_e);
            if (AutoLogin)
            {
                Login();
            }
        }

        /// <summary>
        /// Starts the sign-in; the outcome arrives through QMService.ConnectionStatusChanged.
        /// </summary>
        public void Login()
        {
            // Stays disabled until a final state arrives, so a second click cannot subscribe the
            // handler twice.
            m_loginButton.Enabled = false;
            // Subscribed before connecting, so a status raised while ConnectAsync runs still
            // reaches the handler.
            QMService.Instance.ConnectionStatusChanged += OnConnectionStatusChanged;
            QMService.ConnectAsync(txtServerAddress.Text, txtUSerName.Text, txtPassword.Text, txtContext.Text, true);
        }

        private void OnConnectionStatusChanged(object _sender, EventArgs<ConnectionState> _e)
        {
            // Connecting is only an intermediate state, so the handler stays subscribed for the
            // outcome.
            if (_e.Value == ConnectionState.Connecting)
            {
                return;
            }
            // Any other state ends this attempt, so a later Login subscribes afresh.
            QMService.Instance.ConnectionStatusChanged -= OnConnectionStatusChanged;
            m_loginButton.Enabled = true;
            // On failure the form stays open with the fields as typed, ready for another try.
            if (_e.Value != ConnectionState.Connected)
            {
                return;
            }

            // Settings are written only after a successful connect, so a failed attempt leaves the
            // stored values as they were.
            Settings.Default.ServerAddress = txtServerAddress.Text;
            Settings.Default.Context = txtContext.Text;
            Settings.Default.UserName = txtUSerName.Text;
            Settings.Default.Password = txtPassword.Text;
            Settings.Default.RememberMe = m_rememberMe.Checked;
            Settings.Default.Save();

            // The next form is shown before this one closes.
            if (IsFileTransfer)
            {
                FilesTransfersForm.Instance.Show();
            }
            else
            {
                QuestionnaireManagementForm.Instance.Show();
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
