/*
 * Three property keys, Question, Relative and AutoClean, numbered 0 to 2.
 */
namespace Torrira.Business.Acuity
{
    public enum BranchToProperties
    {
        Question,
        Relative,
        AutoClean,
    }
}
