/*
 * Formats the routing-section error text from resources, substituting an empty string when the
 * section name is null.
 */
using Obrotro.DeliveryServices.Web.Route.Configuration.Properties;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Diagnostics
{
    public static class RoutingLocaliser
    {
        public static string MissingOrInvalidRoutingSection(string sectionName)
        {
            return string.Format(Resources.MissingOrInvalidRoutingSection, sectionName ?? string.Empty);
        }
    }
}
