// Strongly typed access to Resources.resx, holding the message the service monitor logs.
namespace Obrotro.DeliveryServices.ServiceMonitor.Monitor.Properties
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
                    "Obrotro.DeliveryServices.ServiceMonitor.Monitor.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ExceptionInCollection_Error_LogMessage { get { return ResourceManager.GetString("ExceptionInCollection_Error_LogMessage", Culture); } }
    }
}
