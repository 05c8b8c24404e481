// The snapshot of one installed version's configuration (framework file, feature states, registry exports,
// instance configuration backups, app pools, local groups and certificates) kept under the backup folder.
namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.FeatureData;
    using Obrotro.DeliveryServices.Framework.FeatureData.Interface;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.InstallController.Constants;
    using Obrotro.DeliveryServices.InstallController.CustomTasks;
    using Obrotro.DeliveryServices.InstallController.Framework;
    using Obrotro.DeliveryServices.InstallController.Interfaces;
    using Obrotro.DeliveryServices.InstallController.Utilities;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

    /// <summary>
    /// The configuration snapshot of an installed version, stored in a folder named after the version.
    /// </summary>
    public class VersionData
    {
        private const string GroupFieldSeparator = "|";
        private const char MemberSeparator = ';';

        private VersionData(string folder, Version version)
        {
            Folder = folder;
            InstalledVersion = version;
            RegistryKeyBackups = new List<string>();
            InstanceBackups = new Dictionary<Guid, ServiceInstance>();
            CertificateBackups = new List<ServicesCertificate>();
            ServiceAppPools = new Dictionary<Guid, ServiceAppPool>();
            ServiceGroups = new List<ServiceGroup>();
        }

        public string Folder { get; private set; }

        public Version InstalledVersion { get; private set; }

        public IFrameworkVersionController FrameworkController { get; private set; }

        /// <summary>
        /// The saved feature states; saving it writes them to the installed feature data file.
        /// </summary>
        public IFeatureDataController FeatureStateController { get; private set; }

        public List<string> RegistryKeyBackups { get; private set; }

        public Dictionary<Guid, ServiceInstance> InstanceBackups { get; private set; }

        public List<ServicesCertificate> CertificateBackups { get; private set; }

        public Dictionary<Guid, ServiceAppPool> ServiceAppPools { get; private set; }

        public List<ServiceGroup> ServiceGroups { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the snapshot was completed.
        /// </summary>
        public bool IsComplete
        {
            get { return File.Exists(Path.Combine(Folder, InstallConstants.CompleteMarkerFileName)); }
        }

        /// <summary>
        /// Takes a snapshot of the installed configuration into backupRepository\version.
        /// </summary>
        public static VersionData Create(Version version, string backupRepository, Action<string> trace)
        {
            var folder = Path.Combine(backupRepository, version.ToString());
            trace(string.Format("[VersionData::Create] Creating snapshot in '{0}'.", folder));
            SetFolderPermissions(Directory.CreateDirectory(folder));

            var frameworkFolder = Directory.CreateDirectory(Path.Combine(folder, InstallConstants.FrameworkBackupFolder)).FullName;
            File.Copy(Path.Combine(RegistryUtils.GetFrameworkRepositoryPath(), InstallConstants.FrameworkRepositoryName),
                Path.Combine(frameworkFolder, InstallConstants.FrameworkRepositoryName), true);

            var featureStateFile = Path.Combine(RegistryUtils.GetFrameworkInstallLocation(), InstallConstants.FeatureStateRepositoryName);
            if (File.Exists(featureStateFile))
            {
                var featureStateFolder = Directory.CreateDirectory(Path.Combine(folder, InstallConstants.FeatureStateFolder)).FullName;
                File.Copy(featureStateFile, Path.Combine(featureStateFolder, InstallConstants.FeatureStateRepositoryName), true);
            }

            var registryFolder = Directory.CreateDirectory(Path.Combine(folder, InstallConstants.RegistryBackupFolder)).FullName;
            ExportRegistryKey(@"HKEY_LOCAL_MACHINE\" + StoreFrontRegistry.PlatformRegistryKeyPath, Path.Combine(registryFolder, InstallConstants.PlatfromRegistryExportFilename));
            ExportRegistryKey(@"HKEY_LOCAL_MACHINE\" + StoreFrontRegistry.AdministrationRegistryKeyPath, Path.Combine(registryFolder, InstallConstants.ManagementConsoleRegistryExportFilename));

            var controller = new FrameworkVersionController(new Dictionary<string, object> { { InstallConstants.FrameworkRepositoryKey, frameworkFolder } });
            controller.Load();

            var instancesFolder = Path.Combine(folder, InstallConstants.InstanceBackupFolder);
            foreach (var instance in controller.FeatureInstances)
            {
                BackupInstance(instance, instancesFolder, trace);
            }

            var accountsFolder = Directory.CreateDirectory(Path.Combine(folder, InstallConstants.AccountsBackupFolder)).FullName;
            BackupAppPools(controller, accountsFolder, trace);
            var groups = controller.FeatureClasses.Where(cls => cls.ActiveDirectoryGroups != null).SelectMany(cls => cls.ActiveDirectoryGroups)
                .Select(group => group.Name).Distinct(StringComparer.OrdinalIgnoreCase).Select(name =>
                {
                    string description;
                    var members = AccountUtils.GetAccountsForGroup(name, out description);
                    return string.Join(GroupFieldSeparator, name, description, string.Join(MemberSeparator.ToString(), members));
                });
            File.WriteAllLines(Path.Combine(accountsFolder, InstallConstants.FeatureGroupFileName + "." + InstallConstants.FeatureGroupFileExtension), groups);

            BackupCertificates(controller, Directory.CreateDirectory(Path.Combine(folder, InstallConstants.CertificateBackupFolder)).FullName, trace);

            File.WriteAllText(Path.Combine(folder, InstallConstants.CompleteMarkerFileName), DateTime.UtcNow.ToString("o"));
            return Load(folder, version, trace);
        }

        /// <summary>
        /// Reads the snapshot kept in folder.
        /// </summary>
        public static VersionData Load(string folder, Version version, Action<string> trace)
        {
            var data = new VersionData(folder, version);
            var frameworkFolder = Path.Combine(folder, InstallConstants.FrameworkBackupFolder);
            var controller = new FrameworkVersionController(new Dictionary<string, object> { { InstallConstants.FrameworkRepositoryKey, frameworkFolder } });
            controller.Load();
            data.FrameworkController = controller;

            var featureStateFile = Path.Combine(folder, InstallConstants.FeatureStateFolder, InstallConstants.FeatureStateRepositoryName);
            if (File.Exists(featureStateFile))
            {
                var saved = FeatureDataController.GetController(new FeatureDataLocation(() => featureStateFile), false);
                var installed = FeatureDataController.GetController(new FeatureDataLocation(() =>
                    Path.Combine(RegistryUtils.GetFrameworkInstallLocation(), InstallConstants.FeatureStateRepositoryName)), false);
                installed.ResetFeatureState();
                installed.SetFeatureState(saved.FeatureStates);
                data.FeatureStateController = installed;
            }

            var registryFolder = Path.Combine(folder, InstallConstants.RegistryBackupFolder);
            if (Directory.Exists(registryFolder))
            {
                data.RegistryKeyBackups.AddRange(Directory.GetFiles(registryFolder, "*.reg"));
            }

            var instancesFolder = Path.Combine(folder, InstallConstants.InstanceBackupFolder);
            foreach (var instance in controller.FeatureInstances)
            {
                var instanceFolder = Path.Combine(instancesFolder, instance.Id.ToString());
                if (!Directory.Exists(instanceFolder))
                {
                    continue;
                }

                // The configuration document is read in plain text, then the file is encrypted again.
                var files = Directory.GetFiles(instanceFolder, "*", SearchOption.AllDirectories).ToList();
                var configFile = ServiceInstance.GetRootConfigFileName(files, instance);
                if (configFile != null)
                {
                    DPAPIUtils.DecryptFile(configFile);
                }

                try
                {
                    data.InstanceBackups.Add(instance.Id, new ServiceInstance(files, instancesFolder, instance));
                }
                finally
                {
                    if (configFile != null)
                    {
                        DPAPIUtils.EncryptFile(configFile);
                    }
                }
            }

            var accountsFolder = Path.Combine(folder, InstallConstants.AccountsBackupFolder);
            if (Directory.Exists(accountsFolder))
            {
                foreach (var poolFile in Directory.GetFiles(accountsFolder, "*." + InstallConstants.WebAppPoolFileExtension))
                {
                    var lines = File.ReadAllLines(poolFile);
                    data.ServiceAppPools[new Guid(Path.GetFileNameWithoutExtension(poolFile))] = new ServiceAppPool(lines[0], lines.Length > 1 ? lines[1] : null);
                }

                var groupFile = Path.Combine(accountsFolder, InstallConstants.FeatureGroupFileName + "." + InstallConstants.FeatureGroupFileExtension);
                if (File.Exists(groupFile))
                {
                    foreach (var fields in File.ReadAllLines(groupFile).Where(line => line.Length > 0).Select(line => line.Split(GroupFieldSeparator[0])))
                    {
                        var group = new ServiceGroup(fields[0], fields.Length > 1 ? fields[1] : string.Empty);
                        if (fields.Length > 2)
                        {
                            group.Members = fields[2].Split(new[] { MemberSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        }

                        data.ServiceGroups.Add(group);
                    }
                }
            }

            var certificateFolder = Path.Combine(folder, InstallConstants.CertificateBackupFolder);
            if (Directory.Exists(certificateFolder))
            {
                foreach (var pfxFile in Directory.GetFiles(certificateFolder, "*.pfx"))
                {
                    var certificate = new X509Certificate2(DPAPIUtils.DecryptData(File.ReadAllBytes(pfxFile)), (string)null,
                        X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
                    var permissionFile = Path.ChangeExtension(pfxFile, InstallConstants.PermissionFileExtension);
                    var permissions = File.Exists(permissionFile) ? File.ReadAllLines(permissionFile).Where(line => line.Length > 0).ToList() : new List<string>();
                    data.CertificateBackups.Add(new ServicesCertificate(permissions, certificate));
                }
            }

            trace(string.Format("[VersionData::Load] Loaded snapshot of version '{0}' ({1} instance backups).", version, data.InstanceBackups.Count));
            return data;
        }

        /// <summary>
        /// Limits a backup folder to the administrators and the system account, inherited by its content.
        /// </summary>
        public static void SetFolderPermissions(DirectoryInfo folder)
        {
            var security = new DirectorySecurity();
            security.SetAccessRuleProtection(true, false);
            const InheritanceFlags Inherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            foreach (var sid in new[] { WellKnownSidType.BuiltinAdministratorsSid, WellKnownSidType.LocalSystemSid })
            {
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid, null), FileSystemRights.FullControl, Inherit, PropagationFlags.None, AccessControlType.Allow));
            }

            folder.SetAccessControl(security);
        }

        /// <summary>
        /// Removes the snapshot folder.
        /// </summary>
        public void Delete()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }

        private static void ExportRegistryKey(string key, string file)
        {
            RegistryUtils.ExportKey(key, file);
            if (File.Exists(file))
            {
                DPAPIUtils.EncryptFile(file);
            }
        }

        /// <summary>
        /// Copies the instance's configuration files and the class's custom backup items into Instances\id, encrypted.
        /// </summary>
        private static void BackupInstance(IFeatureInstance instance, string instancesFolder, Action<string> trace)
        {
            string deployFolder;
            if (!instance.Data.TryGetValue(InstallConstants.DeployFolderKey, out deployFolder) || !Directory.Exists(deployFolder))
            {
                return;
            }

            var sources = Directory.GetFiles(deployFolder, "*.config", SearchOption.AllDirectories).ToList();
            var definition = InstanceBackupTasks.GetInstanceBackupTasks(instance.ClassType);
            if (definition != null)
            {
                foreach (var directory in definition.Directories.Select(dir => Path.Combine(deployFolder, dir)))
                {
                    if (Directory.Exists(directory))
                    {
                        sources.AddRange(Directory.GetFiles(directory, "*", SearchOption.AllDirectories));
                    }
                    else if (!definition.IgnoreMissingFiles)
                    {
                        throw new DirectoryNotFoundException(directory);
                    }
                }

                foreach (var file in definition.Files.Select(file => Path.Combine(deployFolder, file)))
                {
                    if (File.Exists(file))
                    {
                        sources.Add(file);
                    }
                    else if (!definition.IgnoreMissingFiles)
                    {
                        throw new FileNotFoundException(file);
                    }
                }
            }

            var instanceFolder = Path.Combine(instancesFolder, instance.Id.ToString());
            foreach (var source in sources.Where(file => file.StartsWith(deployFolder, StringComparison.OrdinalIgnoreCase)).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var target = Path.Combine(instanceFolder, source.Substring(deployFolder.Length).TrimStart('\\', '/'));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                DPAPIUtils.EncryptFile(source, target);
            }

            trace(string.Format("[VersionData::BackupInstance] Backed up instance '{0}' from '{1}'.", instance.Id, deployFolder));
        }

        private static void BackupAppPools(IFrameworkVersionController controller, string accountsFolder, Action<string> trace)
        {
            var webInstances = controller.FeatureInstances.Where(instance =>
                instance.Data.ContainsKey(InstallConstants.SiteIDDataKey) && instance.Data.ContainsKey(InstallConstants.VirtualPathDataKey)).ToList();
            if (webInstances.Count == 0)
            {
                return;
            }

            var manager = IisManagerFactory.Create();
            foreach (var instance in webInstances)
            {
                var application = manager.FindApplication(long.Parse(instance.Data[InstallConstants.SiteIDDataKey]), instance.Data[InstallConstants.VirtualPathDataKey]);
                var pool = application == null ? null : manager.ApplicationPools.FirstOrDefault(p => p.Name.Equals(application.AppPool));
                if (pool != null)
                {
                    trace(string.Format("[VersionData::BackupAppPools] App pool '{0}' of instance '{1}'.", pool.Name, instance.Id));
                    File.WriteAllLines(Path.Combine(accountsFolder, instance.Id + "." + InstallConstants.WebAppPoolFileExtension),
                        new[] { pool.Name, pool.Account == null ? string.Empty : pool.Account.Value });
                }
            }
        }

        /// <summary>
        /// Saves the tenants' certificates with their private keys (encrypted) and the accounts allowed to read the keys.
        /// </summary>
        private static void BackupCertificates(IFrameworkVersionController controller, string certificateFolder, Action<string> trace)
        {
            var store = new CertificateStoreBase();
            var thumbprints = controller.Tenants.SelectMany(tenant => tenant.Certificates).Select(cert => cert.Thumbprint).Distinct(StringComparer.OrdinalIgnoreCase);
            foreach (var certificate in thumbprints.SelectMany(store.GetCertificate))
            {
                trace(string.Format("[VersionData::BackupCertificates] Saving certificate '{0}'.", certificate.Thumbprint));
                var pfxFile = Path.Combine(certificateFolder, certificate.Thumbprint + ".pfx");
                File.WriteAllBytes(pfxFile, DPAPIUtils.EncryptData(certificate.Export(X509ContentType.Pfx)));

                var key = certificate.PrivateKey as System.Security.Cryptography.RSACryptoServiceProvider;
                var accounts = key == null ? new List<string>() : key.CspKeyContainerInfo.CryptoKeySecurity
                    .GetAccessRules(true, true, typeof(NTAccount)).Cast<AuthorizationRule>().Select(rule => rule.IdentityReference.Value).ToList();
                File.WriteAllLines(Path.ChangeExtension(pfxFile, InstallConstants.PermissionFileExtension), accounts);
            }
        }

        /// <summary>
        /// Points a feature data controller at a given file.
        /// </summary>
        private class FeatureDataLocation : IFeatureDataLocationProvider
        {
            private readonly Func<string> path;

            public FeatureDataLocation(Func<string> path)
            {
                this.path = path;
            }

            public string GetRepositoryPath()
            {
                return path();
            }
        }
    }
}
