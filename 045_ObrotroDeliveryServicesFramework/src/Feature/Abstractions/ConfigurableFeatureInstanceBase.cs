using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    /// <summary>
    /// This feature instance uses a configuration XML to provide configuration choices to an external third party.
    /// </summary>
    public class ConfigurableFeatureInstanceBase: FeatureInstanceBase, IConfigurableFeatureInstance
    {
        /// <summary>
        /// These keys index the instance Data dictionary. Renaming one means values already stored
        /// under the old name are no longer found.
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";
        public const string EventSourceKey = "EventSource";
        public const string ConfigurationLocationKey = "ConfigLocation";
        public const string ConfigurationTypeNameKey = "ConfigTypeName";

        /// <summary>
        /// Constructor for feature instance
        /// </summary>
        /// <param name="id">feature instance id</param>
        /// <param name="classType">class type guid</param>
        /// <param name="parent">parent instance id, may be empty guid if a root level instance</param>
        /// <param name="data">instance data</param>
        /// <param name="isDeployed">flag indicating deploy state</param>
        /// <param name="additionalDependencies">additional dependencies required for instance functionality</param>
        public ConfigurableFeatureInstanceBase(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        /// <summary>
        /// The path to the deploy folder location
        /// </summary>
        public string Path
        {
            get
            {
                // Data is a Dictionary, so reading before the value is set throws
                // KeyNotFoundException. BasicFeatureInstanceBase.Deploy is one place that sets it.
                return Data[DeployFolderKey];
            }

            protected set
            {
                Data[DeployFolderKey] = value;
            }
        }

        /// <summary>
        /// The path to the configuration file
        /// </summary>
        public string ConfigLocation
        {
            get
            {
                // Same rule as Path: this throws KeyNotFoundException until a value has been set.
                return Data[ConfigurationLocationKey];
            }

            protected set
            {
                Data[ConfigurationLocationKey] = value;
            }
        }

        /// <summary>
        /// The type of the configuration file
        /// </summary>
        public string ConfigTypeName
        {
            get
            {
                // Same rule as Path: this throws KeyNotFoundException until a value has been set.
                return Data[ConfigurationTypeNameKey];
            }

            protected set
            {
                Data[ConfigurationTypeNameKey] = value;
            }
        }
    }
}
