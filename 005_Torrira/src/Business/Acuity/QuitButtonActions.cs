/*
 * Byte-valued quit actions; ExitSurvey is 0 and BranchTo is 1.
 */
namespace Torrira.Business.Acuity
{
    public enum QuitButtonActions : byte
    {
        ExitSurvey,
        BranchTo,
    }
}
