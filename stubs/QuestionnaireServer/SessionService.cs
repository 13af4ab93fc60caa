// Stand-in of the questionnaire server: the session operations that the three web services share.
using System.Web.Services;

namespace QuestionnaireServer
{
    public class SessionService : WebService
    {
        /// <summary>Starts a clean session, before LoginEx.</summary>
        [WebMethod(EnableSession = true)]
        public void Initialize()
        {
            Session.Clear();
        }

        [WebMethod(EnableSession = true)]
        public bool LoginEx(string _user, string _password, string _context)
        {
            return Store.Login(Session, _user, _password, _context);
        }

        [WebMethod(EnableSession = true)]
        public void Logout()
        {
            Session.Abandon();
        }
    }
}
