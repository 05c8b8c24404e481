/*
 * Collects this server's configuration-replication state from the framework controller and the
 * local disk so that another server can compare it and copy what it needs. That state covers
 * tenants, installed feature classes with their group accounts, feature instances with config
 * hashes and file listings, framework properties with replicated folders, and store certificates
 * encrypted for a remote host. The listing methods return metadata only (names, sizes, last-write
 * times, hashes), while GetInstanceFile and GetReplicationFile return the bytes of a single file.
 * Instance file names travel in template form: RecurseInstanceForReplication maps the root
 * instance's deploy folder to the template root name, and GetInstanceFile reverses that mapping.
 * The only state held is the framework controller given to the constructor.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.BL
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;
    using Diagnostics;
    using Exceptions;
    using Framework.Deployment.Utilities;
    using Framework.Feature.Exceptions;
    using Framework.Feature.Interfaces;
    using Framework.Install.Metadata;
    using Framework.Interfaces;
    using Framework.Tenant;
    using Framework.Utilities;
    using Helpers;
    using Web.IISInterfaces;
    using PowerShell;
    using Properties;
    using Security.Certificates.Abstractions;
    using Security.Certificates.Interfaces;
    using Contract;

    /// <summary>
    /// Configuration Replication class
    /// </summary>
    public class ServerConfiguration : IServerConfiguration
    {
        /// <summary>
        /// Tracer object
        /// </summary>
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        /// <summary>
        /// Configuration Replication feature guid
        /// </summary>
        public const string ConfigurationReplicationFeatureId = "E6BB3590-D9BD-4e76-8D4D-A340A8635413";

        /// <summary>
        /// The frameworkController
        /// </summary>
        private readonly IFrameworkController frameworkController;

        /// <summary>
        /// Site ID key
        /// </summary>
        private const string SiteIdKey = "SiteID";

        /// <summary>
        /// Virtual path key
        /// </summary>
        private const string VirtualPathKey = "VirtualPath";

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConfiguration"/> class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        public ServerConfiguration(IFrameworkController controller)
        {
            // A null controller fails here rather than later, since every other member reaches the
            // framework through this field; the error is traced before it is thrown.
            if (controller == null)
            {
                var exception = new ArgumentNullException("controller", Resources.ServerConfiguration_ArgumentNullMessage);
                Tracer.WriteError("ServerConfiguration: Exception initialising new ServerConfiguaration {0}", exception);
                throw exception;
            }

            Tracer.WriteVerbose("ServerConfiguration: Initialising Server Configuration Framework Controller");
            // Assigned once and never changed; all lookups of tenants, classes, instances,
            // properties and sites go through it.
            this.frameworkController = controller;
        }

        /// <summary>
        /// Gets the framework controller.
        /// </summary>
        protected IFrameworkController FrameworkController
        {
            // Lets derived classes use the same controller that was passed to the constructor.
            get { return this.frameworkController; }
        }

        /// <summary>
        /// Gets the Feature configuration file.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <returns>The configuration file</returns>
        public string FeatureConfigurationFile(Guid instanceId)
        {
            string result;

            // An unknown id throws FeatureClassNotFoundException here, before the try block, so
            // that case is not wrapped in ClassConfigurationUnavailable.
            var instance = this.GetFeatureInstance(instanceId);
            // An instance with no ConfigLocation entry is an error (FeatureConfigurationNotExist
            // in the else branch), but a recorded path that points at no file is not.
            if (instance.Data.ContainsKey("ConfigLocation"))
            {
                string configurationFile = instance.Data["ConfigLocation"];

                try
                {
                    if (Tracer.TraceVerbose)
                    {
                        Tracer.WriteVerbose("ServerConfiguration::FeatureConfigurationFile: Reading stream for Feature instance config file. Id = {0}, Path = {1}", instanceId.ToString(), configurationFile);
                    }

                    // A missing file returns an empty string with only a warning, so
                    // InstantiatedFeatureClasses hashes the empty text instead of failing the
                    // whole listing.
                    if (File.Exists(configurationFile))
                    {
                        using (var readStream = new StreamReader(configurationFile))
                        {
                            result = readStream.ReadToEnd();
                        }
                    }
                    else
                    {
                        Tracer.WriteWarning("ServerConfiguration::FeatureConfigurationFile: The config file requested does not exist '{0}'", configurationFile);
                        return string.Empty;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while reading, such as denied access or an IO error, is rethrown
                    // as one exception type that carries the instance id and the original
                    // exception.
                    var cc = new ClassConfigurationUnavailable(instanceId, Resources.ServerConfiguration_FeatureConfigurationFile_UnableToRead, e);
                    Tracer.WriteError("ServerConfiguration::FeatureConfigurationFile: Exception reading feature configuration {0}", cc);
                    throw cc;
                }
            }
            else
            {
                var notExistException = new FeatureConfigurationNotExist(instanceId, Resources.ServerConfiguration_FeatureConfigurationFile_DoesNotHaveConfiguration, null);
                Tracer.WriteError("ServerConfiguration::FeatureConfigurationFile: Exception reading feature configuration {0}", notExistException);
                throw notExistException;
            }

            return result;
        }

        /// <summary>
        /// Get Framework Tenants.
        /// </summary>
        /// <returns>Current server tenants</returns>
        public FrameworkTenantsInfo GetFrameworkTenants()
        {
            var tenants = new FrameworkTenantsInfo();
            Tracer.WriteVerbose("ServerConfiguration::GetFrameworkTenants: Retrieving installed tenants");

            // Each tenant from the controller is wrapped one to one with no filtering, so the
            // result is empty when there are no tenants.
            tenants.AddRange(this.FrameworkController.Tenants.Select(tenant => new FrameworkTenantInfo(tenant)));

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetFrameworkTenants: Retreived installed tenants. Count = {0}", tenants.Count);
            }

            return tenants;
        }

        /// <summary>
        /// Get the installed feature classes metadata.
        /// </summary>
        /// <param name="directoryQuery">The directory Query Obj.</param>
        /// <returns>The feature classes.</returns>
        public FeatureClassesInfo InstalledFeatureClasses(IAccountManager directoryQuery)
        {
            if (directoryQuery == null)
            {
                var exception = new ArgumentNullException("directoryQuery", Resources.ServerConfiguration_InstalledFeatureClassesArgumentNullMessage);
                Tracer.WriteError("ServerConfiguration::InstalledFeatureClasses: Exception querying features {0}", exception);
                throw exception;
            }

            var featurescols = new FeatureClassesInfo();

            Tracer.WriteVerbose("ServerConfiguration::InstalledFeatureClasses: Retrieving installed Feature classes");

            // The replication feature's own class is dropped by comparing each class type with
            // ConfigurationReplicationFeatureId, so it is never offered to another server; the
            // Guid is parsed again for each element.
            featurescols.AddRange(this.FrameworkController.FeatureClasses
                                                              .Select(featureClass => new FeatureClassInfo(featureClass))
                                                              .Where(fCls => fCls.Type != new Guid(ConfigurationReplicationFeatureId)));

            // We now need to run through each group we note and extract users to replicate thru.
            foreach (var fClass in featurescols)
            {
                // For every directory group of every kept class, one account-manager query per
                // group fills in the group's application pools and user accounts on the returned
                // objects.
                foreach (var directoryGroup in fClass.DirectoryGroups)
                {
                    if (Tracer.TraceVerbose)
                    {
                        Tracer.WriteVerbose("ServerConfiguration::InstalledFeatureClasses: Retrieving users for group. Name = {0}", directoryGroup.Name);
                    }

                    var accountsResult = directoryQuery.GetAccountsForGroup(directoryGroup.Name);
                    directoryGroup.AppPools = accountsResult.ApplicationPools;
                    directoryGroup.UserAccounts = accountsResult.UserAccounts;
                }
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::InstalledFeatureClasses: Retreived installed Feature classes. Count = {0}", featurescols.Count);
            }

            return featurescols;
        }

        /// <summary>
        /// Gets the instantiated feature classes along with configuration files.
        /// </summary>
        /// <param name="iisManager">The IIS manager.</param>
        /// <returns>The instantiated feature classes.</returns>
        public FeatureInstancesInfo InstantiatedFeatureClasses(IIISManager iisManager)
        {
            var instances = new FeatureInstancesInfo();
            Tracer.WriteVerbose("ServerConfiguration::InstantiatedFeatureClasses: Retrieving Feature class instances");

            // The replication feature is excluded here too, this time through each instance's
            // class type.
            instances.AddRange(this.FrameworkController.FeatureInstances
                                                           .Select(featureInstance => new FeatureInstanceInfo(featureInstance))
                                                           .Where(fInst => fInst.ClassType != new Guid(ConfigurationReplicationFeatureId)));

            // Sets IsDefaultIisSite on the same instance objects that are returned, before hashes
            // and file listings are added to them.
            this.SetForReplicatingIisRedirect(instances, iisManager);

            // Calculate the appropriate hash code for each configuration file.
            foreach (var instance in instances.Where(inst => inst.ParentInstance == Guid.Empty && inst.Data != null && inst.Data.ContainsKey("ConfigLocation")))
            {
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("ServerConfiguration::InstantiatedFeatureClasses: Generating configuration HashCode for instance {0}", instance.Id.ToString());
                }

                // Only root instances (empty ParentInstance) that record a ConfigLocation get a
                // hash; child instances keep the default. The hash covers the text returned by
                // FeatureConfigurationFile, so two servers can compare configs without sending the
                // file.
                string configFile = this.FeatureConfigurationFile(instance.Id);
                instance.ConfigurationFileHashCode = GenerateHashCode(configFile);
            }

            instances.ForEach(
                inst =>
                    {
                        // Every instance, child instances included, gets a template file listing;
                        // because files are resolved against the root instance's deploy folder,
                        // children of one root list the same physical files.
                        inst.ReplicatedFileData = this.GetFeatureInstanceFileData(inst.Id);
                    });

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::InstantiatedFeatureClasses: Retreived instantiated Feature classes. Count = {0}", instances.Count);
            }

            return instances;
        }

        /// <summary>
        /// Sets for replicating IIS redirect.
        /// </summary>
        /// <param name="instances">The instances.</param>
        /// <param name="iisManager">The IIS manager.</param>
        private void SetForReplicatingIisRedirect(IEnumerable<FeatureInstanceInfo> instances, IIISManager iisManager)
        {
            var filteredInstances = instances.Where(inst => inst.Data.ContainsKey(ServerConfiguration.SiteIdKey) && inst.Data.ContainsKey(ServerConfiguration.VirtualPathKey) && iisManager.GetSiteRedirect(long.Parse(inst.Data[ServerConfiguration.SiteIdKey])).EndsWith(inst.Data[ServerConfiguration.VirtualPathKey]))
                .ToList();

            // The filter is materialised into a list so that each IIS lookup runs once; unmatched
            // instances keep their current IsDefaultIisSite value instead of being set to false.
            filteredInstances.ForEach(inst => inst.IsDefaultIisSite = true);

            if (Tracer.TraceVerbose && filteredInstances.Any())
            {
                filteredInstances.ForEach(inst => Tracer.WriteVerbose("[ServerConfiguration::SetForReplicatingIisRedirect] Set IIS Site {0} redirect to {1}", inst.Data[ServerConfiguration.SiteIdKey], inst.Data[ServerConfiguration.VirtualPathKey]));
            }
        }

        /// <summary>
        /// Gets the missing certificates.
        /// </summary>
        /// <param name="excludeCertThumbprints">The exclude certificate thumbprints.</param>
        /// <param name="remoteHost">The remote host.</param>
        /// <returns>The store certificates.</returns>
        public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints, string remoteHost)
        {
            // A host name is required because each exported certificate is encrypted and signed
            // for that host.
            if (string.IsNullOrEmpty(remoteHost))
            {
                var exception = new ArgumentNullException("remoteHost", Resources.ConfigurationSync_GetMissingStoreCertificatesHostnameNullMessage);
                Tracer.WriteError("ServerConfiguration::GetMissingStoreCertificates: Exception querying certificates {0}", exception);
                throw exception;
            }

            Tracer.WriteVerbose("ServerConfiguration::GetMissingStoreCertificates: initiated");

            // The result is labelled with this server's own host name.
            var configurationInfo = new CertificatesInfo(ServerInfo.LocalServer.Hostname);
            ICertificateStore certificateStore = new CertificateStoreBase();
            // certs is a lazy query, so the store is enumerated again when the loop runs.
            // Thumbprints listed in excludeCertThumbprints are skipped, using List.Contains, which
            // is an exact, case-sensitive string match.
            var certs = certificateStore.Certificates.Where(cer => !excludeCertThumbprints.Contains(cer.Thumbprint));
            // AllStoreThumbprints lists every certificate in the store, excluded ones included, so
            // the receiver sees the full store even when nothing is exported.
            configurationInfo.AllStoreThumbprints.AddRange(certificateStore.Certificates.Select(ce => ce.Thumbprint));

            foreach (var cert in certs)
            {
                // Exported as PFX so that the private key can travel with the certificate; only
                // the encrypted and signed form for remoteHost is put into the result.
                var certBytes = cert.Export(X509ContentType.Pfx);
                // A new ClusterCrypto is built for each certificate, and each one shares the same
                // store object.
                var cc = new ClusterCrypto(new ConfigurationReaderBL(), certificateStore);
                var encrypted = cc.EncryptAndSign(remoteHost, certBytes);

                // certificate
                var certInfo = new CertificateInfo { Certificate = encrypted };
                configurationInfo.Certificates.Add(certInfo);

                // retrieve the certificate identity
                var privateKey = cert.PrivateKey as RSACryptoServiceProvider;
                // Account permissions are gathered only for keys held by an RSA CryptoAPI
                // provider; any other certificate is sent with an empty permission list.
                if (privateKey != null)
                {
                    // The key's access rules, explicit and inherited, are read twice: once with
                    // identities as SIDs and once as NT account names. The loop pairs the two
                    // lists by index.
                    var privateSecurity = privateKey.CspKeyContainerInfo.CryptoKeySecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));
                    var privateNtAccount = privateKey.CspKeyContainerInfo.CryptoKeySecurity.GetAccessRules(true, true, typeof(NTAccount));

                    for (var i = 0; i < privateSecurity.Count; i++)
                    {
                        var rSecurity = privateSecurity[i];
                        var securityAccount = privateNtAccount[i];

                        if (rSecurity != null && securityAccount != null && securityAccount.IdentityReference.Value.IndexOf("\\", StringComparison.Ordinal) != -1)
                        {
                            Tracer.WriteVerbose("[ServerConfiguration::GetMissingStoreCertificates] Certificate sid {0} = {1}", rSecurity.IdentityReference.Value, securityAccount.IdentityReference.Value);
                            var configName = (NTAccount)rSecurity.IdentityReference.Translate(typeof(NTAccount));

                            // The LocalSystem SID is recorded as the fixed name NT
                            // AUTHORITY\SYSTEM; any other SID is recorded as the account name
                            // translated from it.
                            if (((SecurityIdentifier)rSecurity.IdentityReference).IsWellKnown(WellKnownSidType.LocalSystemSid))
                            {
                                Tracer.WriteVerbose("[ServerConfiguration::GetMissingStoreCertificates] Certificate account NT AUTHORITY\\SYSTEM");
                                certInfo.AccountPermissions.Add(@"NT AUTHORITY\SYSTEM");
                            }
                            else
                            {
                                Tracer.WriteVerbose(@"[ServerConfiguration::GetMissingStoreCertificates] Certificate account {0}", configName.Value);
                                certInfo.AccountPermissions.Add(configName.Value);
                            }
                        }
                    }
                }
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetMissingStoreCertificates: exported {0} certificates", configurationInfo.Certificates.Count);
            }

            return configurationInfo;
        }

        /// <summary>
        /// Gets the framework properties.
        /// </summary>
        /// <returns>The framework properties.</returns>
        public FrameworkLevelProperties GetFrameworkProperties()
        {
            var myReturn = new FrameworkLevelProperties();
            Tracer.WriteVerbose("ServerConfiguration::GetFrameworkProperties: Retrieving Framework properties");

            // first, their general properties
            var globalProperties = this.FrameworkController.FrameworkPropertyNames;
            // Builds one entry per property name, with the value fetched from the controller;
            // ToDictionary throws ArgumentException if a name appears twice.
            myReturn.Properties = globalProperties.ToDictionary(prop => prop, prop => this.FrameworkController.GetFrameworkProperty(prop));

            // another important factor is to get the associated files.
            foreach (var folderName in this.FrameworkController.ReplicatedFolderNames)
            {
                var fileNames = new List<string>();
                // Collects every file path beneath the folder at any depth; a folder that does not
                // exist gives an empty list but still appears in the result.
                GetDirectoryContents(new DirectoryInfo(folderName), fileNames);
                var folder = new ReplicatedFolder { Name = folderName };

                foreach (var fileName in fileNames)
                {
                    Tracer.WriteInformation("ServerConfiguration::GetFrameworkProperties: Getting '{0}' file information.", fileName);

                    var fInfo = new FileInfo(fileName);

                    // Only the name, size and last-write time are recorded. The contents are not
                    // included; GetReplicationFile returns one file's bytes and accepts only paths
                    // under these same folders.
                    if (fInfo.Exists)
                    {
                        // now create the etag part
                        var replicant = new ReplicationFileInfo { Filename = fileName, FileSize = fInfo.Length, LastModified = fInfo.LastWriteTime };
                        folder.ReplicationFiles.Add(replicant);
                    }
                    else
                    {
                        Tracer.WriteVerbose("ServerConfiguration::GetFrameworkProperties: Unable to retrieve file '{0}' from the replicating folder as it does not exist.", fileName);
                    }
                }

                // The folder is added even when it yielded no files.
                myReturn.ReplicationFolders.Add(folder);
            }

            Tracer.WriteInformation("ServerConfiguration::GetFrameworkProperties: Found {0} properties and {1} folders.", myReturn.Properties.Count, myReturn.ReplicationFolders.Count);

            Tracer.WriteVerbose("ServerConfiguration::GetFrameworkProperties: Populating deployment properties.");

            // add information about the sites now
            foreach (var site in this.FrameworkController.GetSites())
            {
                // Each site is reduced to its id, its absolute host URL and its reference.
                myReturn.FrameworkSites.Add(new FrameworkSite { SiteId = site.SiteId, HostbaseUrl = site.HostbaseUrl.AbsoluteUri, Reference = site.Reference });
            }

            return myReturn;
        }

        /// <summary>
        /// Get replication info for a feature instance directory.
        /// </summary>
        /// <param name="instanceId">The feature instance id.</param>
        /// <returns>Info on required replication.</returns>
        public ReplicationFileInfos GetFeatureInstanceFileData(Guid instanceId)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetFeatureInstanceFileData: Getting feature instance file data for instance {0}", instanceId);
            }

            // The template tree comes from the instance's own class, but the deploy folder comes
            // from its root instance.
            var instance = this.GetFeatureInstance(instanceId);
            var featureClass = this.FrameworkController.GetClass(instance.ClassType);
            var infos = new ReplicationFileInfos();

            var rootInstance = this.GetRootInstance(instance);
            // With no template tree, or no DeployFolder on the root, an empty ReplicationFileInfos
            // with no DeployDirectory is returned.
            if (featureClass.TemplateFiles != null && rootInstance.Data.ContainsKey("DeployFolder"))
            {
                var deployRootFoder = rootInstance.Data["DeployFolder"];
                infos.DeployDirectory = deployRootFoder;
                // Starts with an empty relative path, so listed names begin with the template root
                // name, as in "Tpl\web.config".
                RecurseInstanceForReplication(featureClass.TemplateFiles, infos, string.Empty, deployRootFoder);
            }

            return infos;
        }

        /// <summary>
        /// Gets the instance file for replication.
        /// </summary>
        /// <param name="instanceId">The instance.</param>
        /// <param name="templatePath">The template path.</param>
        /// <returns>The file.</returns>
        public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetInstanceFile: Getting feature instance file {0} for instance {0}", templatePath, instanceId);
            }

            // An empty path, or any path containing "..", is rejected before any instance is
            // looked up.
            if (string.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }

            if (templatePath.Contains(".."))
            {
                throw new ArgumentException("templatePath");
            }

            var infos = new ReplicationFileInfo();

            var instance = this.GetFeatureInstance(instanceId);
            var featureClass = this.FrameworkController.GetClass(instance.ClassType);
            var rootInstance = this.GetRootInstance(instance);
            // When the class has no template tree, the returned info is left empty.
            if (featureClass.TemplateFiles != null)
            {
                var deployRootFoder = rootInstance.Data["DeployFolder"];
                var templateName = featureClass.TemplateFiles.Name;
                // The template root name is used as a regular expression, and only its first match
                // is replaced with the root's deploy folder, reversing
                // RecurseInstanceForReplication. Example: name "Tpl", templatePath "Tpl\bin\a.dll"
                // and DeployFolder "D:\Deploy" give "D:\Deploy\bin\a.dll".
                var replace = new Regex(templateName);
                var path = replace.Replace(templatePath, deployRootFoder, 1);
                var file = new FileInfo(path);
                if (file.Exists)
                {
                    // Filename stays in template form, so the caller gets back the name it asked
                    // for; a missing file leaves every field at its default.
                    infos.Filename = templatePath;
                    infos.LastModified = file.LastWriteTime;
                    infos.FileData = FileToByteArray(file.FullName);
                    infos.FileSize = file.Length;
                }
                else
                {
                    Tracer.WriteVerbose("ServerConfiguration::GetInstanceFile: Unable to find file {0} for instance '{0}'", path);
                }
            }

            return infos;
        }

        /// <summary>
        /// Gets the instance file for replication.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>The file.</returns>
        public ReplicationFileInfo GetReplicationFile(string file)
        {
            // The path must pass IsFullLocalPath before anything else is checked; otherwise
            // ArgumentOutOfRangeException is thrown.
            if (!file.IsFullLocalPath())
            {
                throw new ArgumentOutOfRangeException("file");
            }

            Tracer.WriteVerbose("ServerConfiguration::GetReplicationFile: Reading file '{0}' for replication.", file);

            var infos = new ReplicationFileInfo();
            var folders = this.FrameworkController.ReplicatedFolderNames;
            // The path must start with one of the replicated folder names, compared
            // case-insensitively, and must not contain "..". This keeps reads inside the folders
            // listed by GetFrameworkProperties.
            var folderMatches = folders.Any(folder => file.StartsWith(folder, StringComparison.OrdinalIgnoreCase) && !file.Contains(".."));

            if (!folderMatches)
            {
                var exception = new ReplicationFileInvalidLocation(Resources.ReplicationFileInvalidLocationError);
                Tracer.WriteError("ServerConfiguration::GetReplicationFile: Exception reading replication file {0}", exception);
                throw exception;
            }

            var fileInfo = new FileInfo(file);
            // A missing file returns an empty info object rather than throwing; an existing file
            // returns its full path, bytes, size and last-write time.
            if (fileInfo.Exists)
            {
                infos.Filename = fileInfo.FullName;
                infos.FileData = FileToByteArray(fileInfo.FullName);
                infos.LastModified = fileInfo.LastWriteTime;
                infos.FileData = FileToByteArray(fileInfo.FullName);
                infos.FileSize = fileInfo.Length;
            }
            else
            {
                Tracer.WriteVerbose("ServerConfiguration::GetReplicationFile: Unable to find file rqeuested: '{0}'.", file);
            }

            return infos;
        }

        /// <summary>
        /// Recurses the folders and gets all the content associated.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="fileListing">The file Listing.</param>
        private static void GetDirectoryContents(DirectoryInfo source, List<string> fileListing)
        {
            // A missing directory adds nothing, so callers need not check whether it exists first.
            if (!source.Exists)
            {
                return;
            }

            // recurse
            foreach (var sub in source.GetDirectories())
            {
                // Subdirectories are walked depth-first before this folder's own files are added,
                // so files in deeper folders come earlier in the list.
                GetDirectoryContents(sub, fileListing);
            }

            fileListing.AddRange(source.GetFiles().Select(file => file.FullName));
        }

        /// <summary>
        /// Generates the hash code.
        /// </summary>
        /// <param name="hashString">The hash string.</param>
        /// <returns>Hash code for string</returns>
        private static string GenerateHashCode(string hashString)
        {
            // converting the string to hash
            var encoding = new UTF8Encoding();
            // The text is encoded as UTF-8 before hashing, so identical text gives identical bytes
            // on every server.
            var hashBytes = encoding.GetBytes(hashString);

            // The algorithm is whatever the service locator has registered for HashAlgorithm.
            HashAlgorithm md5 = ServiceLocator.ServiceLocation.GetInstance<HashAlgorithm>();

            // calculating the hash key
            string hashCode = BitConverter.ToString(md5.ComputeHash(hashBytes));
            // BitConverter.ToString writes the digest as uppercase hex pairs joined by hyphens,
            // for example "0A-1B-2C-...", and peers compare it as a plain string.
            return hashCode;
        }

        /// <summary>
        /// Recursively recurse through the replicated instance as per the folder definition and gather the file definitions.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="files">The files.</param>
        /// <param name="path">The path.</param>
        /// <param name="physicalPath">The physical base path.</param>
        private static void RecurseInstanceForReplication(FolderDTO folder, ReplicationFileInfos files, string path, string physicalPath)
        {
            // The trailing backslash makes the string swaps between template and physical paths
            // line up on a directory boundary.
            if (!physicalPath.EndsWith("\\"))
            {
                physicalPath += "\\";
            }

            // cumulativePath is this folder's directory in template form: "" with "Tpl" gives
            // "Tpl\", and a recursion into "bin" gives "Tpl\bin\".
            string cumulativePath = Path.Combine(path, folder.Name) + "\\";

            if (folder.Files != null)
            {
                foreach (var item in folder.Files.Where(fi => fi.Replicate))
                {
                    // Only files flagged Replicate are listed. Each is mapped to disk by swapping
                    // cumulativePath for physicalPath, so "Tpl\web.config" with "D:\Deploy\"
                    // becomes "D:\Deploy\web.config"; Replace swaps every occurrence, not only the
                    // prefix.
                    string templatePath = Path.Combine(cumulativePath, item.Name);
                    string localPath = templatePath.Replace(cumulativePath, physicalPath);
                    FileInfo fi = new FileInfo(localPath);
                    Tracer.WriteVerbose("ServerConfiguration::RecurseInstanceForReplication: Reading file '{0}'", fi.FullName);

                    if (fi.Exists)
                    {
                        // Entries carry the template path, size and last-write time; files absent
                        // on disk are only traced.
                        files.Add(new ReplicationFileInfo() { Filename = templatePath, LastModified = fi.LastWriteTime, FileSize = fi.Length });
                    }
                    else
                    {
                        Tracer.WriteVerbose("ServerConfiguration::RecurseInstanceForReplication: Cannot find file '{0}'", fi.FullName);
                    }
                }
            }

            if (folder.Folders != null)
            {
                foreach (var item in folder.Folders)
                {
                    // A subfolder flagged Replicate is taken whole, with every file at any depth
                    // and without reading its child definitions. Any other subfolder is recursed
                    // into, with cumulativePath as the new template path and the subfolder as the
                    // new physical base.
                    if (item.Replicate)
                    {
                        // include all the files
                        string directoryName = Path.Combine(physicalPath, item.Name);
                        // Directory.GetFiles throws DirectoryNotFoundException when the folder is
                        // absent on disk, unlike the per-file existence checks above.
                        string[] replicateFiles = Directory.GetFiles(directoryName, "*.*", SearchOption.AllDirectories);

                        // Copied into a local so that the lambdas below capture this value.
                        var cumulativePath1 = cumulativePath;
                        // Each physical path is turned back into template form by replacing
                        // physicalPath with cumulativePath: "D:\Deploy\bin\a.dll" becomes
                        // "Tpl\bin\a.dll". Files that have disappeared, or that carry the Hidden
                        // attribute, are dropped.
                        files.AddRange(replicateFiles.Select(file => new { file, templatePath = file.Replace(physicalPath, cumulativePath1) })
                                                                .Select(minh => new { minh, fi = new FileInfo(minh.file) })
                                                                .Where(c => c.fi.Exists && ((File.GetAttributes(c.minh.file) & FileAttributes.Hidden) != FileAttributes.Hidden))
                                                                .Select(c => new ReplicationFileInfo() { Filename = c.minh.templatePath, LastModified = c.fi.LastWriteTime, FileSize = c.fi.Length }));
                    }
                    else
                    {
                        // need to go deeper
                        RecurseInstanceForReplication(item, files, cumulativePath, Path.Combine(physicalPath, item.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Files to byte array.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Byte array of the file contents</returns>
        private static byte[] FileToByteArray(string fileName)
        {
            Tracer.WriteVerbose("ServerConfiguration::FileToByteArray: Converting FileToByteArray for file '{0}'", fileName);

            byte[] buff;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // The length comes from a separate FileInfo and is cast to int, and that many
                    // bytes are read from the open stream.
                    long numBytes = new FileInfo(fileName).Length;
                    buff = br.ReadBytes((int)numBytes);
                }
            }

            return buff;
        }

        /// <summary>
        /// Get a feature instance.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <returns>The instance.</returns>
        /// <exception cref="Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException">If not found.</exception>
        private IFeatureInstance GetFeatureInstance(Guid instanceId)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetFeatureInstance: Retrieving Feature instance {0}", instanceId.ToString());
            }

            // The controller returns null for an unknown id, and that is turned into
            // FeatureClassNotFoundException with FeatureId set to the instance id.
            IFeatureInstance instance = this.FrameworkController.GetInstance(instanceId);

            if (instance == null)
            {
                throw new FeatureClassNotFoundException { FeatureId = instanceId };
            }

            return instance;
        }

        /// <summary>
        /// Gets the root instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>The root instance.</returns>
        private IFeatureInstance GetRootInstance(IFeatureInstance instance)
        {
            // Follows ParentInstance links until it reaches an instance whose parent is empty. For
            // example, C with parent B and B with parent A returns A, and a root instance returns
            // itself.
            return instance.ParentInstance != Guid.Empty ? this.GetRootInstance(this.FrameworkController.GetInstance(instance.ParentInstance)) : instance;
        }
    }
}
