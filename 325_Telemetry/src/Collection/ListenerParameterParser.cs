/*
 * Reads listener settings from Configuration.Current.DefaultListen, a JSON string deserialized on
 * each call. Only the trace listener can be switched off: any other id is enabled, and "trace" is
 * enabled unless its section exists with enabled false. GetTraceParams returns that section, which
 * is null when absent.
 */
namespace Telemetry.Collection
{
    public class ListenerParameterParser
    {
        public static bool IsListenerEnabled(string collectorId)
        {
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            ListenerParameters listenParameter = serializer.Deserialize<ListenerParameters>(
                Configuration.Current.DefaultListen);

            return collectorId != "trace" || (listenParameter.trace == null || listenParameter.trace.enabled);
        }

        public static TraceListenerParameter GetTraceParams()
        {
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return serializer.Deserialize<ListenerParameters>(Configuration.Current.DefaultListen).trace;
        }
    }
}
