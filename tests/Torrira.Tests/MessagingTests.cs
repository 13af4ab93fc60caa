/*
 * Tests the session inbox. Messages hold ##key## tokens that are translated into the requested
 * language when listed, and unknown keys stay as written. SessionInBoxServer is driven against an
 * in-process session attached to HttpContext.Current, set up in a separate domain, through adding,
 * counting, marking read, listing and removing messages.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Torrira.Web.Messaging;
using Xunit;

namespace Torrira.Tests
{
    public class MessagingTests
    {
        [Fact]
        public void InboxListsItsMessagesTranslatedIntoTheUsersLanguage()
        {
            SessionInBox inbox = new SessionInBox("s1");
            inbox.AddNewMessage(new SessionInBoxMessage("##SampleMgt_LongTableManager##", "##LT_Delete## Brands", "##Global_TaskSuccess##. ##NoSuchKey##"));

            // GetNewMessages returns a DataSet with a Messages table; the key in the subject is
            // translated and the literal Brands kept.
            DataRow fr = inbox.GetNewMessages("fr").Tables["Messages"].Rows[0];
            Assert.Equal("Supprimer la table longue Brands", fr["Subject"]);
            Assert.Equal("La tâche a réussi. ##NoSuchKey##", fr["Body"]);
            Assert.Equal("Long table manager", inbox.GetMessages("en").Tables["Messages"].Rows[0]["Sender"]);
            // Listing the messages twice leaves the new count at one.
            Assert.Equal(1, inbox.NewMessagesCount);
        }

        [Fact]
        public void InboxKeptInTheUsersSessionAddsListsMarksAndRemovesMessages()
        {
            // A request context switches Mono's configuration system to the web one for the whole
            // domain, so it runs in a domain of its own.
            AppDomain domain = AppDomain.CreateDomain("inbox", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(UseInboxInSession);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void UseInboxInSession()
        {
            // A bare request to the loopback URL and a response writing to a string are enough to
            // host a session.
            HttpContext context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            // Attaches session s2, in process, with a 20-minute timeout, marked as new.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s2", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            try
            {
                // Before CreateSessionInBox there is no inbox for s2, so adding fails.
                Assert.False(SessionInBoxServer.AddNewMessage("s2", new SessionInBoxMessage("a", "b", "c")));
                SessionInBoxServer.CreateSessionInBox("s2");
                SessionInBoxMessage first = new SessionInBoxMessage("##SampleMgt_LongTableManager##", "##LT_Delete## Brands", "##Global_TaskSuccess##");
                // This overload takes no session id and is expected to reach the s2 inbox through
                // the current context.
                Assert.True(SessionInBoxServer.AddNewMessage(first));
                Assert.True(SessionInBoxServer.AddNewMessage(new SessionInBoxMessage("Quotas", "Recomputed", "Done")));
                Assert.Equal(2, SessionInBoxServer.SessionInBoxNewMessagesCount());

                // Marking the first message read leaves one new message: GetNewMessages lists only
                // the other, while GetMessages still lists both.
                Assert.True(SessionInBoxServer.MarkMessageState(first.GuidMessage, true));
                Assert.Equal(1, SessionInBoxServer.SessionInBoxNewMessagesCount());
                Assert.Equal("Recomputed", SessionInBoxServer.GetNewMessages("en").Tables["Messages"].Rows[0]["Subject"]);
                Assert.Equal(2, SessionInBoxServer.GetMessages("en").Tables["Messages"].Rows.Count);

                Assert.True(SessionInBoxServer.RemoveMessage(first.GuidMessage));
                // A second removal of the same id returns false.
                Assert.False(SessionInBoxServer.RemoveMessage(first.GuidMessage));
                Assert.Equal("Quotas", SessionInBoxServer.GetMessages("fr").Tables["Messages"].Rows[0]["Sender"]);
                Assert.Single(SessionInBoxServer.GetMessages("fr").Tables["Messages"].Rows.Cast<DataRow>());
            }
            finally
            {
                // Cleared so the context does not outlive the callback in this domain.
                HttpContext.Current = null;
            }
        }
    }
}
