/*
 * A single property key, Points, with the value 0.
 */
namespace Torrira.Business.Acuity
{
    public enum PanelistRewardProperties
    {
        Points,
    }
}
