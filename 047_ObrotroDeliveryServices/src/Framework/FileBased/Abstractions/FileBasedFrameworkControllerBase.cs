using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Utilities;
using IO = System.IO;

namespace Obrotro.DeliveryServices.Framework.FileBased.Abstractions
{
    /// <summary>
    /// Manages all data associated with the framework in a file based repository
    /// at the specific file location.
    /// </summary>
    public class FileBasedFrameworkControllerBase : Obrotro.DeliveryServices.Framework.Abstractions.FrameworkControllerBase
    {
        #region Constants

        /// <summary>
        /// Key name for directory path information.
        /// </summary>
        public const string DirectoryPathKey = "DirectoryPath";

        /// <summary>
        /// Name of the repository that stores the framework data
        /// </summary>
        public const string FrameworkRepositoryName = "Framework.xml";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Construct a FileBasedFrameworkControllerBase object.
        /// </summary>
        protected FileBasedFrameworkControllerBase(IDictionary<string, object> registryData)
        {
            if (null == registryData || !registryData.ContainsKey(DirectoryPathKey))
            {
                throw new ArgumentNullException("registryData");
            }

            if (null == registryData[DirectoryPathKey])
            {
                throw new ArgumentException("registryData[DirectoryPathKey]");
            }

            if (!(registryData[DirectoryPathKey] is string))
            {
                throw new ArgumentException(Resources.DirectoryPathParameterNameNotString);
            }

            string directoryPathValue = (string) registryData[DirectoryPathKey];

            // Ensure that the repository location exists, so that we can load/store our data from/in this location
            DSPath.EnsureDirectoryExists(directoryPathValue);

            RepositoryPath = Path.Combine(directoryPathValue, FrameworkRepositoryName);
        }
        #endregion Constructors

        #region  Methods

        #region FileBasedFrameworkControllerBase
        /// <summary>
        /// Absolute path to the file where framework state is persisted
        /// </summary>
        public string RepositoryPath { get; private set; }

        /// <summary>
        /// Whether the file containing the persisted framework existed or not
        /// at the time of load.
        /// </summary>
        public bool RepositoryExisted { get; set; }

        /// <summary>
        /// The UTC last written time of the last loaded/saved persisted framework file
        /// </summary>
        public DateTime RepositoryLastWriteTime { get; set; }

        /// <summary>
        /// Populate the controller with the framework data from the
        /// persistence entities. 
        ///
        /// Persistence entities may be null, in which case the corresponding
        /// piece of information is initiated to default empty values.
        ///
        /// Implemented as a separate method so that implementation classes
        /// can call it from their Load methods.
        /// 
        /// </summary>
        public void PopulateData(List<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants,
                                 List<string> replicatedFolders, List<FeatureClass> classes,
                                 List<FeatureInstanceDTO> instances, List<SiteDTO> sites)
        {
            base.Clear();

            if (null != properties)
            {
                frameworkProperties.AddAll(properties.Where(PropertyDtoExists).ToDictionary(k => k.Name, v => v.Value));
            }

            if (null != tenants)
            {
                featureTenants.AddRange(tenants);
            }

            if (null != replicatedFolders)
            {
                ReplicatedFolders.AddRange(replicatedFolders.Where(FolderExists));
            }

            if (null != sites)
            {
                sites.ForEach(site => Sites.Add(new Site(new Uri(site.HostbaseUrl),
                                                         (!string.IsNullOrEmpty(site.SiteId)
                                                              ? Convert.ToInt64(site.SiteId)
                                                              : -1),
                                                         site.Reference)));
            }

            if (null == classes) return;

            foreach (FeatureClass featureClass in classes.Where(FeatureClassExists))
            {
                featureClasses.Add(featureClass.Type, featureClass);
                featureClass.FrameworkController = this;
            }

            foreach (FeatureInstanceDTO dto in instances.Where(FeatureInstanceDtoExists))
            {
                var instanceProperties = new InstanceProperties(ExtractData(dto.Data),
                                                                ExtractReadOnlyData(dto.ReadOnlyData),
                                                                ExtractReadOnlyData(dto.ParameterData));
                IFeatureInstance featureInstance = LoadInstance(dto, instanceProperties, AdditionalDependencies(dto));

                if (null == featureInstance) continue;
                featureInstances.Add(dto.Id, featureInstance);
                featureInstance.FrameworkController = this;
            }
        }

        /// <summary>
        /// Call to load the instance. 
        /// </summary>
        protected virtual IFeatureInstance LoadInstance(FeatureInstanceDTO featureInstance, InstanceProperties properties,
                                                        List<FeatureDependency> additionalDependencies)
        {
            FeatureClass featureClass = GetClass(featureInstance.ClassType);
            if (null == featureClass)
            {
                throw new FeatureClassNotFoundException(featureInstance.ClassType);
            }

            IFeatureInstance instance = featureClass.ConstructInstance(featureInstance.Id,
                                                                       featureInstance.Parent,
                                                                       properties,
                                                                       featureInstance.Deployed,
                                                                       additionalDependencies);

            return instance;
        }

