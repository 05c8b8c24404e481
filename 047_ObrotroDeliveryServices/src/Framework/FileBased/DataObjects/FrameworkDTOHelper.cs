namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
    using Obrotro.DeliveryServices.Framework.FileBased.Properties;
    using Obrotro.DeliveryServices.Framework.Tenant;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Takes collections of Framework DTO concrete types and converts them to
    /// interface types that are used internally by the selector module.
    /// </summary>
    public class FrameworkDTOHelper
    {
        /// <summary>
        /// Convert a list of DTO objects to interface based objects
        /// </summary>
        /// <param name="properties">The DTO object to convert</param>
        /// <returns>An interface based list of FrameworkProperty</returns>
        public static List<FrameworkPropertyDTO> GetFrameworkProperties(IDictionary<string, string> properties)
        {
            // The result is never null: a null or empty dictionary gives an empty list, so callers
            // can enumerate it without checking.
            List<FrameworkPropertyDTO> frameworkProperties;

            if (properties != null && properties.Count > 0)
            {
                frameworkProperties = new List<FrameworkPropertyDTO>(properties.Count);

                // Each pair becomes one DTO in the dictionary's own enumeration order, so no
                // ordering of properties should be assumed here.
                frameworkProperties.AddRange(
                    properties.Select(
                        property => new FrameworkPropertyDTO() { Name = property.Key, Value = property.Value }));
            }
            else
            {
                frameworkProperties = new List<FrameworkPropertyDTO>();
            }

            return frameworkProperties;
        }

        /// <summary>
        /// Get a collection of IIS Websites from the Framework Sites.
        /// </summary>
        /// <param name="sites">The Host Base Urls to use as a source.</param>
        /// <returns>A collection of DTO IIS Website objects.</returns>
        public static List<SiteDTO> GetIISWebsites(List<Obrotro.DeliveryServices.Framework.Tenant.Site> sites)
        {
            return sites.Select(site => new SiteDTO()
            {
                HostbaseUrl = site.HostbaseUrl.AbsoluteUri,
                SiteId = site.SiteId.ToString(),
                Reference = site.Reference
            }).ToList();
        }

        /// <summary>
        /// Convert a list of DTO objects to interface based objects
        /// </summary>
        /// <param name="classes">The DTO object to convert</param>
        /// <returns>An interface based list of FeatureClasses</returns>
        public static List<FeatureClass> GetFeatureClasses(ICollection<FeatureClass> classes)
        {
            List<FeatureClass> featureClasses;

            // Only the outer list is new: collection members such as ClassDependencies, Properties
            // and the library lists are assigned by reference, so changing them through the copy
            // also changes the source class.
            if (classes != null && classes.Count > 0)
            {
                featureClasses = new List<FeatureClass>(classes.Count);

                featureClasses.AddRange(
                    classes.Select(
                        featureClass =>
                        new FeatureClass()
                            {
                                ActiveDirectoryGroups = featureClass.ActiveDirectoryGroups,
                                ClassDependencies = featureClass.ClassDependencies,
                                DescriptionKey = featureClass.DescriptionKey,
                                DirectoryPath = featureClass.DirectoryPath,
                                GacLibraries = featureClass.GacLibraries,
                                PowerShellSdkFiles = featureClass.PowerShellSdkFiles,
                                InstallUtilLibraries = featureClass.InstallUtilLibraries,
                                InstanceFactoryAssemblyPath = featureClass.InstanceFactoryAssemblyPath,
                                InstanceFactoryType = featureClass.InstanceFactoryType,
                                LocalisationPath = featureClass.LocalisationPath,
                                Multiplicity = featureClass.Multiplicity,
                                Name = featureClass.Name,
                                PackageFilename = featureClass.PackageFilename,
                                ParentType = featureClass.ParentType,
                                Properties = featureClass.Properties,
                                PowerShellAddCmdlet = featureClass.PowerShellAddCmdlet,
                                PowerShellSnapin = featureClass.PowerShellSnapin,
                                Version = featureClass.Version,
                                RegisterLibraries = featureClass.RegisterLibraries,
                                TemplateFiles = featureClass.TemplateFiles,
                                TitleKey = featureClass.TitleKey,
                                Type = featureClass.Type,
                                TransformationDefinitions = featureClass.TransformationDefinitions,
                            }));
            }
            else
            {
                featureClasses = new List<FeatureClass>();
            }

            return featureClasses;
        }

        /// <summary>
        /// Convert a list of DTO objects to interface based objects
        /// </summary>
        /// <param name="instances">The DTO object to convert</param>
        /// <returns>An interface based list of IFeatureInstances</returns>
        public static List<FeatureInstanceDTO> GetFeatureInstances(ICollection<Obrotro.DeliveryServices.Framework.Feature.Interfaces.IFeatureInstance> instances)
        {
            // Null entries in the source are skipped, so the result can hold fewer items than
            // instances.Count.
            List<FeatureInstanceDTO> featureInstances;

            if (instances != null && instances.Count > 0)
            {
                featureInstances = new List<FeatureInstanceDTO>(instances.Count);

                // Go through each IFeatureInstance
                foreach (var instance in instances)
                {
                    if (instance != null)
                    {
                        // Each of the three data maps is turned into a fresh list of name/value
                        // DTOs; a null map becomes an empty list so the serialised instance always
                        // carries the element.
                        List<FeatureInstanceDataDTO> instanceDataCopy;

                        // Create a copy of this instance's Data 
                        if (instance.Data != null)
                        {
                            instanceDataCopy = new List<FeatureInstanceDataDTO>(instance.Data.Count);
                            instanceDataCopy.AddRange(instance.Data.Select(item => new FeatureInstanceDataDTO() { Name = item.Key, Value = item.Value }));
                        }
                        else
                        {
                            instanceDataCopy = new List<FeatureInstanceDataDTO>();
                        }

                        List<FeatureInstanceDataDTO> instanceReadOnlyDataCopy;

                        // Create a copy of this instance's ReadOnlyData 
                        if (instance.ReadOnlyData != null)
                        {
                            instanceReadOnlyDataCopy = new List<FeatureInstanceDataDTO>(instance.ReadOnlyData.Count);
                            instanceReadOnlyDataCopy.AddRange(instance.ReadOnlyData.Select(item => new FeatureInstanceDataDTO() { Name = item.Key, Value = item.Value }));
                        }
                        else
                        {
                            instanceReadOnlyDataCopy = new List<FeatureInstanceDataDTO>();
                        }

                        List<FeatureInstanceDataDTO> instanceParameterDataCopy;

                        // Create a copy of this instance's ParameterData 
                        if (instance.ParameterData != null)
                        {
                            instanceParameterDataCopy = new List<FeatureInstanceDataDTO>(instance.ParameterData.Count);
                            instanceParameterDataCopy.AddRange(instance.ParameterData.Select(item => new FeatureInstanceDataDTO() { Name = item.Key, Value = item.Value }));
                        }
                        else
                        {
                            instanceParameterDataCopy = new List<FeatureInstanceDataDTO>();
                        }

                        // Create a new DTO feature instance and add it to the list
                        featureInstances.Add(new FeatureInstanceDTO()
                        {
                            AdditionalDependencies = instance.AdditionalInstanceDependencies != null ? new List<FeatureDependency>(instance.AdditionalInstanceDependencies) : new List<FeatureDependency>(),
                            ClassType = instance.ClassType,
                            Data = instanceDataCopy,
                            ReadOnlyData = instanceReadOnlyDataCopy,
                            ParameterData = instanceParameterDataCopy,
                            Deployed = instance.IsDeployed,
                            Id = instance.Id,
                            Parent = instance.ParentInstance
                        });
                    }
                }
            }
            else
            {
                featureInstances = new List<FeatureInstanceDTO>();
            }

            return featureInstances;
        }

        /// <summary>
        /// Validate that the specified properties, featureClasses and featureInstances are valid
        /// </summary>
        /// <param name="properties">
        /// A list of properties of the Framework
        /// </param>
        /// <param name="classes">
        /// A list of feature classes that exist.
        /// </param>
        /// <param name="instances">
        /// The list of feature instances (objects)
        /// </param>
        public static void ValidateFeatures(List<FrameworkPropertyDTO> properties, List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // Any failure, whether an argument check or a missing parent or dependency, reaches
            // the caller wrapped as one FeaturesDTOException with the original as inner exception.
            try
            {
                // With no classes at all, instances are not checked either, since every instance
                // must resolve to a class.
                if (classes != null)
                {
                    ValidateFeatureClasses(classes);
                    ValidateFeatureInstances(classes, instances);
                }
            }
            catch (Exception exception)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOReadError, exception);
            }
        }

        /// <summary>
        /// Validate the list of featureClasses
        /// This method should detect any errors that are not already caught
        /// by the Schema definition (Xsd)
        /// </summary>
        /// <param name="featureClasses">
        /// The collection of feature classes
        /// </param>
        private static void ValidateFeatureClasses(List<FeatureClass> featureClasses)
        {
            if (featureClasses != null && featureClasses.Count > 0)
            {
                foreach (FeatureClass featureClass in featureClasses)
                {
                    // Checks run in list order and stop at the first failing class, so only one
                    // problem is reported per call.
                    if (featureClass.Type == Guid.Empty)
                    {
                        throw new ArgumentOutOfRangeException("FeatureClass.Type");
                    }

                    if (string.IsNullOrEmpty(featureClass.Name))
                    {
                        throw new ArgumentNullException("FeatureClass.Name");
                    }

                    if (string.IsNullOrEmpty(featureClass.DirectoryPath))
                    {
                        throw new ArgumentNullException("FeatureClass.DirectoryPath");
                    }

                    if (string.IsNullOrEmpty(featureClass.InstanceFactoryType))
                    {
                        throw new ArgumentNullException("FeatureClass.InstanceFactoryType");
                    }

                    if (featureClass.ParentType != Guid.Empty)
                    {
                        FeatureClass fc = featureClass;

                        // The feature class is a child of another, so there should be a matching parent in
                        // the collection that is not itself
                        if (featureClasses.Where(testFeatureClass => testFeatureClass.Type == fc.ParentType).Count() != 1)
                        {
                            throw new Obrotro.DeliveryServices.Framework.Feature.Exceptions.ParentNotFoundException { ParentId = featureClass.ParentType };
                        }
                    }

                    // Validate the dependencies for the feature class
                    foreach (FeatureDependency dependency in featureClass.ClassDependencies)
                    {
                        if (dependency.DependentId == Guid.Empty)
                        {
                            throw new ArgumentOutOfRangeException("Dependency.DependentId");
                        }

                        var dependency1 = dependency;

                        // The feature class is a dependency of another, so there should be a matching Class
                        // in the collection that is not itself
                        if (featureClasses.Where(fc => fc.Type == dependency1.DependentId).Count() != 1)
                        {
                            throw new Obrotro.DeliveryServices.Framework.Feature.Exceptions.ClassDependencyNotFoundException { FeatureGuid = dependency.DependentId };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validate the list of featureInstances
        /// This method should detect any errors that are not already caught
        /// by the Schema definition (Xsd)
        /// </summary>
        /// <param name="featureClasses">
        /// The collection of feature classes (metadata for instances)
        /// </param>
        /// <param name="featureInstances">
        /// The collection of feature instances (objects)
        /// </param>
        private static void ValidateFeatureInstances(List<FeatureClass> featureClasses, List<FeatureInstanceDTO> featureInstances)
        {
            if (featureInstances != null && featureInstances.Count > 0)
            {
                foreach (FeatureInstanceDTO featureInstance in featureInstances)
                {
                    if (featureInstance.Id == Guid.Empty)
                    {
                        throw new ArgumentOutOfRangeException("Id");
                    }

                    var featureInstance1 = featureInstance;
                    // Only the first class with a matching Type is used; duplicate Types are
                    // caught earlier by the class checks only when something depends on them.
                    FeatureClass classType = featureClasses.FirstOrDefault(fc => fc.Type == featureInstance1.ClassType);

                    if (classType == null)
                    {
                        throw new Exception(Obrotro.DeliveryServices.Framework.FileBased.Helpers.FileBasedControllerLocaliser.BadClassTypeInInstance(featureInstance));
                    }

                    // Check that the parent instance is in the collection
                    if (featureInstance.Parent != Guid.Empty)
                    {
                        // The parent only needs to exist in the list; the parent's class is not
                        // compared with this class's ParentType.
                        FeatureInstanceDTO parentFeatureInstance = featureInstances.FirstOrDefault(fi => fi.Id == featureInstance1.Parent);
                        if (parentFeatureInstance == null)
                        {
                            throw new Exception(Obrotro.DeliveryServices.Framework.FileBased.Helpers.FileBasedControllerLocaliser.MissingParentInInstance(featureInstance));
                        }
                    }

                    // Validate the dependencies for the feature instance
                    foreach (FeatureDependency dependency in featureInstance.AdditionalDependencies)
                    {
                        var localDependency = dependency;
                        if (localDependency.DependentId == Guid.Empty)
                        {
                            throw new ArgumentOutOfRangeException("Dependency.DependentId");
                        }

                        // An empty id means some ancestor could not be found, so the dependency
                        // cannot be placed in any tree and is reported as missing.
                        Guid instantiatingInstanceId = GetRootInstanceId(featureInstances, featureInstance);

                        if (instantiatingInstanceId == Guid.Empty)
                        {
                            throw new Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceDependencyNotFoundException(featureInstance.ClassType, new List<Guid>() { dependency.DependentId });
                        }

                        // There may be more than one of the dependent instances, so find one that's not 
                        // attached to the same instantiating instance, unless it's a direct relationship 
                        // (so we don't self-reference)
                        List<FeatureInstanceDTO> dependentInstances;
                        // A direct dependency must resolve inside the same root tree; an indirect
                        // one must resolve in a different tree. For example, with roots R1 and R2
                        // and dependent id D present under both, a direct dependency from under R1
                        // matches only the D under R1.
                        if (dependency.IsDirect)
                        {
                            dependentInstances = featureInstances
                              .Where(fi => fi.Id == localDependency.DependentId)
                              .Where(dfi => GetRootInstanceId(featureInstances, dfi) == instantiatingInstanceId)
                              .ToList();
                        }
                        else
                        {
                            dependentInstances = featureInstances
                              .Where(fi => fi.Id == localDependency.DependentId)
                              .Where(idfi => GetRootInstanceId(featureInstances, idfi) != instantiatingInstanceId)
                              .ToList();
                        }

                        // Zero or several candidates both fail, so duplicate instance ids on the
                        // chosen side make the dependency ambiguous.
                        if (dependentInstances.Count() != 1)
                        {
                            throw new Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceDependencyNotFoundException(featureInstance.ClassType, new List<Guid>() { dependency.DependentId });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the id of the instance at the top of the parent hierarchy
        /// </summary>
        private static Guid GetRootInstanceId(List<FeatureInstanceDTO> featureInstances, FeatureInstanceDTO featureInstance)
        {
            FeatureInstanceDTO instance = featureInstance;
            // Walks up by Parent until an instance has no parent. A cycle in the parent ids makes
            // this loop never end, because no visited set is kept.
            while (instance.Parent != Guid.Empty)
            {
                Guid parentGuid = instance.Parent; // Hide modified closure warning
                instance = featureInstances.FirstOrDefault(fi => fi.Id == parentGuid);

                // If any instance in the hierarchy is not found then there is a problem.
                if (instance == null)
                {
                    // Return an empty GUID
                    return Guid.Empty;
                }
            }

            return instance.Id;
        }
    }
}
