/*
 * Backs up and restores the product's framework configuration across an upgrade, either from
 * Windows Installer custom actions with a session or without one. Snapshots sit in one folder per
 * product version under the backup repository; InstalledVersions loads them lazily, and each
 * configure step picks the newest snapshot whose version is not above the one being installed.
 * ConfigureInstallation replays that snapshot into the static CurrentController: properties,
 * tenants, sites, classes, groups, instances, feature state and certificates, then per-instance
 * configuration files and XML transforms, with services stopped around the file restore.
 * RemoveInstalledClasses and RemoveConfiguredFeatures throw once CurrentController has been
 * created, so they must run before anything touches it. Progress goes out through NotifyProgress,
 * and tracing reaches the installer log only when a session was supplied.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections.Generic;

using Microsoft.Win32;
using Microsoft.Deployment.WindowsInstaller;

using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Xml.Modifier;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.InstallController.Configuration;
using Obrotro.DeliveryServices.InstallController.Constants;
using Obrotro.DeliveryServices.InstallController.Utilities;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Deployment.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.InstallController.CustomTasks;

using Obrotro.DeliveryServices.InstallController.Framework;
using System.Security.AccessControl;
using System.Security.Cryptography;
using Obrotro.DeliveryServices.Framework.Tenant;
using ReadonlyFrameworkTenant = Obrotro.DeliveryServices.Framework.Tenant.ReadonlyFrameworkTenant;


namespace Obrotro.DeliveryServices.InstallController
{
    /// <summary>
    /// This class contains the logic for managing backup and restore of StoreFront configuration. 
    /// </summary>
    /// <remarks>User controlled parameters are encapsulated into input context arguments.</remarks>
    /// <example>A full snapshot of StoreFront configuration can be obtained by calling the following methods:
    /// <code><![CDATA[
    /// // Instantiate a configuration controller
    /// ConfigurationController configurationController = new ConfigurationController(@"C:\Backup")
    /// // Create a new snapshot
    /// configurationController.CreateVersionSnapshot()
    /// ]]></code>
    /// </example>
    public class ConfigurationController
    {       
        /// <summary>
        /// Names of the IIS services that ExecuteConfigureInstallation stops and restarts together
        /// as its last step, after the product's own services have been started again.
        /// </summary>
        private const string WASServiceName = "WAS";
        private const string W3ServiceName = "W3SVC";
        private const string W3LogServiceName = "w3logsvc";

        /// <summary>
        /// Runtime version an existing app pool must report before RestoreFeatureInstances reuses
        /// it; a pool with the right name but another runtime is not reused, and a new pool is
        /// created instead.
        /// </summary>
        public const string AspNet4ManagedRuntimeVersion = "v4.0";

        /// <summary>
        /// Class ids matched by the two dependency fix-up methods: when the class with
        /// ClusterManagementGuid is present, classes or instances of the other two types are given
        /// an indirect dependency on it.
        /// </summary>
        static readonly Guid PnrsClassGuid = new Guid("030de786-4c97-4dd1-a03a-dcef2bb58e8c");
        static readonly Guid ClusterManagementGuid = new Guid("4a9f261e-db72-4980-a8ca-09e81927a766");
        static readonly Guid SubscriptionStoreClassGuid = new Guid("43102b74-c9d6-428c-af31-9a0af4c14073");
        
        /// <summary>
        /// Folder holding one subfolder per backed-up version; LoadConfiguration parses each
        /// subfolder name as a Version and CreateVersionSnapshot writes new snapshots here.
        /// </summary>
        private readonly string backupRepository;
        /// <summary>
        /// Default repository used by the parameterless and session-only constructors; it resolves
        /// to a subfolder of the machine-wide common application data folder, not a per-user one.
        /// </summary>
        private static readonly string backupLocationRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obrotro\Storefront Install";

        /// <summary>
        /// Installer session used for logging and handed to every ProgressArgs; when null,
        /// TraceLine writes nothing and RemoveInstalledClass cannot log.
        /// </summary>
        private readonly Session msiSession;
        /// <summary>
        /// Static, so every ConfigurationController in the process shares the one framework
        /// controller that CurrentController creates on first use.
        /// </summary>
        private static IFrameworkController currentController;
        
        /// <summary>
        /// Cache of snapshots keyed by version; stays null until InstalledVersions first runs
        /// LoadConfiguration, after which it is never rebuilt for this instance.
        /// </summary>
        private Dictionary<Version, VersionData> installedVersions;
        
        /// <summary>
        /// Raised with ProgressArgs whose first number is the step total and second the step
        /// reached, as StoreFrontServicesAction builds them; with no subscribers progress is
        /// dropped.
        /// </summary>
        public event ProgressChangedEventHandler NotifyProgress;
                
        /// <summary>
        /// Operation StoreFrontServicesAction applies to every Windows service instance the
        /// framework controller reports; only Stop and Start are used in this class.
        /// </summary>
        private enum ServiceAction
        {
            Start,
            Stop,
            Restart
        }

        /// <summary>
        /// Gets the current controller.
        /// </summary>
        /// <value>The current framework controller.</value>
        public static IFrameworkController CurrentController
        {
            // Creates the controller on first use from the repository path stored in the registry,
            // marks it loaded, calls Load, and registers it with DSRegistry together with the
            // framework install location. Later calls return the same instance and do not load it
            // again.
            get
            {
                if (currentController != null)
                    return currentController;

                var directoryPath = RegistryUtils.GetFrameworkRepositoryPath();
                var arguments = new Dictionary<string, object>
                {
                    {"DirectoryPath", directoryPath}
                };
                currentController = new FrameworkController(arguments);

                // The flag flips as soon as the instance exists, before Load runs;
                // RemoveInstalledClasses and RemoveConfiguredFeatures throw whenever it is true,
                // and nothing in this class resets it.
                CurrentControllerLoaded = true;
                currentController.Load();
                
                // StoreFront contains PowerShell SDK and this relies on the DSRegistry being setup
                // so we provide the data here. The installer isn't started up through the windows
                // service so we have to do it this time.
                DSRegistry.SetRegistry(new DSRegistry
                {
                    FrameworkController =  currentController,                      
                    Path = new DSPath(RegistryUtils.GetFrameworkInstallLocation())
                });  

                return currentController;
            }
        }
                
        /// <summary>
        /// Gets a value indicatng whether the framework controller has been instantiated.
        /// </summary>
        /// <value>The current framework controller state.</value>
        /// <remarks>This value gets reset when an instance of VersionData is created.</remarks>
        public static bool CurrentControllerLoaded { get; private set; }

        /// <summary>
        /// Gets the installed versions based on the version snapshots created.
        /// </summary>
        public Dictionary<Version, VersionData> InstalledVersions
        {
            get
            {
                // The folder is scanned once per ConfigurationController; a repository that does
                // not exist still yields an empty, non-null dictionary, so it is not scanned
                // again.
                if (installedVersions == null)
                    LoadConfiguration();

                return installedVersions;
            }
        }

        /// <summary>
        /// Location of where backup snapshots are stored.
        /// This location is not removed during uninstall so
        /// backup data is available on a reinstall for support purposes.
        /// </summary>
        public static string BackupLocationRoot
        {
            get
            {               
                return backupLocationRoot;
            }
        }

        /// <summary>
        /// This constructor is used when no installer session is available for tracing.
        /// Such as create version snapshot.
        /// </summary>
        /// <param name="backupPath"></param>
        public ConfigurationController(string backupPath)
        {
            // Leaves the session null, so no tracing happens and every progress argument carries a
            // null session.
            backupRepository = backupPath;
            msiSession = null;
        }

        /// <summary>
        /// This constructor is used when the installer supports encryption of its data.
        /// </summary>
        /// <param name="backupPath">Path for backup data.</param>
        /// <param name="controllerSupportsEncryption">Whether the controller supports encryption.</param>
        public ConfigurationController(string backupPath, bool controllerSupportsEncryption)
            : this(backupPath)
        {
            // Sets a static switch on DPAPIUtils, so the choice applies to the whole process and
            // to every controller created afterwards, not only to this instance.
            DPAPIUtils.EnforceDPAPIEncryption = controllerSupportsEncryption;
        }

        /// <summary>
        /// This constructor should be used when executing from the msi.
        /// </summary>
        /// <param name="backupPath"></param>
        /// <param name="session"></param>
        public ConfigurationController(string backupPath, Session session)
        {
            // Session-bound constructor: TraceLine and RemoveInstalledClass log through this
            // session, and it is passed along with every progress notification.
            backupRepository = backupPath;
            msiSession = session;
        }

        /// <summary>
        /// This constructor should be used when executing from the msi.
        /// </summary>        
        /// <param name="session"></param>
        public ConfigurationController(Session session)
            : this(BackupLocationRoot, session)
        { }

        /// <summary>
        /// This constructor is used when no installer session is available for tracing.
        /// Such as create version snapshot.
        /// </summary>
        public ConfigurationController():this(BackupLocationRoot,null)
        {}

        /// <summary>
        /// Create a snapshot of StoreFront configuration.
        /// </summary>
        /// <returns>The version data containing a reference to the snapshot of the StoreFront configuration.</returns>
        public VersionData CreateVersionSnapshot()
        {
            // Looks for an installed product under the first upgrade code and falls back to the
            // second one only if none is found; the {{{0}}} format wraps the code in braces, so a
            // code ABC is queried as {ABC}.
            var installedProduct = ProductInstallation.GetRelatedProducts(String.Format("{{{0}}}", InstallConstants.StoreFrontUpgradeCode))
                    .FirstOrDefault() ?? ProductInstallation.GetRelatedProducts(String.Format("{{{0}}}", InstallConstants.StoreFrontSingleInstallerUpgradeCode)).FirstOrDefault();


            // Returns null when neither upgrade code matches an installed product, so a caller
            // must be ready for no snapshot at all.
            return installedProduct != null ? CreateVersionSnapshot(installedProduct.ProductVersion) : null;
        }
        /// <summary>
        /// Deletes the App_Data folder, with everything under it, inside each deploy folder
        /// recorded for WebReceiverGuid instances; deploy folders without App_Data are skipped
        /// silently.
        /// </summary>
        public void RemoveRfWApp_Data()
        {            
            var deployFolders = GetFeatureInstanceDeployfoldersForClass(InstallConstants.WebReceiverGuid.ToString());
            foreach (var folder in deployFolders)
            {                
                string app_dataPath = Path.Combine(folder, "App_Data");
                if (Directory.Exists(app_dataPath))
                {
                    //There is no need for us to copy the database and transactions files of WebReceiver
                    System.IO.Directory.Delete(app_dataPath, true);
                }
            }

        }

        /// <summary>
        /// Reads Framework.xml straight from the repository folder named in the registry instead of
        /// going through CurrentController, so calling it does not set CurrentControllerLoaded.
        /// Returns every DeployFolder value of instances whose class matches; the list is empty
        /// when the registry key, the file or its root element is missing.
        /// </summary>
        public List<string> GetFeatureInstanceDeployfoldersForClass(string classGuidString)
        {
            var dirs = new List<string>();


            // Set read-only mode.
            RegistryKey registry = Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\DeliveryServices\FrameworkControllerData");
            if (registry != null)
            {
                var repositoryPath = (string)registry.GetValue("DirectoryPath");
                var frameworkFilePath = Path.Combine(repositoryPath, "Framework.xml");
                if (File.Exists(frameworkFilePath))
                {
                    //load xml document
                    var xDoc = System.Xml.Linq.XDocument.Load(frameworkFilePath);
                    if (xDoc.Root != null)
                    {
                        var ns = xDoc.Root.Name.Namespace;
                        // Elements are looked up in the root element's namespace, so instance,
                        // class, item, name and value elements in any other namespace are not
                        // seen.
                        var instances = xDoc.Descendants(ns + "instance").ToList();

                        foreach (var instanceElement in instances)
                        {        
                            //see if the instance has a class
                            var classElement = instanceElement.Element(ns + "class");
                            if (classElement != null)
                            {
                                var guidString = classElement.Value;

                                // Ordinal, case-sensitive comparison: RemoveRfWApp_Data passes
                                // Guid.ToString(), which is lowercase and hyphenated, so the
                                // stored class value must be in that same form to match.
                                if (guidString == classGuidString)
                                {
                                    // Descendants rather than Element, so item elements at any
                                    // depth under the instance are searched, and an instance with
                                    // several DeployFolder items adds several paths.
                                    var itemElements = instanceElement.Descendants(ns + "item");
                                    foreach (var itemElement in itemElements)
                                    {
                                        //is this the deploy folder
                                        var nameEementCurrent = itemElement.Element(ns + "name");
                                        if (nameEementCurrent != null)
                                        {
                                            if (nameEementCurrent.Value.Equals("DeployFolder"))
                                            {
                                                var dataValueElementCurrent = itemElement.Element(ns + "value");
                                                if (dataValueElementCurrent != null)
                                                {
                                                    var deployFolderPath = dataValueElementCurrent.Value;
                                                    dirs.Add(deployFolderPath);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }                                                
                    }
                }
            }
            return dirs;
        }
        /// <summary>
        /// Returns the existing snapshot when it is complete; an incomplete one is deleted and
        /// rebuilt, and a missing one is created in backupRepository. Errors are traced and
        /// rethrown unchanged.
        /// </summary>
        public VersionData CreateVersionSnapshot(Version version)
        {
            try
            {
                TraceLine("[ConfigurationController::CreateVersionSnapshot] Creating version snapshot for version '{0}'.", version);
                
                // Two-step progress: 0 of 2 and 1 of 2 are always sent, 2 of 2 only when a new
                // snapshot is created.
                SendProgressNotification(this, new ProgressArgs(2, 0, msiSession));
                SendProgressNotification(this, new ProgressArgs(2, 1, msiSession));
                
                // When TryGetValue misses it leaves versionData null, so the null check below
                // tells an incomplete snapshot apart from none at all.
                if (!InstalledVersions.TryGetValue(version, out VersionData versionData) || !versionData.IsComplete)
                {
                    if (versionData != null)
                    {
                        TraceLine("[ConfigurationController::CreateVersionSnapshot] Incomplete snapshot exists for version '{0}' so deleting.", version);
                        versionData.Delete();
                        versionData = null;
                    }

                    TraceLine("[ConfigurationController::CreateVersionSnapshot] No snapshot exists for version '{0}', create one now.", version);
                    // The trace callback lets VersionData log through this controller's session;
                    // without a session its messages are dropped too.
                    versionData = VersionData.Create(version, backupRepository, s => TraceLine(s));
                    SendProgressNotification(this, new ProgressArgs(2, 2, msiSession));
                }

                return versionData;
            }
            catch (Exception e)
            {
                TraceLine("[ConfigurationController::CreateVersionSnapshot] An error occurred creating the snapshot: '{0}'.", e);
                throw;
            }
        }
        
        /// <summary>
        /// Remove installed feature classes.
        /// <param name="runInSeperateDomain">The flag to run in isolation in a different app domain.</param>
        /// </summary>
        public void RemoveInstalledClasses(bool runInSeperateDomain = false)
        {
            // Must run before CurrentController is touched in this process: once it has been
            // created the feature assemblies are in use and this throws. With runInSeperateDomain
            // the work is done through a MethodProxy in a separate AppDomain instead of the
            // current one.
            SendProgressNotification(this, new ProgressArgs(2, 0, msiSession));

            if (CurrentControllerLoaded)
                throw new Exception("Feature instances loaded, assemblies in use so cannot be removed.");

            TraceLine("[ConfigurationController::RemoveConfiguredComponents] UnInstalling feature classes.");
            SendProgressNotification(this, new ProgressArgs(2, 1, msiSession));

            if (!runInSeperateDomain)
            {
                FeatureUtils.RemoveFeatureClasses();
            }
            else
            {
                // PowerShell commands must run in the MTA
                TraceLine("[ConfigurationController::RemoveConfiguredFeatures] Removing feature instances using a new AppDomain to run PowerShell.");

                using (MethodProxy proxy = new MethodProxy("RemoveConfiguredInstances"))
                    proxy.Proxy.RemoveFeatureClasses();
            }

            SendProgressNotification(this, new ProgressArgs(2, 2, msiSession));
        }

        /// <summary>
        /// Remove an installed feature class by classId
        /// </summary>
        /// <param name="classId"></param>
        public void RemoveInstalledClass(Guid classId)
        {
            // Throws InstancesOfClassExistException while any instance of the class exists,
            // uninstalls the class when it is installed, and otherwise only logs. It logs straight
            // to msiSession rather than TraceLine, so it expects a controller built with a
            // session.
            SendProgressNotification(this, new ProgressArgs(2, 0, msiSession));
            TraceLine("[ConfigurationController::RemoveInstalledClass] UnInstalling feature class: {0}", classId);

            SendProgressNotification(this, new ProgressArgs(2, 1, msiSession));
            // Reading CurrentController here creates and loads it, after which
            // RemoveInstalledClasses and RemoveConfiguredFeatures refuse to run in this process.
            IFrameworkController fwc = ConfigurationController.CurrentController;
            //Make sure no instances of the class are present
            if (fwc.FeatureInstances.Any(i => i.ClassType.Equals(classId)))
            {
                msiSession.Log(string.Format("[RemoveInstalledClass] Instances of class: {0} present, cannot uninstall now", classId));
                throw new InstancesOfClassExistException(classId);
            }
            //Make sure the class is present
            if (fwc.FeatureClasses.Any(c => c.Type.Equals(classId)))
            {
                msiSession.Log(string.Format("[RemoveInstalledClass] class {0} installed, attempt to uninstall...", classId));
                CurrentController.UninstallFeatureClass(classId);
                msiSession.Log(string.Format("[RemoveInstalledClass] class {0} uninstalled successfully", classId));
            }
            else
            {
                msiSession.Log(string.Format("[RemoveInstalledClass] class {0} not installed, do nothing...", classId));
            }
            SendProgressNotification(this, new ProgressArgs(2, 2, msiSession));
        }

        /// <summary>
        /// Delete the configured feature instances.
        /// <param name="runInSeperateDomain">The flag to run in isolation in a different app domain.</param>
        /// </summary>
        public void RemoveConfiguredFeatures(bool runInSeperateDomain = false)
        {
            // Same guard and AppDomain choice as RemoveInstalledClasses, but removes the
            // configured feature instances instead of the feature classes.
            SendProgressNotification(this, new ProgressArgs(2, 0, msiSession));

            if(CurrentControllerLoaded)
                throw new Exception("Feature instances loaded, assemblies in use so cannot be removed.");
            
            TraceLine("[ConfigurationController::RemoveConfiguredFeatures] Removing feature instances.");
            SendProgressNotification(this, new ProgressArgs(2, 1, msiSession));

            if (!runInSeperateDomain)
            {
                FeatureUtils.RemoveConfiguredInstances();
            }
            else
            {
                // PowerShell commands must run in the MTA
                TraceLine("[ConfigurationController::RemoveConfiguredFeatures] Removing feature instances using a new AppDomain to run PowerShell.");

                using (MethodProxy proxy = new MethodProxy("RemoveConfiguredInstances"))
                    proxy.Proxy.RemoveConfiguredInstances();
            }

            SendProgressNotification(this, new ProgressArgs(2, 2, msiSession));
        }

        /// <summary>
        /// Updates feature classes ready for the products installation. No state is saved.
        /// </summary>
        /// <param name="version">Version number of the product being installed.</param>
        public void ConfigurePreInstallConfiguration(Version version)
        {
            // Imports the registry backups of the nearest snapshot ahead of the product install;
            // the snapshot itself is left as it was.
            SendProgressNotification(this, new ProgressArgs(2, 0, msiSession));

            SendProgressNotification(this, new ProgressArgs(2, 1, msiSession));

            if (InstalledVersions.Count > 0)
            {
                // Picks the newest snapshot not newer than the installing version: with snapshots
                // 3.0, 3.5 and 4.0 and version 3.8 it is 3.5. Max over an empty set of Version
                // objects returns null, which the check below handles when every snapshot is
                // newer.
                var installFoundAt =
                    InstalledVersions.Keys.Where(key => key <= version).Max();

                if (installFoundAt != null)
                {
                    var versionConfig = InstalledVersions[installFoundAt];

                    // Load any registry backups created for this version.
                    TraceLine("[ConfigurationController::ConfigurePreInstallConfiguration] Importing registry entries from version {0}", installFoundAt);
                    // Every backup file is decrypted, then every one imported, then every one
                    // encrypted again, so at rest the backup files stay encrypted; the three
                    // passes run over the whole list in turn.
                    versionConfig.RegistryKeyBackups.ForEach(DPAPIUtils.DecryptFile);
                    versionConfig.RegistryKeyBackups.ForEach(RegistryUtils.ImportKey);
                    versionConfig.RegistryKeyBackups.ForEach(DPAPIUtils.EncryptFile);
                }
            }

            SendProgressNotification(this, new ProgressArgs(2, 2, msiSession));
        }

        /// <summary>
        /// Updates configuration after product is installed. Configuration is saved.
        /// </summary>
        public void ConfigurePostInstallConfiguration(Version version)
        {
            // Runs the cleanup inside a file tracer named through TracerFile and reports it as a
            // one-step operation.
            SendProgressNotification(this, new ProgressArgs(1, 0, msiSession));

            using (InstallControllerTracer.GetFileTracerWrapper(TracerFile("ConfigurePostInstallConfiguration"), "ConfigurePostInstallConfiguration", true))
            {
                CleanUpDesktopApplianceFolders(version);
            }

            SendProgressNotification(this, new ProgressArgs(1, 1, msiSession));
        }

        /// <summary>
        /// Remove Desktop Appliance deployment containing Worker's Edition components.
        /// Prior implementations saved the 'DeployFolder' site feature instance data (entire Desktop Applianced installed 
        /// product folder) in the backup snapshot. This leads to files lingering after the installation has completed.
        /// Only remove if empty.
        /// </summary>        
        private void CleanUpDesktopApplianceFolders(Version version)
        {
            // Best effort: any exception is traced and swallowed, so leftover folder cleanup
            // cannot fail the installation.
            TraceLine("[ConfigurationController::CleanUpDesktopApplianceFolders] starts");

            try
            {
                TraceLine("[ConfigurationController::CleanUpDesktopApplianceFolders] InstalledVersions.Count is {0}", InstalledVersions.Count);

                if (InstalledVersions.Count > 0)
                {
                    // Same selection rule as ConfigurePreInstallConfiguration; the Desktop
                    // Appliance instances are read from that snapshot's framework controller, not
                    // from the live one.
                    var installFoundAt = InstalledVersions.Keys.Where(key => key <= version).Max();

                    if (installFoundAt != null)
                    {
                        TraceLine("[ConfigurationController::CleanUpDesktopApplianceFolders] {0} previous installation configurations found. Using version {1}.", InstalledVersions.Count, installFoundAt);

                        var desktopApplianceInstances = InstalledVersions[installFoundAt].FrameworkController.GetInstancesOfClass(InstallConstants.DesktopApplianceGuid);

                        TraceLine("Found {0} Desktop Appliance site instances.", desktopApplianceInstances.Count);

                        RemoveDesktopApplianceFolders(desktopApplianceInstances);
                    }
                    else
                    {
                        TraceLine("[ConfigurationController::CleanUpDesktopApplianceFolders] Unable to check /delete Desktop Appliance folder as no previous cached version data found.", version);
                    }
                }
            }
            catch (Exception e)
            {
                TraceLine("[ConfigurationController::CleanUpDesktopApplianceFolders] Caught exception: " + e);
            }
            finally
            {
                TraceLine("[ConfigurationController::CleanUpDesktopApplianceFolders] ends");
            }
        }

        private void RemoveDesktopApplianceFolders(IEnumerable<IFeatureInstance> desktopApplianceInstances)
        {
            foreach (var featureInstance in desktopApplianceInstances)
            {
                // Only folders holding no files at any depth are deleted; empty subfolders do not
                // count and the recursive delete removes them with the root. A folder with two
                // empty subfolders goes, one with a single file anywhere below it stays.
                var deployFolder = featureInstance.Data["DeployFolder"];
                TraceLine("[ConfigurationController::RemoveDesktopApplianceFolders] Desktop Appliance folder path is '{0}'", deployFolder);

                if (!String.IsNullOrEmpty(deployFolder) && Directory.Exists(deployFolder))
                {
                    int fileCount = Directory.GetFiles(deployFolder, "*", SearchOption.AllDirectories).Count();
                    TraceLine("[ConfigurationController::RemoveDesktopApplianceFolders] Found {0} files under Desktop Appliance site path '{1}'", fileCount, deployFolder);

                    if (fileCount == 0)
                    {
                        TraceLine("[ConfigurationController::RemoveDesktopApplianceFolders] Deleting Desktop Appliance root folder: '{0}'", deployFolder);
                        Directory.Delete(deployFolder, true);
                    }
                    else
                    {
                        TraceLine("[ConfigurationController::RemoveDesktopApplianceFolders] Found {0} files so not deleting Desktop Appliance root folder: '{1}'", fileCount, deployFolder);
                    }
                }
                else
                {
                    TraceLine("[ConfigurationController::RemoveDesktopApplianceFolders] Folder path empty or not found on disk: '{0}'", deployFolder);
                }
            }
        }

        /// <summary>
        /// Configure the installation from previously backed up data. The configuration must be saved after this operation is
        /// performed.
        /// </summary>
        public void ConfigureInstallation(Version version)
        {          
            // Wraps the work in a file tracer, and traces then rethrows any failure so the
            // installer sees the error.
            using (InstallControllerTracer.GetFileTracerWrapper(TracerFile("ConfigureInstallation"), "ConfigureInstallation", true))
            {
                try
                {
                    if (InstalledVersions.Count > 0)
                    {
                        // Same selection rule as ConfigurePreInstallConfiguration; if no snapshot
                        // is at or below version, Max yields null and only a trace is written, and
                        // with no snapshots at all nothing happens.
                        var versionKeys =
                            InstalledVersions.Keys.Where(key => key <= version).ToList();
                        var installFoundAt = versionKeys.Max();
                        if (installFoundAt != null)
                            {
                                TraceLine("[ConfigurationController::ConfigureInstallation] {0} previous installation configurations found. Using version {1}.", InstalledVersions.Count, installFoundAt);
                                ExecuteConfigureInstallation(InstalledVersions[installFoundAt], version);
                            }
                            else
                                TraceLine("[ConfigurationController::ConfigureInstallation] Unable to configure installation for version '{0}' as no upgradable content found.", version);
                    }
                }
                catch (Exception e)
                {
                    TraceLine("[ConfigurationController::ConfigureInstallation] An error occurred configuring the installation: {0}", e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Pass-through to RegistryUtils that fills the lookup from the current registry; the
        /// lookup object is what carries the values to WriteRegistryValuesToPreserve.
        /// </summary>
        public void PopulateRegistryValuesToPreserve(
            Configuration.PreserveRegistryLookup registryLookup)
        {
            RegistryUtils.ReadRegistryValues(registryLookup);
        }

        public void WriteRegistryValuesToPreserve(
            Configuration.PreserveRegistryLookup registryLookup)
        {
            // Writes the values held in the lookup back to the registry through RegistryUtils.
            RegistryUtils.WriteRegistryValues(registryLookup);
        }

        /// <summary>
        /// Invokes the NotifyProgress event handler.
        /// </summary>
        private void SendProgressNotification(object sender, ProgressArgs args)
        {
            if (NotifyProgress != null)
                NotifyProgress(sender, args);
        }

        /// <summary>
        /// Executes the configuration.
        /// </summary>
        /// <param name="versionConfig">The version configuration.</param>
        /// <param name="installingVersion">The version being installed/upgraded.</param>
        private void ExecuteConfigureInstallation(VersionData versionConfig, Version installingVersion)
        {            
            // set properties
            foreach (var name in versionConfig.FrameworkController.FrameworkPropertyNames)
            {
                // Each framework property from the snapshot is written into the live controller,
                // replacing whatever value the new install had set.
                var value = versionConfig.FrameworkController.GetFrameworkProperty(name);

                TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Set property {0}={1}", name, value);
                CurrentController.SetFrameworkProperty(name, value);
            }

            // add tenants and certificates            
            TraceLine("[ConfigurationController::ExecuteConfigureInstallation] MultiTenancy {0}", CurrentController.IsMultipleTenancyMode);
            // Tenants and their certificate ownership are replayed only when the live controller
            // is in multi-tenancy mode; otherwise the snapshot's tenants are not restored.
            if (CurrentController.IsMultipleTenancyMode)
            {
                foreach (ReadonlyFrameworkTenant tenant in versionConfig.FrameworkController.Tenants)
                {
                    TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Adding tenant {0} -> {1}.", tenant.Id, tenant.Name);
                    CurrentController.AddTenant(tenant.Id, tenant.Name);
                    foreach (FrameworkTenantCertificate tenantCert in tenant.Certificates)
                    {
                        TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Adding tenant certificate {0}.", tenantCert.Thumbprint);
                        CurrentController.AddTenantCertificateOwnership(tenant.Id, tenantCert.Thumbprint);
                    }
                }
            }

            // The Storefront controller needs knowledge of the cluster. This should be populated from the persisted configuration.
            foreach (var repName in versionConfig.FrameworkController.ReplicatedFolderNames)
                CurrentController.SetReplicatedFolder(repName);

            // add site references
            TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Adding sites.");
            // Each site is set by id with its base URL as an absolute URI; a null reference is
            // passed through as is and traced as "null".
            foreach (Site site in versionConfig.FrameworkController.GetSites())
            {
                TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Adding site {0}, {1}, {2}.", site.SiteId, site.HostbaseUrl.AbsoluteUri, site.Reference == null ? "null" : site.Reference);
                CurrentController.SetSite(site.SiteId, site.HostbaseUrl.AbsoluteUri, site.Reference);
            }

            //Agent Installer-required pre-upgrade task must be executed before restoring instances
            //Yes, this is a bit hard-coded but we want to make sure the Broker service is disabled with zero effort
            if (versionConfig.FrameworkController.FeatureInstances.Count > 0)
            {
                // Runs only when the snapshot had feature instances, and before any class, group
                // or instance is restored.
                InstanceCreationTasks.ExecuteRequiredPreUpgradePowerShell(versionConfig.InstalledVersion, installingVersion, versionConfig.FrameworkController, CurrentController);
            }
            
            // restore feature classes
            RestoreFeatureClasses(versionConfig);
				    
            // restore service groups
            RestoreGroups(versionConfig);

            // restore feature instances
            RestoreFeatureInstances(versionConfig, installingVersion);

            // restore service account membership
            RestoreGroupMembership(versionConfig);

            // restore feature states
            RestoreFeatureState(versionConfig);           

            // restore certificates
            RestoreCertificates(versionConfig);
              
            // Classes, groups, instances, membership, feature state and certificates are restored
            // by this point; classes come before instances because RestoreFeatureInstances skips
            // any instance whose class is not installed, and groups come before membership. The
            // product's services stay stopped while backed-up files are copied back and
            // transformed, and start again after the post-upgrade task.
            StoreFrontServicesAction(ServiceAction.Stop);
            
            // restores Configuration data under in each deployed isntance
            RestoreInstanceBackups(versionConfig, installingVersion);

            //Agent Installer-required post-upgrade task must be executed with backed up instance data
            if (versionConfig.FrameworkController.FeatureInstances.Count > 0)
            {
                // Post-upgrade task runs after the instance files are back, while the product's
                // services are still stopped.
                InstanceCreationTasks.ExecuteRequiredPostUpgradePowerShell(versionConfig.InstalledVersion, installingVersion, versionConfig.FrameworkController, CurrentController);
            }              

            // Start failures are traced rather than thrown, so a service that is not installed
            // does not abort the upgrade.
            StoreFrontServicesAction(ServiceAction.Start);

            // there is no win32 method that tells us that all windows services have been stopped and restarted, except for iisreset.exe, 
            // but that completely restarts IIS. 
            // So with no obvious alternative the installer waits for the services to be stopped (because a resource is used), restarts 
            // them and then checks they are running - Wait for W3SVC, w3logsvc and WAS to be running.
            var servicesToRestart = new[] { W3LogServiceName, W3ServiceName, WASServiceName };
            TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Restart Services: {0}", servicesToRestart.ToArrayString(","));
            // The stopper stops the three IIS services when constructed; the body only traces, and
            // disposing the stopper brings them back, as the trace messages around it record.
            using (new ServiceUtilities.ServiceTemporaryStopper(servicesToRestart, false, msg =>
                TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Restarting Services - Error: {0}", msg), msg =>
                TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Restarting Services - {0}", msg)))
            {
                TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Stopped Services: {0}. Now restart them.", servicesToRestart.ToArrayString(","));
            }

            TraceLine("[ConfigurationController::ExecuteConfigureInstallation] Restarted Services: {0}", servicesToRestart.ToArrayString(","));
        }

        /// <summary>
        /// Create groups
        /// </summary>
        /// <param name="versionConfig"></param>
        private static void RestoreGroups(VersionData versionConfig)
        {
            // Creates each backed-up local group; members are added later by
            // RestoreGroupMembership, once the instances exist.
            foreach (var group in versionConfig.ServiceGroups)
            {
                LocalGroupManager.CreateGroup(group.Name, group.Description, true);
            }
        }

        /// <summary>
        /// Restore group membership
        /// </summary>
        /// <param name="versionConfig"></param>
        private static void RestoreGroupMembership(VersionData versionConfig)
        {
            // Adds every recorded member to its group by group name; relies on RestoreGroups
            // having created the groups first.
            versionConfig.ServiceGroups.ForEach(account => account.Members.ForEach(member =>
                LocalGroupManager.AddMember(member, account.Name, true)));
        }

        /// <summary>
        /// Restore feature state
        /// </summary>
        /// <param name="versionConfig"></param>
        private void RestoreFeatureState(VersionData versionConfig)
        {            
            // A missing snapshot or feature state controller is traced and skipped; otherwise Save
            // writes the snapshot's feature states, and any failure is traced and swallowed.
            if (versionConfig == null || versionConfig.FeatureStateController == null)
            {
                TraceLine("[ConfigurationController::RestoreFeatureState] Feature state controller not initialized");
                return;
            }

            try
            {
                TraceLine("[ConfigurationController::RestoreFeatureState] Restoring feature states.");
                versionConfig.FeatureStateController.Save();
            }
            catch (Exception)
            {
                TraceLine("[ConfigurationController::RestoreFeatureState] feature state controller not initialized");
            }
        }

        /// <summary>
        /// Starts, stops or restarts the Services used by StoreFront
        /// </summary>
        private void StoreFrontServicesAction(ServiceAction action)
        {
            TraceLine("[ConfigurationController::StoreFrontServicesAction] action: {0} starting...", action);

            // Up to 2 messages are sent for each service instance that exists.
            var services = CurrentController.GetWindowsServiceInstances();
            // Two notifications per service, one before and one after its action: with 3 services
            // the total is 6 and the counter runs 0 to 5.
            var totalMessages = services.Count * 2;
            SendProgressNotification(this, new ProgressArgs(totalMessages, 0, msiSession));

            var messagesIsSent = 0;
            // The service name comes from each instance's WindowsServiceName read-only value.
            foreach (var serviceName in services.Select(serviceInstance => serviceInstance.ReadOnlyData["WindowsServiceName"]))
            {
                SendProgressNotification(this, new ProgressArgs(totalMessages, messagesIsSent++, msiSession));

                switch (action)
                {
                    case ServiceAction.Stop:
                        TraceLine("[ConfigurationController::StoreFrontServicesAction] Stopping the service '{0}'.", serviceName);
                        // Stop failures are not caught, so they abort
                        // ExecuteConfigureInstallation; start and restart failures are only
                        // traced.
                        ServiceUtilities.StopService(serviceName, false);
                        break;

                    case ServiceAction.Start:
                        // Start will fail if the RFProf.ExchangeCallback.0 (whatever it is called) service is not installed. 
                        // if this is the case we're installing for the first time so it doesn't matter
                        TraceLine("[ConfigurationController::StoreFrontServicesAction] Starting the service '{0}'.", serviceName);
                        try
                        {
                            ServiceUtilities.StartService(serviceName, true);
                        }
                        catch (Exception ex)
                        {
                            TraceLine("[ConfigurationController::StoreFrontServicesAction] Unable to start the service '{0}'. {1}", serviceName, ex);
                        }

                        break;

                    case ServiceAction.Restart:
                        try
                        {
                            TraceLine("[ConfigurationController::StoreFrontServicesAction] Stopping the service '{0}'.", serviceName);
                            ServiceUtilities.StopService(serviceName, false);

                            TraceLine("[ConfigurationController::StoreFrontServicesAction] Starting the service '{0}'.", serviceName);
                            ServiceUtilities.StartService(serviceName, true);
                        }
                        catch (Exception ex)
                        {
                            TraceLine("[ConfigurationController::StoreFrontServicesAction] Unable to restart the service '{0}'. {1}", serviceName, ex);
                        }

                        break;
                }

                SendProgressNotification(this, new ProgressArgs(totalMessages, messagesIsSent++, msiSession));

                TraceLine("[ConfigurationController::StoreFrontServicesAction] action: {0} complete", action);
            }
        }

        private void RestoreFeatureClasses(VersionData versionConfig)
        {
            // Reversing the uninstall list gives the install order, the opposite of the order in
            // which the classes would be removed.
            var uninstallOrder = versionConfig.FrameworkController.BuildFeatureClassUninstallList().Reverse();
            
            var classes = uninstallOrder.Select(guid => versionConfig.FrameworkController.GetClass(guid)).ToList();

            // May add dependencies and reorder the list in place before anything is installed.
            UpdateClassDependencyChainForUpgrade(classes);

            // Package files are looked up by name in FeaturePackages under the framework install
            // location, not in the snapshot folder.
            var packageFolder = Path.Combine(RegistryUtils.GetFrameworkInstallLocation(), "FeaturePackages");
            SendProgressNotification(this, new ProgressArgs(classes.Count, 0, msiSession));

            var sendProgressMessage = 0;
            // Restore the file based classes
            foreach (var cls in classes.Where(cls => CurrentController.GetClass(cls.Type) == null && !InstallConstants.ObsoleteFeatures.Contains(cls.Type)))
            {
                // Only classes not yet installed and not obsolete reach here; a missing package
                // file is traced and skipped, while an install failure is traced and rethrown.
                var packageFileName = Path.Combine(packageFolder, cls.PackageFilename);

                if (File.Exists(packageFileName) && CurrentController.GetClass(cls.Type) == null)
                {
                    
                    TraceLine("[ConfigurationController::ExecuteConfiguration] Install feature package '{0}'.", packageFileName);
                    try
                    {
                        CurrentController.InstallFeatureClassFromFile(packageFileName);
                    }
                    catch (Exception ex)
                    {
                        TraceLine("[ConfigurationController::ExecuteConfiguration] Exception occurred installing feature package '{0}'. {1}", packageFileName, ex);
                        throw;
                    }
                }
                else
                {
                    TraceLine("[ConfigurationController::ExecuteConfiguration] Existing feature package '{0}' not found or already installed. Upgrade of feature may not be required.", packageFileName);
                }

                // Progress counts each considered class, whether installed or skipped.
                SendProgressNotification(this, new ProgressArgs(classes.Count, sendProgressMessage++, msiSession));
            }

            // Reload so RestoreFeatureInstances sees the classes installed above.
            CurrentController.Load();
        }
		
        /// <summary>
        /// HACK: This method simply tweaks any cluster management or subscription store class instances 
        /// to make sure they are created correctly for a stver upgrade.
        /// </summary>
        /// <param name="classes"></param>
        private static void UpdateClassDependencyChainForUpgrade(List<FeatureClass> classes)
        {
            //Add PNRS dependency only if it does not have a direct relationship to CMD.
            var clusterManagementClass = classes.FirstOrDefault(c => c.Type == ClusterManagementGuid);
            // Nothing changes unless the cluster management class is in the list. When it is, the
            // Pnrs and subscription store classes each get an indirect dependency on it unless one
            // already exists, and the list is re-sorted into install order.
            if (clusterManagementClass != null)
            {
                var pnreClass = classes.FirstOrDefault(c => c.Type == PnrsClassGuid);
                if (pnreClass != null)
                {
                    if (pnreClass.ClassDependencies.All(fd => fd.DependentId != ClusterManagementGuid))
                    {
                        pnreClass.ClassDependencies.Add(new FeatureDependency
                        {
                            DependentId = clusterManagementClass.Type,
                            IsDirect = false
                        });
                    }
                }

                pnreClass = classes.FirstOrDefault(c => c.Type == SubscriptionStoreClassGuid);
                if (pnreClass != null)
                {
                    if (pnreClass.ClassDependencies.All(fd => fd.DependentId != ClusterManagementGuid))
                    {
                        pnreClass.ClassDependencies.Add(new FeatureDependency
                        {
                            DependentId = clusterManagementClass.Type,
                            IsDirect = false
                        });
                    }
                }
                
                // The list is cleared and refilled rather than reassigned because the caller holds
                // the same List reference and reads the new order from it.
                var ordered = FeatureDependencyHelper.GetClassUninstallOrder(classes).Reverse();
                var reordered = ordered.Select(guid => classes.First(c => c.Type == guid)).ToList();

                classes.Clear();
                classes.AddRange(reordered);
            }
        }

        /// <summary>
        /// HACK: This method simply tweaks any cluster management or subscription store class instances 
        /// to make sure they are created correctly for a stver upgrade.
        /// </summary>
        /// <param name="featureInstances"></param>
        private static void UpdateFeatureDependencyChainForUpgrade(List<IFeatureInstance> featureInstances)
        {
            //Add PNRS dependency only if it does not have a direct relationship to CMD.
            var dependentInstance = featureInstances.FirstOrDefault(i => i.ClassType == ClusterManagementGuid);
            // Instance-level twin of UpdateClassDependencyChainForUpgrade: the dependency is added
            // to AdditionalInstanceDependencies by instance id, and the list is re-sorted in place
            // only when a cluster management instance exists.
            if (dependentInstance != null)
            {
                var pnreInstance = featureInstances.FirstOrDefault(i => i.ClassType == PnrsClassGuid);
                if (pnreInstance != null)
                {
                    if (pnreInstance.AdditionalInstanceDependencies.All(ad => ad.DependentId != dependentInstance.Id))
                    {
                        pnreInstance.AdditionalInstanceDependencies.Add(new FeatureDependency
                        {
                            DependentId = dependentInstance.Id,
                            IsDirect = false
                        });
                    }
                }

                pnreInstance = featureInstances.FirstOrDefault(i => i.ClassType == SubscriptionStoreClassGuid);
                if (pnreInstance != null)
                {
                    if (pnreInstance.AdditionalInstanceDependencies.All(ad => ad.DependentId != dependentInstance.Id))
                    {
                        pnreInstance.AdditionalInstanceDependencies.Add(new FeatureDependency
                        {
                            DependentId = dependentInstance.Id,
                            IsDirect = false
                        });
                    }
                }

                // Reversed removal order gives creation order, matching how
                // RestoreFeatureInstances builds the list it passes in.
                var ordered = FeatureUtils.SortFeatureInstancesIntoRemovalOrder(featureInstances).Reverse();

                featureInstances.Clear();
                featureInstances.AddRange(ordered);
            }
        }

        /// <summary>
        /// Restore instances using the backed up configuration
        /// </summary>
        private void RestoreFeatureInstances(VersionData versionConfig, Version installingVersion)
        {
            // Creation order is the reverse of removal order; parents looked up below through
            // CurrentController.GetInstance must already have been restored for the lookup to find
            // them.
            var orderedFeatureInstances = FeatureUtils.SortFeatureInstancesIntoRemovalOrder(versionConfig.FrameworkController.FeatureInstances).Reverse().ToList();

            UpdateFeatureDependencyChainForUpgrade(orderedFeatureInstances);

            SendProgressNotification(this, new ProgressArgs(orderedFeatureInstances.Count, 0, msiSession));

            var sendProgressNotificationMsgCount = 0;
            foreach (var featureInstance in orderedFeatureInstances)
            {
                // An instance is restored only if its class is installed, its id is not already
                // present so repeated runs skip it, it is not obsolete, and its class is not a
                // single-instance class InstanceCreationTasks already created.
                var catalog = CurrentController.GetClass(featureInstance.ClassType);

                // restore if feature class 
                if (CurrentController.GetClass(featureInstance.ClassType) != null && 
                    CurrentController.GetInstance(featureInstance.Id) == null && 
                    !InstallConstants.ObsoleteFeatures.Contains(featureInstance.ClassType) &&
                    !InstanceCreationTasks.SingleInstanceClassesCreated.Contains(featureInstance.ClassType))
                {
                    TraceLine("[ConfigurationController::RestoreFeatureInstances] Restoring feature instance '{0} - {1}'.", featureInstance.Id, catalog.Name);

                    // add classes feature classes properties
                    IFeatureInstance newInstance;
                    // Backed-up read-only data is the base and class properties override it:
                    // backup Port=80 plus class properties Port=443 and Mode=x gives Port=443 and
                    // Mode=x.
                    var newProperties = new Dictionary<string, string>(featureInstance.ReadOnlyData);
                    if (catalog.Properties != null)
                    {
                        TraceLine("Adding / Overriding feature class properties");

                        foreach (var property in catalog.Properties)
                        {
                            TraceLine("{0}: {1}", property.Name, property.Value);

                            if (newProperties.ContainsKey(property.Name))
                                newProperties[property.Name] = property.Value;
                            else
                                newProperties.Add(property.Name, property.Value);
                        }
                    }

                    // Instance data and parameter data come straight from the backup; only the
                    // read-only data is merged with class properties.
                    var instanceProperty = new InstanceProperties(featureInstance.Data, new ReadOnlyDictionary<string, string>(newProperties), featureInstance.ParameterData);

                    //Ensure that a valid value is applied to the TenantId property as this was either added in MultiTenant support or for 2.5 servers 
                    //for which the default tenant never existed in Framework.  
                    ReadOnlyDictionary<string, string> readonlyData = null;
                    ReadOnlyDictionary<string, string> parameterData = null;

                    // A missing Tenant value or one equal to Guid.Empty as a string is replaced
                    // with the default tenant id; otherwise readonlyData stays null and the
                    // coalescing below keeps the original dictionary.
                    if (!instanceProperty.ReadOnlyData.ContainsKey("Tenant") 
                        || instanceProperty.ReadOnlyData["Tenant"] == Guid.Empty.ToString())
                    {
                        TraceLine("[ConfigurationController::RestoreFeatureInstances] Setting ReadOnly tenant Id to default");
                        var adjustedReadonlyData = new Dictionary<string, string>(instanceProperty.ReadOnlyData);
                        adjustedReadonlyData["Tenant"] = FrameworkTenant.DefaultTenantId.ToString();
                        readonlyData = new ReadOnlyDictionary<string, string>(adjustedReadonlyData);
                    }

                    // Same rule for TenantId in the parameter data, kept separate so either
                    // dictionary can be replaced without the other.
                    if (!instanceProperty.ParameterData.ContainsKey("TenantId")
                        || instanceProperty.ParameterData["TenantId"] == Guid.Empty.ToString())
                    {
                        TraceLine("[ConfigurationController::RestoreFeatureInstances] Setting Parameter tenant Id to default");
                        var adjustedParameterData = new Dictionary<string, string>(instanceProperty.ParameterData);
                        adjustedParameterData["TenantId"] = FrameworkTenant.DefaultTenantId.ToString();
                        parameterData = new ReadOnlyDictionary<string, string>(adjustedParameterData);
                    }

                    instanceProperty = new InstanceProperties(instanceProperty.InstanceData, readonlyData ?? instanceProperty.ReadOnlyData, parameterData ?? instanceProperty.ParameterData);
                    //End of Site TenantId SetUp

                    IFeatureInstance parentInstance = null;
                    // A child instance attaches to its restored parent; a root instance that has a
                    // DeployFolder has that folder cleared instead, as the comment below explains.
                    if (featureInstance.ParentInstance != Guid.Empty)
                    {
                        parentInstance = CurrentController.GetInstance(featureInstance.ParentInstance);
                    }
                    else if (featureInstance.Data.ContainsKey("DeployFolder"))
                    {
                        // handle the case where this is the root instance, the deploy folder must be removed before 
                        // the instnace is created because the instance must be able to copy its original template to the 
                        // deploy directory when StoreFront is reinstalled.
                        var deployFolder = featureInstance.Data["DeployFolder"];

                        //MSI's need special treatment as the folder data contains multiple classes.
                        if (featureInstance.FeatureClass.TemplateFiles.Folders.Length == 0 && featureInstance.FeatureClass.TemplateFiles.Files.Length == 1 && featureInstance.FeatureClass.TemplateFiles.Files[0].Name.EndsWith("msi")) 
                        {
                            // A class whose template is exactly one file ending in msi and no
                            // folders keeps its deploy folder untouched.
                            TraceLine("[ConfigurationController::RestoreFeatureInstances] Detected MSI feature '{0} - {1}' deploy folder '{2}' ignored.", featureInstance.Id, catalog.Name, deployFolder);
                        }
                        else
                        {
                            if (Directory.Exists(deployFolder))
                            {
                                TraceLine("[ConfigurationController::RestoreFeatureInstances] Deploy directory for '{0} - {1}' exists so deleting.", featureInstance.Id, catalog.Name);
                                // Read-only files would make the recursive delete fail, so they
                                // are made writeable first; the wait makes sure the folder is gone
                                // before the instance copies its template back.
                                MakeFilesWriteable(deployFolder);
                                Directory.Delete(deployFolder, true);
                                FileUtilities.WaitForFolderToDisappear(deployFolder);
                            }
                        }
                    }
                    // The class builds the instance object with the original id; if it supports
                    // IFeatureInstanceUpdate it gets PreDeployUpdate with the snapshot version,
                    // the installing version and parameters from GenerateUpgradeDeployParameters.
                    var instanceUpdate = catalog.CreateInstance(parentInstance, instanceProperty, featureInstance.Id) as IFeatureInstanceUpdate;

                    if (instanceUpdate != null)
                        instanceUpdate.PreDeployUpdate(
                            versionConfig.InstalledVersion,
                            installingVersion,
                            GenerateUpgradeDeployParameters(versionConfig));

                    // When the object cannot update itself or PreDeployUpdate left it undeployed,
                    // the controller creates and deploys it with the original id; otherwise the
                    // controller is reloaded to pick up what PreDeployUpdate deployed.
                    if (instanceUpdate == null || !instanceUpdate.IsDeployed)
                    {
                        TraceLine("[ConfigurationController::RestoreFeatureInstances] Re-creating instance for deployment '{0} - {1}'", featureInstance.Id, catalog.Name);
                        newInstance = CurrentController.CreateInstance(catalog, parentInstance, instanceProperty, featureInstance.Id, true);
                    }
                    else
                    {
                        // The instance may have been deployed in PreDeployUpdate
                        TraceLine("[ConfigurationController::RestoreFeatureInstances] Using pre-deploy instance '{0} - {1}'", featureInstance.Id, catalog.Name);
                        CurrentController.Load();
                        newInstance = CurrentController.GetInstance(featureInstance.Id);
                    }

                    // An existing pool with the backed-up name and the v4.0 runtime is reused,
                    // otherwise one is created with the backed-up account; the web application
                    // found by SiteID and VirtualPath is switched only when it uses a different
                    // pool.
                    if (versionConfig.ServiceAppPools.ContainsKey(newInstance.Id))
                    {
                        TraceLine("[ConfigurationController::RestoreFeatureInstances] Restoring AppPools for '{0} - {1}'.", featureInstance.Id, catalog.Name);
                        var siteAppPool = versionConfig.ServiceAppPools[newInstance.Id];
                        var manager = IisManagerFactory.Create();
                        // We prefer App pools that are set to use the v4 managed runtime. If we already have one - use it.
                        IAppPool appPool = manager.ApplicationPools.FirstOrDefault(pool => pool.Name.Equals(siteAppPool.Name) && pool.ManagedRuntimeVersion == AspNet4ManagedRuntimeVersion) ??
                            manager.CreateAppPool(siteAppPool.Name, siteAppPool.Account, null);

                        // SiteID is parsed as a long, so a non-numeric value throws and ends the
                        // restore.
                        var webApp = manager.FindApplication(long.Parse(newInstance.Data["SiteID"]), newInstance.Data["VirtualPath"]);
                        if (!webApp.AppPool.Equals(appPool.Name))
                        {
                            TraceLine("[ConfigurationController::RestoreFeatureInstances] Setting AppPool for website '{0} - {1}'.", webApp.Name, appPool.Name);
                            manager.SetApplicationPool(webApp, appPool);
                        }
                    }

                    // StorefrontDesktopAppliance WebApp feature includes <Form.Redirect /> element in configuration template containing
                    // a fixed form redirection controller path value (/cgi-bin/login.pl).  When surfacing in UI as a user setting, this configuration
                    // is made visible and the deployed configuration file is updated with the custom path.
                    // Add any properties which exits in the upgrading version but not in the new install.
                    var additionalPropertyKeys = featureInstance.Data.Keys.Where(keyName => !newInstance.Data.ContainsKey(keyName));

                    // Keys present in the backup but absent from the new instance are added with
                    // their backed-up values; keys the new instance already has keep their new
                    // values.
                    foreach (var keyName in additionalPropertyKeys)
                        newInstance.Data.Add(keyName, featureInstance.Data[keyName]);
                    // Translation runs after the merge so it sees both the new keys and the
                    // carried-over ones.
                    InstancePropertyTranslationTasks.TranslateProperties(newInstance, CurrentController, newInstance.Data);

                    // Progress counts only restored instances; skipped ones send nothing.
                    SendProgressNotification(this, new ProgressArgs(orderedFeatureInstances.Count, sendProgressNotificationMsgCount++, msiSession));
                }
            }

            // Final reload so RestoreInstanceBackups sees every restored instance.
            CurrentController.Load();
        }

        /// <summary>
        /// Walks the whole tree, making every file in the folder and its subfolders writeable
        /// through FileUtilities.SetWriteable.
        /// </summary>
        private void MakeFilesWriteable(string folder)
        {
            var files = Directory.GetFiles(folder);
            foreach (var file in files)
            {
                FileUtilities.SetWriteable(Path.Combine(folder, file));
            }

            var subDirs = Directory.GetDirectories(folder);
            foreach (var subFolder in subDirs)
            {
                MakeFilesWriteable(Path.Combine(folder, subFolder));
            }
        }
        /// <summary>
        /// Restores instances of stateless classes
        /// </summary>
        private void RestoreInstanceBackups(VersionData versionConfig, Version installingVersion)
        {
            TraceLine("[ConfigurationController::RestoreInstanceBackups] Restoring instance backups for version {0}", installingVersion);
            SendProgressNotification(this, new ProgressArgs(versionConfig.InstanceBackups.Count, 0, msiSession));
            int sendProgressNotificationMsgCount = 0;

            var instanceName = string.Empty;
            try
            {
                // Root instances come first, because OrderBy puts false before true on the
                // ParentInstance test; instances of single-instance classes created by
                // InstanceCreationTasks are skipped.
                foreach (var instance in CurrentController.FeatureInstances.OrderBy(inst => inst.ParentInstance != Guid.Empty)
                    .Where(inst => !InstanceCreationTasks.SingleInstanceClassesCreated.Contains(inst.ClassType)))
                {
                    ServiceInstance backup;
                    // Instances with no backup skip the file copy but still get the update calls
                    // and transformations below.
                    versionConfig.InstanceBackups.TryGetValue(instance.Id, out backup);

                    if (backup != null)
                    {
                        TraceLine("[ConfigurationController::RestoreInstanceBackups] Restoring backup for '{0}'.", instance.Id);
                        // The snapshot's recorded config file name decides which .config file is
                        // mapped onto the template's config name.
                        var backupFileName = Path.GetFileName(backup.ConfigFile);
                        var instanceConfigFolder = instance.Data["DeployFolder"];
                        instanceName = String.Format("{0}-{1}", instance.Id, instanceConfigFolder);
                        var backupFolder = backup.BackupFolder;

                        foreach (var configurationFile in backup.Files)
                        {
                            TraceLine("[ConfigurationController::RestoreInstanceBackups] Copying file: '{0}'.", configurationFile);

                            var sourceConfigFileName = string.Empty;
                            var restoreToClassFolder = false;
                            var restoreFileName = Path.GetFileName(configurationFile);

                            // For a .config file, sourceConfigFileName becomes the first template
                            // file ending in .config; when this file's name differs from the
                            // recorded config file name, it goes to its mirrored path instead.
                            if (configurationFile.EndsWith(".config", StringComparison.OrdinalIgnoreCase))
                            {
                                foreach (var templateFile in instance.FeatureClass.TemplateFiles.Files.Where(templateFile => templateFile.Name.EndsWith(".config", StringComparison.OrdinalIgnoreCase)))
                                {
                                    sourceConfigFileName = templateFile.Name;
                                    break;
                                }

                                if (!backupFileName.Equals(restoreFileName, StringComparison.OrdinalIgnoreCase))
                                    restoreToClassFolder = true;
                            }

                            // Mirrored destination: with backup folder B, instance id G and deploy
                            // folder D, B\G\sub\a.xml goes to D\sub\a.xml. The recorded config
                            // file instead goes to D plus the template's config name.
                            var relativeBackupFolder = Path.Combine(backupFolder, instance.Id.ToString());
                            var fiDest = new FileInfo(restoreToClassFolder || String.IsNullOrEmpty(sourceConfigFileName) ?
                                configurationFile.Replace(relativeBackupFolder, instanceConfigFolder).TrimStart('\\') :
                                    Path.Combine(instanceConfigFolder, sourceConfigFileName).TrimStart('\\'));

                            var fiSrc = new FileInfo(configurationFile);

                            // The recorded config file is copied only when the template lists a
                            // file with the destination name; otherwise it is skipped, leaving the
                            // deployed file as it is.
                            if (fiSrc.Extension.Equals(".config", StringComparison.OrdinalIgnoreCase) && !restoreToClassFolder)
                            {
                                // only copy config files that exists in the template, leave others since it could 
                                // be content/log.
                                var configFileExistsInTemplate = instance.FeatureClass.TemplateFiles.Files.Any(fi => fi.Name.Equals(fiDest.Name, StringComparison.OrdinalIgnoreCase))
                                    && !String.IsNullOrEmpty(sourceConfigFileName);
                                if (!configFileExistsInTemplate) continue;
                            }

                            // Creates missing target folders so the copy below does not fail for
                            // subfolders the new deployment lacks.
                            if (fiDest.Directory != null && !fiDest.Directory.Exists)
                            {
                                Directory.CreateDirectory(fiDest.Directory.FullName);
                            }

                            try
                            {
                                // The backup is decrypted only for the copy; the finally block
                                // re-encrypts it even when the copy or the permission step throws.
                                DPAPIUtils.DecryptFile(fiSrc.FullName);

                                // restores the file data.
                                File.Copy(fiSrc.FullName, fiDest.FullName, true);

                                // move the file permissions from the source (for permantly deployed instances) nothing changes,
                                // for isolated instances these are copied into the backup as part of the backup process so will be 
                                // copied back in when the backups are.
                                AccountUtils.CopyFilePermissions(fiSrc, fiDest);
                            }
                            finally
                            {
                                DPAPIUtils.EncryptFile(fiSrc.FullName);
                            }
                        }
                    }

                    // Runs for every updatable instance, with or without a backup, after its files
                    // have been restored.
                    var instanceUpdatable = instance as IFeatureInstanceUpdate;
                    if (instanceUpdatable != null)
                        instanceUpdatable.PostDeployUpdateConfigurationRestore(
                            versionConfig.InstalledVersion,
                            installingVersion,
                            GenerateUpgradeDeployParameters(versionConfig));

                    // distinct in case there are duplicate definitions in the transformation document.
                    var transformations =
                        instance.FeatureClass.TransformationDefinitions.Select(feat => feat.TargetFile).Distinct().ToList();

                    // Target files are resolved against the root parent's deploy folder, not the
                    // instance's own.
                    var rootParent = CurrentController.GetRootParentInstance(instance);
                    var rootDeployFolder = rootParent.Data["DeployFolder"];

                    foreach (var file in transformations)
                    {
                        // if this method is being used then the installing version is different from the last so we use the extremes since
                        // multiple transforms are possible in different versions.
                        var fileToTransform = Path.Combine(rootDeployFolder, file);
                        // Only transforms whose ToVersion is newer than the snapshot version
                        // apply, oldest first: installed 3.0 with transforms to 2.5, 4.0 and 3.5
                        // runs 3.5 then 4.0. Transform failures are traced and rethrown.
                        var relevantTransformations = instance.FeatureClass.TransformationDefinitions.Where(tran => tran.TargetFile == file).Where(
                            ver => new Version(ver.ToVersion) > versionConfig.InstalledVersion).OrderBy(ver => new Version(ver.ToVersion)).ToList();

                        foreach (var transformationFile in relevantTransformations.Select(transformationDefinitionDto => Path.Combine(instance.FeatureClass.DirectoryPath, transformationDefinitionDto.TransformFile)))
                        {
                            TraceLine("[ConfigurationController::RestoreInstanceBackups] Transforming configuration File '{0}' with '{1}'.", fileToTransform, transformationFile);
                            try
                            {
                                TransformFile(fileToTransform, transformationFile);
                            }
                            catch (Exception ex)
                            {
                                TraceLine("[ConfigurationController::RestoreInstanceBackups] Exception Transforming configuration File '{0}' with '{1}'. {2}", fileToTransform, transformationFile, ex);
                                throw;
                            }
                        }

                        // Each target file is reversioned to the installing version even when no
                        // transform applied; the XmlDocument has no resolver, so external
                        // references are not fetched.
                        TraceLine("[ConfigurationController::RestoreInstanceBackups] Reversioning file {0}", fileToTransform);
                        var configLocation = new XmlDocument();
                        configLocation.XmlResolver = null;
                        configLocation.Load(fileToTransform);
                        configLocation = UpgradeUtilities.ReversionConfigFile(installingVersion, configLocation);
                        configLocation.Save(fileToTransform);
                    }
                }

                SendProgressNotification(this, new ProgressArgs(versionConfig.InstanceBackups.Count, sendProgressNotificationMsgCount++, msiSession));
            }
            catch (Exception e)
            {
                // Any failure in the loop is traced with the last instanceName set and rethrown,
                // so the remaining instances are not processed.
                TraceLine("[ConfigurationController::RestoreInstanceBackups] An error occurred restoring configuration for '{0}': {1}", instanceName, e);
                throw;
            }

            // After all instances are processed, each updatable instance gets PostDeployUpdate,
            // with a fresh parameter dictionary built for each one.
            CurrentController.FeatureInstances.OfType<IFeatureInstanceUpdate>().ToList().ForEach(itm => itm.PostDeployUpdate(
                versionConfig.InstalledVersion,
                installingVersion,
                GenerateUpgradeDeployParameters(versionConfig)));
        }

        /// <summary>
        /// Dispatches on the transformation file name: a name containing .xslt runs through
        /// XslCompiledTransform, one containing .merge goes to XmlModifier.Process, and any other
        /// name changes nothing.
        /// </summary>
        private static void TransformFile(string fileToTransform, string transformationFile)
        {
            if (transformationFile.Contains(".xslt"))
            {
                XPathDocument input;
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                // The input is read fully into an XPathDocument and the reader closed before the
                // writer opens the same path, since the output overwrites the input; DTDs are
                // ignored, no resolver is used and whitespace is preserved.
                using (var reader = XmlReader.Create(fileToTransform, readerSettings))
                {
                    input = new XPathDocument(reader, XmlSpace.Preserve);
                }

                var transform = new XslCompiledTransform();
                transform.Load(transformationFile);
                using (var output = XmlWriter.Create(fileToTransform, transform.OutputSettings))
                {
                    transform.Transform(input, null, output);
                    output.Close();
                }
            }
            else if (transformationFile.Contains(".merge"))
            {
                XmlModifier.Process(fileToTransform, transformationFile);
            }
        }

        /// <summary>
        /// Restores certificate settings
        /// </summary>
        private void RestoreCertificates(VersionData versionConfig)
        {
            // Each backed-up certificate is added only if no certificate with its thumbprint is in
            // the store; existing ones are left alone, key permissions included.
            ICertificateStore certificateStore = new CertificateStoreBase();
            foreach (var certificate in versionConfig.CertificateBackups)
            {
                var x509Cert = certificate.Certificate;

                if (certificateStore.GetCertificate(x509Cert.Thumbprint).Count == 0)
                {
                    TraceLine("[ConfigurationController::RestoreCertificates] Restoring certificate '{0} - {1}'.", x509Cert.Thumbprint, x509Cert.FriendlyName);
                    certificateStore.AddCertificate(x509Cert);

                    // Only RSA keys backed by a crypto service provider get permissions restored:
                    // every recorded account is granted GenericRead on the machine-store key
                    // container, opened as an existing key with its current security descriptor.
                    if (x509Cert.PrivateKey is RSACryptoServiceProvider privateKey)
                    {
                        var permissions = certificate.CertificatePermissions;
                        var cspParams = new CspParameters(privateKey.CspKeyContainerInfo.ProviderType, privateKey.CspKeyContainerInfo.ProviderName, privateKey.CspKeyContainerInfo.KeyContainerName)
                                            {
                                                Flags = CspProviderFlags.UseMachineKeyStore | CspProviderFlags.UseExistingKey, CryptoKeySecurity = privateKey.CspKeyContainerInfo.CryptoKeySecurity
                                            };
                        foreach (var permission in permissions)
                        {
                            TraceLine("[ConfigurationController::RestoreCertificates] Setting certificate permission '{0} - {1}'.", x509Cert.Thumbprint, permission);
                            cspParams.CryptoKeySecurity.AddAccessRule(new CryptoKeyAccessRule(permission, CryptoKeyRights.GenericRead, AccessControlType.Allow));
                        }

                        // this has a side effect of persisting the key container into the machine key sore.
                        using (new RSACryptoServiceProvider(cspParams))
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populate configuration controller with historical data by enumerating history folder.
        /// </summary>
        private void LoadConfiguration()
        {
            TraceLine("[ConfigurationController::LoadConfiguration] Loading backup history configuration");

            var di = new DirectoryInfo(backupRepository);
            // Created before the existence check, so a missing repository leaves an empty
            // dictionary rather than null.
            installedVersions = new Dictionary<Version, VersionData>();

            if (di.Exists)
            {
                foreach (var product in di.GetDirectories())
                {
                    try
                    {
                        var version = new Version(product.Name);
                        TraceLine("[ConfigurationController::LoadConfiguration] Loading backup configuration from: '{0}'", product.FullName);
                        installedVersions.Add(version, VersionData.Load(product.FullName, version, s => TraceLine(s)));
                    }
                    catch (Exception e)
                    {
                        TraceLine("[ConfigurationController::LoadConfiguration] Invalid version will be ignored: '{0}' Exception: {1}", product.FullName, e);
                    }
                }
            }
        }

        /// <summary>
        /// Traces a message to the log file if running as part of an msi installation.
        /// </summary>
        /// <param name="message">Messgae to trace.</param>
        /// <param name="args">Extra format arguments.</param>
        [System.ComponentModel.Localizable(false)]
        private void TraceLine(string message, params object[] args)
        {
            // Formatting is left to Session.Log; without a session the message is dropped.
            if (msiSession != null)
            {
                msiSession.Log(message, args);
            }
        }

        /// <summary>
        /// Creates a trace file name base on the usage provided.
        /// </summary>
        /// <param name="usage">The component using tracing.</param>
        /// <returns>A tracefile name.</returns>
        [System.ComponentModel.Localizable(false)]
        private static string TracerFile(string usage)
        {
            // Joins a fixed prefix and the usage with an underscore, so usage
            // ConfigureInstallation gives the prefix followed by _ConfigureInstallation.
            return string.Format("{0}_{1}", "StoreFrontInstallation", usage);
        }

        /// <summary>
        /// Gets the helper method that retrieves configuration for features.
        /// </summary>
        /// <param name="data">Version data instance</param>
        /// <returns>A dictionary keyed by instance id containing the configuration for instances.</returns>
        private static Dictionary<Guid, XmlDocument> GetConfigurationData(VersionData data)
        {
            // Maps each backed-up instance id to its configuration XmlDocument; handed to
            // instances under the Configuration key.
            return data.InstanceBackups.ToDictionary(bak => bak.Key, bak => bak.Value.ConfigurationFile);
        }
       
        /// <summary>
        /// Generates the upgrade deploy parameters.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GenerateUpgradeDeployParameters(VersionData data)
        {
            // Maps each class type in the snapshot to the ids of its instances there; a class with
            // no instances maps to an empty list.
            var instanceGuidDictionary = new Dictionary<Guid, List<Guid>>();
            foreach (var cls in data.FrameworkController.FeatureClasses)
            {
                var instancesGuids = data.FrameworkController.GetInstancesOfClass(cls.Type).Select(inst => inst.Id).ToList();
                instanceGuidDictionary.Add(cls.Type, instancesGuids);
            }
            // The two keys instance update calls receive: Configuration for backed-up
            // configuration documents and Features for the class-to-instance map.
            var parameters = new Dictionary<string, object>
            {
                {"Configuration", GetConfigurationData(data)},
                {"Features", instanceGuidDictionary}
            };
            return parameters;
        }
    }
}
