/*
 * Trace result values; NotSure takes the next number, 2, after NoIssueDetected.
 */
namespace ScoutUtil.Utils.Common
{
    public enum CDFTraceType
    {
        IssueDetected = 0,
        NoIssueDetected = 1,
        NotSure
    }
}
