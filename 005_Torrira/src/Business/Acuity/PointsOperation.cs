/*
 * Byte-valued point direction; Credit is 0, so it is the default.
 */
namespace Torrira.Business.Acuity
{
    public enum PointsOperation : byte
    {
        Credit = 0,
        Debit = 1,
    }
}
