/*
 * Byte-valued positions matching OpenEndType, plus Row as value 3.
 */
namespace Torrira.Business.Acuity
{
    public enum GridOpenEndType : byte
    {
        None = 0,
        Below = 1,
        Right = 2,
        Row = 3,
    }
}
