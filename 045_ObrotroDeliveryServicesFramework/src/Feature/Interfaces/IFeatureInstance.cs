using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Interfaces
{
    /// <summary>
    /// Implemented by instances of a feature.
    /// </summary>
    public interface IFeatureInstance
    {
        /// <summary>
        /// The id (unique identifier) for a particular feature instance.
        /// </summary>
        Guid Id
        {
            get;
        }


        /// <summary>
        /// The Id of the feature's type.
        /// </summary>
        Guid ClassType
        {
            // Identifies the feature class; several instances can share it, while each has its own
            // Id.
            get;
        }


        /// <summary>
        /// The class the feature instance was created from.
        /// </summary>
        FeatureClass FeatureClass
        {
            get;
        }


        /// <summary>
        /// The Id of the parent instance
        /// </summary>
        Guid ParentInstance
        {
            // Parent instance id, which also links the child to its parent in the instance tree.
            get;
        }


        /// <summary>
        /// Gets the Id of the Root Parent Instance
        /// </summary>
        Guid RootInstance
        {
            // Top of this instance's parent chain; a root instance may point at itself.
            get;
        }


        /// <summary>
        /// The framework controller responsible for this instance (allows function to be used for different "framework Controllers")
        /// </summary>
        IFrameworkController FrameworkController
        {
            get;
            // Settable so that one instance implementation can serve under different framework
            // controllers.
            set;
        }


        /// <summary>
        /// Gets the Tenant ID
        /// </summary>
        Guid TenantId { get; }


        /// <summary>
        /// A collection of key/value pairs that is used to contain data containing the instance.
        /// </summary>
        Dictionary<string, string> Data
        {
            // Writable view of the instance data, set apart from ReadOnlyData, which callers
            // cannot change.
            get;
        }


        /// <summary>
        /// Returns a read only collection of the the key/value pairs that is used to contain data containing the instance.
        /// </summary>
        ReadOnlyDictionary<string, string> ReadOnlyData
        {
            get;
        }


        /// <summary>
        /// Returns the passed in parameters for the feature instance.
        /// </summary>
        ReadOnlyDictionary<string, string> ParameterData
        {
            // Holds the values passed in, as well as values set through SetParameterValue, which
            // are not persisted.
            get;
        }


        /// <summary>
        /// Dependencies of this instance on top of those the feature class declares.
        /// </summary>
        IList<FeatureDependency> AdditionalInstanceDependencies { get; }


        /// <summary>
        /// Has the instance been deployed?
        /// </summary>
        bool IsDeployed
        {
            get;
        }


        /// <summary>
        /// Deploy's the instance.
        /// </summary>
        /// <param name="parent">The parent to the instance.</param>
        /// <param name="data">The data to be used when deploying the instance.</param>
        /// <param name="isUpgrade">Used to indicate that the instance is in the state of an update is being processed.</param>
        void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade);


        /// <summary>
        /// Retracts the instance.
        /// </summary>
        /// <param name="isUpgrade">Used to indicate that the instance is in the state of an update is being processed.</param>
        void Retract(bool isUpgrade);


        /// <summary>
        /// Returns the path to where upgradable instances should be backed up to.
        /// </summary>
        /// <param name="version">The version preposition to add to the backup path.</param>
        /// <returns>A string path</returns>
        string GetInstanceBackupPath(string version);


        /// <summary>
        /// Sets the value to a named parameter, and does not persist it in the database.
        /// </summary>
        /// <param name="parameterName">A string parameter name</param>
        /// <param name="parameterValue">A string parameter value.</param>
        void SetParameterValue(string parameterName, string parameterValue);
    }
}
