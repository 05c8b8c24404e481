/*
 * Writes endpoint configuration problems to the log: each method takes its text from
 * EndpointsLocaliser and passes it to Logger.LogMessage with its own message id, the shared
 * category 2005 and a severity.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Diagnostics
{
    [LoggingConstantsClass]
    public static class EndpointsLogger
    {
        [LoggingCategory("Endpoints")]
        private const short Category = 2005;

        /// <summary>
        /// Message ids 1 to 3 are distinct within this category, and each id is paired with the
        /// category in every LogMessage call.
        /// </summary>
        private const short EmptyEndpointId = 1;
        private const short MultipleEndpointsForId = 2;
        private const short EndpointWithProtocolsButNoId = 3;

        public static void LogEmptyEndpointIdIgnoredWarning()
        {
            string message = EndpointsLocaliser.IgnoringEmptyEndpointId();
            Logger.LogMessage(EmptyEndpointId, Category, MessageType.WARNING, null, message);
        }

        public static void LogIgnoringProtocolsWithNoEndpointIdWarning()
        {
            string message = EndpointsLocaliser.IgnoringProtocolsWithNoEndpointId();
            Logger.LogMessage(EndpointWithProtocolsButNoId, Category, MessageType.WARNING, null, message);
        }

        public static void LogMultipleEndpointsForId(string endpointId)
        {
            string message = EndpointsLocaliser.MultipleEndpointsForId(endpointId);
            // Duplicate ids are logged as an error, while the two ignored-entry cases above are
            // warnings.
            Logger.LogMessage(MultipleEndpointsForId, Category, MessageType.ERROR, null, message);
        }
    }
}
