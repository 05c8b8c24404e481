using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.FileBased.Abstractions;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;

namespace Obrotro.DeliveryServices.Framework.FileBased
{
    /// <summary>
    /// File backed implementation of the Framework controller.
    /// </summary>
    public class FrameworkController : FileBasedFrameworkControllerBase
    {
        /// <summary>
        /// Initializes a new instance of the FrameworkController class.
        /// </summary>
        public FrameworkController(IDictionary<string, object> registryData)
            : base(registryData)
        {
            // Starting at the earliest time means the first Load always reads an existing file.
            this.RepositoryLastWriteTime = DateTime.MinValue;
        }

        #region Framework Controller implementation

        /// <summary>
        /// Loads the internal data held within the controller.
        /// </summary>
        public override void Load()
        {
            // A null result means the file is missing or unchanged since the last read, and the
            // data already held is kept.
            var repository = this.LoadRepository();

            if (repository == null)
            {
                return;
            }
            // Features is read without a null check, so a file with no Features section throws
            // here.
            PopulateData(repository.FrameworkProperties, repository.Tenants, repository.ReplicatedFolders, repository.Features.FeatureClasses, repository.Features.FeatureInstances, repository.IISSites);
        }

        /// <summary>
        /// Writes the controller's data to the given stream.
        /// </summary>
        /// <param name="fileStream">The stream to which the output should be redirected.</param>
        public override void WriteDTO(FileStream fileStream)
        {
            // Each section is rebuilt from the live collections; tenants and their certificates
            // are cloned into new objects.
            var repository = new FrameworkMultiTenantDTO
            {
                FrameworkProperties = FrameworkDTOHelper.GetFrameworkProperties(frameworkProperties),
                ReplicatedFolders = new List<string>(ReplicatedFolders),
                Tenants = FrameworkMultiTenantDTOHelper.GetTenants(featureTenants),
                IISSites = FrameworkDTOHelper.GetIISWebsites(Sites),
                Features = new FeaturesDTO
                {
                    FeatureClasses = FrameworkDTOHelper.GetFeatureClasses(featureClasses.Values),
                    FeatureInstances = FrameworkDTOHelper.GetFeatureInstances(featureInstances.Values)
                }
            };
            repository.Write(fileStream);
        }
        #endregion

        #region File Access

        /// <summary>
        /// Loads the repository.
        /// </summary>
        protected FrameworkMultiTenantDTO LoadRepository()
        {
            FrameworkMultiTenantDTO repository = null;

            // Recorded even when nothing is read, so callers can tell an absent file from an
            // unchanged one.
            RepositoryExisted = File.Exists(RepositoryPath);

            if (RepositoryExisted)
            {
                var fi = new FileInfo(RepositoryPath);

                // Compared in UTC, so a file read once is skipped until its write time moves
                // forward.
                if (RepositoryLastWriteTime < fi.LastWriteTimeUtc)
                {
                    try
                    {
                        // If the file is locked, don't wait - fail immediately.
                        // This signals to the repeater that we shouldn't try and write
                        // the file, but should just try again later.
                        using (var file = new FileStream(RepositoryPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // Deserialize but don't let an XML fault propagate.
                            repository = FrameworkMultiTenantDTO.Read(file);
                            // Set only after a successful read, so a failed parse leaves the old
                            // time and the next Load tries again.
                            RepositoryLastWriteTime = fi.LastWriteTimeUtc; // update the write time before we release the lock

                            file.Close();

                        }
                    }
                    catch (IOException e)
                    {
                        // Only a lock violation becomes the in-use error; any other IOException
                        // keeps its original form.
                        var ex = DiagnosticsUtils.GetLockingException(RepositoryPath, e, Resources.FeatureDTOInUseError);
                        if (ex != null)
                        {
                            throw ex; // rethrow to indicate the file is locked
                        }
                        throw;
                    }

                }
            }
            return repository;
        }
        #endregion
    }
}
