namespace Obrotro.DeliveryServices.DataStore.BL
{
    using System.Collections.Generic;

    /// <summary>
    /// Protocol to parse the cluster management config file
    /// </summary>
    public interface IClusterManagementConfigFileParser
    {
        /// <summary>
        /// Provides the timestamp (datetime in UTC) when was the configuration file lastly updated
        /// </summary>
        /// <returns>null when it cannot be found the fie, else the value</returns>
        /// <exception cref="Obrotro.DeliveryServices.DataStore.BL.ClusterManagementFileParserException">Thrown when any error
        /// occurs in reading the file</exception>
        long? GetLastUpdatedFileTimeUtc();

        /// <summary>
        /// Parse the cluster management file for the relevant member information
        /// </summary>
        /// <returns>The list of cluster members present in the file at the path</returns>
        /// <exception cref="Obrotro.DeliveryServices.DataStore.BL.ClusterManagementFileParserException">Thrown when any error
        /// occurs in reading or parsing the file</exception>
        List<ClusterMember> ParseClusterMembers();
    }
}
