/*
 * Six property keys for email fields, numbered 0 to 5.
 */
namespace Torrira.Business.Acuity
{
    public enum SendEmailProperties
    {
        From = 0,
        To = 1,
        CC = 2,
        ReplyTo = 3,
        Subject = 4,
        Body = 5,
    }
}
