/*
 * Installed component kinds numbered from 0, with None first.
 */
namespace ScoutUtil.Utils.TelemetryService
{
    public enum InstallationType
    {
        None,
        XDDDC,
        XDVDA,
        StoreFront,
        PVS,
        XDConnector
    }
}
