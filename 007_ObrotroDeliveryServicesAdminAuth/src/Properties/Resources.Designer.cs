// Strongly typed access to Resources.resx (written for the status message and the localizer's look-ups).
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.HttpBasicAuthenticationExtension.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("Obrotro.DeliveryServices.Admin.Authentication.Extensions.HttpBasicAuthenticationExtension.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string WindowsServerRoleNotDeployed => ResourceManager.GetString("WindowsServerRoleNotDeployed", Culture);
    }
}
