using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.Framework.Interfaces
{
    /// <summary>
    /// Implemented by the Caller's to the AddIn, this lets the AddIn manage the data that is created and contained in the 
    /// AddIn configuration.
    /// </summary>
    public interface IFrameworkController
    {
        /// <summary>
        /// Track any folders that have been copied during a sub feature installation
        /// </summary>
        void SetReplicatedFolder(string folderPath);


        /// <summary>
        /// Counterpart to SetReplicatedFolder; it stops tracking a copied folder.
        /// </summary>
        void RemoveReplicatedFolder(string folderPath);


        /// <summary>
        /// Ties a site id to its host base URL and customer id.
        /// </summary>
        void SetSite(long siteId, string hostbaseUrl, string customerId);


        /// <summary>
        /// Removes the site record with this id.
        /// </summary>
        void RemoveSite(long siteId);


        /// <summary>
        /// Gets the site record for this id.
        /// </summary>
        Site GetSite(long siteId);


        /// <summary>
        /// Returns all recorded sites as a list.
        /// </summary>
        List<Site> GetSites();


        /// <summary>
        /// Folders recorded through SetReplicatedFolder and not yet removed.
        /// </summary>
        ReadOnlyCollection<string> ReplicatedFolderNames { get; }


        /// <summary>
        /// Gets a value indicating whether this instance is multiple tenancy mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is multiple tenancy mode; otherwise, <c>false</c>.
        /// </value>
        bool IsMultipleTenancyMode { get; }


        /// <summary>
        /// Adds the tenant.
        /// </summary>
        /// <param name="tenantName">Name of the tenant.</param>
        /// <returns>
        /// A new Tenant Instance
        /// </returns>
        FrameworkTenant AddTenant(string tenantName);


        /// <summary>
        /// Adding a specific tenant, considering for security reasons and accountability is good to have specific tenant Id's
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="tenantName">Name of the tenant.</param>
        /// <returns>
        /// New Tenant Instance
        /// </returns>
        FrameworkTenant AddTenant(Guid tenantId, string tenantName);


        /// <summary>
        /// This function will associate the certificate used for winsock security with a tenant.  It will also ensure no other tenant
        /// has (winsock security) permissions to use this certificate.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="certificateThumbprint">Thumbprint of the certificate to associate with the 
        /// tenant for winsock security</param>
        void AddTenantCertificateOwnership(Guid tenantId, string certificateThumbprint);


        /// <summary>
        /// Remove tenant in the Multi Tenancy mode
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        void RemoveTenant(Guid tenantId);


        /// <summary>
        /// Default Tenant that contains all those features related to Non Multi Tenancy 
        /// </summary>
        ReadonlyFrameworkTenant DefaultTenant { get; }


        /// <summary>
        /// Sets a property for the framework.
        /// </summary>
        /// <param name="name">The Property Name</param>
        /// <param name="value">The Property Value</param>
        void SetFrameworkProperty(string name, string value);


        /// <summary>
        /// Removes the named property from the framework property list.
        /// </summary>
        /// <param name="name">The property name</param>
        void RemoveFrameworkProperty(string name);


        /// <summary>
        /// Gets a property for the framework.
        /// </summary>
        /// <param name="name">The property name</param>
        /// <returns>The String</returns>
        string GetFrameworkProperty(string name);


        /// <summary>
        /// Gets the collection of framework property names
        /// </summary>
        ReadOnlyCollection<string> FrameworkPropertyNames { get; }


        /// <summary>
        /// Installs the feature class at the Framework Level using an installation package located in a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void InstallFeatureClassFromFile(string filePath);


        /// <summary>
        /// Uninstalls the feature class from the Tenant, and all Feature instances.
        /// </summary>
        /// <param name="classId">The class id.</param>
        void UninstallFeatureClass(Guid classId);


        /// <summary>
        /// Gets the collection of all feature classes in the framework.
        /// </summary>
        ReadOnlyCollection<FeatureClass> FeatureClasses { get; }


        /// <summary>
        /// Gets the class.
        /// </summary>
        /// <param name="classId">The class id.</param>
        FeatureClass GetClass(Guid classId);


        /// <summary>
        /// Gets all instances of the specified class.
        /// </summary>
        /// <param name="classId">The class id.</param>
        ReadOnlyCollection<IFeatureInstance> GetInstancesOfClass(Guid classId);


        /// <summary>
        /// Tests the installation package for any dependencies that do not exist in the installation.
        /// </summary>
        /// <param name="packageFilePath">The package file path.</param>
        /// <returns>A bool value</returns>
        bool TestFeatureClassDependancyFromFile(string packageFilePath);


        /// <summary>
        /// Installs the feature packages.
        /// </summary>
        /// <param name="featurePackages">The feature packages.</param>
        /// <param name="notifyProgress">The notify progress.</param>
        void InstallFeaturePackages(List<string> featurePackages, Action<int> notifyProgress);


        /// <summary>
        /// Get the collection of all installed features
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> FeatureInstances { get; }


        /// <summary>
        /// Get the collection of Tenant
        /// </summary>
        ReadOnlyCollection<ReadonlyFrameworkTenant> Tenants { get; }


        /// <summary>
        /// This function will associate the certificate used for winsock security with an instance.  
        /// It will also ensure no other instance has (winsock security) permissions to use this certificate.
        /// </summary>
        /// <param name="instanceId">instance id</param>
        /// <param name="certificateThumbprint">Thumbprint of the certificate to associate with the 
        /// instance for winsock security</param>
        void AddInstanceCertificateOwnership(Guid instanceId, string certificateThumbprint);


        /// <summary>
        /// This function will ensure the certificate used for winsock security is associated with an instance.
        /// If not associated, it throws an error.
        /// </summary>
        /// <param name="instanceId">instance id</param>
        /// <param name="certificateThumbprint">Thumbprint of the certificate to check 
        /// instance for winsock security</param>
        void CheckInstanceCertificateOwnership(Guid instanceId, string certificateThumbprint);


        /// <summary>
        /// Creates an instance of a UA Service Feature class.
        /// </summary>
        /// <param name="featureClass">The instance to create.</param>
        /// <param name="parent">The parent instance</param>
        /// <param name="data">The instance data.</param>
        IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent, InstanceProperties data);


        /// <summary>
        /// Creates an instance of a UA Service Feature class, and provides a specific id.
        /// </summary>
        /// <param name="featureClass">The instance to create.</param>
        /// <param name="parent">The parent instance</param>
        /// <param name="data">The instance data.</param>
        /// <param name="id">The instance id.</param>
        IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent, InstanceProperties data, Guid id);


        /// <summary>
        /// Creates an instance of a UA Service Feature class, and provides a specific id.
        /// </summary>
        /// <param name="featureClass">The instance to create.</param>
        /// <param name="parent">The parent instance</param>
        /// <param name="data">The instance data.</param>
        /// <param name="id">The instance id.</param>
        /// <param name="isUpgrade">if set to <c>true</c> is upgrade.</param>
        IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent, InstanceProperties data, Guid id, bool isUpgrade);


        /// <summary>
        /// Deletes an instance.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="recursive">A value indicating whether to recursively delete all child instances.</param>
        void DeleteInstance(Guid instanceId, bool recursive);


        /// <summary>
        /// Deletes all instances.
        /// </summary>
        void DeleteAllInstances();


        /// <summary>
        /// Deletes all instances.
        /// </summary>
        /// <param name="isUpgrade">if set to <c>true</c> [is upgrade].</param>
        void DeleteAllInstances(bool isUpgrade);


        /// <summary>
        /// Seek the instance with a given Name
        /// </summary>
        /// <param name="instanceName">Name of the instnace</param>
        IFeatureInstance GetInstance(string instanceName);


        /// <summary>
        /// Seek the instance with given Id
        /// </summary>
        /// <param name="instanceId">id of the instances</param>
        IFeatureInstance GetInstance(Guid instanceId);


        /// <summary>
        /// Gets the child instances for a given parent instances Id
        /// </summary>
        /// <param name="parentInstance">The parent.</param>
        ReadOnlyCollection<IFeatureInstance> GetChildInstances(IFeatureInstance parentInstance);


        /// <summary>
        /// Gets the child instances for a given parent instance Id and a particular class of feature
        /// </summary>
        /// <param name="parentInstance">The parent instance Id.</param>
        /// <param name="classType">Type of the class.</param>
        ReadOnlyCollection<IFeatureInstance> GetChildInstancesOfClass(IFeatureInstance parentInstance, Guid classType);


        /// <summary>
        /// Gets the child instances for a given parent instances id.
        /// </summary>
        /// <param name="parentInstance">The parent instances id.</param>
        ReadOnlyCollection<IFeatureInstance> GetDescendentInstances(IFeatureInstance parentInstance);


        /// <summary>
        /// Gets the child instances for a given parent instances id and a particular class of feature.
        /// </summary>
        /// <param name="parentInstance">The parent instance</param>
        /// <param name="classType">Type of the class type.</param>
        ReadOnlyCollection<IFeatureInstance> GetDescendentInstancesOfClass(IFeatureInstance parentInstance, Guid classType);


        /// <summary>
        /// Returns the Parent Feature of given Instance recursively
        /// </summary>
        IFeatureInstance GetRootParentInstance(IFeatureInstance instance);


        /// <summary>
        /// Gets all the installed Windows services instances
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetWindowsServiceInstances();


        /// <summary>
        /// Return all the installed Web Application instances
        /// </summary>
        List<IFeatureInstance> GetWebApplicationInstances();


        /// <summary>
        /// Get all the allowed Child Nodes
        /// </summary>
        ReadOnlyCollection<FeatureClass> GetAllowedChildClasses(IFeatureInstance instance);


        /// <summary>
        /// Ids of instances that have no parent instance above them.
        /// </summary>
        IEnumerable<Guid> FindRootInstances();


        /// <summary>
        /// Ids of feature classes in the order they should be uninstalled.
        /// </summary>
        IEnumerable<Guid> BuildFeatureClassUninstallList();


        /// <summary>
        /// Loads the framework from the registry structure.
        /// </summary>
        void Load();


        /// <summary>
        /// Ensures the framework is persisted into the registry structure.
        /// </summary>
        void Save();
    }
}
