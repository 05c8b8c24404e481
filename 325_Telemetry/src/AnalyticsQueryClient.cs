/*
 * Sends one data point query to the analytics query proxy over a named pipe and returns the result
 * string. The static lock makes concurrent callers take turns. Each call opens its own pipe
 * connection, waits up to five seconds to connect, sends a collect request and decodes the reply.
 */
using System.Runtime.Serialization.Json;
using Telemetry.NamedPipeWrapper;

namespace Telemetry
{
    public class AnalyticsQueryClient
    {
        private static readonly object _lock = new object();

        public static string Collect(string dataPoint)
        {
            lock (_lock)
            {
                using (var analyticsClient = new PipeClient<AnalyticsQueryProxyMessage>(Configuration.Current.AnalyticsQueryProxyNamedPipeName))
                {
                    analyticsClient.Connect(5000); // 5 sec

                    AnalyticsCollectRequest req = new AnalyticsCollectRequest(dataPoint);
                    WireMsg<AnalyticsQueryProxyMessage> resp = analyticsClient.SendRequest(AnalyticsQueryProxyMessage.MsgTypeCollectRequest, req);
                    return HanldeResponse(resp.MsgType, resp.Payload);
                }
            }
        }

        /// <summary>
        /// Any reply other than a collect response yields an empty string rather than an error.
        /// </summary>
        private static string HanldeResponse(AnalyticsQueryProxyMessage msgType, byte[] payload)
        {
            if (msgType == AnalyticsQueryProxyMessage.MsgTypeCollectResponse)
            {
                AnalyticsCollectResponse res = MessageReceivedEventArgs<AnalyticsQueryProxyMessage>.Deserialize<AnalyticsCollectResponse>(payload);
                return res.DataPointResult;
                
            }
            return string.Empty;
        }
    }
}
