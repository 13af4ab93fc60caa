/*
 * COM interface, identified by its Guid, through which a host opens the questionnaire management
 * form, passing connection settings and its owner window handle.
 */
using System.Runtime.InteropServices;

namespace Torrira.WebService.DataManager.Client
{
  [Guid("229925CE-A5FB-4E89-9034-89EF1B884BE3")]
  public interface IQuestionnaireManagementFormCreator
  {
    void ShowQuestionnaireManagementForm(string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, int _ownerWndHandle);
  }
}
