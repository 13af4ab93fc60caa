/*
 * Byte-valued open-end positions; None is 0 and is the default.
 */
namespace Torrira.Business.Acuity
{
    public enum OpenEndType : byte
    {
        None = 0,
        Below = 1,
        Right = 2,
    }
}
