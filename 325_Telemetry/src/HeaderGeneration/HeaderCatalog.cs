using System.Linq;

namespace Telemetry.HeaderGeneration
{
    /// <summary>
    /// Provides method to check header information to see where they should be used (if at all).
    /// </summary>
    public static class HeaderCatalog
    {
        /// <summary>
        /// Tells if the specified header provider contains information that should be in a package sent to Obrotro via CEIP.
        /// </summary>
        /// <param name="hp">Header provider</param>
        /// <returns>Returns <c>true</c> if header provided by the specified header provider should be part of data sent to Obrotro via CEIP; <c>false</c> otherwise.</returns>
        public static bool EnabledInCeip(IHeaderProvider hp)
        {
            var ceipHeaderProviderTypes = new[] { typeof(TelemetryServiceHeaderProvider), 
                                                  typeof(RalveVanVdaCollector),
                                                  typeof(RalveVanDdcCollector),
                                                  typeof(RalveVanStoreFrontCollector) };
            // The match is on the exact type, so subclasses of the listed providers are not
            // included.
            return ceipHeaderProviderTypes.Any(t => t == hp.GetType());
        }

        /// <summary>
        /// Tells if the specified header provider contains information that should be in a package sent to Obrotro via call home.
        /// </summary>
        /// <param name="hp">Header provider</param>
        /// <returns>Returns <c>true</c> if header provided by the specified header provider should be part of data sent to Obrotro via call home; <c>false</c> otherwise.</returns>
        public static bool EnabledInCallHome(IHeaderProvider hp)
        {
            var callHomeHeaderProviderTypes = new[] { typeof(EnvironmentHeaderProvider) };
            // Call home sends everything CEIP sends, plus the environment header with host name
            // and SIDs.
            return EnabledInCeip(hp) || callHomeHeaderProviderTypes.Any(t => t == hp.GetType());
        }
    }
}
