/*
 * Writes the two gateway-detection warnings, each to the tracer and to Logger.LogMessage under
 * category 2007 with its own code. Both methods take the same five context values and choose one
 * of two resource message formats. The choice depends on whether any gateway names are configured.
 * The trust certificate value in the context is not included in either message.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.GatewayIdentification.Properties;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public static class GatewayLogger
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        [LoggingCategory("GatewayDetection")]
        public static readonly short Category = 2007;

        /// <summary>
        /// Separate codes let log readers tell an untrusted gateway apart from one that was
        /// expected but not detected.
        /// </summary>
        public static readonly short GatewayUntrustedCode = 1;

        public static readonly short GatewayExpectedButNotDetectedCode = 2;

        /// <summary>
        /// GatewayDetector calls this when no Via host was sent, no configured address matched, and
        /// X-Obrotro-Gateway was non-empty.
        /// </summary>
        public static void LogGatewayExpectedButNotDetectedWarning(string serviceName, GatewayContext context, string[] gatewayNames)
        {
            // A null context gives empty strings for every value, so formatting still succeeds.
            var remoteAddress = context != null ? context.RemoteAddress : string.Empty;
            var obrotroVia = context != null ? context.ObrotroVia : string.Empty;
            var viaVip = context != null ? context.ObrotroViaVip : string.Empty;
            var gateway = context != null ? context.ObrotroGateway : string.Empty;
            var forwardedFor = context != null ? context.ForwardedFor : string.Empty;

            // With names configured, the names become the second format argument, so the context
            // values sit one position later than in the no-gateways format.
            var message = gatewayNames.IsNullOrEmpty()
                              ? string.Format(Obrotro.DeliveryServices.GatewayIdentification.Properties.Resources.GatewayExpectedButNotFoundNoGatewaysConfigured, serviceName, gateway, obrotroVia,
                                              viaVip, remoteAddress, forwardedFor)
                              : string.Format(Obrotro.DeliveryServices.GatewayIdentification.Properties.Resources.GatewayExpectedButNotFound, serviceName, gatewayNames.ToArrayString(","), gateway,
                                              obrotroVia, viaVip, remoteAddress, forwardedFor);

            tracer.WriteWarning(message);
            Logger.LogMessage(
                GatewayExpectedButNotDetectedCode,
                Category,
                MessageType.Warning,
                null,
                message);
        }

        /// <summary>
        /// GatewayDetector calls this when a Via host was sent, no gateway matched it, and unknown
        /// gateways are not allowed.
        /// </summary>
        public static void LogGatewayUntrusted(string serviceName, GatewayContext context, string[] gatewayNames)
        {
            var remoteAddress = context != null ? context.RemoteAddress : string.Empty;
            var obrotroVia = context != null ? context.ObrotroVia : string.Empty;
            var viaVip = context != null ? context.ObrotroViaVip : string.Empty;
            var gateway = context != null ? context.ObrotroGateway : string.Empty;
            var forwardedFor = context != null ? context.ForwardedFor : string.Empty;

            // Uses the same argument layout as the expected-but-not-detected message: names second
            // only when gateways are configured.
            var message = gatewayNames.IsNullOrEmpty()
                              ? string.Format(Obrotro.DeliveryServices.GatewayIdentification.Properties.Resources.GatewayUntrustedNoGatewaysConfigured, serviceName, gateway, obrotroVia,
                                              viaVip, remoteAddress, forwardedFor)
                              : string.Format(Obrotro.DeliveryServices.GatewayIdentification.Properties.Resources.GatewayUntrusted, serviceName, gatewayNames.ToArrayString(","), gateway,
                                              obrotroVia, viaVip, remoteAddress, forwardedFor);

            tracer.WriteWarning(message);
            Logger.LogMessage(
                GatewayUntrustedCode,
                Category,
                MessageType.Warning,
                null,
                message);
        }
    }
}
