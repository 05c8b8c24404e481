/*
 * Carries name and version strings for the service, its provider and one dependency, all free text
 * with nothing parsed or compared here.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiGetVersionResult
    {
        public string ServiceName { get; set; }

        public string ServiceVersion { get; set; }

        public string ProviderName { get; set; }

        public string ProviderVersion { get; set; }

        public string DependencyVersion { get; set; }

        /// <summary>
        /// Internal, so only this assembly can read it; each read returns a new object with every
        /// field set.
        /// </summary>
        internal static ApiGetVersionResult Sample
        {
            get
            {
                return new ApiGetVersionResult
                {
                    ServiceName = "Obrotro.CloudServices.Identity.Api",
                    ServiceVersion = "1.0.0.868",
                    ProviderName = "Obrotro.CloudServices.Identity.AdProvider",
                    ProviderVersion = "1.0.0.868",
                    DependencyVersion = "AD Agent: 1.0.0.868"
                };
            }
        }
    }
}
