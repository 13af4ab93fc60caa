/*
 * Exposed to COM through an auto-dual class interface, it sets the UI culture from a language code
 * and opens a pre-filled login form. If the host passes a window handle, the form is shown modally
 * over that window with auto login. Otherwise it is shown modeless and logs in at once when the
 * remember-me settings allow.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NLog;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;


namespace Torrira.WebService.DataManager.Client
{
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class QuestionnaireManagementFormCreator : IQuestionnaireManagementFormCreator
  {

    /// <summary>
    /// Wraps a raw handle so that it can serve as the owner in ShowDialog.
    /// </summary>
    private class WindowWrapper : IWin32Window
    {
      private readonly IntPtr _hwnd;

      public WindowWrapper(IntPtr handle)
      {
        _hwnd = handle;
      }

      #region IWin32Window Members
      public IntPtr Handle
      {
        get { return _hwnd; }
      }
      #endregion
    }

  
    public void ShowQuestionnaireManagementForm(string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, int _ownerWndHandle)
    {
      // An unknown culture name throws here, outside the try block, so the exception reaches the
      // caller.
      ResourceProvider.CurrentCulture = new CultureInfo(_language);
      Thread.CurrentThread.CurrentUICulture = Torrira.WebService.DataManager.Client.ResourceProvider.CurrentCulture;

      IWin32Window owner = null;
      
      QuestionnaireManagementForm.WorkingDirectory = _workingDirectory;
      LoginForm lf = new LoginForm();
      lf.txtServerAddress.Text = _serverURL;
      lf.txtContext.Text = _context;
      lf.txtPassword.Text = _password;
      lf.txtUSerName.Text = _username;
      try
      {
        // Only a positive handle is treated as an owner window; zero or a negative value opens the
        // modeless path.
        if (_ownerWndHandle > 0)
        {
          owner = new WindowWrapper(new IntPtr(_ownerWndHandle));
          lf.AutoLogin = true;
          lf.ShowDialog(owner);
          // Runs only after the login dialog has closed.
          QuestionnaireManagementForm.Instance.BringToFront();
        }
        else
        {
          // Show returns at once, so the optional Login call runs on the form that is already
          // visible.
          lf.Show();

          if (Properties.Settings.Default.AllowRememberMe && Properties.Settings.Default.RememberMe)
          {
            lf.Login();
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and not rethrown, so the COM caller sees no failure.
        LogManager.GetLogger("DataManagetClient").Error(ex);
      }
    }
  }
}
