/*
 * Keeps one shared client for the questionnaire manager web service and tracks whether a user is
 * logged in to it. The static members forward to the lazily created Instance. Its connect and
 * connectAsync paths store the URL and context, build a fresh proxy in TryInitializeConnection,
 * then log in and move ConnectionStatus to Connected or LoginFailed. Every status change goes
 * through the ConnectionStatus setter, which raises the event and the property notifications and
 * shows an error box when a login fails. The asynchronous path ends in connectAsyncLoginCompleted,
 * and Disconnect logs out and can drop the proxy.
 */
using System;
using System.Diagnostics;
using Torrira.WebService.Tools.Bindings;
using System.Windows.Forms;
using Torrira.WebService.Tools.Common;
using VxNetString;
using System.Net;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using NLog;

namespace Torrira.WebService.DataManager.Client
{
  public class QMService : NotifyPropertyChanged, IDisposable
  {
    #region Private fields
    /// <summary>
    /// Created on the first read of Instance and cleared by Dispose; singletonLock guards both.
    /// </summary>
    private static QMService instance;
    private static readonly object singletonLock = new object();

    /// <summary>
    /// Only the ConnectionStatus setter changes this after construction, so every change raises the
    /// event and the notifications.
    /// </summary>
    private ConnectionState connectionStatus = ConnectionState.Disconnected;
    private string context;
    private bool disposed ;
    /// <summary>
    /// Holds the last URL text that Uri.TryCreate rejected, for the InvalidUrl failure message; it
    /// is reset to empty once a URL is accepted.
    /// </summary>
    private string invalidURL = "";
    /// <summary>
    /// Selects the detail text that getLoginFailedReason appends; it is reset to None whenever the
    /// status becomes Disconnected.
    /// </summary>
    private LoginFailedReason loginFailedReason;
    /// <summary>
    /// Kept so that ReConnect and ReConnectAsync can log in again with the stored credentials.
    /// </summary>
    protected string password;
    /// <summary>
    /// Replaced by TryInitializeConnection before each login and set to null by disconnect(true),
    /// so readers check it for null.
    /// </summary>
    private QuestionnaireManagerService qmService = new QuestionnaireManagerService();
    private Uri serverUri;
    private string username;
    private Logger logger = LogManager.GetLogger("DataManagetClient");
    #endregion


    #region Constructor
    protected QMService()
    {
      InitializeProxy();
    }

    /// <summary>
    /// Must run on every new proxy. The cookie container keeps cookies set by the server for later
    /// calls, and without the subscription LoginExAsync results would never reach
    /// connectAsyncLoginCompleted.
    /// </summary>
    private void InitializeProxy()
    {
      if (qmService != null)
      {
        qmService.CookieContainer = new CookieContainer();
        qmService.LoginExCompleted += connectAsyncLoginCompleted;
      }
    }
    #endregion

    #region public properties

    public static QMService Instance
    {
      get
      {
        // The lock stops two threads that read Instance at the same time from each creating an
        // instance.
        lock (singletonLock)
        {
          if (instance == null)
            instance = new QMService();
          return instance;
        }
      }
    }

    /// <summary>
    /// May return null after Disconnect(true), and it returns a different object after each login
    /// attempt.
    /// </summary>
    public static QuestionnaireManagerService Proxy
    {
      get
      {
        return Instance.qmService;
      }
    }

    public static string ConnectionStatusText
    {
      get { return Instance.connectionStatusText; }
    }




    /// <summary>
    /// Calls the server on every read, and it can set the status to Disconnected as a side effect.
    /// </summary>
    public static bool UserStillAuthenticatedWithServer
    {
      get { return Instance.userStillAuthenticatedWithServer(); }
    }

    public static bool IsConnected
    {
      get { return Instance.isConnected; }
    }

    public static string ServerHost
    {
      get
      {
        if (Instance.ServerUri != null)
          return Instance.ServerUri.Host;
        return "";
      }
    }

