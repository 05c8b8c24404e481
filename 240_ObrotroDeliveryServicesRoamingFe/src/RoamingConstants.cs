using System;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer
{
    /// <summary>
    /// These values tie the cmdlets to the registered feature class; changing the Guid detaches the
    /// cmdlet from features already registered under the old id.
    /// </summary>
    public static class RoamingConstants
    {
        /// <summary>
        /// the noun of the roaming cmdlets
        /// </summary>
        internal const string RoamingNoun = "DSRoaming";

        /// <summary>
        /// the unique identifier of the feature service which install Roaming
        /// </summary>
        internal static readonly Guid RoamingClassId = new Guid("0807E4E3-DBF1-448B-8AE8-70B12913F7DB");
    }
}
