/*
 * Collection progress values from 0: inProgress, done, cancelled, failed.
 */
namespace ScoutUtil.Models
{
    public enum CollectionStatus
    {
        inProgress,
        done,
        cancelled,
        failed
    }
}
