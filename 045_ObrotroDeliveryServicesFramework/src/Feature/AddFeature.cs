using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Properties;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// This class provides the core logic of adding a feature that can be reused by Install Cmdlets or by the UIprovider.
    /// </summary>
    public static class AddFeature
    {
        /// <summary>
        /// This method creates an instance object and adds it to the internal collection of instances.
        /// </summary>
        /// <param name="frameworkController">The framework controller.</param>
        /// <param name="featureClass">Definition of the feature being added.</param>
        /// <param name="parent">The parent of the feature.</param>
        /// <param name="data">The user supplied data to be used when configuring this feature.</param>
        /// <param name="readOnly">The read only properties passed into the instance.</param>
        /// <param name="paramList">Additional parameter list.</param>
        /// <param name="requiredInstanceId">Guid of the required instance id.</param>
        /// <param name="tenantId">Guid for the tenantId.</param>
        /// <param name="snapIn">Name of the snap-in.</param>
        /// <param name="cmdlet">The cmdlet.</param>
        /// <returns></returns>
        public static IFeatureInstance CreateInstance(IFrameworkController frameworkController,
                                                     FeatureClass featureClass, 
                                                     IFeatureInstance parent,
                                                     Dictionary<string, string> data,
                                                     Dictionary<string, string> readOnly,
                                                     ReadOnlyDictionary<string,string> paramList,
                                                     System.Guid requiredInstanceId, System.Guid tenantId, string cmdlet, string snapIn)
        {
            // frameworkController is not checked for null, so a null controller fails with
            // NullReferenceException at GenerateInstanceName.
            if(featureClass == null)
                throw new System.ArgumentNullException("featureClass");

            if (readOnly == null)
                throw new System.ArgumentNullException("readOnly");

            IFeatureInstance newInstance = null;

            // Determine the name of the instance and add to the read only list of properties that will be passed into the instance.
            string instanceName = GenerateInstanceName(featureClass, frameworkController);

            // If we find this name, the user will have to pick a different instance name. This can happen if there is an instance in
            // Framework that has been removed from Windows registry.
            if (frameworkController.GetInstance(instanceName) != null)
            {
                throw new FeatureInstanceCreationException(string.Format(Resources.InstanceNameExist, featureClass.Name, instanceName));
            }

            Trace.WriteLine(string.Format("Using instance name {0}", instanceName));
            // Dictionary.Add throws ArgumentException if the caller's readOnly already holds any
            // of these keys or a class property name, and readOnly is changed in place before
            // creation.
            readOnly.Add("Name", instanceName);
            readOnly.Add("Cmdlet", cmdlet);
            readOnly.Add("Snapin", snapIn);

            Trace.WriteLine(string.Format("Setting tenant Id {0}", tenantId));
            readOnly.Add("Tenant", tenantId.ToString());
            
            // Add class properties from the metadata document.
            if (featureClass.Properties != null)
            {
                Trace.WriteLine("Adding feature class properties");

                foreach (Obrotro.DeliveryServices.Framework.Install.Metadata.Property prop in featureClass.Properties)
                {
                    Trace.WriteLine(string.Format("{0}: {1}", prop.Name, prop.Value));
                    // A duplicate property name in the metadata, or one that clashes with Name,
                    // Cmdlet, Snapin or Tenant, throws ArgumentException.
                    readOnly.Add(prop.Name, prop.Value);
                }
            }

            var instanceReadOnlyData = new ReadOnlyDictionary<string, string>(readOnly);

            // If the GUID provided is not empty then this will be the guid of the instance and will be required.
            if (requiredInstanceId != System.Guid.Empty)
            {
                // Now create the instance
                Trace.WriteLine("Create the instance now");
                try
                {
                    newInstance = frameworkController.CreateInstance(featureClass, parent, new InstanceProperties(data, instanceReadOnlyData, paramList), requiredInstanceId);
                }
                catch (FeatureInstanceCreationException ex)
                {
                    Trace.WriteLine(string.Format("InstallBase::CreateInstance: Failed to create feature instance {0}, {1} due to exception: {2}", featureClass.Name, featureClass.Type, ex));
                    // The error is only traced and rethrown, and other exception types pass
                    // through without being traced.
                    throw;
                }
            }
            else
            {
                // Now create the instance
                Trace.WriteLine("Create the instance now");
                try
                {
                    newInstance = frameworkController.CreateInstance(featureClass, parent, new InstanceProperties(data, instanceReadOnlyData, paramList), System.Guid.NewGuid());
                }
                catch (FeatureInstanceCreationException ex)
                {
                    Trace.WriteLine(string.Format("InstallBase::CreateInstance: Failed to create feature instance {0}, {1} due to exception: {2}", featureClass.Name, featureClass.Type, ex));
                    throw;
                }
            }

            return newInstance;
        }

        /// <summary>
        /// Generates the name of the instance returning the class name or possibly the class name
        /// with a number appended at the end.
        /// </summary>
        /// <param name="featureClass">The class to create the instance of.</param>
        /// <param name="frameworkController">The controller to use check for exiting instances.</param>
        /// <returns>The instance name.</returns>
        private static string GenerateInstanceName(FeatureClass featureClass,
                                                   IFrameworkController frameworkController)
        {
            string retVal = featureClass.Name;
            // Numbering is only tried when the class already has instances; otherwise the bare
            // class name is kept, and the caller's check catches a clash.
            int instanceCount = frameworkController.GetInstancesOfClass(featureClass.Type).Count;

            if (instanceCount > 0)
            {
                // Numbering starts at 2, so the sequence is "Name", "Name2", "Name3" and so on,
                // and the first free name is taken.
                int appendage = 2;

                while (frameworkController.GetInstance(retVal) != null)
                {
                    retVal = string.Format("{0}{1}", featureClass.Name, appendage++);
                }
            }

            return retVal;
        }
    }
}
