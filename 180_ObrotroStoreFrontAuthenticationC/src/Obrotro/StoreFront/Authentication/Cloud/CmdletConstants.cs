/*
 * Numeric identifiers for logging in the cloud authentication cmdlets: one category value plus a
 * short code per cmdlet operation, which each cmdlet's catch block passes to LogException together
 * with the category.
 */
namespace Obrotro.StoreFront.Authentication.Cloud
{
    using Obrotro.DeliveryServices.Logging.Attributes;

    [LoggingConstantsClass]
    public static class CmdletConstants 
    {
        /// <summary>
        /// The attribute ties this category number to the namespace name for logging; every cmdlet
        /// shown passes this value as the category argument.
        /// </summary>
        [LoggingCategory("Obrotro.StoreFront.Authentication.Cloud")]
        public const short StoreFrontCategory = 2873;

        // Cloud two-factor
        public const short GetCloudTwoFactor = 1;
        public const short SetCloudTwoFactor = 2;
        public const short EnableCloudTwoFactor = 3;
        public const short DisableCloudTwoFactor = 4;
        public const short GetCloudTwoFactorConfiguration = 5;
        public const short SetCloudTwoFactorConfiguration = 6;

        // Identity services
        public const short GetCloudIdentityServiceConfiguration = 7;
        public const short SetCloudIdentityServiceConfiguration = 8;

        // SAML
        public const short SamlGetFromMetadata = 10;
        public const short SamlUpdateFromMetadata = 11;
        public const short SamlExportCertificate = 12;
        public const short SamlImportCertificate = 13;
        public const short SamlNewCertificate = 14;
        public const short SamlNewIdPCertificate = 15;
        public const short SamlRequireArtifactResolution = 16;
    }
}
