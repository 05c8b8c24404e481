namespace Obrotro.DeliveryServices.InstallController.Framework
{
    using System.Collections.Generic;
    using System.IO;
    using Obrotro.DeliveryServices.Framework.FileBased.Abstractions;
    using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
    using Obrotro.DeliveryServices.InstallController.Framework.DataObjects;
    
    /// <summary>
    /// Controller responsible for loading/backup install details.
    /// </summary>
    public class FrameworkController : FileBasedFrameworkControllerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameworkController" /> class.
        /// </summary>
        /// <param name="registryData">The registry data.</param>
        public FrameworkController(IDictionary<string, object> registryData)
            : base(registryData)
        {
        }

        /// <summary>
        /// Loads the framework data from the repository, if it exists.
        /// </summary>
        public override void Load()
        {
            // A missing repository file is not an error; the controller just stays unpopulated.
            FrameworkInstallDTO frameworkDataObject = LoadRepository();
            if (frameworkDataObject == null)
            {
                return;
            }

            // Assumes Features is not null; Read validates Features before this point.
            this.PopulateData(
                frameworkDataObject.FrameworkProperties,
                frameworkDataObject.Tenants,
                frameworkDataObject.ReplicatedFolders,
                frameworkDataObject.Features.FeatureClasses,
                frameworkDataObject.Features.FeatureInstances,
                frameworkDataObject.IISSites);
        }

        /// <summary>
        /// Writes the framework data to stream
        /// </summary>
        /// <param name="fileStream">The file stream to be written to</param>
        public override void WriteDTO(FileStream fileStream)
        {
            // get all current feature classes and instances
            var frameworkInstallDTO = new FrameworkInstallDTO
            {
                FrameworkProperties = FrameworkDTOHelper.GetFrameworkProperties(this.frameworkProperties),
                ReplicatedFolders = new List<string>(this.ReplicatedFolders),
                Tenants = FrameworkMultiTenantDTOHelper.GetTenants(this.featureTenants),
                IISSites = FrameworkDTOHelper.GetIISWebsites(this.Sites),
                Features = new FeaturesDTO
                {
                    FeatureClasses = FrameworkDTOHelper.GetFeatureClasses(this.featureClasses.Values),
                    FeatureInstances = FrameworkDTOHelper.GetFeatureInstances(this.featureInstances.Values)
                }
            };

            frameworkInstallDTO.Write(fileStream);
        }

        /// <summary>
        /// Reads the framework data from file and populates the framework install data 
        /// </summary>
        /// <returns>The data read from file</returns>
        protected FrameworkInstallDTO LoadRepository()
        {
            FrameworkInstallDTO frameworkDataObject = null;
            // RepositoryExisted is set on every call, including when no file is found.
            this.RepositoryExisted = System.IO.File.Exists(this.RepositoryPath);

            if (this.RepositoryExisted)
            {
                var fileInfo = new FileInfo(this.RepositoryPath);
                // FileShare.Read lets other readers open the file while it is being read, but not
                // writers.
                using (FileStream fileStream = new FileStream(this.RepositoryPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    frameworkDataObject = FrameworkInstallDTO.Read(fileStream);
                    // Records the UTC write time seen when the file was read, for later comparison
                    // against the file.
                    this.RepositoryLastWriteTime = fileInfo.LastWriteTimeUtc;
                    fileStream.Close();
                }
            }

            return frameworkDataObject;
        }
    }
}
