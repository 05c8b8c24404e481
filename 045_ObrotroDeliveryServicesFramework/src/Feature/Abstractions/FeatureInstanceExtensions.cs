using System;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    public static class FeatureInstanceExtensions
    {
        public static readonly Guid WebApplicationClassId = new Guid("1a6f66d6-1128-4c79-ad96-a7a0589f2d58");
        
        /// <summary>
        /// Reads only ReadOnlyData. Any casing of "True" counts, e.g. "true" or "TRUE". A missing
        /// key or any other value gives false.
        /// </summary>
        public static bool IsWindowsService(this IFeatureInstance featureInstance)
        {
            return featureInstance.ReadOnlyData != null &&
                   featureInstance.ReadOnlyData.ContainsKey("IsService") &&
                   featureInstance.ReadOnlyData["IsService"].Equals(Boolean.TrueString, StringComparison.InvariantCultureIgnoreCase);
        }
        
        /// <summary>
        /// Returns null unless the instance is a service and ReadOnlyData names one.
        /// </summary>
        public static string WindowsServiceName(this IFeatureInstance featureInstance)
        {
            return IsWindowsService(featureInstance) && featureInstance.ReadOnlyData.ContainsKey("WindowsServiceName")
                       ? featureInstance.ReadOnlyData["WindowsServiceName"]
                       : null;
        }
       
        /// <summary>
        /// Returns a boolean value which indicates if the instance is a web application
        /// </summary>
        /// <param name="instance">Feature instance</param>
        /// <returns>Boolean value which indicates if the instance is a web application</returns>
        public static bool IsWebApplication(this IFeatureInstance instance)
        {
            // Decided by class id alone, not by any instance data.
            return instance.ClassType == WebApplicationClassId;
        }

        /// <summary>
        /// Returns a ReadOnlyCollection containing the set of child feature instances belonging to an instance
        /// </summary>
        /// <param name="parentInstance">Feature instance</param>
        /// <returns>Child feature instances</returns>
        public static ReadOnlyCollection<IFeatureInstance> GetChildInstances(this IFeatureInstance parentInstance)
        {
            // Scans every instance the controller holds on each call and returns a snapshot.
            // Instances added later are not in it.
            return new ReadOnlyCollection<IFeatureInstance>(
                 parentInstance.FrameworkController.FeatureInstances.Where(instance => instance.ParentInstance == parentInstance.Id).ToList());
        }

        /// <summary>
        /// Returns the parent instance associated with another instance
        /// </summary>
        /// <param name="instance">Feature Instance</param>
        /// <returns>Parent instance</returns>
        public static IFeatureInstance GetParent(this IFeatureInstance instance)
        {
            // Returns null for a root, and also when the parent id is not among the controller's
            // instances.
            if (instance.ParentInstance != Guid.Empty)
                return instance.FrameworkController.FeatureInstances.FirstOrDefault(i => i.Id == instance.ParentInstance);
            else
                return null;
        }

        /// <summary>
        /// Returns the root instance associated with another instance (where available)
        /// </summary>
        /// <param name="instance">Feature instance</param>
        /// <returns>Root instance</returns>
        public static IFeatureInstance GetRoot(this IFeatureInstance instance)
        {
            // For FeatureInstanceBase, RootInstance is never empty because Id cannot be. So the
            // lookup always runs, and a root instance finds itself.
            if (instance.RootInstance != Guid.Empty)
                return instance.FrameworkController.FeatureInstances.FirstOrDefault(i => i.Id == instance.RootInstance);
            else
                return null;
        }
      
    }
}
