/*
 * Outcome of a check: Unknown is -1, then Success 0 through Warning 4.
 */
namespace VDAAssistant.CommonInterface
{
    public enum CheckStatus
    {
        Unknown = -1,
        Success = 0,
        Error,
        Cancelled,
        Skipped,
        Warning,
    }
}
