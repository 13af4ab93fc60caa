/*
 * Keyword fetch states; errors use 99, leaving a gap after Completed at 1.
 */
namespace Torrira.Business.Respondents
{
    public enum KeywordsFetchStatus
    {
        Processing = 0,
        Completed = 1,
        Error = 99
    }
}
