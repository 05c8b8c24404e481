using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    /// <summary>
    /// Represents detailed information about the full list of feature instances available on this storefront instance.
    /// </summary>
    public class FeatureInstancesInfo : List<FeatureInstanceInfo>
    {
    }

    /// <summary>
    /// Serializable copy of a feature instance, together with its service flags and replicated
    /// files.
    /// </summary>
    public class FeatureInstanceInfo
    {
        /// <summary>
        /// This dictionary key is used to determine if the feature is a service.
        /// </summary>
        private const string ReadOnlyServiceNameKey = "IsService";

        /// <summary>
        /// The parameterless constructor sets up empty dictionaries and an empty file list. Data
        /// stays null.
        /// </summary>
        public FeatureInstanceInfo()
        {
            ReadOnlyData = new Dictionary<string, string>();
            ParameterData = new Dictionary<string, string>();
            ReplicatedFileData = new ReplicationFileInfos();
        }

        /// <summary>
        /// ReplicatedFileData is not set by this constructor and stays null until assigned.
        /// </summary>
        public FeatureInstanceInfo(IFeatureInstance featureInstance)
        {
            // Data is taken by reference, while ReadOnlyData and ParameterData are copied into new
            // dictionaries.
            Data = featureInstance.Data;
            ReadOnlyData = new Dictionary<string, string>(featureInstance.ReadOnlyData);
            ParameterData = new Dictionary<string, string>(featureInstance.ParameterData);
            Id = featureInstance.Id;
            ParentInstance = featureInstance.ParentInstance;
            ClassType = featureInstance.ClassType;
            IsDeployed = featureInstance.IsDeployed;
            // The cast only succeeds when the instance's dependency collection is a
            // List<FeatureDependency>.
            AdditionalInstanceDependencies = (List<FeatureDependency>)featureInstance.AdditionalInstanceDependencies;

            // The "IsService" flag is compared with "True" ignoring case, so "true" and "TRUE"
            // both match.
            if (featureInstance.ReadOnlyData.ContainsKey(ReadOnlyServiceNameKey) &&
                featureInstance.ReadOnlyData[ReadOnlyServiceNameKey].Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                IsService = true;
                // With the flag set, the "WindowsServiceName" key must be present, otherwise the
                // indexer throws.
                ServiceName = featureInstance.ReadOnlyData["WindowsServiceName"];
            }
        }

        public List<FeatureDependency> AdditionalInstanceDependencies { get; set; }

        /// <summary>
        /// The InstanceId for the feature instance
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The InstanceId of the parent 
        /// </summary>
        public Guid ParentInstance { get; set; }

        /// <summary>
        /// Configuration data for the instance
        /// </summary>
        public Dictionary<string, string> Data { get; set; }

        /// <summary>
        /// Read only configuration data for the instance
        /// </summary>
        public Dictionary<string, string> ReadOnlyData { get; set; }

        /// <summary>
        /// Paramter information
        /// </summary>
        public Dictionary<string, string> ParameterData { get; set; }

        /// <summary>
        /// The Feature Class Type of this instance.
        /// </summary>
        public Guid ClassType { get; set; }

        /// <summary>
        /// File information for the feature.
        /// </summary>
        public ReplicationFileInfos ReplicatedFileData { get; set; }

        /// <summary>
        /// If True the Framework will include this feature information in the cluster synchronisation
        /// </summary>
        public bool IsDeployed { get; set; }

        /// <summary>
        /// Hash code for the feature configuration file
        /// </summary>
        public string ConfigurationFileHashCode { get; set; }

        /// <summary>
        /// True if this feature is a service
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// Name of the windows service related to the feature instance
        /// </summary>
        public string ServiceName { get; set; }

        public bool IsDefaultIisSite { get; set; }
    }
}
