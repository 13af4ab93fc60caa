/*
 * Base form for windows that talk to the questionnaire web services. On load it starts a worker
 * thread that logs in, then has the UI thread run LoadData and LoadSecurity, while an overlay
 * panel shows progress or an error. Derived windows choose the service through WebServiceType,
 * reach it through Proxy or QuestionnaireProxy, and override the two load methods. The overlay
 * stays up until Connect succeeds, and the form refuses to close while the worker thread is still
 * running. Callers set ConnectionSettings before showing the form and call Disconnect afterwards.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using Torrira.WebService.DataManager.Client.SecurityManager2;
using Torrira.WebService.DataManager.Client.QuestionnaireLibraryManager;
using Torrira.WebService.DataManager.Client.Dialog;

using Torrira.Business.Core;
using Torrira.Business;
using Torrira.QLib.DataModel;
using Torrira.WebTools;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;

namespace Torrira.WebService.DataManager.Client.QLib
{
    public partial class QLibBaseWindow : Form
    {
        #region Public Enums

        public enum ServiceType
        {
            QLib,
            Question
        }   

        #endregion

        #region Private Fields

        private QuestionnaireLibraryManager.QuestionnaireLibraryService libraryManagerProxy;
        private QuestionnaireManager.QuestionnaireManagerService questionnaireManagerProxy;

        private QLibManager.QLibConnectionSettings m_connectionSettings;
        private Thread connectThread;
        
        #endregion

        #region C'tor

        public QLibBaseWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Public properties

        public QLibManager.QLibConnectionSettings ConnectionSettings
        {
            set { m_connectionSettings = value; }
            get { return m_connectionSettings; }
        }

        /// <summary>
        /// Derived windows override this to use the questionnaire manager service instead of the
        /// library service.
        /// </summary>
        protected virtual QLibBaseWindow.ServiceType WebServiceType
        {
            get { return QLibBaseWindow.ServiceType.QLib; }
        }

        /// <summary>
        /// Null until Connect creates the proxy; set back to null if connecting fails or after a
        /// successful Disconnect.
        /// </summary>
        protected QuestionnaireLibraryManager.QuestionnaireLibraryService Proxy
        {
            get { return libraryManagerProxy; }
        }

        protected QuestionnaireManager.QuestionnaireManagerService QuestionnaireProxy
        {
            get { return questionnaireManagerProxy; }
        }
        #endregion

        #region Event handlers

        private void QLibBaseWindow_Load(object sender, EventArgs e)
        {
            PositionLoader();
            connectThread = new Thread(Connect);
            connectThread.Start();
        }

        public void PositionLoader()
        {
            // Centres the status box in the form: a 600-pixel-wide form and a 200-pixel box give
            // Left = 300 - 100 = 200.
            panel_Container.Left = (this.Width / 2 - panel_Container.Width / 2);
            panel_Container.Top = (this.Height / 2 - panel_Container.Height / 2);

            // Keeps the overlay above any controls added by derived forms, so those stay covered
            // while connecting.
            panel_State.BringToFront();
        }

        private void QLibBaseWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancels every close request until the connect thread has finished, so the form stays
            // open for the Invoke calls that Connect makes on it.
            if (connectThread != null && connectThread.ThreadState != ThreadState.Stopped)
                e.Cancel = true;
        }

        #endregion

        #region Public Methods

        private delegate void SetEnabledStateDelegate(bool _enabled);

        private void Connect()
        {
            // Gives the worker thread the application's UI culture before any resource strings are
            // fetched on it.
            Thread.CurrentThread.CurrentUICulture =
               Thread.CurrentThread.CurrentUICulture = ResourceProvider.CurrentCulture;

            // Invoke runs each delegate synchronously on the UI thread, because controls may only
            // be touched there; this call shows the overlay.
            Invoke(new SetEnabledStateDelegate(SetEnabledState), false);

            try
            {
                // An invalid ServerURL throws here and reaches the same error view as any other
                // failure.
                Uri serviceUri = new Uri(m_connectionSettings.ServerURL);
                Invoke(new UpdateConnectionStatusTextDelegate(UpdateConnectionStatusText), ResourceProvider.GetString("QuestionnaireManager_ConnectingTo") + serviceUri.Host);
                bool isLoggedIn = false;
                if (WebServiceType == ServiceType.QLib)
                {
                    libraryManagerProxy = new Torrira.WebService.DataManager.Client.QuestionnaireLibraryManager.QuestionnaireLibraryService();
                    // A fresh cookie container keeps the cookies the server sets at login and
                    // sends them with every later call on this proxy.
                    CookieContainer outCookies = new CookieContainer();

                    libraryManagerProxy.CookieContainer = outCookies;
                    libraryManagerProxy.Url = m_connectionSettings.ServerURL +
                                                "/QuestionnaireLibraryService.asmx";

                    libraryManagerProxy.Initialize();
                    isLoggedIn = libraryManagerProxy.LoginEx(m_connectionSettings.UserName,
                                        VxNetString.Util.DecryptPassword(m_connectionSettings.Password),
                                        m_connectionSettings.Context);
                }
                else if (WebServiceType == ServiceType.Question)
                {
                    questionnaireManagerProxy = new
                        Torrira.WebService.DataManager.Client.QuestionnaireManager.QuestionnaireManagerService();
                    CookieContainer outCookies = new CookieContainer();

                    questionnaireManagerProxy.CookieContainer = outCookies;
                    questionnaireManagerProxy.Url = m_connectionSettings.ServerURL +
                                                "/QuestionnaireManagerService.asmx";

                    questionnaireManagerProxy.Initialize();
                    isLoggedIn = questionnaireManagerProxy.LoginEx(m_connectionSettings.UserName,
                                        VxNetString.Util.DecryptPassword(m_connectionSettings.Password),
                                        m_connectionSettings.Context);
                }
                
                // A rejected login is turned into an exception so that it reaches the same error
                // display as network failures.
                if (!isLoggedIn)
                    throw (new Exception(ResourceProvider.GetString("QLib_UserNotAuthenticated")));

                Invoke(new UpdateConnectionStatusTextDelegate(UpdateConnectionStatusText), ResourceProvider.GetString("QuestionnaireManager_LoadingData"));
                // LoadData and then LoadSecurity run on the UI thread, each finishing before the
                // next status text is shown; only after both does the overlay hide.
                Invoke(new LoadDataDelegate(LoadData));

                Invoke(new UpdateConnectionStatusTextDelegate(UpdateConnectionStatusText), ResourceProvider.GetString("QLib_LoadingSecurity"));
                Invoke(new LoadSecurityDelegate(LoadSecurity));

                Invoke(new SetEnabledStateDelegate(SetEnabledState), true);
            }
            catch (Exception error)
            {
                // The overlay stays visible and is switched to the error view.
                this.libraryManagerProxy = null;
                
                Invoke(new ShowErrorMessageDelegate(ShowError), error.Message);
            }
        }

        protected virtual void LoadData()
        {
        }

        protected virtual void LoadSecurity()
        {
        }

        private void SetEnabledState(bool _enabled)
        {
            // Enabled hides the overlay; false shows it over the form.
            panel_State.Visible = !_enabled;
        }

        private delegate void UpdateConnectionStatusTextDelegate(string _text);
        private void UpdateConnectionStatusText(string _text)
        {
            label_Status.Text = _text;
        }

        private delegate void ShowErrorMessageDelegate(string _message);
        /// <summary>
        /// Turns the overlay into an error view by showing the error image and message and hiding
        /// the progress image and status label.
        /// </summary>
        public void ShowError(string _message)
        {
            panel_State.Visible = true;
            label_Error.Visible = true;
            textBox_ErrorDetails.Visible = true;
            textBox_ErrorDetails.Text = _message;
            pictureBox_Error.Visible = true;
            pictureBox_Progress.Visible = false;
            label_Status.Visible = false;
        }

        private delegate void LoadDataDelegate();
        private delegate void LoadSecurityDelegate();

        public void Disconnect()
        {
            // Only the library proxy is logged out; if Logout throws a WebException, it is ignored
            // and the proxy stays set.
            if (libraryManagerProxy != null)
            {
                try
                {
                    libraryManagerProxy.Logout();
                    libraryManagerProxy = null;
                }
                catch (WebException)
                {
                }
            }
        }

        #endregion
    }
}
