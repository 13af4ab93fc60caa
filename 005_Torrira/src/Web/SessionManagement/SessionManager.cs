using System;
using System.Web;
using System.Web.SessionState;

namespace Torrira.Web.SessionManagement
{
    /// <summary>
    /// The ASP.NET session of the current request.
    /// </summary>
    public static class SessionManager
    {
        /// <summary>
        /// Null outside a request or when the page has no session.
        /// </summary>
        public static HttpSessionState UserSession
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
        }
    }
}
