/*
 * Outcome of an auto-fix attempt, with Error set to 4 rather than 3.
 */
namespace VDAAssistant.CommonInterface
{
    public enum FixStatus
    {
        Succeeded = 0,
        Skipped = 1,
        Failed = 2,
        Error = 4
    }
}
