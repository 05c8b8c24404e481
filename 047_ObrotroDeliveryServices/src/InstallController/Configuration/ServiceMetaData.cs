using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using System.IO;
using System;
using Obrotro.DeliveryServices.InstallController.Constants;
using System.Linq;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    #region ServiceGroup Class
    /// <summary>
    /// ServiceGroup class.  Used to capture local group information for backup and restore
    /// </summary>
    public class ServiceGroup
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// Settable so a restored member list can replace the one built by the constructor, which
        /// starts empty.
        /// </summary>
        public List<string> Members { get; set; }

        public ServiceGroup(string groupName, string groupDescription)
        {
            Members = new List<string>();
            Name = groupName;
            Description = groupDescription;
        }
    }
    #endregion

    #region ServiceAppPool Class

    /// <summary>
    /// ServiceAppPool class. Used to capture appPool identity for backup and restore.
    /// </summary>
    public class ServiceAppPool
    {
        public string Name { get; private set; }
        public string Account { get; private set; }

        public ServiceAppPool(string appPoolName, string appPoolAccount)
        {
            Name = appPoolName;
            Account = appPoolAccount;
        }
    }

    #endregion ServiceAppPool Class

    #region ServicesCertificate Class

    /// <summary>
    /// ServicesCertificate class.  Used to capture certificate and Private key ACL information for backup and restore
    /// </summary>
    public class ServicesCertificate
    {
        /// <summary>
        /// Access rule entries for the certificate's private key, kept with the certificate so they
        /// can be reapplied on restore.
        /// </summary>
        public List<string> CertificatePermissions { get; set; }
        public X509Certificate2 Certificate { get; set; }

        public ServicesCertificate(List<string> certificatePermissions, X509Certificate2 certificate)
        {
            CertificatePermissions = certificatePermissions;
            Certificate = certificate;
        }
    }

    #endregion ServicesCertificate Class

    #region ServiceInstance Class

    /// <summary>
    /// ServiceInstance class. This captures the web.config, associated files, and base backup folder.
    /// Files will contain a superset of all files under BackupFolder.  This allows generic backup and
    /// restore logic to work for all services, but also permits specific backup and restore logic in
    /// one of the configuration file importers.
    /// </summary>
    public class ServiceInstance
    {
        public XmlDocument ConfigurationFile { get; set; }
        public List<string> Files { get; private set; }
        public string BackupFolder { get; private set; }
        public string ConfigFile { get; private set; }

        /// <summary>
        /// Constructor for ServiceInstance class. Responsibility is to initialize class fields and
        /// initialize a DOM represenation of the specified XML file.
        /// </summary>
        public ServiceInstance(List<string> files, string backupFolder, IFeatureInstance serviceInstance)
        {
            // The list is stored as given, not copied, so later changes by the caller are visible
            // here.
            Files = files;
            BackupFolder = backupFolder;

            // When no root config is found, ConfigurationFile and ConfigFile stay null.
            string configFileName = GetRootConfigFileName(files, serviceInstance);
            if (configFileName != null)
            {
                // Loads eagerly; a malformed file throws from the constructor.
                ConfigurationFile = LoadXmlDocument(configFileName);
                ConfigFile = configFileName;
            }

        }

        /// <summary>
        /// LoadXmlDocument - Read and load the XML located at the specified path
        /// </summary>
        private static XmlDocument LoadXmlDocument(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        /// <summary>
        /// Determine filename for the root configuration file in the backup directory structure
        /// based on the ServiceInstance data. 
        /// </summary>
        public static string GetRootConfigFileName(List<string> files, IFeatureInstance instance)
        {
            string configFileName = null;
            string rootConfigPath = null;

            // The stored location may be a full path; only its file name is matched against the
            // backup files.
            if ((instance != null)
                && (instance.Data.TryGetValue(InstallConstants.ConfigurationLocationKey, out configFileName))
                && (!string.IsNullOrEmpty(configFileName)))
            {
                // extract the base filename only, discard the path
                configFileName = Path.GetFileName(configFileName);
                // Suffix match, case insensitive, first wins: "web.config" also matches
                // "myweb.config", so list order decides. Returns null when nothing matches.
                rootConfigPath = files.FirstOrDefault(file => file.EndsWith(configFileName, StringComparison.OrdinalIgnoreCase));

                return rootConfigPath;
            }
            else
            {
                // Without a recorded location, the first file ending in ".config" is taken; null
                // when there is none.
                rootConfigPath = files.FirstOrDefault(file => file.EndsWith(@".config", StringComparison.OrdinalIgnoreCase));
                return rootConfigPath;
            }
        }
    }
    #endregion ServiceInstance Class
}
