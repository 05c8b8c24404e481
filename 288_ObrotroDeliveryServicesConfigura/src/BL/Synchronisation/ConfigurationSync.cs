/*
 * Applies a primary server's replicated configuration to this server: tenants, feature classes,
 * feature instances, certificates, framework properties and files. Most Synchronise methods read
 * the local state, compare it with the primary's by Id, Type, thumbprint, key or filename, remove
 * local extras, then add what is missing; features and instances are put into dependency order
 * first. Changes go through the injected configuration writer or straight to the framework
 * controller, the IIS account manager, the certificate store and the file system. Local classes
 * and instances are re-read on each feature, instance and configuration-file call, while the app
 * pool groups and the stopped pool names build up across calls, so StartApplicationPools only
 * restarts pools recorded by earlier SynchroniseFeatures calls. File replication has two steps:
 * the Determine methods fill new and deleted lists, and the Synchronise file methods then apply
 * those lists to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.ConfigurationReplication.Properties;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.Exceptions;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation
{
    /// <summary>
    /// Class that performs the synchronisation of a configuration.
    /// </summary>
    public class ConfigurationSync : IConfigurationSync
    {
        #region private members

        /// <summary>
        /// Diagnostic tracer
        /// </summary>
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        /// <summary>
        /// Performs the feature class and instance installs, removals and data updates, and removes
        /// servers from the cluster; the other changes in this class are made directly, without it.
        /// </summary>
        private readonly IConfigurationWriterBL configurationWriter;
        /// <summary>
        /// Only used when building the ClusterCrypto that decrypts replicated certificates.
        /// </summary>
        private readonly IConfigurationReaderBL configurationReader;

        // current configuration state. These will be populated on the first method call
        // to this class - expectation is that the calling framework will invoke a
        // function to synchronise tenants first.
        private FrameworkTenantsInfo primaryTenantsInfo;
        private FeatureClassesInfo primaryClassesInfo;
        private FeatureInstancesInfo primaryInstancesInfo;
        private FrameworkTenantsInfo localTenantsInfo;
        /// <summary>
        /// Re-read by GetFeatureInstallData at the start of each feature, instance and
        /// configuration-file call, so it shows the server as it was at that moment, not after the
        /// writer's changes in the same call.
        /// </summary>
        private FeatureClassesInfo localClassesInfo;
        private FeatureInstancesInfo localInstancesInfo;

        /// <summary>
        /// Keyed by directory group name and kept for the object's lifetime, so a second
        /// SynchroniseFeatures call merges into the groups built by the first.
        /// </summary>
        private readonly Dictionary<string, List<AppPoolInfo>> featureApplicationPoolGroups = new Dictionary<string, List<AppPoolInfo>>();

        /// <summary>
        /// List of the stopped application pools
        /// </summary>
        private List<string> stoppedApplicationPools = new List<string>();

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationSync"/> class.
        /// </summary>
        public ConfigurationSync()
        {
            // Builds the concrete writer and reader itself; the other constructors let a caller
            // supply either one instead.
            this.configurationWriter = new ConfigurationWriterBL();
            this.configurationReader = new ConfigurationReaderBL();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationSync"/> class.
        /// </summary>
        /// <param name="configWriter">The configuration writer.</param>
        public ConfigurationSync(IConfigurationWriterBL configWriter)
        {
            // A null writer is traced before it is thrown, so the failure also shows up in the
            // diagnostic log.
            if (configWriter == null)
            {
                ArgumentNullException argNullEx = new ArgumentNullException(nameof(configWriter), Resources.ConfigurationSync_ArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync: An exception occurred synchronising configuration {0}", argNullEx);
                throw argNullEx;
            }
            this.configurationWriter = configWriter;
            // Only the writer can be supplied here; the reader still gets the default
            // implementation.
            this.configurationReader = new ConfigurationReaderBL();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationSync"/> class.
        /// </summary>
        /// <param name="configWriter">The configuration writer.</param>
        /// <param name="configReader">The configuration reader.</param>
        public ConfigurationSync(IConfigurationWriterBL configWriter, IConfigurationReaderBL configReader)
        {
            if (configWriter == null)
            {
                ArgumentNullException argNullEx = new ArgumentNullException(nameof(configWriter), Resources.ConfigurationSync_ArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync: An exception occurred synchronising configuration {0}", argNullEx);
                throw argNullEx;
            }

            // The reader is checked separately and uses its own message resource, so the exception
            // names whichever argument was null.
            if (configReader == null)
            {
                ArgumentNullException argNullEx = new ArgumentNullException(nameof(configReader), Resources.ConfigurationSync_ReaderArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync: An exception occurred synchronising configuration {0}", argNullEx);
                throw argNullEx;
            }

            this.configurationWriter = configWriter;
            this.configurationReader = configReader;
        }

        /// <summary>Synchronise the primary server tenants on this server.</summary>
        /// <param name="tenants">The tenants to synchronise.</param>
        public void SynchroniseTenants(FrameworkTenantsInfo tenants)
        {
            // A null tenant list is rejected before any local state is read or changed.
            if (tenants == null)
            {
                var exception = new ArgumentNullException(nameof(tenants), Resources.ConfigurationSync_SynchroniseTenantsArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync::SynchroniseTenants: An exception occurred executing SynchroniseTenants. {0}", exception);
                throw exception;
            }

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseTenants: Started ConfigurationSync SynchroniseTenants");
            // Kept in the primaryTenantsInfo field; this method is the only place in this class
            // that sets it or localTenantsInfo.
            this.primaryTenantsInfo = tenants;

            IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
            var serverConfiguration = new ServerConfiguration(fwController);
            // Reads the tenants currently registered on this server, which are then compared with
            // the primary list.
            this.localTenantsInfo = serverConfiguration.GetFrameworkTenants();

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseTenants: Comparing local and primary server tenants");

            // Tenants are matched only by Id. For example, primary {1, 2} and local {2, 3} give
            // adds {1} and removes {3}; tenant 2 is left untouched even if its name or
            // certificates differ.
            var adds = this.primaryTenantsInfo.FindAll(p => this.localTenantsInfo.Find(l => p.Id == l.Id) == null);
            var removes = this.localTenantsInfo.FindAll(l => this.primaryTenantsInfo.Find(p => l.Id == p.Id) == null);

            if (removes.Count > 0)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseTenants: Removing framework tenants");
                foreach (FrameworkTenantInfo remove in removes)
                {
                    // Removals run before additions, so a tenant is deleted before any new tenants
                    // are created.
                    fwController.RemoveTenant(remove.Id);
                }
            }

            if (adds.Count > 0)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseTenants: Adding framework tenants");
                foreach (FrameworkTenantInfo add in adds)
                {
                    // A new tenant gets only the primary's Id and Name; its certificates are
                    // handled below.
                    FrameworkTenant newTenant = fwController.AddTenant(add.Id, add.Name);
                    // Only thumbprints are copied into the new tenant's certificate list. When the
                    // primary sends no certificate list, the tenant keeps whatever AddTenant gave
                    // it.
                    if (add.Certificates != null)
                    {
                        newTenant.Certificates = new List<FrameworkTenantCertificate>();
                        newTenant.Certificates.AddRange(
                            add.Certificates.Select(
                                c => new FrameworkTenantCertificate
                                {
                                    Thumbprint = c.Thumbprint
                                }));
                    }
                }
            }
            // Called once, after all removes and adds, and also when nothing changed.
            fwController.Save();
        }

        /// <summary>Synchronise the primary server features on this server.</summary>
        /// <param name="classes">Information about available classes from the primary server</param>
        /// <returns>The number of classes installed or un-installed.</returns>
        public int SynchroniseFeatures(FeatureClassesInfo classes)
        {
            // A null class list is rejected before any local state is read.
            if (classes == null)
            {
                var exception = new ArgumentNullException(nameof(classes), Resources.ConfigurationSync_SynchroniseFeaturesArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync::SynchroniseFeatures: An exception occurred executing SynchroniseFeatures. {0}", exception);
                throw exception;
            }

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseFeatures: Started SynchroniseFeatures");
            this.primaryClassesInfo = classes;

            // Refreshes localClassesInfo and localInstancesInfo from this server before the
            // comparison.
            this.GetFeatureInstallData();

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseFeatures: Comparing local and primary server features");

            // Classes are matched by Type. Example: primary {A, B, C} and local {B, D} give
            // installsRequired {A, C} and notInstalledPrimary {D}.
            var installsRequired = this.primaryClassesInfo.FindAll(p => this.localClassesInfo.Find(l => p.Type == l.Type) == null);
            var notInstalledPrimary = this.localClassesInfo.FindAll(l => this.primaryClassesInfo.Find(p => l.Type == p.Type) == null);

            if (notInstalledPrimary.Count > 0)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseFeatures: Removing instances using the local features to be un-installed");
                // Build a list of instances to remove and sort so we
                // remove none dependent instances first.
                var instancesToRemove = SortFeatureInstancesIntoRemovalOrder(
                    this.localInstancesInfo.Where(inst => notInstalledPrimary.Find(feat => feat.Type == inst.ClassType) != null)
                        .ToList()).Select(inst => inst.Id).ToArray();

                // The list can be empty when the classes missing on the primary have no local
                // instances; the writer is only called when there is something to remove.
                if (instancesToRemove.Length > 0)
                {
                    this.configurationWriter.RemoveFeatureInstances(instancesToRemove);
                }

                Tracer.WriteVerbose("ConfigurationSync::SynchroniseFeatures: Uninstalling local features");
            }

            if (installsRequired.Count > 0)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseFeatures: Installing local features");
                // Get an ordered list of the packages that need installing
                string[] packagesToInstall = SortFeatureClassesIntoInstallOrder(installsRequired).Select(f => f.PackageFilename).ToArray();

                // Packages are passed by filename in dependency order, so a parent or required
                // class comes before the classes that need it.
                this.configurationWriter.InstallFeatureClasses(packagesToInstall);
            }

            // Built from the full primary class list, not just the newly installed classes, so
            // every group's pools are covered.
            this.BuildFeatureGroupAppPoolMembership(classes);

            // Always synchronise application pools
            IAccountManager accountManager = new AccountManager(IisManagerFactory.Create());

            // Each group and pool pair is synchronised on every call, even when no class was
            // installed or removed.
            foreach (var kvp in this.featureApplicationPoolGroups)
            {
                foreach (AppPoolInfo appPool in kvp.Value)
                {
                    accountManager.SynchroniseApplicationPools(kvp.Key, appPool);

                    // Stopped pools are remembered by name, with duplicates skipped, so that
                    // StartApplicationPools can start each one once later.
                    if (appPool.IsStopped && !this.stoppedApplicationPools.Contains(appPool.Name))
                    {
                        this.stoppedApplicationPools.Add(appPool.Name);
                    }
                }
            }

            // Counts installs plus classes missing on the primary; in the example above that is 2
            // + 1 = 3.
            int result = installsRequired.Count + notInstalledPrimary.Count;
            Tracer.WriteVerbose(
                "ConfigurationSync::SynchroniseFeatures: Completed SynchroniseFeatures. Number of features synchronised = {0}.",
                result);
            return result;
        }

        /// <summary>Synchronises the instances.</summary>
        /// <param name="instances">Information about instantiated feature classes on the primary server.</param>
        /// <returns>A list of instance Id's that were added.</returns>
        public List<Guid> SynchroniseInstances(FeatureInstancesInfo instances)
        {
            if (instances == null)
            {
                var exception = new ArgumentNullException(nameof(instances), Resources.ConfigurationSync_SynchroniseInstancesArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync::SynchroniseInstances: An exception occurred executing SynchroniseInstances. {0}", exception);
                throw exception;
            }

            var addedInstances = new List<Guid>();

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseInstances: Started ConfigurationSync SynchroniseInstances");
            // Kept in primaryInstancesInfo so the redirect step below can read the primary's
            // flags.
            this.primaryInstancesInfo = instances;

            // A fresh read here means instances can find classes installed by an earlier
            // SynchroniseFeatures call.
            this.GetFeatureInstallData();

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseInstances: Comparing local and primary sever instances");

            // Splits instances by Id into three sets: only on the primary (to add), only local (to
            // remove), and on both (to update).
            var installsRequired = this.primaryInstancesInfo.FindAll(
                p => this.localInstancesInfo.Find(l => p.Id == l.Id) == null);
            var instancedLocally = this.localInstancesInfo.FindAll(l => this.primaryInstancesInfo.Find(p => l.Id == p.Id) == null);
            var instancedBoth = this.localInstancesInfo.FindAll(l => this.primaryInstancesInfo.Find(p => l.Id == p.Id) != null);

            // Local-only instances are removed before new ones are added, dependents first, so
            // nothing is left pointing at a removed parent.
            if (instancedLocally.Count > 0)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseInstances: Removing feature instances");
                // Build a list of instances to remove and sort so we
                // remove non-dependent instances first.
                this.configurationWriter.RemoveFeatureInstances(
                    SortFeatureInstancesIntoRemovalOrder(instancedLocally).Select(inst => inst.Id).ToArray());
            }

            if (installsRequired.Count > 0)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseInstances: Adding feature instances");
                // install packages into new empty instances
                this.configurationWriter.AddFeatureInstances(SortFeatureInstancesIntoInstallOrder(installsRequired).ToList(), this.localClassesInfo);
                // The returned Ids follow the primary's list order, not the install order.
                addedInstances.AddRange(installsRequired.Select(inst => inst.Id));
            }

            if (instancedBoth.Count > 0)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseInstances: Updating feature instance data");
                // Update instances primary information
                this.configurationWriter.UpdateFeatureInstancesData(
                    primaryInstancesInfo.FindAll(p => instancedBoth.Find(l => l.Id == p.Id) != null));
            }

            IIISManager iisManager = IisManagerFactory.Create();

            // Local instances marked as the default IIS site whose Id is not marked as default on
            // the primary have their redirect cleared with an empty string; then every
            // default-site instance on the primary gets its redirect set.
            var installedRedirects = instancedBoth.Where(inst => inst.IsDefaultIisSite);
            var remoteRedirects = primaryInstancesInfo.Where(inst => inst.IsDefaultIisSite).ToList();
            var remoteRedirectIds = remoteRedirects.Select(remote => remote.Id).ToList();
            // Remove any local redirects first 
            installedRedirects.Where(local => !remoteRedirectIds.Contains(local.Id)).ForEach(local => iisManager.SetSiteRedirect(Int64.Parse(local.Data["SiteID"]), string.Empty)); 
            // HostBaseUrl is read again from the framework properties on each call.
            string hostBaseUrl = DSRegistry.GetRegistry().FrameworkController.GetFrameworkProperty("HostBaseUrl");
            // The target is HostBaseUrl joined with the instance's VirtualPath by
            // HostnameUtilities.UrlCombine; the SiteID value is parsed with Int64.Parse, which
            // throws FormatException if it is not numeric.
            remoteRedirects.ForEach(inst => iisManager.SetSiteRedirect(Int64.Parse(inst.Data["SiteID"]), HostnameUtilities.UrlCombine(hostBaseUrl, inst.Data["VirtualPath"])));
            
            // This count is only written to the trace; the method returns the list of added Ids.
            int result = installsRequired.Count + instancedLocally.Count;
            Tracer.WriteVerbose("ConfigurationSync::SynchroniseInstances: Completed SynchroniseInstances. Number of instances synchronised = {0}.", result);

            return addedInstances;
        }

        /// <summary>
        /// Starts the application pools after feature synchronisation
        /// </summary>
        public void StartApplicationPools()
        {
            // The check skips creating an IIS manager when no pool was recorded as stopped.
            if (this.stoppedApplicationPools.Any())
            {
                // Now start the application pools - stopping the pools was done to allow
                // features to be synchronised.
                IAccountManager accountManager = new AccountManager(IisManagerFactory.Create());
                // Starts the pools in the order they were recorded by SynchroniseFeatures; the
                // list is not cleared afterwards.
                this.stoppedApplicationPools.ForEach(accountManager.StartApplicationPool);
            }
        }

        /// <summary>Synchronises the feature directory groups and their membership.</summary>
        /// <param name="classes">The classes with details of the groups to synchronise.</param>
        public void SynchroniseGroups(FeatureClassesInfo classes)
        {
            // There is no null check on classes; a null list throws NullReferenceException when
            // the foreach starts.
            IAccountManager accountManager = new AccountManager(IisManagerFactory.Create());
            foreach (FeatureClassInfo featureClass in classes)
            {
                foreach (DirectoryGroup directoryGroup in featureClass.DirectoryGroups)
                {
                    // Each directory group is synchronised on its own with its name, user accounts
                    // and app pools, so a group listed by two classes is processed twice.
                    accountManager.SynchroniseUserAccounts(
                        directoryGroup.Name,
                        directoryGroup.UserAccounts,
                        directoryGroup.AppPools);
                }
            }
        }

        /// <summary> Gets the configuration file hash. </summary>
        /// <param name="instanceId">Id of above instance.</param>
        /// <returns>The Configuration file hash code of this instance id.</returns>
        public string GetLocalConfigurationFileHash(Guid instanceId)
        {
            Tracer.WriteVerbose("ConfigurationSync::GetConfigurationFileHash: Started ConfigurationSync GetConfigurationFileHash");
            // An empty Guid counts as a missing argument and is reported as ArgumentNullException.
            if (instanceId == Guid.Empty)
            {
                var argNullEx = new ArgumentNullException(nameof(instanceId), Resources.ConfigurationSync_SynchroniseConfigFilesInstArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync::GetConfigurationFileHash: An exception occurred executing GetConfigurationFileHash. {0}", argNullEx);
                throw argNullEx;
            }

            // The local instances are re-read so that the hash comes from current server state.
            this.GetFeatureInstallData();

            var foundInstance = this.localInstancesInfo.Find(inst => inst.Id == instanceId);
            if (foundInstance == null)
            {
                // The exception carries the instance Id in its FeatureId property.
                throw new FeatureClassNotFoundException { FeatureId = instanceId };
            }

            // The hash is not computed here; it is the value already held in the local instance
            // information.
            string hashCode = foundInstance.ConfigurationFileHashCode;
            Tracer.WriteVerbose("ConfigurationSync::GetConfigurationFileHash: File hash for instance '{0}' is '{1}'", instanceId, hashCode);

            return hashCode;
        }

        /// <summary>Synchronises the configuration files.</summary>
        /// <param name="instanceId">The instance Id.</param>
        /// <param name="configFile">The configuration file.</param>
        public void SynchroniseConfigurationFiles(Guid instanceId, string configFile)
        {
            if (instanceId == Guid.Empty)
            {
                var argNullEx = new ArgumentNullException(nameof(instanceId), Resources.ConfigurationSync_SynchroniseConfigFilesInstArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync::SynchroniseConfigurationFiles: An exception occurred executing SynchroniseConfigurationFiles. {0}", argNullEx);
                throw argNullEx;
            }

            // Empty content is rejected as well as null.
            if (string.IsNullOrEmpty(configFile))
            {
                var argNullEx = new ArgumentNullException(nameof(configFile), Resources.ConfigurationSync_SynchroniseConfigFilesArgumentNullMessage);
                Tracer.WriteError("ConfigurationSync::SynchroniseConfigurationFiles: An exception occurred executing SynchroniseConfigurationFiles. {0}", argNullEx);
                throw argNullEx;
            }

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseConfigurationFiles: Started ConfigurationSync SynchroniseConfigurationFiles");

            this.GetFeatureInstallData();

            var foundInstance = this.localInstancesInfo.Find(inst => inst.Id == instanceId);
            if (foundInstance == null)
            {
                throw new FeatureClassNotFoundException { FeatureId = instanceId };
            }

            // The target path comes from the instance's ConfigLocation data entry.
            if (foundInstance.Data.ContainsKey("ConfigLocation"))
            {
                // The append flag is false, so any existing file is overwritten; StreamWriter
                // writes UTF-8 without a byte order mark by default.
                using (var str = new StreamWriter(foundInstance.Data["ConfigLocation"], false))
                {
                    str.AutoFlush = true;
                    str.Write(configFile);
                    str.Flush();
                }
            }
            else
            {
                // An instance with no ConfigLocation entry has no configuration file to replace,
                // so this is raised as an error and nothing is written.
                var configNotExist = new FeatureConfigurationNotExist(instanceId, Resources.ServerConfiguration_FeatureConfigurationFile_DoesNotHaveConfiguration, null);
                Tracer.WriteError("ConfigurationSync::SynchroniseConfigurationFiles: Exception locating the instance configuration location {0}", configNotExist);
                throw configNotExist;
            }
            Tracer.WriteVerbose("ConfigurationSync::SynchroniseConfigurationFiles: Completed ConfigurationSync SynchroniseConfigurationFiles");
        }

        /// <summary>Synchronises the certificates.</summary>
        /// <param name="certificatesInfo">The certificates info.</param>
        public void SynchroniseCertificates(CertificatesInfo certificatesInfo)
        {
            // One store instance is used both to import and to prune certificates.
            ICertificateStore certStore = new CertificateStoreBase();
            // There is no null check on certificatesInfo; a null argument throws
            // NullReferenceException here.
            if (certificatesInfo.Certificates.Count > 0)
            {
                // Import the certificates
                foreach (CertificateInfo info in certificatesInfo.Certificates)
                {
                    // A new ClusterCrypto is built for each certificate, from the reader and the
                    // same store.
                    ClusterCrypto cryptoProvider = new ClusterCrypto(this.configurationReader, certStore);
                    // Uses the sending host's name together with the encrypted payload, and
                    // returns the certificate as DER-encoded bytes.
                    byte[] derEncodedBytes = cryptoProvider.DecryptAndVerify(certificatesInfo.Hostname, info.Certificate);

                    // MachineKeySet puts the private key in the machine key store, PersistKeySet
                    // keeps it after this object is gone, and Exportable allows it to be exported
                    // later.
                    X509Certificate2 cert = new X509Certificate2(derEncodedBytes, string.Empty, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                    certStore.AddCertificate(cert);

                    // Add account permissions for this certificate
                    // We only support RSA keys at the moment
                    RSACryptoServiceProvider provider = cert.PrivateKey as RSACryptoServiceProvider;

                    // just in case we get another type of key.
                    if (provider != null)
                    {
                        // Points new CspParameters at the certificate's existing key container;
                        // UseExistingKey makes opening fail rather than create a new key, and the
                        // current key security is copied so the rules below are added to the
                        // existing ACL.
                        CspParameters csp = new CspParameters(provider.CspKeyContainerInfo.ProviderType, provider.CspKeyContainerInfo.ProviderName, provider.CspKeyContainerInfo.KeyContainerName)
                        {
                            Flags = CspProviderFlags.UseMachineKeyStore | CspProviderFlags.UseExistingKey,
                            CryptoKeySecurity = provider.CspKeyContainerInfo.CryptoKeySecurity
                        };

                        // Each listed account gets an allow rule for GenericRead on the private
                        // key.
                        foreach (string account in info.AccountPermissions)
                        {
                            // Only GenericRead is supported in the API
                            csp.CryptoKeySecurity.AddAccessRule(new CryptoKeyAccessRule(account, CryptoKeyRights.GenericRead, AccessControlType.Allow));
                        }

                        // save the changed ACL
                        using (new RSACryptoServiceProvider(csp))
                        {
                        }
                    }
                }

                // Only written when at least one certificate was imported.
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseCertificates: Imported {0} certificates into DS certificate store.", certificatesInfo.Certificates.Count);
            }

            // Remove certificates that are not on the primary and are not needed as Framework level certificates
            var certsToRemove = certStore.Certificates.Where(cert => !certificatesInfo.AllStoreThumbprints.Contains(cert.Thumbprint)).ToList();

            // Pruning also runs when nothing was imported, so an empty certificate list still
            // removes every store certificate whose thumbprint is not in AllStoreThumbprints; the
            // matches are collected with ToList before any removal starts.
            foreach (X509Certificate2 certToRemove in certsToRemove)
            {
                certStore.RemoveCertificate(certToRemove);
            }

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseCertificates: Removed {0} certificates from DS.", certsToRemove.Count());
        }

        /// <summary>Synchronise the framework properties.</summary>
        /// <param name="frameworkProperties">The Framework properties.</param>
        public void SynchroniseFrameworkProperties(FrameworkLevelProperties frameworkProperties)
        {
            // Properties, replicated folders and sites are each set from the primary and then
            // pruned; one Save at the end writes them all.
            Tracer.WriteVerbose("ConfigurationSync::SynchroniseFrameworkProperties: Started ConfigurationSync SynchroniseFrameworkProperties");
            IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;

            // Update framework properties
            foreach (var property in frameworkProperties.Properties)
            {
                // Setting every incoming property overwrites existing values and creates missing
                // ones.
                fwController.SetFrameworkProperty(property.Key, property.Value);
            }

            // remove unneeded framework properties
            var fwPropsToRemove = fwController.FrameworkPropertyNames.Where(prop => !frameworkProperties.Properties.ContainsKey(prop)).ToList();
            foreach (string prop in fwPropsToRemove)
            {
                // The names were collected with ToList first, so the property name collection is
                // not being read while entries are removed.
                fwController.RemoveFrameworkProperty(prop);
            }

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseFrameworkProperties: Replicating framework folder items");
            // add replicated folders
            foreach (ReplicatedFolder folder in frameworkProperties.ReplicationFolders)
            {
                // The folder is registered with the framework even when its directory already
                // exists.
                fwController.SetReplicatedFolder(folder.Name);
                // ensure actual directory exists
                if (!Directory.Exists(folder.Name))
                {
                    Tracer.WriteVerbose("ConfigurationSync::SynchroniseFrameworkProperties: Creating replication directory '{0}'", folder.Name);
                    // CreateDirectory also creates any missing parent directories.
                    Directory.CreateDirectory(folder.Name);
                }
            }

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseFrameworkProperties: Updating deployed sites configuration");
            // Update framework sites
            foreach (FrameworkSite site in frameworkProperties.FrameworkSites)
            {
                // Sites are set by SiteId together with the host base URL and reference, which
                // updates existing sites and adds new ones.
                fwController.SetSite(site.SiteId, site.HostbaseUrl, site.Reference);
            }

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseFrameworkProperties: Removing sites no longer deployed");
            // A local site is removed when its SiteId is not found among the primary's sites.
            var sitesToRemove =
                fwController.GetSites().Where(
                    site => !frameworkProperties.FrameworkSites.Select(fwSite => fwSite.SiteId).Contains(site.SiteId)).ToList();

            foreach (Site site in sitesToRemove)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseFrameworkProperties: Removing site {0} as it is no longer deployed", site.SiteId);
                // Only the site registration is removed here; no files are touched.
                fwController.RemoveSite(site.SiteId);
            }

            // remove unneeded replication folders
            var foldersToRemove =
                fwController.ReplicatedFolderNames.Where(
                    fld => !frameworkProperties.ReplicationFolders.Select(frameworkFld => frameworkFld.Name).Contains(fld)).ToList();

            // Folders are unregistered first, and then their directories are deleted from disk if
            // they exist.
            foreach (string folder in foldersToRemove)
            {
                fwController.RemoveReplicatedFolder(folder);
                if (Directory.Exists(folder))
                {
                    Tracer.WriteVerbose("ConfigurationSync::SynchroniseFrameworkProperties: Removing replication directory '{0}'", folder);
                    // The recursive delete removes everything under the folder, including files
                    // that were never replicated.
                    Directory.Delete(folder, true);
                }
            }

            // Called once, after the property, folder and site changes, as in SynchroniseTenants.
            fwController.Save();
        }

        /// <summary>
        /// Determines the name and content of local instances files that are out of date.
        /// </summary>
        /// <param name="instance">The instance to synchronise.</param>
        /// <param name="newFiles">The new or updated files.</param>
        /// <param name="deletedFiles">The files that should be deleted.</param>
        /// <returns>The deployment directory for the instance.</returns>
        public string DetermineInstanceFilesToSynchronise(FeatureInstanceInfo instance, ReplicationFileInfos newFiles, ReplicationFileInfos deletedFiles)
        {
            // Both output lists must be supplied by the caller because results are appended to
            // them.
            if (newFiles == null)
            {
                throw new ArgumentNullException(nameof(newFiles));
            }

            if (deletedFiles == null)
            {
                throw new ArgumentNullException(nameof(deletedFiles));
            }

            IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
            var serverConfiguration = new ServerConfiguration(fwController);
            // Local file data is looked up by instance Id; a null instance throws
            // NullReferenceException here.
            var localFileData = serverConfiguration.GetFeatureInstanceFileData(instance.Id);
            ReplicationFileInfos remoteFileData = instance.ReplicatedFileData;

            // Appends to the caller's lists without clearing them, so reused lists keep any
            // earlier entries.
            CalculateFileChanges(newFiles, deletedFiles, remoteFileData, localFileData);

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "ConfigurationSync::DetermineFilesToSynchronise: Instance {0} files, {1} to delete, {2} to update.",
                    instance.Id,
                    deletedFiles.Count,
                    newFiles.Count);
            }

            // The returned directory is the deployLocation expected by
            // SynchroniseUpdatedInstanceFile and SynchroniseDeletedInstanceFiles.
            return localFileData.DeployDirectory;
        }

        /// <summary>
        /// Determines the name and content of local directory files that are out of date.
        /// </summary>
        /// <param name="directory">The directory to synchronise.</param>
        /// <param name="remoteFiles">All files from the primary server.</param>
        /// <param name="newFiles">The new or updated files.</param>
        /// <param name="deletedFiles">The files that should be deleted.</param>
        public void DetermineAdhocDirectoryFilesToSynchronise(string directory, List<ReplicationFileInfo> remoteFiles, ReplicationFileInfos newFiles, ReplicationFileInfos deletedFiles)
        {
            if (newFiles == null)
            {
                throw new ArgumentNullException(nameof(newFiles));
            }

            if (deletedFiles == null)
            {
                throw new ArgumentNullException(nameof(deletedFiles));
            }

            IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
            var serverConfiguration = new ServerConfiguration(fwController);
            var folderList = serverConfiguration.GetFrameworkProperties();

            // Could be that secondary has additional items regards to the replicated folders.
            ReplicatedFolder foundFolder = folderList.ReplicationFolders.FirstOrDefault(fld => fld.Name.ToLower() == directory.ToLower());
            // The folder match above ignores case by lowering both names. When no folder matches,
            // this empty list makes every remote file count as new and nothing count as deleted.
            List<ReplicationFileInfo> localFiles = new List<ReplicationFileInfo>();

            // If Null then it is a new replicated folder
            if (foundFolder != null)
            {
                localFiles = foundFolder.ReplicationFiles;
            }

            // A null remoteFiles list produces no changes at all (see CalculateFileChanges).
            CalculateFileChanges(newFiles, deletedFiles, remoteFiles, localFiles);

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ConfigurationSync::DetermineAdhocDirectoryFilesToSynchronise: Files, {0} to delete, {1} to update.", deletedFiles.Count, newFiles.Count);
            }
        }

        /// <summary>
        /// Synchronises the file of an instance with the details returned from the server
        /// </summary>
        /// <param name="deployLocation">The instance deployment location.</param>
        /// <param name="updatedFile">The other serverFile.</param>
        /// <param name="featureClassType">Type of the feature class.</param>
        public void SynchroniseUpdatedInstanceFile(string deployLocation, ReplicationFileInfo updatedFile, Guid featureClassType)
        {
            IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;

            // The class is looked up so that its template folder name can be swapped for the
            // instance's deploy location.
            FeatureClass featureClass = fwController.GetClass(featureClassType);
            // The template folder name is used as a regular expression pattern, not a literal
            // string.
            var templateFilesDirRegex = new Regex(featureClass.TemplateFiles.Name);
            // Only the first match is replaced. Example: template name "Templates", Filename
            // "Templates\web.config" and deployLocation "D:\Deploy\Inst1" give
            // "D:\Deploy\Inst1\web.config".
            string fullFilePath = templateFilesDirRegex.Replace(updatedFile.Filename, deployLocation, 1);

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseUpdatedInstanceFile: Updating file '{0}'.", fullFilePath);
            FileInfo fileInfo = new FileInfo(fullFilePath);
            // Missing parent directories are created so the FileStream can open the path.
            if (fileInfo.Directory != null && !fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            // FileMode.Create creates the file, or truncates an existing one, before the primary's
            // bytes are written.
            using (var fStream = new FileStream(fullFilePath, FileMode.Create, FileAccess.Write))
            {
                fStream.Write(updatedFile.FileData, 0, updatedFile.FileData.Length);
                fStream.Flush();
            }

            // Update the last modified date
            FileInfo fileData = new FileInfo(fullFilePath);
            // Set after the stream is closed so the write cannot change it again; the file then
            // keeps the primary's timestamp, which CalculateFileChanges compares on the next run.
            fileData.LastWriteTime = updatedFile.LastModified;
        }

        /// <summary>
        /// Synchronises the files marked for deletion.
        /// </summary>
        /// <param name="deployLocation">The instance deployment location.</param>
        /// <param name="deletedFiles">The deleted files.</param>
        /// <param name="featureClassType">Type of the feature class.</param>
        public void SynchroniseDeletedInstanceFiles(string deployLocation, ReplicationFileInfos deletedFiles, Guid featureClassType)
        {
            IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
            FeatureClass featureClass = fwController.GetClass(featureClassType);

            foreach (ReplicationFileInfo file in deletedFiles)
            {
                // The class is fetched once, but the template name length is computed again for
                // each file.
                int templateFileLocLength = featureClass.TemplateFiles.Name.Length;
                int fileNameLength = file.Filename.Length;
                // Drops the template name prefix by length. Example: template "Templates" (9
                // characters) and Filename "Templates\a.txt" leave "\a.txt"; a filename shorter
                // than the prefix makes Substring throw ArgumentOutOfRangeException.
                string fileLoc = file.Filename.Substring(templateFileLocLength, fileNameLength - templateFileLocLength);
                // Plain concatenation with no separator added, so the remaining part must already
                // start with one: "D:\Deploy" + "\a.txt" gives "D:\Deploy\a.txt".
                string localFile = deployLocation + fileLoc;

                Tracer.WriteVerbose("ConfigurationSync::SynchroniseDeletedInstanceFiles: Deleteing file '{0}'.", localFile);
                FileInfo fileData = new FileInfo(localFile);
                // A missing file is only traced, so repeating a deletion does not fail.
                if (fileData.Exists)
                {
                    fileData.Delete();
                }
                else
                {
                    Tracer.WriteVerbose("ConfigurationSync::SynchroniseDeletedInstanceFiles: File '{0}' does not exist.", localFile);
                }
            }
        }

        /// <summary>
        /// Synchronises the file of a replicated folder with the details returned from the server
        /// </summary>
        /// <param name="fileData">The file data.</param>
        public void SynchroniseReplicatedFolderFile(ReplicationFileInfo fileData)
        {
            // The replicated filename is used as the full local path, with no mapping to a
            // different location.
            FileInfo fileInfo = new FileInfo(fileData.Filename);
            if (fileInfo.Directory != null && !fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            // FileMode.Create overwrites any existing file with the primary's bytes.
            using (var fStream = new FileStream(fileData.Filename, FileMode.Create, FileAccess.Write))
            {
                fStream.Write(fileData.FileData, 0, fileData.FileData.Length);
                fStream.Flush();
            }

            // Update the last modified date
            FileInfo replicatedFileData = new FileInfo(fileData.Filename);
            // Set after the stream is closed, so the local copy keeps the primary's last-modified
            // time that later comparisons rely on.
            replicatedFileData.LastWriteTime = fileData.LastModified;
        }

        /// <summary>
        /// Synchronises the files marked for deletion of a replicated folder.
        /// </summary>
        /// <param name="deletedFiles">The deleted files.</param>
        public void SynchroniseDeletedReplicatedFolderFiles(ReplicationFileInfos deletedFiles)
        {
            foreach (ReplicationFileInfo file in deletedFiles)
            {
                // Replicated folder filenames are full paths already, so no prefix is stripped,
                // unlike instance files.
                string fileDir = file.Filename;

                Tracer.WriteVerbose("ConfigurationSync::SynchroniseDeletedReplicatedFolderFiles: Deleteing file '{0}'.", fileDir);
                FileInfo fileData = new FileInfo(fileDir);
                if (fileData.Exists)
                {
                    fileData.Delete();
                }
                else
                {
                    // A file that is already gone is only traced, not treated as an error.
                    Tracer.WriteVerbose("ConfigurationSync::SynchroniseDeletedReplicatedFolderFiles: File '{0}' does not exist.", fileDir);
                }
            }
        }

        /// <param name="featureClassesInfoToRemove">List of feature classes to remove</param>
        private static FeatureClassesInfo SortFeatureClassesIntoRemovalOrder(List<FeatureClassInfo> featureClassesInfoToRemove)
        {
            // Builds removal order by repeatedly taking a class that no remaining class depends
            // on. Example: B has ParentType A, so A has a dependent while B is present; B is taken
            // first, then A.
            FeatureClassesInfo sortedClasses = new FeatureClassesInfo();
            // Remaining classes are tracked in a set; when several are free, the pick follows the
            // set's enumeration order.
            HashSet<FeatureClassInfo> remainingClasses = new HashSet<FeatureClassInfo>(featureClassesInfoToRemove.ToArray());

            while (remainingClasses.Count > 0)
            {
                foreach (FeatureClassInfo featureClassInfo in remainingClasses)
                {
                    // check for any dependent classes
                    if (!ClassHasDependencies(featureClassInfo, remainingClasses))
                    {
                        sortedClasses.Add(featureClassInfo);
                        remainingClasses.Remove(featureClassInfo);
                        // The break is required because the set was just changed, and continuing
                        // the same foreach would throw InvalidOperationException; the while loop
                        // then scans again from the start.
                        break;
                    }
                }
            }
            return sortedClasses;
        }

        /// <summary>
        /// Sorts the feature classes into install order.
        /// </summary>
        /// <param name="featureClassesInfoToInstall">Classes to install.</param>
        private static IEnumerable<FeatureClassInfo> SortFeatureClassesIntoInstallOrder(List<FeatureClassInfo> featureClassesInfoToInstall)
        {
            // Install order is removal order reversed: in the example, A, the parent, is installed
            // before B.
            FeatureClassesInfo sortedRemoveClasses = SortFeatureClassesIntoRemovalOrder(featureClassesInfoToInstall);
            sortedRemoveClasses.Reverse();
            return sortedRemoveClasses;
        }

        /// <summary>
        /// Indicates if a feature class has any dependencies within a list of classes
        /// </summary>
        /// <param name="featureClass">Class to check its dependencies</param>
        /// <param name="possibleDependentClasses">List of classes that could be dependent</param>
        private static bool ClassHasDependencies(FeatureClassInfo featureClass, IEnumerable<FeatureClassInfo> possibleDependentClasses)
        {
            // Returns true as soon as any class in the list is a child of featureClass or names it
            // in its ClassDependencies.
            foreach (FeatureClassInfo f in possibleDependentClasses)
            {
                // check for child classes
                if (f.ParentType == featureClass.Type)
                {
                    return true;
                }
                // check for other class dependencies
                if (f.ClassDependencies != null)
                {
                    // A null ClassDependencies list is skipped, so such a class counts only
                    // through its ParentType.
                    if (f.ClassDependencies.Any(d => d.DependentId == featureClass.Type))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <param name="featureInstancesInfoToRemove">List of feature instances to remove</param>
        private static FeatureInstancesInfo SortFeatureInstancesIntoRemovalOrder(List<FeatureInstanceInfo> featureInstancesInfoToRemove)
        {
            // Same approach as the class sort, using ParentInstance and
            // AdditionalInstanceDependencies; a parent instance comes after its children.
            FeatureInstancesInfo sortedInstances = new FeatureInstancesInfo();
            HashSet<FeatureInstanceInfo> remainingInstances = new HashSet<FeatureInstanceInfo>(featureInstancesInfoToRemove.ToArray());

            while (remainingInstances.Count > 0)
            {
                foreach (FeatureInstanceInfo featureInstanceInfo in remainingInstances)
                {
                    // check for any dependent classes
                    if (!InstanceHasDependencies(featureInstanceInfo, remainingInstances))
                    {
                        sortedInstances.Add(featureInstanceInfo);
                        remainingInstances.Remove(featureInstanceInfo);
                        // Leaves the foreach right after changing the set, for the same reason as
                        // in the class sort.
                        break;
                    }
                }
            }
            return sortedInstances;
        }

        /// <summary>
        /// Sorts the feature instances into install order.
        /// </summary>
        /// <param name="featureInstancesInfoToInstall">The feature instances to install.</param>
        private static IEnumerable<FeatureInstanceInfo> SortFeatureInstancesIntoInstallOrder(List<FeatureInstanceInfo> featureInstancesInfoToInstall)
        {
            // Parents come first after the reversal, so an instance is added only after the
            // instances it depends on.
            FeatureInstancesInfo sortedRemoveInstances = SortFeatureInstancesIntoRemovalOrder(featureInstancesInfoToInstall);
            sortedRemoveInstances.Reverse();

            // The install order text is built only when verbose tracing is on.
            if (Tracer.TraceVerbose)
            {
                StringBuilder installOrder = new StringBuilder();
                foreach (FeatureInstanceInfo instance in sortedRemoveInstances)
                {
                    // Each line shows the instance's ClassType, not its Id.
                    installOrder.AppendFormat("\n\t{0}", instance.ClassType);
                }

                Tracer.WriteVerbose("ConfigurationSync: Feature install order: {0}", installOrder.ToString());
            }

            return sortedRemoveInstances;
        }

        /// <summary>
        /// Indicates if a feature class has any dependencies within a list of classes
        /// </summary>
        /// <param name="featureInstance">Instance to check its dependencies.</param>
        /// <param name="possibleDependentInstances">List of possible dependent instances.</param>
        private static bool InstanceHasDependencies(FeatureInstanceInfo featureInstance, IEnumerable<FeatureInstanceInfo> possibleDependentInstances)
        {
            // Returns true as soon as any instance has featureInstance as its ParentInstance or
            // lists it in AdditionalInstanceDependencies.
            foreach (FeatureInstanceInfo f in possibleDependentInstances)
            {
                // check for child classes
                if (f.ParentInstance == featureInstance.Id)
                {
                    return true;
                }
                // check for other class dependencies
                if (f.AdditionalInstanceDependencies != null)
                {
                    if (f.AdditionalInstanceDependencies.Any(d => d.DependentId == featureInstance.Id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates the new files to synchronise and files that need deleting
        /// </summary>
        /// <param name="newFiles">The new files.</param>
        /// <param name="deletedFiles">The deleted files.</param>
        /// <param name="remoteFiles">The files from the primary server.</param>
        /// <param name="localFiles">The local server files.</param>
        private static void CalculateFileChanges(List<ReplicationFileInfo> newFiles, List<ReplicationFileInfo> deletedFiles, IEnumerable<ReplicationFileInfo> remoteFiles, IEnumerable<ReplicationFileInfo> localFiles)
        {
            // With no remote list, neither list is changed, so a null list never deletes local
            // files.
            if (remoteFiles != null)
            {
                // A remote file is new when no local file has the exact same name, when it is
                // newer, or when its size differs. Example: remote a.txt at 10:05 with 100 bytes
                // against local a.txt at 10:00 with 100 bytes counts as new; a local copy that is
                // newer but the same size does not.
                newFiles.AddRange(
                    remoteFiles.Select(remoteFile => new { file = remoteFile, localFile = remoteFile })
                        .Select(@t => new { @t.file, localFile = localFiles.Where(lcl => lcl.Filename == @t.file.Filename).FirstOrDefault() })
                        .Where(@t => @t.localFile == null || (@t.file.LastModified > @t.localFile.LastModified || !(@t.file.FileSize == @t.localFile.FileSize)))
                        .Select(@t => @t.file));

                // Local files whose exact name, compared case-sensitively, has no remote match are
                // marked for deletion.
                deletedFiles.AddRange(
                    localFiles.Where(localFile => remoteFiles.Where(rem => rem.Filename == localFile.Filename).FirstOrDefault() == null));
            }
        }

        /// <summary>
        /// Load the group/app pool membership
        /// </summary>
        /// <param name="classes">Features to work with</param>
        private void BuildFeatureGroupAppPoolMembership(IEnumerable<FeatureClassInfo> classes)
        {
            // process all groups for all classes, aggregating them under the group name
            // this is required to protect against identical users/app pools being defined
            // for multiple features.
            foreach (FeatureClassInfo info in classes)
            {
                // Groups from all classes are merged by name, so a group listed by two features
                // gets one combined pool list.
                foreach (DirectoryGroup group in info.DirectoryGroups)
                {
                    foreach (AppPoolInfo appPool in group.AppPools)
                    {
                        // A group key is added only when the group has at least one app pool.
                        if (!this.featureApplicationPoolGroups.ContainsKey(group.Name))
                        {
                            this.featureApplicationPoolGroups.Add(group.Name, new List<AppPoolInfo>());
                        }
                        // this is ignoring the app pool state
                        AppPoolInfo info1 = appPool;
                        // Pools are matched by Name and Account only; any difference in state is
                        // ignored.
                        var existing = this.featureApplicationPoolGroups[group.Name].Find(
                            app => app.Name == info1.Name && app.Account == info1.Account);
                        if (existing == null)
                        {
                            // The first pool seen for a name and account pair is stored as is, so
                            // later merges change that object's SitesInfo list.
                            this.featureApplicationPoolGroups[group.Name].Add(appPool);
                        }
                        else
                        {
                            // Add site info from current app pool.
                            existing.SitesInfo.AddRange(appPool.SitesInfo.Where(si => existing.SitesInfo.Find(ap => si.SiteId == ap.SiteId && si.VirtualPath == ap.VirtualPath) == null));
                        }
                    }
                }
            }
        }

        /// <summary>Gets feature install data.</summary>
        private void GetFeatureInstallData()
        {
            // Fills localClassesInfo and localInstancesInfo, which the feature, instance and
            // configuration-file methods all read afterwards.
            Tracer.WriteVerbose("ConfigurationSync: GetInstalledFeatureClasses reading local features");

            IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
            var serverConfiguration = new ServerConfiguration(fwController);

            IIISManager iisManager = IisManagerFactory.Create();
            // Installed classes are read through an AccountManager, and instances through the same
            // IIS manager.
            this.localClassesInfo = serverConfiguration.InstalledFeatureClasses(new AccountManager(iisManager));
            this.localInstancesInfo = serverConfiguration.InstantiatedFeatureClasses(iisManager);
            // The registry is closed after both reads; the other methods in this class fetch it
            // again with GetRegistry each time they need it.
            DSRegistry.Close();
        }

        /// <summary>
        /// Removes this server from the cluster as the primary server is indicating it logical to remove
        /// </summary>
        public void RemoveServersFromCluster()
        {
            Tracer.WriteVerbose("ConfigurationSync::RemoveServerFromCluster");
            // Delegates fully to the configuration writer; the method itself holds no state.
            this.configurationWriter.RemoveServersFromCluster();
            Tracer.WriteVerbose("ConfigurationSync::RemoveServerFromCluster Complete");
        }
    }
}
