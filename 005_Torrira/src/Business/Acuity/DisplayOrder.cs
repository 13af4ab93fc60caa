/*
 * Two layout directions; Vertical is 0, so it is the default.
 */
namespace Torrira.Business.Acuity
{
    public enum DisplayOrder
    {
        Vertical,
        Horizontal,
    }
}
