/*
 * Three byte-valued property keys for a selection, numbered 0 to 2.
 */
namespace Torrira.Business.Acuity
{
    public enum SelectionProperties : byte
    {
        JSONDefinition = 0,
        AffectedRow = 1,
        SelectionCount = 2,
    }
}
