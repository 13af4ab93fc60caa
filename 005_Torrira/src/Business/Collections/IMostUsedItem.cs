/*
 * Items implementing this expose a readable and writable 64-bit capacity usage count.
 */
namespace Torrira.Business.Collections
{
    public interface IMostUsedItem
    {
        long CapacityUsage { get; set; }
    }
}
