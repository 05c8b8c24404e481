namespace Obrotro.DeliveryServices.Framework.FileBased.Abstractions
{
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
    using Obrotro.DeliveryServices.Framework.FileBased;
    using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
    using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Settings;
    using Obrotro.DeliveryServices.Framework.Tenant;

    using Properties = global::Obrotro.DeliveryServices.Framework.FileBased.Properties;
    using Trace = global::System.Diagnostics.Trace;

    /// <summary>
    /// This class is a started for creating an IFrameworkController class based on file storage
    /// </summary>
    public abstract class FileBasedFrameworkControllerBase : Framework.Abstractions.FrameworkControllerBase
    {
        /// <summary>
        /// The directory path key
        /// </summary>
        public const string DirectoryPathKey = "DirectoryPath";

        /// <summary>
        /// The repository name
        /// </summary>
        public const string FrameworkRepositoryName = "Framework.xml";

        /// <summary>
        /// The backed xml storage file path
        /// </summary>
        private readonly string repositoryPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileBasedFrameworkControllerBase"/> class. 
        /// </summary>
        /// <param name="registryData">
        /// The registry Data.
        /// </param>
        protected FileBasedFrameworkControllerBase(IDictionary<string, object> registryData)
        {
            if (registryData == null || !registryData.ContainsKey(DirectoryPathKey))
            {
                throw new ArgumentNullException("registryData");
            }

            if (registryData[DirectoryPathKey] == null)
            {
                throw new ArgumentException("registryData[DirectoryPathKey]");
            }

            if (!(registryData[DirectoryPathKey] is string))
            {
                throw new ArgumentException(Properties.Resources.DirectoryPathParameterNameNotString);
            }

            string frameworkDirectory = (string)registryData[DirectoryPathKey];
            DSPath.EnsureDirectoryExists(frameworkDirectory);

            this.repositoryPath = Path.Combine(frameworkDirectory, FrameworkRepositoryName);
        }

        /// <summary>
        /// Gets the path to the data storage for this controller
        /// </summary>
        public string RepositoryPath
        {
            get
            {
                return this.repositoryPath;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the repository existed.
        /// </summary>
        public bool RepositoryExisted { get; set; }

        /// <summary>
        /// Gets or sets the repository's last write time.
        /// </summary>
        public DateTime RepositoryLastWriteTime { get; set; }

        /// <summary>
        /// Populates the data from the data transfer objects into the manager
        /// </summary>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <param name="tenants">
        /// The tenants.
        /// </param>
        /// <param name="replicatedFolders">
        /// The replicated Folders.
        /// </param>
        /// <param name="classes">
        /// The config Sections Classes.
        /// </param>
        /// <param name="instances">
        /// The config Sections Instances.
        /// </param>
        /// <param name="sites">Additional sites to be loaded</param>
        public void PopulateData(
            List<FrameworkPropertyDTO> properties,
            List<FrameworkTenant> tenants,
            List<string> replicatedFolders,
            List<FeatureClass> classes,
            List<FeatureInstanceDTO> instances,
            List<SiteDTO> sites)
        {
            Clear();
            if (properties != null)
            {
                this.frameworkProperties.AddAll(
                    properties.Where(PropertyDtoExists).ToDictionary(k => k.Name, v => v.Value));
            }

            if (tenants != null)
            {
                this.featureTenants.AddRange(tenants);
            }

            if (replicatedFolders != null)
            {
                this.ReplicatedFolders.AddRange(replicatedFolders.Where(FolderExists));
            }

            if (sites != null)
            {
                sites.ForEach(site => this.Sites.Add(new Site(
                    new Uri(site.HostbaseUrl), 
                    string.IsNullOrEmpty(site.SiteId) ? -1 : Convert.ToInt64(site.SiteId), 
                    site.Reference)));
            }

            if (classes == null)
            {
                return;
            }

            foreach (
                FeatureClass featureClass in
                    from fc in classes
                    where FeatureClassExists(fc)
                    select fc)
            {
                this.featureClasses.Add(featureClass.Type, featureClass);
                featureClass.FrameworkController = this;
            }

            foreach (FeatureInstanceDTO featureInstance in instances.Where(FeatureInstanceDtoExists))
            {
                IFeatureInstance instance = this.LoadInstance(
                    featureInstance,
                    new InstanceProperties(
                        ExtractData(featureInstance.Data),
                        ExtractReadOnlyData(featureInstance.ReadOnlyData),
                        ExtractReadOnlyData(featureInstance.ParameterData)),
                    AdditionalDependencies(featureInstance));
                if (instance != null)
                {
                    this.featureInstances.Add(featureInstance.Id, instance);
                    instance.FrameworkController = this;
                }
            }
        }

        /// <summary>
        /// Override to create the actual feature instance
        /// </summary>
        /// <param name="featureInstance">
        /// The feature Instance.
        /// </param>
        /// <param name="properties">
        /// The properties optionally associated with this instance. Can be null.
        /// </param>
        /// <param name="additionalDependencies">
        /// Additional instance dependencies.
        /// </param>
        /// <returns>
        /// The <see cref="IFeatureInstance"/>.
        /// </returns>
        /// <exception cref="FeatureClassNotFoundException">
        /// Feature class not found
        /// </exception>
        protected virtual IFeatureInstance LoadInstance(
            FeatureInstanceDTO featureInstance, InstanceProperties properties, List<FeatureDependency> additionalDependencies)
        {
            FeatureClass featureClass = this.GetClass(featureInstance.ClassType);
            if (featureClass == null)
            {
                throw new FeatureClassNotFoundException(featureInstance.ClassType);
            }

            IFeatureInstance instance = featureClass.ConstructInstance(featureInstance.Id, featureInstance.Parent, properties, featureInstance.Deployed, additionalDependencies);
            return instance;
        }

        /// <summary>
        /// Writes the feature settings to the stream
        /// </summary>
        /// <param name="fileStream">
        /// The file stream.
        /// </param>
        public virtual void WriteDTO(FileStream fileStream)
        {
        }

        /// <summary>
        /// Checks that the data object has not changed before writing it back to storage
        /// </summary>
        public override void Save()
        {
            Trace.WriteLine("Attempting to Save the Framework Controller Data");

            var fileInfo = new FileInfo(this.RepositoryPath);

            if (this.RepositoryExisted)
            {
                if (fileInfo.LastWriteTimeUtc > this.RepositoryLastWriteTime)
                {
                    try
                    {
                        string tempFilePath = Path.GetTempFileName();

                        using (
                            FileStream fileStream = 
                                new FileStream(tempFilePath, FileMode.Create)
                            )
                        {
                            this.WriteDTO(fileStream);
                        }

                        string inMemoryFile = File.ReadAllText(tempFilePath);
                        string onDiskFile = File.ReadAllText(this.RepositoryPath);

                        Trace.WriteLine("Framework Controller StaleFeatureData error");
                        Trace.WriteLine(
                            string.Format(
                                "---- In memory FrameworkDTO [{0}]:",
                                this.RepositoryLastWriteTime.ToLongTimeString()));
                        Trace.WriteLine(inMemoryFile);

                        Trace.WriteLine(
                            string.Format(
                                "---- On disk FrameworkDTO [{0}]:",
                                fileInfo.LastWriteTimeUtc.ToLongTimeString()));
                        Trace.WriteLine(onDiskFile);

                        Trace.WriteLine(
                            string.Format(
                                "---- In memory and on-disk FrameworkDTO files are {0}", 
                                inMemoryFile.Equals(onDiskFile) ? "identical" : "different"));
                    }
                    finally
                    {
                        throw new StaleDataException(Properties.Resources.StaleFeatureData);
                    }
                }
            }

            try
            {
                using (
                    FileStream fs = new FileStream(
                        this.RepositoryPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    this.WriteDTO(fs);
                }
            }
            catch (IOException e)
            {
                Exception ex = DiagnosticsUtils.GetLockingException(
                    this.RepositoryPath, e, Properties.Resources.FeatureDTOInUseError);
                if (ex != null)
                {
                    throw ex;
                }

                throw;
            }

            ConfigurationLevel.SetModified();

            this.RepositoryExisted = true;
            fileInfo.Refresh();
            this.RepositoryLastWriteTime = fileInfo.LastWriteTimeUtc;

            Trace.WriteLine("Framework Controller Data saved");
        }

        /// <summary>
        /// Updates the underlying storage to remove the toBeDeleted instance.
        /// </summary>
        /// <param name="toBeDeleted">To be deleted instance.</param>
        protected override void DeleteFromStorage(IFeatureInstance toBeDeleted)
        {
            this.Save();
        }

        /// <summary>
        /// Updates the underlying storage to add an instance.
        /// </summary>
        /// <param name="instance">Instance to add.</param>
        protected override void CreateInStorage(IFeatureInstance instance)
        {
            this.Save();
        }

        /// <summary>
        /// Updates the underlying storage to remove the toBeDeleted class.
        /// </summary>
        /// <param name="toBeDeleted">To be deleted class.</param>
        protected override void DeleteFromStorage(FeatureClass toBeDeleted)
        {
            this.Save();
        }

        /// <summary>
        /// Updates the underlying storage to add a class.
        /// </summary>
        /// <param name="featureClass">Instance class add.</param>
        protected override void CreateInStorage(FeatureClass featureClass)
        {
            this.Save();
        }

        private static bool FolderExists(string folder)
        {
            return !string.IsNullOrEmpty(folder);
        }

        private static bool PropertyDtoExists(FrameworkPropertyDTO property)
        {
            return property != null && !string.IsNullOrEmpty(property.Name);
        }

        private static bool FeatureInstanceDtoExists(FeatureInstanceDTO dto)
        {
            return dto != null;
        }

        private static bool FeatureClassExists(FeatureClass featureClass)
        {
            return featureClass != null;
        }

        private static bool InstanceDataDtoExists(FeatureInstanceDataDTO dataDto)
        {
            return dataDto != null && !string.IsNullOrEmpty(dataDto.Name);
        }

        private static Dictionary<string, string> ExtractData(ICollection<FeatureInstanceDataDTO> data)
        {
            Dictionary<string, string> d = null;
            if (data != null && data.Count > 0)
            {
                d = new Dictionary<string, string>(data.Count);
                foreach (
                    FeatureInstanceDataDTO keyValuePairDto in
                        from fc in data 
                        where InstanceDataDtoExists(fc) select fc)
                {
                    d.Add(keyValuePairDto.Name, keyValuePairDto.Value);
                }
            }

            return d;
        }

        /// <summary>
        /// Extracts the read only data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>A readonly dictionary containing the extracted data.</returns>
        /// <exception cref="ArgumentNullException">
        /// data
        /// </exception>
        private static ReadOnlyDictionary<string, string> ExtractReadOnlyData(ICollection<FeatureInstanceDataDTO> data)
        {
            return new ReadOnlyDictionary<string, string>(ExtractData(data));
        }

        /// <summary>
        /// Parse the feature instance properties for any additional
        /// dependencies.
        /// </summary>
        /// <param name="featureInstance">The feature instance.</param>
        /// <returns>The additional dependencies.</returns>
        private static List<FeatureDependency> AdditionalDependencies(FeatureInstanceDTO featureInstance)
        {
            var additionalDependencies = new List<FeatureDependency>();

            if (featureInstance.AdditionalDependencies != null
                && featureInstance.AdditionalDependencies.Count > 0)
            {
                additionalDependencies.AddRange(
                    featureInstance.AdditionalDependencies.Select(
                        dependency => new FeatureDependency { DependentId = dependency.DependentId, IsDirect = dependency.IsDirect }));
            }

            return additionalDependencies;
        }
    }
}
