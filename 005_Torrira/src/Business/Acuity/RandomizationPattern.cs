/*
 * Byte-valued ordering patterns; None is 0 and is the default, and the others run from 1 to 6.
 */
namespace Torrira.Business.Acuity
{
    public enum RandomizationPattern : byte
    {
        None = 0,
        Permutation = 1,
        Rotation = 2,
        Synchronized = 3,
        SortByCode = 4,
        SortByLabel = 5,
        ReverseOrder = 6
    }
}
