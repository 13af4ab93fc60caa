/*
 * Byte-valued comparison operators numbered 1 to 10. No member is 0, so default(OperatorType)
 * matches none of them.
 */
namespace Torrira.Business.Acuity
{
    public enum OperatorType : byte
    {
        Equals = 1,
        DifferentThan = 2,
        LessThan = 3,
        MoreThan = 4,
        LessThanOrEqual = 5,
        MoreThanOrEqual = 6,
        Contains = 7,
        DoesNotContain = 8,
        Empty = 9,
        NotEmpty = 10
    }
}
