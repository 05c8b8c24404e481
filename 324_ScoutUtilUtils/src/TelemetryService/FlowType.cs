/*
 * Workflow kinds numbered from 0, with None first.
 */
namespace ScoutUtil.Utils.TelemetryService
{
    public enum FlowType
    {
        None,
        Collect,
        Reproduce,
        Schedule,
        HealthCheck
    }
}
