using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment.Interfaces;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    /// <summary>
    /// This base class handles the implementation of an IFeatureInstance that does not utilise any
    /// other plugin for its deployment : e.g. it needs to be deployed by hand with integration in the
    /// future specific to each use case.
    /// </summary>
    public class FeatureInstanceBase : IFeatureInstance, IFeatureInstanceUpdate
    {
       
        /// <summary>
        /// The data defined in the original definition 
        /// </summary>
        private readonly Dictionary<string, string> parameterData;

        /// <summary>
        /// Constructor for feature instance
        /// </summary>
        /// <param name="id">feature instance id</param>
        /// <param name="classType">class type of the feature instance</param>
        /// <param name="parent">parent instance id, may be empty guid if a root level instance</param>
        /// <param name="data">instance data</param>
        /// <param name="isDeployed">flag indicating deploy state</param>
        /// <param name="additionalDependencies">any additional dependencies required for instance functionality</param>
        public FeatureInstanceBase(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
        {
            // Id and classType must be non-empty. The parent may be Guid.Empty for a root
            // instance.
            if (id == Guid.Empty)
            {
                throw new ArgumentException("id");
            }

            if (classType == Guid.Empty)
            {
                throw new ArgumentException("classType");
            }
            

            this.Id = id;
            this.ClassType = classType;
            this.ParentInstance = parent;

            // A null data argument is treated as empty properties rather than rejected.
            if (data == null)
            {
                data = new InstanceProperties();
            }

            // The incoming dictionary is copied, so later changes to the caller's
            // InstanceProperties do not reach this instance, and changes here do not reach the
            // caller.
            this.Data = data.InstanceData == null
                            ? new Dictionary<string, string>()
                            : new Dictionary<string, string>(data.InstanceData);

            this.ReadOnlyData = data.ReadOnlyData == null
                                    ? new ReadOnlyDictionary<string, string>()
                                    : new ReadOnlyDictionary<string, string>(data.ReadOnlyData);
            
            // Parameters are kept in a private mutable dictionary so SetParameterValue can change
            // them while callers only ever get read-only views.
            this.parameterData = data.ParameterData == null
                                    ? new Dictionary<string, string>()
                                    : new Dictionary<string, string>(data.ParameterData);

            IsDeployed = isDeployed;
            // A null list becomes empty, so AdditionalInstanceDependencies is never null after
            // construction.
            AdditionalInstanceDependencies = additionalDependencies ?? new List<FeatureDependency>();
        }

        /// <summary>
        /// The globally unique identifier for this feature instance.
        /// </summary>
        public Guid Id { get; private set; }


        /// <summary>
        /// The globally unique identifier for this feature instance's class.
        /// </summary>
        public Guid ClassType { get; private set; }


        /// <summary>
        /// Gets/Sets the FrameworkController for the instance. Used for traversing parents/children withn a feature instance tree.
        /// </summary>
        public IFrameworkController FrameworkController { get; set; }


        /// <summary>
        /// The id of the parent instance for this feature instance, or guid.empty if not applicable.
        /// </summary>
        public Guid ParentInstance { get; private set; }


        /// <summary>
        /// The id of the root instance for this feature instance tree, or guid.empty if this is the
        /// root instance.
        /// </summary>
        public Guid RootInstance
        {
            get
            {
                // With no parent this returns the instance's own Id, not Guid.Empty. Otherwise it
                // walks up through FrameworkController, which must be set first.
                var instance = GetRootParentInstance();
                return instance.Id;
            }
        }

        public Guid TenantId
        {
            get
            {
                // The value is parsed on every read. "Tenant" must be present in ReadOnlyData and
                // hold a Guid string, or new Guid throws FormatException.
                return new Guid(this.ReadOnlyData["Tenant"]);
            }
        }

        /// <summary>
        /// The extra data associated with this feature instance, may be empty.
        /// </summary>
        public Dictionary<string, string> Data { get; private set; }


        /// <summary>
        /// The extra data which is read-only (e.g. will not be persisted if changed) associated with this
        /// feature instance, may be empty.
        /// </summary>
        public ReadOnlyDictionary<string, string> ReadOnlyData { get; private set; }

        /// <summary>
        /// The user input parameter (e.g PowerShell Arguments/User Input textbox)
        /// </summary>
        public ReadOnlyDictionary<string, string> ParameterData
        {
            get
            {
                // A new read-only dictionary is built on every read. Changes go through
                // SetParameterValue.
                return new ReadOnlyDictionary<string, string>(parameterData);
            }
        }

        /// <summary>
        /// List of extra-dependencies this instance has, which are not completely covered by its stage and parent
        /// instances
        /// </summary>
        public IList<FeatureDependency> AdditionalInstanceDependencies { get; protected set; }

        /// <summary>
        /// Whether the instance is deployed or not
        /// </summary>
        public bool IsDeployed { get; protected set; }

        /// <summary>
        /// Invoked before an MSI deployment to facilitate data migration 
        /// </summary>
        /// <param name="upgradingFrom">Current version</param> 
        /// <param name="upgradingTo">Target version</param>
        /// <param name="properties">Properties acquired from version upgrade installer</param>

        public virtual void PreDeployUpdate(Version upgradingFrom, Version  upgradingTo, Dictionary<string, object> properties)
        {

        }

        /// <summary>
        /// Invoked after an MSI deployment to facilitate data migration prior to restartingservices
        /// </summary>
        /// <param name="upgradingFrom">Current version</param> 
        /// <param name="upgradingTo">Target version</param>
        /// <param name="properties">Properties acquired from version upgrade installer</param>
        public virtual void PostDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
        }

        /// <summary>
        /// Invoked after an MSI deployment and service restart to facilitate post upgrade configuration 
        /// </summary>
        /// <param name="upgradingFrom">Current version</param> 
        /// <param name="upgradingTo">Target version</param>
        /// <param name="properties">Properties acquired from version upgrade installer</param>
        public virtual void PostDeployUpdateConfigurationRestore(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
        }

        /// <summary>
        /// Deploy feature instance steps.
        /// </summary>
        /// <param name="parent">feature instance parent</param>
        /// <param name="data">any persistable data to be stored with this instance (i.e. a web application site identifier)</param>
        /// <param name="isUpgrade">Determines if existing resource should be retracted - i.e. In instance of upgrade scenario</param>
        /// <returns>instance. null if instance does not need to be persisted (i.e. not standalone)</returns>
        public virtual void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            // Deploy base behaviour is not supported - should be overridden with appropriate implementations. 
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retract a feature instance steps
        /// </summary>
        /// <param name="isUpgrade">Determines if existing resource should be retracted - i.e. In instance of upgrade scenario</param>
        public virtual void Retract(bool isUpgrade)
        {
            // Retract base behaviour is not supported - should be overridden with appropriate implementations. 
            throw new NotImplementedException();
        }

        /// <summary>
        /// Follows ParentInstance ids upward, one GetInstance call per level, until it reaches an
        /// instance whose parent is empty. Example: C has parent B, B has parent A, A has no
        /// parent, so the result is A. A root instance needs no lookup and no FrameworkController.
        /// </summary>
        private IFeatureInstance GetRootParentInstance()
        {
            Guid parentInstanceId = ParentInstance;
            IFeatureInstance currentInstance = this;
            while (parentInstanceId != Guid.Empty)
            {
                currentInstance = FrameworkController.GetInstance(parentInstanceId);
                parentInstanceId = currentInstance.ParentInstance;
            }

            return currentInstance;
        }

        /// <summary>
        ///      Returns the FeatureClass instance of the FeatureStep implementation
        /// </summary>
        public FeatureClass FeatureClass { get { return FrameworkController.GetClass(ClassType); } }
        
        /// <summary>
        /// Marks the path literals below as not for translation.
        /// </summary>
        [Localizable(false)]
        public virtual string GetInstanceBackupPath(string version)
        {
            // Example: version "3.0" gives a path ending in Backup\3.0\FeatureInstance\ followed
            // by the Id in its default hyphenated 36-character form, under the machine-wide
            // application data folder.
            var defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Obrotro\\Receiver Storefront Install\\Backup\\{0}\\FeatureInstance\\{1}";
            return string.Format(defaultPath, version, Id);
        }

        /// <summary>
        /// Sets the value for a parameter.  Used to resolve a property value specified by the user when UserInput has been specified
        /// by a feature
        /// </summary>
        /// <param name="parameterName">The parameter to set</param>
        /// <param name="parameterValue">The value for the parameter</param>
        public void SetParameterValue(string parameterName, string parameterValue)
        {
            // Adds the key if absent and overwrites it if present. Calling twice with "Port" keeps
            // only the last value.
            if (parameterData.ContainsKey(parameterName))
            {
                parameterData[parameterName] = parameterValue;
            }
            else
            {
                parameterData.Add(parameterName, parameterValue);
            }
        }
    }
}