    public static string Context
    {
      get { return Instance.ServiceContext; }
      set { Instance.ServiceContext = value; }
    }


    public ConnectionState ConnectionStatus
    {
      get
      {
        return connectionStatus;
      }
      // The order is the event, then the notifications, then the error box. The box is modal, so
      // the setter does not return until the user closes it.
      protected set
      {
        logger.Debug("ConnectionStatus Changed: " + value.ToString());
        connectionStatus = value;
        if (ConnectionStatusChanged != null)
          ConnectionStatusChanged(this, new EventArgs<ConnectionState>(connectionStatus));
        RaisePropertyChanged("ConnectionStatus");
        RaisePropertyChanged("IsConnected");
        if (value == ConnectionState.LoginFailed)
        {
          // A temporary topmost form owns the box so that it appears above other windows; the form
          // is disposed once the box closes.
          Form topMostForm = new Form() { TopMost = true };
          topMostForm.BringToFront();
          MessageBox.Show(topMostForm, connectionStatusText, ResourceProvider.GetString("Global_ConnectionError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
          topMostForm.Dispose();
        }
        if (value == ConnectionState.Disconnected)
          loginFailedReason = LoginFailedReason.None;
      }
    }
    public event EventHandler<EventArgs<ConnectionState>> ConnectionStatusChanged;

    /// <summary>
    /// Fills resource format strings with the current state. For example, Connected puts the host
    /// in {0} and the user name in {1}, while LoginFailed appends the reason text. Any state not
    /// listed gives an empty string.
    /// </summary>
    protected string connectionStatusText
    {
      get
      {
        string statusText = "";
        switch (connectionStatus)
        {
          case ConnectionState.Connecting:
            statusText = ResourceProvider.GetString("QMService_Connecting") + ServerHost;
            break;
          case ConnectionState.Connected:
            statusText = string.Format(ResourceProvider.GetString("QMService_Connected"), ServerHost, Instance.Username);
            break;
          case ConnectionState.LoginFailed:
            statusText = string.Format(ResourceProvider.GetString("QMService_LoginFailed")) + getLoginFailedReason();
            break;
          case ConnectionState.Disconnected:
            statusText = string.Format(ResourceProvider.GetString("QMService_Disconnected"), Instance.Username);
            break;
        }
        return statusText;
      }
    }


    /// <summary>
    /// Both a proxy and the Connected state are required, so this is false once the proxy has been
    /// released.
    /// </summary>
    private bool isConnected
    {
      get { return qmService != null && ConnectionStatus == ConnectionState.Connected; }
    }




    public string Username
    {
      get { return username; }
      private set
      {
        username = value;
        RaisePropertyChanged("Username");
      }
    }

    public string ServiceUrl
    {
      get { return serverUri.OriginalString + "/QuestionnaireManagerService.asmx"; }
    }

    public Uri ServerUri
    {
      get { return serverUri; }
      protected set
      {
        serverUri = value;
        RaisePropertyChanged("ServerUri");
        RaisePropertyChanged("ServiceUrl");
      }
    }

    public string ServiceContext
    {
      get
      {
        return context;
      }
      set
      {
        context = value;
        RaisePropertyChanged("ServiceContext");
      }
    }

    /// <summary>
    /// Lets callers test for an instance without reading Instance, which would create one.
    /// </summary>
    public static bool IsInstanceNull()
    {
      return instance == null;
    }
    #endregion

    #region private methods
    /// <summary>
    /// Returns an empty string for None or any reason not listed.
    /// </summary>
    private string getLoginFailedReason()
    {
      switch (loginFailedReason)
      {
        case LoginFailedReason.UnknownUserInContextOrBadPassword:
          return string.Format(ResourceProvider.GetString("QMService_LoginFailedUnknownUserOrBadPassword"), username, context);
        case LoginFailedReason.InvalidUrl:
          return string.Format(ResourceProvider.GetString("QMService_LoginFailedInvalidUrl"), invalidURL);
        case LoginFailedReason.ServerIsDownOrInaccessible:
          return string.Format(ResourceProvider.GetString("QMService_LoginFailedServerIsDownOrInaccessible"), ServerHost);
      }
      return string.Empty;
    }

    /// <summary>
    /// Returns false when there is no connection. If the call throws, methRes is passed to the
    /// error handler and the connection is dropped along with the proxy.
    /// </summary>
    public static bool QuestionnaireIsLocked(int _questionnaireId)
    {
      MethodResult methRes = null;
      bool qmIsLocked = false;
      if (IsConnected)
      {
        try
        {
          qmIsLocked = Proxy.QuestionnaireIsLockedByAnotherUser(_questionnaireId, out methRes);
        }
        catch (Exception)
        {
          ErrorHandler.HandleWebServiceResult(methRes);
          Disconnect(true);
        }
      }
      return qmIsLocked;
    }

    public static void ShowIsLockedMessageBox()
    {
      Form topMostForm = new Form() { TopMost = true };
      topMostForm.BringToFront();
      MessageBox.Show(topMostForm, ResourceProvider.GetString("QuestionnaireManager_QuestionnaireLockedError"), ResourceProvider.GetString("Global_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
      topMostForm.Dispose();
    }

    /// <summary>
    /// Without a proxy this returns false and leaves the status unchanged. A false answer or a
    /// WebException sets Disconnected; other exceptions reach the caller.
    /// </summary>
    private bool userStillAuthenticatedWithServer()
    {
      bool authenticated = false;
      if (qmService != null)
      {
        try
        {
          authenticated = qmService.IsUserStillConnected();
          logger.Debug("UserStillAuthenticatedWithServer: " + authenticated.ToString());
          if (!authenticated) ConnectionStatus = ConnectionState.Disconnected;
        }
        catch (WebException)
        {
          ConnectionStatus = ConnectionState.Disconnected;
          authenticated = false;
        }
      }
      return authenticated;
    }

    /// <summary>
    /// Because of UriKind.RelativeOrAbsolute, strings that are not absolute URLs can be accepted
    /// too. A rejected string leaves ServerUri unchanged.
    /// </summary>
    protected bool TrySetServerUrl(string _longUrl)
    {
      logger.Debug("TrySetServerURL: " + _longUrl);
      Uri url;
      if (Uri.TryCreate(_longUrl, UriKind.RelativeOrAbsolute, out url))
      {
        ServerUri = url;
        return true;
      }
      return false;
    }

    private bool IsSameUrl(string _longUrl)
    {
      if (ServerUri != null)
      {
        logger.Debug("ServiceURI.OriginalString = " + ServerUri.OriginalString);
        logger.Debug("Trying to connect to this URL) = " + _longUrl);
        if (ServerUri.OriginalString == _longUrl) return true;
      }
      return false;
    }

    private bool IsSameUser(string _userName)
    {
      return Username == _userName;
    }

    private bool IsSameContext(string _context)
    {
      return Context == _context;
    }

    /// <summary>Prepares the class for connecting. Returns false if there is not sufficient data to connect</summary>
    private bool TryInitializeConnection(string _userName, string _password)
    {
      // A new proxy for each attempt throws away the cookies of any earlier session.
      qmService = new QuestionnaireManagerService();
      InitializeProxy();

      Username = _userName;
      password = _password;
      // Only the reason is set here. The synchronous caller returns false without changing
      // ConnectionStatus, while connectAsync sets LoginFailed itself.
      if (ServerUri == null || string.IsNullOrEmpty(context))
      {
        loginFailedReason = LoginFailedReason.InvalidUrl;
        return false;
      }
      qmService.Url = ServiceUrl;
      return true;
    }

    /// <summary>
    /// Calls Initialize on the current proxy, so it throws if the proxy has been released.
    /// </summary>
    public void Initialize()
    {
      qmService.Initialize();
    }


    #endregion

    #region Conection
    public static bool Connect(string _longUrl, string _userName, string _password, string _context, bool _forceReconnect)
    {
      return Instance.connect(_longUrl, _userName, _password, _context, _forceReconnect);
    }

    /// <summary>
    /// Returns false while an asynchronous attempt is still in progress. It returns true without a
    /// new login when the URL, user and context all match, no reconnect is forced, and the server
    /// confirms the session; that server call runs only if every other check passes. The context is
    /// stored before the URL is validated.
    /// </summary>
    protected bool connect(string _longUrl, string _userName, string _password, string _context, bool _forceReconnect)
    {
      if (ConnectionStatus == ConnectionState.Connecting) return false;
      if (IsConnected && IsSameUrl(_longUrl) && IsSameUser(_userName) && IsSameContext(_context) && !_forceReconnect && UserStillAuthenticatedWithServer)
      {
        return true;
      }
      Context = _context;
      if (TrySetServerUrl(_longUrl))
      {
        invalidURL = "";
        return connect(_userName, _password, _forceReconnect);
      }
      loginFailedReason = LoginFailedReason.InvalidUrl;
      invalidURL = _longUrl;
      ConnectionStatus = ConnectionState.LoginFailed;
      return false;
    }

    /// <summary>
    /// Uses the stored ServerUri and context, and sends the password through
    /// VxNetString.Util.Method_3. Any exception is reported as ServerIsDownOrInaccessible.
    /// </summary>
    protected bool connect(string _userName, string _password, bool _forceReconnect)
    {
      try
      {
        if (!TryInitializeConnection(_userName, _password)) return false;
        qmService.Initialize();
        bool connectionSucceeds = qmService.LoginEx(_userName, VxNetString.Util.Method_3(_password), context);

        if (connectionSucceeds)
          ConnectionStatus = ConnectionState.Connected;
        else
        {
          loginFailedReason = LoginFailedReason.UnknownUserInContextOrBadPassword;
          ConnectionStatus = ConnectionState.LoginFailed;
        }
        return connectionSucceeds;
      }
      catch (Exception e)
      {
        logger.Error(e);
        if (e.InnerException != null)
          logger.Error(e.InnerException);
        loginFailedReason = LoginFailedReason.ServerIsDownOrInaccessible;
        ConnectionStatus = ConnectionState.LoginFailed;
      }
      return false;
    }

    /// <summary>
    /// Logs out but keeps the proxy, then logs in again with the stored credentials; connect builds
    /// a new proxy anyway.
    /// </summary>
    public bool ReConnect()
    {
      if (IsConnected)
        Disconnect(false);
      return ReConnect(username, password);
    }

    /// <summary>
    /// Skips the URL and context setup and the already-connected shortcut, and reuses the ServerUri
    /// and context already stored.
    /// </summary>
    public static bool ReConnect(string _userName, string _password)
    {
      return Instance.connect(_userName, _password, true);
    }

    public static void ConnectAsync(string _longUrl, string _userName, string _password, string _context, bool _forceReconnect)
    {
      Instance.connectAsync(_longUrl, _userName, _password, _context, _forceReconnect);
    }

    public void ReConnectAsync()
    {
      ReConnectAsync(Username, password);
    }

    /// <summary>
    /// Logs out the current session, then starts a new asynchronous login on the shared instance.
    /// </summary>
    public void ReConnectAsync(string _userName, string _password)
    {
      if (IsConnected)
        Disconnect(false);
      Instance.connectAsync(_userName, _password, true);
    }

    /// <summary>
    /// Sets Connecting before starting the login, so later calls return early until the completion
    /// handler sets Connected or LoginFailed.
    /// </summary>
    protected void connectAsync(string _longUrl, string _userName, string _password, string _context, bool _forceReconnect)
    {
      if (IsConnected && IsSameUrl(_longUrl) && IsSameUser(_userName) && IsSameContext(_context) && !_forceReconnect && UserStillAuthenticatedWithServer)
      {
        return;
      }
      if (ConnectionStatus == ConnectionState.Connecting) return;
      Context = _context;
      if (TrySetServerUrl(_longUrl))
      {
        ConnectionStatus = ConnectionState.Connecting;
        connectAsync(_userName, _password, _forceReconnect);
        invalidURL = "";
        return;
      }
      loginFailedReason = LoginFailedReason.InvalidUrl;
      invalidURL = _longUrl;
      ConnectionStatus = ConnectionState.LoginFailed;
    }

    protected void connectAsync(string _userName, string _password, bool _forceReconnect)
    {
      try
      {
        // If preparation fails, no completion event will arrive, so the failure is reported here.
        if (TryInitializeConnection(_userName, _password))
        {
          logger.Debug("TryInitializeConnectionSucess");
          qmService.Initialize();
          // Returns at once; the result arrives through connectAsyncLoginCompleted.
          qmService.LoginExAsync(_userName, VxNetString.Util.Method_3(_password), context);
        }
        else
          ConnectionStatus = ConnectionState.LoginFailed;
      }
      catch (Exception e)
      {
        loginFailedReason = LoginFailedReason.ServerIsDownOrInaccessible;
        ConnectionStatus = ConnectionState.LoginFailed;
        logger.Error(e);
      }
      return;
    }

    /// <summary>
    /// Reading _e.Result throws when the call ended in an error, so network failures land in the
    /// catch as ServerIsDownOrInaccessible.
    /// </summary>
    private void connectAsyncLoginCompleted(object _sender, LoginExCompletedEventArgs _e)
    {
      try
      {
        if (_e.Result)
        {
          ConnectionStatus = ConnectionState.Connected;
        }
        else
        {
          loginFailedReason = LoginFailedReason.UnknownUserInContextOrBadPassword;
          ConnectionStatus = ConnectionState.LoginFailed;
          if (_e.Error != null)
            logger.Error(_e);
        }
      }
      catch (Exception)
      {
        loginFailedReason = LoginFailedReason.ServerIsDownOrInaccessible;
        ConnectionStatus = ConnectionState.LoginFailed;
      }

    }

    public static void Disconnect(bool _releaseProxy)
    {
      Instance.disconnect(_releaseProxy);
    }

    /// <summary>
    /// Only a connected instance logs out and changes its status. A failed Logout still ends in
    /// Disconnected, and the proxy is released even when no session was open.
    /// </summary>
    protected void disconnect(bool _releaseProxy)
    {
      try
      {
        if (IsConnected)
        {

          if (qmService != null)
          {
            try
            {
              qmService.Logout();
            }
            catch (Exception)
            {
              //this call could fail because of connection issues. if it does, just ignore the error
            }
          }
          ConnectionStatus = ConnectionState.Disconnected;
        }
        if (_releaseProxy)
          qmService = null;
      }
      catch (Exception e)
      {
        // Catches anything thrown by status-change subscribers or the message box, so Disconnect
        // never throws.
        logger.Error(e);
      }
    }
    #endregion 

    #region IDisposable Members
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Clears the subscribers first, so the status change made by Disconnect reaches no handler. It
    /// then detaches the login handler, drops the proxy, and clears the shared instance so that the
    /// next read of Instance builds a new one.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!disposed)
      {
        ConnectionStatusChanged = null;
        UnRegisterAllPropertyChangedHandlers();
        if (qmService != null)
        {
          qmService.LoginExCompleted -= connectAsyncLoginCompleted;
          Disconnect(true);
        }
        else
          Disconnect(false);

        lock (singletonLock)
        {
          if (instance != null)
            instance = null;
        }

        disposed = true;
      }
    }

    ~QMService()
    {
      Dispose(false);
    }

    #endregion


    // Methods for callbacks 


    protected MethodResult RebuildWSErrorMsg(System.ComponentModel.AsyncCompletedEventArgs e)
    {
      // Turns an asynchronous completion error into a failed MethodResult with error code -1 and
      // the inner exception message.
      return new MethodResult
      {
        ErrorCode = -1,
        ExceptionMessage = AsyncErrorHandler.GetInnerExceptionMsg(e),
        Success = false
      };
    }


  }
}
