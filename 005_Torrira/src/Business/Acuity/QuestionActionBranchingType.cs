/*
 * Four branching directions numbered 1 to 4, so the default value 0 matches none.
 */
namespace Torrira.Business.Acuity
{
    public enum QuestionActionBranchingType
    {
        ForwardAbsolute = 1,
        ForwardRelative = 2,
        BackwardAbsolute = 3,
        BackwardRelative = 4
    }
}
