/*
 * Selection modes: all items, the first, or a random one.
 */
namespace Torrira.Data.BusinessProcess
{
    public enum SelectionEnum
    {
        All = 0,
        First = 1,
        Random = 2
    }
}
