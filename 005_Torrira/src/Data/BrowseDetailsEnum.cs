/*
 * Browse detail views numbered 0 to 7, Respondent being the default zero value.
 */
namespace Torrira.Data
{
    public enum BrowseDetailsEnum
    {
        Respondent = 0, ///Default
        Details = 1,
        Responses = 2,
        History = 3,
        Diagnostics = 4,
        Notes = 5,
        Stratum = 6,
        ModificationLog = 7
    }
}
