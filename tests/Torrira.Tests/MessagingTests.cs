using System.Data;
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

            DataRow fr = inbox.GetNewMessages("fr").Tables["Messages"].Rows[0];
            Assert.Equal("Supprimer la table longue Brands", fr["Subject"]);
            Assert.Equal("La tâche a réussi. ##NoSuchKey##", fr["Body"]);
            Assert.Equal("Long table manager", inbox.GetMessages("en").Tables["Messages"].Rows[0]["Sender"]);
            Assert.Equal(1, inbox.NewMessagesCount);
        }
    }
}
