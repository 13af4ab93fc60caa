/*
 * Two case extraction choices; the default value zero means All.
 */
namespace Torrira.Business.Enums
{
    public enum MarketSightCasesExtractionType
    {
        All,
        CompletedOnly
    }
}
