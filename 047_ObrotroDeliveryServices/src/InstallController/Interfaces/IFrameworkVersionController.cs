using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.InstallController.Interfaces
{
    /// <summary>
    ///
    /// Facade class that provides access to the Tenants, Feature Classes, and Feature Instances available on
    /// the system.
    ///
    /// </summary>
    public interface IFrameworkVersionController
    {
        /// <summary>
        /// Get list of replicated folders.
        /// </summary>
        ReadOnlyCollection<String> ReplicatedFolderNames { get; }
        /// <summary>
        /// Get the value for the framework property with given name.
        /// </summary>

        string GetFrameworkProperty(string name);
        /// <summary>
        /// Get the read only collection of framework property names.
        /// </summary>
        ReadOnlyCollection<String> FrameworkPropertyNames { get; }

        /// <summary>
        /// Get the list of sites configured in the server.
        /// </summary>
        List<Site> GetSites();
        
        /// <summary>
        /// Sets the site.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="hostbaseUrl">The host base URL.</param>
        /// <param name="customerId">The customer id.</param>
        void SetSite(long siteId, string hostbaseUrl, string customerId);
        
        /// <summary>
        /// List of Tenants Configured for the Framework
        /// </summary>
        ReadOnlyCollection<ReadonlyFrameworkTenant> Tenants { get; }
        
        /// <summary>
        /// List of all the Feature Classes Available for Configuration in the Framework.
        /// </summary>
        ReadOnlyCollection<FeatureClass> FeatureClasses { get; }
        
        /// <summary>
        /// Get the instance of feature class with the given id
        /// </summary>
        FeatureClass GetClass(Guid classId);
        
        /// <summary>
        /// Get all Feature Instances for the Given FeatureClass.
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetInstancesOfClass(Guid classId);
        
        /// <summary>
        /// List of all feature instances in the framework.
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> FeatureInstances { get; }
        
        /// <summary>
        /// Get the instance with given name.
        /// </summary>
        IFeatureInstance GetInstance(string instanceName);
        
        /// <summary>
        /// Get the instance with given id.
        /// </summary>
        IFeatureInstance GetInstance(Guid instanceId);
        
        /// <summary>
        /// Get the list of children instances of the given parent instance.
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetChildInstances(IFeatureInstance parentInstance);

        /// <summary>
        /// Get the list of child instances of given parent instance that are of the given type.
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetChildInstancesOfClass(IFeatureInstance parentInstance, Guid classType);

        /// <summary>
        /// Get all the descendent instances of the given parent instance.
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetDescendentInstances(IFeatureInstance parentInstance);

        /// <summary>
        /// Get all descendent instances of given parent instance of the given type.
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetDescendentInstancesOfClass(IFeatureInstance parentInstance, Guid classType);

        /// <summary>
        /// Get parent instance of the given instance that is not null.
        /// </summary>
        IFeatureInstance GetRootParentInstance(IFeatureInstance instance);

        /// <summary>
        /// Get a read only collection of Windows Service Installers.
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetWindowsServiceInstances();

        /// <summary>
        /// Get the list of Web Application Installers.
        /// </summary>
        List<IFeatureInstance> GetWebApplicationInstances();

        /// <summary>
        /// Get a read only collection of allowed child classes.
        /// </summary>
        ReadOnlyCollection<FeatureClass> GetAllowedChildClasses(IFeatureInstance instance);

        /// <summary>
        /// Find all the instances which are root instances. i.e. instances that do not have a parent.
        /// </summary>
        IEnumerable<Guid> FindRootInstances();

        /// <summary>
        /// Build the feature class uninstall list.
        /// </summary>
        IEnumerable<Guid> BuildFeatureClassUninstallList();

        /// <summary>
        /// Load all feature classes and feature instances.
        /// </summary>
        void Load();
    }
}
