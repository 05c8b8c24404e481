// Strongly typed access to Resources.resx, holding the messages the framework's own code looks up.
namespace Obrotro.DeliveryServices.Framework.Properties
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
                    "Obrotro.DeliveryServices.Framework.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string CertificateAlreadyOwnedError { get { return ResourceManager.GetString("CertificateAlreadyOwnedError", Culture); } }

        internal static string CertificateMultipleInstanceOwnershipError { get { return ResourceManager.GetString("CertificateMultipleInstanceOwnershipError", Culture); } }

        internal static string CertificateMultipleTenantOwnershipError { get { return ResourceManager.GetString("CertificateMultipleTenantOwnershipError", Culture); } }

        internal static string CertificateNotOwnedError { get { return ResourceManager.GetString("CertificateNotOwnedError", Culture); } }

        internal static string CertificateOwnedByInstanceError { get { return ResourceManager.GetString("CertificateOwnedByInstanceError", Culture); } }

        internal static string CertificateOwnershipMismatchError { get { return ResourceManager.GetString("CertificateOwnershipMismatchError", Culture); } }

        internal static string DirectoryAlreadyExistsErrorFormat { get { return ResourceManager.GetString("DirectoryAlreadyExistsErrorFormat", Culture); } }

        internal static string ExceptionDescriptionFormat { get { return ResourceManager.GetString("ExceptionDescriptionFormat", Culture); } }

        internal static string FeatureDisabled { get { return ResourceManager.GetString("FeatureDisabled", Culture); } }

        internal static string FrameworkControllerBase_RemoveSiteException_ServicesExist { get { return ResourceManager.GetString("FrameworkControllerBase_RemoveSiteException_ServicesExist", Culture); } }

        internal static string IdAlreadyExistsError { get { return ResourceManager.GetString("IdAlreadyExistsError", Culture); } }

        internal static string InstanceNameExist { get { return ResourceManager.GetString("InstanceNameExist", Culture); } }

        internal static string InstanceTenantInvalidForCertificateOwnershipError { get { return ResourceManager.GetString("InstanceTenantInvalidForCertificateOwnershipError", Culture); } }

        internal static string MetadataFileNotFound { get { return ResourceManager.GetString("MetadataFileNotFound", Culture); } }

        internal static string MultipleTenancyModeRequiredError { get { return ResourceManager.GetString("MultipleTenancyModeRequiredError", Culture); } }

        internal static string NoFeatureClassError { get { return ResourceManager.GetString("NoFeatureClassError", Culture); } }

        internal static string SeeInnerException { get { return ResourceManager.GetString("SeeInnerException", Culture); } }

        internal static string ServiceChangeStartModeFailedFormat { get { return ResourceManager.GetString("ServiceChangeStartModeFailedFormat", Culture); } }

        internal static string ServiceValidStartModes { get { return ResourceManager.GetString("ServiceValidStartModes", Culture); } }

        internal static string TenantNotAllowedError { get { return ResourceManager.GetString("TenantNotAllowedError", Culture); } }

        internal static string TenantNotFoundError { get { return ResourceManager.GetString("TenantNotFoundError", Culture); } }

        internal static string TenantOwnsInstancesError { get { return ResourceManager.GetString("TenantOwnsInstancesError", Culture); } }

        internal static string WindowsServiceNotStoppedFormat { get { return ResourceManager.GetString("WindowsServiceNotStoppedFormat", Culture); } }

        internal static string XmlReadError { get { return ResourceManager.GetString("XmlReadError", Culture); } }

        internal static string XmlWriteError { get { return ResourceManager.GetString("XmlWriteError", Culture); } }
    }
}
