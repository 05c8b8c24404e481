// Strongly typed access to Resources.resx, holding the messages the configuration helpers look up.
namespace Obrotro.DeliveryServices.Configuration.Properties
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
                    "Obrotro.DeliveryServices.Configuration.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string BadlyFormedUri { get { return ResourceManager.GetString("BadlyFormedUri", Culture); } }

        internal static string IllegalConfigurationPathFormat { get { return ResourceManager.GetString("IllegalConfigurationPathFormat", Culture); } }

        internal static string InvalidSection { get { return ResourceManager.GetString("InvalidSection", Culture); } }

        internal static string InvalidUriHostFormat { get { return ResourceManager.GetString("InvalidUriHostFormat", Culture); } }

        internal static string NoKeyForItemFormat { get { return ResourceManager.GetString("NoKeyForItemFormat", Culture); } }

        internal static string NoPropertyIsKeyFormat { get { return ResourceManager.GetString("NoPropertyIsKeyFormat", Culture); } }

        internal static string NoSectionAtPathFormat { get { return ResourceManager.GetString("NoSectionAtPathFormat", Culture); } }

        internal static string NotConfiguredObjectFactoryFormat { get { return ResourceManager.GetString("NotConfiguredObjectFactoryFormat", Culture); } }

        internal static string PropertyIndexNotFoundFormat { get { return ResourceManager.GetString("PropertyIndexNotFoundFormat", Culture); } }

        internal static string PropertyNotConfigurationElementCollectionFormat { get { return ResourceManager.GetString("PropertyNotConfigurationElementCollectionFormat", Culture); } }

        internal static string PropertyNotInElementFormat { get { return ResourceManager.GetString("PropertyNotInElementFormat", Culture); } }

        internal static string TypeNotFound { get { return ResourceManager.GetString("TypeNotFound", Culture); } }

        internal static string UnacceptableUriScheme { get { return ResourceManager.GetString("UnacceptableUriScheme", Culture); } }

        internal static string UriFragmentDisallowedFormat { get { return ResourceManager.GetString("UriFragmentDisallowedFormat", Culture); } }

        internal static string UriQueryStringDisallowedFormat { get { return ResourceManager.GetString("UriQueryStringDisallowedFormat", Culture); } }
    }
}
