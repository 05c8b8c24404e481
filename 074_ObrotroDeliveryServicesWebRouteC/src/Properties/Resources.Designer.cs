// Strongly typed access to Resources.resx, holding the endpoint and routing messages the loggers write.
namespace Obrotro.DeliveryServices.Web.Route.Configuration.Properties
{
    using System.Globalization;
    using System.Resources;

    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return resourceManager ?? (resourceManager = new ResourceManager(
                    "Obrotro.DeliveryServices.Web.Route.Configuration.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string DuplicateEndpointId { get { return ResourceManager.GetString("DuplicateEndpointId", Culture); } }

        internal static string DuplicateEndpointIds { get { return ResourceManager.GetString("DuplicateEndpointIds", Culture); } }

        internal static string EmptyEndpointIdIgnored { get { return ResourceManager.GetString("EmptyEndpointIdIgnored", Culture); } }

        internal static string EndpointWithProtocolsButNoIdIgnored { get { return ResourceManager.GetString("EndpointWithProtocolsButNoIdIgnored", Culture); } }

        internal static string MissingOrInvalidRoutingSection { get { return ResourceManager.GetString("MissingOrInvalidRoutingSection", Culture); } }
    }
}
