using Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    /// <summary>
    /// Provides logic to perform zone mapping 
    /// </summary>
    public interface IZoneMapper
    {
        /// <summary>
        /// Whether mapping is required
        /// </summary>
        bool IsMappingRequired { get; }

        /// <summary>
        /// Performs zone mapping on a collection of equivalent farm sets
        /// </summary>
        /// <param name="unorderedFarmSets">Equivalent farm sets to perform zone mapping on</param>
        /// <returns>Equivalent farm sets ordered by zone/priority</returns>
        List<EquivalentFarmSet> ApplyZoneMappingToFarmSets(List<EquivalentFarmSet> unorderedFarmSets);
    }
}
