/*
 * Logging identifiers for the SAML cmdlets: one category number and one event number per cmdlet,
 * passed to LogException in each catch block.
 */
using Obrotro.DeliveryServices.Logging.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml
{
    [LoggingConstantsClass]
    public static class CmdletConstants
    {
        /// <summary>
        /// The LoggingCategory attribute pairs this value with the named category.
        /// </summary>
        [LoggingCategory("Obrotro.StoreFront.Authentication.Saml")]
        public const short StoreFrontCategory = 2871;

        public const short GetFromMetadata = 1;
        public const short UpdateFromMetadata = 2;
        public const short ExportCertificate = 3;
        public const short ImportCertificate = 4;
        public const short NewCertificate = 5;
        public const short NewIdPCertificate = 6;

        public const short RequireArtifactResolution = 7;
   }
}
