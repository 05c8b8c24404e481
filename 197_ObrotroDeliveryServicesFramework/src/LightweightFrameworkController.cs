using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.FileBased
{
    /// <summary>
    /// File-backed implementation of the Framework controller.
    /// </summary>
    public class LightweightFrameworkController : ILightweightFrameworkController
    {
        /// <summary>
        /// Key looked up in the registry data; its value must be a non-null string naming the
        /// folder that holds the repository file.
        /// </summary>
        private const string DirectoryPathKey = "DirectoryPath";
        private const string FrameworkRepositoryName = "Framework.xml";

        private readonly Dictionary<string, string> frameworkProperties;
        private readonly ReadOnlyCollection<FeatureInstanceData> featureInstances;

        /// <summary>
        /// Initializes a new instance of the LightweightFrameworkController class.
        /// </summary>
        public LightweightFrameworkController(IDictionary<string, object> registryData)
        {
            // A missing key is reported the same way as missing registry data, so both surface as
            // ArgumentNullException.
            if ((registryData == null) || !registryData.ContainsKey(DirectoryPathKey))
            {
                throw new ArgumentNullException("registryData");
            }
            if (registryData[DirectoryPathKey] == null)
            {
                throw new ArgumentException("registryData[DirectoryPathKey]");
            }
            if (!(registryData[DirectoryPathKey] is String))
            {
                throw new ArgumentException(Resources.DirectoryPathParameterNameNotString);
            }

            // The controller process may be respawned, particularly on an upgrade scenario - under which
            // path will be stale. Hence we check it exists.
            var directoryPath = (String)registryData[DirectoryPathKey];
            // Checked before the file path is built, since a respawned process can be handed a
            // directory that no longer exists.
            DSPath.EnsureDirectoryExists(directoryPath);

            string repositoryPath = Path.Combine(directoryPath, FrameworkRepositoryName);
            // A missing file yields an empty repository rather than an error, so every section
            // below may be null.
            var data = LoadRepository(repositoryPath);

            // Normalize to omit any null DTOs
            var source = data.GetOrDefault(x => x.FrameworkProperties) ?? Enumerable.Empty<FrameworkPropertyDTO>();
            // Null entries and entries with no name are dropped; two entries with the same name
            // make ToDictionary throw ArgumentException.
            this.frameworkProperties = source.Where(property => (property != null) && !String.IsNullOrEmpty(property.Name)).ToDictionary(property => property.Name, property => property.Value);

            // A null Features section or instance list becomes an empty list, giving an empty
            // FeatureInstances collection.
            var featureInstances = data.GetOrDefault(x => x.Features).GetOrDefault(x => x.FeatureInstances) ?? new List<FeatureInstanceDTO>();
            this.featureInstances = new ReadOnlyCollection<FeatureInstanceData>(featureInstances.Select(this.ToFeatureInstanceData).ToArray());
        }

        #region ILightweightFrameworkController implementation

        /// <summary>
        /// Gets a framework property.
        /// </summary>
        public string GetFrameworkProperty(string name)
        {
            // Returns null for an unknown name instead of throwing.
            var value = this.frameworkProperties.GetOrDefault(name);
            return value;
        }

        /// <summary>
        /// Gets the framework property names.
        /// </summary>
        public ReadOnlyCollection<string> FrameworkPropertyNames
        {
            // Copied on each call, so callers never see the live key collection.
            get { return new ReadOnlyCollection<string>(frameworkProperties.Keys.ToArray()); }
        }

        /// <summary>
        /// Gets the feature instances.
        /// </summary>
        public ReadOnlyCollection<FeatureInstanceData> FeatureInstances
        {
            get { return this.featureInstances; }
        }

        #endregion

        #region File Access

        /// <summary>
        /// Reads the file once with no change tracking; if the file is absent, an empty repository
        /// is returned.
        /// </summary>
        private FrameworkMultiTenantDTO LoadRepository(String path)
        {
            var repository = new FrameworkMultiTenantDTO();
            if (File.Exists(path))
            {
                try
                {
                    // If the file is locked, don't wait - fail immediately. This signals to the repeater that 
                    // we shouldn't try and write the file, but should just try again later.
                    using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // Deserialize but don't let an XML fault propagate.
                        repository = FrameworkMultiTenantDTO.Read(file);
                        file.Close();
                    }
                }
                catch (IOException e)
                {
                    // Only a sharing or lock violation is turned into the in-use error; any other
                    // IOException is rethrown unchanged.
                    var ex = DiagnosticsUtils.GetLockingException(path, e, Resources.FeatureDTOInUseError);
                    if (ex != null)
                    {
                        throw ex; // rethrow to indicate the file is locked
                    }
                    throw;
                }

            }
            return repository;
        }

        private FeatureInstanceData ToFeatureInstanceData(FeatureInstanceDTO dto)
        {
            var data = new FeatureInstanceData(dto.Id, dto.ClassType, dto.TenantId, dto.Deployed, this.ToDictionary(dto.Data));
            return data;
        }

        /// <summary>
        /// A null list gives an empty dictionary, and a null Name on any entry makes the indexer
        /// throw.
        /// </summary>
        private Dictionary<string, string> ToDictionary(List<FeatureInstanceDataDTO> data)
        {
            // Indexed set, so the last entry wins if there are duplicates.
            var dictionary = new Dictionary<string, string>();
            if (data != null)
            {
                foreach (var d in data)
                {
                    dictionary[d.Name] = d.Value;
                }
            }
            return dictionary;
        }

        #endregion
    }
}
