/*
 * Builds the text of endpoint and routing diagnostics from the resource strings, filling
 * placeholders with string.Format; each method only returns a string and logs nothing itself.
 */
using Obrotro.DeliveryServices.Web.Route.Configuration.Properties;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Diagnostics
{
    public static class EndpointsLocaliser 
    {

        public static string IgnoringEmptyEndpointId()
        {
            return Resources.EmptyEndpointIdIgnored;
        }

        public static string IgnoringProtocolsWithNoEndpointId()
        {
            return Resources.EndpointWithProtocolsButNoIdIgnored;
        }

        public static string MultipleEndpointsForId(string endpointId)
        {
            return string.Format(Resources.DuplicateEndpointId, endpointId);
        }

        /// <summary>
        /// Ids are joined with a bare comma, so { "a", "b" } appears as "a,b" in the message.
        /// </summary>
        public static string MultipleEndpointsForIds(string[] endpointIds)
        {
            return string.Format(Resources.DuplicateEndpointIds, string.Join(",", endpointIds));
        }

        public static string MissingOrInvalidRoutingSection(string sectionName)
        {
            // A null section name is formatted as an empty string.
            return string.Format(Resources.MissingOrInvalidRoutingSection, sectionName ?? string.Empty);
        }
    }
}
