/*
 * Audio file status codes: 0 still processing, 1 OK, and 2 through 6 distinct failure kinds.
 */
namespace Torrira.Business.Pronto
{
    public enum ProntoAudioFileStatus
    {
        PROCESSING = 0,
        OK = 1,
        ERROR = 2,
        TIMEOUT = 3,
        FILENOTFOUND = 4,
        PRONTOSERVER_NOTFOUND = 5,
        NO_PRONTOSERVER = 6
    }
}
