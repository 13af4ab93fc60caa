/*
 * Byte-valued row kinds; Unknown is 0 and marks an unset row.
 */
namespace Torrira.Business.Acuity
{
    public enum RowType : byte
    {
        Unknown = 0,
        Title = 1,
        Variable = 2,
        Text = 3,
    }
}