        /// <summary>
        /// Writes the data object to the file stream.
        /// </summary>
        public virtual void WriteDTO(FileStream fileStream)
        {
        }

        /// <summary>
        /// Save the framework to the file.
        /// </summary>
        public override void Save()
        {
            var fi = new FileInfo(RepositoryPath);
            if (RepositoryExisted && fi.LastWriteTimeUtc > RepositoryLastWriteTime)
            {
                // Throw an error if the framework data has been modified since it was last loaded or saved
                try
                {
                    // Write the current data to a temp file and read both files back
                    string tempXmlFile = Path.GetTempFileName();
                    using (var stream = new FileStream(tempXmlFile, FileMode.Create))
                    {
                        WriteDTO(stream);
                    }

                    string oldXml = File.ReadAllText(tempXmlFile);
                    string newXml = File.ReadAllText(RepositoryPath);
                }
                finally
                {
                    throw new StaleDataException(Resources.StaleFeatureData);
                }
            }

            try
            {
                using (
                    var stream = new FileStream(RepositoryPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    WriteDTO(stream);
                }
            }
            catch (IO.IOException ioException)
            {
                // Check if some process has a lock on the feature state xml
                Exception lockingException = DiagnosticsUtils.GetLockingException(RepositoryPath,
                                                                                  ioException,
                                                                                  Resources.FeatureDTOInUseError);
                if (null != lockingException)
                {
                    throw lockingException;
                }
                // No process has locked the file, so something else has caused the IO exception, letem propagate
                throw;
            }

            ConfigurationLevel.SetModified();

            RepositoryExisted = true;
            fi.Refresh();
            RepositoryLastWriteTime = fi.LastWriteTimeUtc;
        }

        /// <summary>
        /// Delete an instance from the xml file.
        /// </summary>
        protected override void DeleteFromStorage(IFeatureInstance toBeDeleted)
        {
            // Save changes into the file...
            Save();
        }

        /// <summary>
        /// Create an instance in the controller.
        /// </summary>
        protected override void CreateInStorage(IFeatureInstance instance)
        {
            // Save changes into the file...
            Save();
        }

        /// <summary>
        /// Delete a feature class from the controller.
        /// </summary>
        protected override void DeleteFromStorage(FeatureClass toBeDeleted)
        {
            // Save changes into the file...
            Save();
        }

        /// <summary>
        /// Create a feature class in the controller.
        /// </summary>
        protected override void CreateInStorage(FeatureClass featureClass)
        {
            Save();
        }

        private static bool FolderExists(string folder)
        {
            return !string.IsNullOrEmpty(folder);
        }

        private static bool PropertyDtoExists(FrameworkPropertyDTO property)
        {
            return null != property && !string.IsNullOrEmpty(property.Name);
        }

        private static bool FeatureInstanceDtoExists(FeatureInstanceDTO dto)
        {
            return null != dto;
        }

        private static bool FeatureClassExists(FeatureClass featureClass)
        {
            return null != featureClass;
        }

        private static bool InstanceDataDtoExists(FeatureInstanceDataDTO dataDto)
        {
            return null != dataDto && !string.IsNullOrEmpty(dataDto.Name);
        }

        private static Dictionary<string, string> ExtractData(ICollection<FeatureInstanceDataDTO> data)
        {
            Dictionary<string, string> instanceData = null;
            if (null != data && data.Count > 0)
            {
                instanceData = new Dictionary<string, string>(data.Count);
                foreach (var dto in data.Where(InstanceDataDtoExists))
                {
                    instanceData.Add(dto.Name, dto.Value);
                }
            }

            return instanceData;
        }

        private static ReadOnlyDictionary<string, string> ExtractReadOnlyData(ICollection<FeatureInstanceDataDTO> data)
        {
            return new ReadOnlyDictionary<string, string>(ExtractData(data));
        }

        private static List<FeatureDependency> AdditionalDependencies(FeatureInstanceDTO featureInstance)
        {
            var dependencies = new List<FeatureDependency>();

            if (null != featureInstance.AdditionalDependencies && featureInstance.AdditionalDependencies.Count > 0)
            {
                dependencies.AddRange(
                    featureInstance.AdditionalDependencies.Select(
                        dependency =>
                        new FeatureDependency {DependentId = dependency.DependentId, IsDirect = dependency.IsDirect}));
            }
            return dependencies;
        }

        #endregion FileBasedFrameworkControllerBase
        #endregion Methods
    }
}
