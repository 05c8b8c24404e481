/*
 * Pipe message codes: a collect request is 1, its response 2; None is 0.
 */
namespace Telemetry
{
    public enum AnalyticsQueryProxyMessage
    {
        None = 0,
        MsgTypeCollectRequest = 1,
        MsgTypeCollectResponse = 2
    }
}
