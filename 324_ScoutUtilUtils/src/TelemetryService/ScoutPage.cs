/*
 * Page identifiers numbered from 0, with None as the default.
 */
namespace ScoutUtil.Utils.TelemetryService
{
    public enum ScoutPage
    {
        None,
        CDFCollecting,
        CDFChooseTag,
        TelemetryCollecting,
        HealthChecking
    }
}
