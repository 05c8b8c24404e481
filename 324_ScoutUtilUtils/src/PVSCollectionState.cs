/*
 * Collection states with explicit numbers, from Unknown 0 to Completed 3.
 */
namespace ScoutUtil.Utils
{
    public enum PVSCollectionState
    {
        Unknown = 0,
        Started = 1,
        Cancelled = 2,
        Completed = 3
    }
}
