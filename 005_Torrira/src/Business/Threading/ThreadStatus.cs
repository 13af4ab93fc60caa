/*
 * Thread run states; Unknown is -1 and Error is -99, outside the 0 to 3 range.
 */
namespace Torrira.Business.Threading
{
    public enum ThreadStatus
    {
        Unknown = -1,
        Ready = 0,
        Running = 1,
        Done = 2,
        UserAborted = 3,
        Error = -99
    }
}
