/*
 * Creates a StoreFront deployment on an IIS site and writes the resulting deployment object to the
 * pipeline. It first checks that the site has no deployment and that another site may be added,
 * then fills in the host base URL, asks for confirmation, and, for the first site only, installs
 * every package in the packages directory that is not toggled off and opens the port-sharing
 * firewall rule. It then registers the site with the framework. For the first site it also saves
 * cluster-wide framework properties and, except on cloud servers, installs nine services in a
 * fixed order, advancing one shared progress record after each. Every new site then gets the
 * Roaming service, and any failure after the first checks removes the site's configuration and is
 * reported as a non-terminating error.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Abstractions.Exceptions;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.DatabaseProvider;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.ZipPackage;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.StoreFront.AGServices;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.StoreFront.ConfigurationManager.PowerShell;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using HostUtilities = Obrotro.StoreFrontConfiguration.HostUtilities;
using Obrotro.StoreFront.Exceptions;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Properties;
using Obrotro.StoreFront.Roaming;
using Obrotro.StoreFront.ServerGroup.Cmdlets;
using Obrotro.StoreFront.WindowsServices.ConfigurationReplication;
using Obrotro.StoreFront.WindowsServices.CredentialWallet;
using Obrotro.StoreFront.WindowsServices.Domain;
using Obrotro.StoreFront.WindowsServices.Pnrs;
using Obrotro.StoreFront.WindowsServices.ServiceMonitor;
using Obrotro.StoreFront.WindowsServices.SubscriptionsStore;
using Obrotro.StoreFrontConfiguration;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.ServiceProcess;

namespace Obrotro.StoreFront
{
    /// <summary>
    /// Create a new StoreFront deployment.
    /// </summary>
    [CmdletDescription(
        "Create a new StoreFront deployment",
        "Creates a new StoreFront deployment with the required features installed and configured."
        )]
    [CmdletExample(
            ExampleName ="Create a new deployment",
            ExampleCommand = "Add-STFDeployment https://example.storefront.com -Confirm:$false",
            ExampleRemarks = "Creates a new StoreFront server that will be accessed by Receivers using the url https://example.storefront.com.",
            ExampleOutput =
            "HostbaseUrl             : https://example.storefront.com/\r\n" +
            "IISSiteId               : 1\r\n" +
            "DeploymentExists        : True\r\n" +
            "InstalledFeatureClasses : {WebApplication, WING, XmlServiceAuthentication, ResourcesCommon...}\r\n" +
            "FeatureClassInstances   : {82545fc5-2809-4d69-941f-21163d8bca30, a56e0a1b-661b-4cd9-8802-89e34c0e989f,\r\n" +
            "                          ad5777f8-573c-4b1c-b608-32e16068f80b, 1406c90b-095f-4ea4-9b24-ec3ccc590cc1...}"
            )]
    [Cmdlet(VerbsCommon.Add, "STFDeployment", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [OutputType(typeof(StoreFrontDeployment))]
    public class AddDeployment : DeploymentBase
    {
        #region Constants
        /// <summary>
        /// Registry key whose IsEnabled value is set to "False" when the first site is configured.
        /// </summary>
        public const string ClusterPluginKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\OneTimeConfiguration";

        /// <summary>
        /// Framework property names under which the first site stores the cluster id, host base URL
        /// and IIS site id.
        /// </summary>
        public const string FrameworkClusterPropertyKey = @"ClusterId";
        public const string FrameworkHostBaseUrlPropertyKey = @"HostBaseUrl";
        public const string FrameworkIisWebSiteIdPropertyKey = @"SelectedIISWebSiteId";

        /// <summary>
        /// Framework property set to MultiTenantMode or FullConfiguration, depending on the
        /// StoreFrontCloudDeployment toggle.
        /// </summary>
        public const string AdminConsoleOperationMode = "AdminConsoleOperationMode";

        private const string RoamingVirtualPath = @"/Obrotro/Roaming";

        private const string FullConfiguration = "Full";

        private const string MultiTenantMode = "MultipleTenant";
        
        private const string NetTcpServiceName = @"NetTcpPortSharing";
        private const string ConfigurationAPIModule = @"Modules\Obrotro.StoreFront.ConfigurationApi\Obrotro.StoreFront.ConfigurationApi.psd1";
        #endregion

        #region Cmdlet Parameters

        /// <summary>
        /// The IIS site id of the deployment.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The IIS site id of the deployment")]
        public long SiteId { get; set; }

        /// <summary>
        /// The Hostbase Url for the deployment.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Url used to access the StoreFront server group")]
        [ValidateNotNull]
        [ValidateHostbaseUrl(allowNullHostbaseUrl: true)]
        public string HostBaseUrl { get; set; }

        /// <summary>
        /// Parsed again from HostBaseUrl on every read, so it always matches the current string,
        /// including after it has been replaced by the suggested URL.
        /// </summary>
        private Uri HostBaseUri
        {
            get
            {
                return HostUtilities.ValidateHostBaseUrl(HostBaseUrl);
            }
        }
        
        #endregion

        #region Private Fields

        /// <summary>
        /// Install locations read from DSRegistry when the cmdlet object is built; services go into
        /// subfolders of servicesPath and packagesPath is scanned for *.zip packages.
        /// </summary>
        private readonly String ModulesPath = Obrotro.DeliveryServices.Framework.Install.DSRegistry.GetRegistry().Path.PowerShellSdkPath;
        private readonly String installPath = DSRegistry.GetRegistry().Path.InstallDir;
        private readonly String servicesPath = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Services");
        private readonly String packagesPath = DSRegistry.GetRegistry().Path.PackagesPath;

        /// <summary>
        /// Static, so every instance shares it; ProcessRecord replaces it before any progress is
        /// written, and NotifyProgress mutates it.
        /// </summary>
        private static ProgressRecord deploymentProgress;
        /// <summary>
        /// Count of remaining NotifyProgress calls that get one extra percent, so that the
        /// increments still add up to 100 when 100 does not divide evenly by the step count.
        /// </summary>
        private int progressRemainder;
        /// <summary>
        /// Both flags come from ServerInfo in the constructor; isCloud skips the service installs
        /// and lifts the single-site limit.
        /// </summary>
        private readonly bool isDomainJoined;

        private readonly bool isCloud;

        #endregion

        public AddDeployment()
        {
            var serverInfo = new ServerInfo();
            isDomainJoined = serverInfo.IsDomainJoined;
            isCloud = serverInfo.IsCloudServer;
            // Default that PowerShell parameter binding overwrites when -SiteId is given.
            SiteId = IisUtilities.GetDefaultIISSiteId();
        }

        /// <summary>
        /// Perform the work of constructing and configuring a StoreFront 
        /// deployment.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (var tracer = CreateCmdletTracer(CmdletName))
            {
                // These checks sit outside the try, so a rejected request never reaches
                // RemoveConfiguration and cannot remove an existing deployment.
                if (FrameworkManagement.GetSite(SiteId) != null)
                {
                    throw new DeploymentExistsException(string.Format("StoreFront deployment already exists for site {0}.", SiteId));
                }

                var firstSite = !FrameworkManagement.GetSites().Any();

                // A second site is refused unless the MultipleIISWebsites toggle is on or the
                // server is a cloud server.
                if (!firstSite && !ToggleState.IsEnabled("Obrotro.StoreFront.MultipleIISWebsites") && !isCloud)
                {
                    throw new DeploymentExistsException(Resources.DeploymentAlreadyExists);
                }

                IisUtilities.VerifyIISSite(SiteId);

                try
                {
                    // Unless the HostBaseUrl parameter is reported present, the URL IIS suggests
                    // for the site is used, so HostBaseUri below never works from an unset value.
                    if (!ParameterIsPresent(FrameworkHostBaseUrlPropertyKey))
                    {
                        this.HostBaseUrl = IisUtilities.GetSuggestedHostbaseUri(SiteId).AbsoluteUri;
                    }

                    // Declining the confirmation returns before any change is made.
                    if (!ShouldProcess(string.Format("SiteID: {0}, Hostbase Url: {1}", SiteId, HostBaseUri.AbsoluteUri)))
                    {
                        return;
                    }

                    deploymentProgress = new ProgressRecord(1, Resources.NewDeploymentMsg, Resources.NewDeploymentInstallProgressMsg)
                     {
                         RecordType = ProgressRecordType.Processing
                     };

                    // Number of progress steps: 1 by default, 9 for a first non-cloud site, which
                    // matches the nine NotifyProgress calls in the service block.
                    int step = 1;

                    if (firstSite)
                    {
                        // A failed package install uninstalls every package before rethrowing; the
                        // outer catch then also removes the site configuration.
                        try
                        {
                            InstallDefaultFeaturePackages();
                        }
                        catch (Exception)
                        {
                            UninstallAllFeaturePackages();
                            throw;
                        }

                        AddNetTcpPortSharingFirewallRule();
                        if (!isCloud)
                        {
                            step += 8;
                        }
                    }

                    // Example: with step 9, progressPerInstall is 11 and progressRemainder is 1,
                    // so the first call reports 12 and the later ones report 23, 34 and so on up
                    // to 100. With step 1 the value is 100 and no installs use it.
                    var progressPerInstall = 100 / step;
                    progressRemainder = 100 % step;

                    deploymentProgress.StatusDescription = Resources.NewDeploymentConfigureProgressMsg;
                    // Reset to 0, because the package install has already moved the same record
                    // forward through its callback.
                    deploymentProgress.PercentComplete = 0;

                    WriteProgress(deploymentProgress);

                    // The site must be registered before the framework properties and services
                    // below are configured.
                    FrameworkManagement.AddSite(SiteId, HostBaseUrl, null);

                    if (firstSite)
                    {
                        WriteVerbose("Initializing StoreFront deployment");

                        StoreFrontRegistry.SetProperty(ClusterPluginKey, "IsEnabled", false.ToString());

                        // A fresh cluster id is created only with the first site, and later sites
                        // share it.
                        var clusterId = Guid.NewGuid().ToString();
                        System.Diagnostics.Trace.WriteLine(string.Format("ServerGroupInstaller::AddServerGroup: Configuring Framework.xml with cluster id {0}", clusterId));
                        WriteVerbose("Adding Framework properties");

                        FrameworkManagement.FrameworkController.SetFrameworkProperty(FrameworkClusterPropertyKey, clusterId);
                        FrameworkManagement.FrameworkController.SetFrameworkProperty(FrameworkHostBaseUrlPropertyKey, HostBaseUri.AbsoluteUri);
                        FrameworkManagement.FrameworkController.SetFrameworkProperty(FrameworkIisWebSiteIdPropertyKey, SiteId.ToString(CultureInfo.InvariantCulture));
                        // Chosen by the toggle, not by isCloud, so a cloud server can still get
                        // FullConfiguration.
                        FrameworkManagement.FrameworkController.SetFrameworkProperty(AdminConsoleOperationMode, ToggleState.IsEnabled("StoreFrontCloudDeployment") ? MultiTenantMode : FullConfiguration);
                        // Persists the four properties before the service installers run.
                        FrameworkManagement.FrameworkController.Save();

                        if (!isCloud)
                        {
                            WriteVerbose("Adding ClusterManagement service");
                            var clusterInstaller = new ServerGroupInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                            clusterInstaller.AddServerGroup(Path.Combine(installPath, "ClusterManagement"), isDomainJoined);
                            // Each step adds progressPerInstall to the percentage already reached,
                            // so the order of steps does not change the total.
                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);

                            WriteVerbose("Adding ConfigurationReplication service");
                            var configReplicationInstaller = new ConfigurationReplicationInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                            configReplicationInstaller.AddConfigurationReplication(GetServiceInstallPath("ConfigurationReplication"), isDomainJoined);
                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);

                            WriteVerbose("Adding PeerNameResolution service");
                            var pnrsInstaller = new PnrsInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                            pnrsInstaller.AddPnrs(GetServiceInstallPath("PeerNameResolution"));
                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);

                            WriteVerbose("Adding SubscriptionsStoreService service");
                            var subscriptionsStoreServerInstaller = new SubscriptionsStoreInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                            subscriptionsStoreServerInstaller.AddSubscriptionsStore(GetServiceInstallPath("SubscriptionsStoreService"));
                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);

                            WriteVerbose("Adding DefaultDomainServices service");
                            var ddsInstaller = new DomainServicesInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                            ddsInstaller.AddDomainService(GetServiceInstallPath("DefaultDomainServices"));
                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);

                            WriteVerbose("Adding CredentialWallet service");
                            var cfsInstaller = new CredentialWalletInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                            cfsInstaller.AddCredentialWallet(GetServiceInstallPath("CredentialWallet"));
                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);

                            WriteVerbose("Adding Service Monitor service");
                            var serviceMonitorInstaller = new ServiceMonitorInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                            serviceMonitorInstaller.AddMonitorService(GetServiceInstallPath("ServiceMonitor"), null, null, true);
                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);

                            WriteVerbose("Adding AGServices service");
                            var aGServicesInstaller = new AGServicesInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement, IisUtilities);
                            aGServicesInstaller.AddAGServicesService(HostBaseUri, SiteId, "/AGServices");
                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);

                            WriteVerbose("Adding Configuration API service");

                            // The Configuration API is installed by running the
                            // Add-STFConfigurationApi command from the module manifest under
                            // ModulesPath, not through an installer class.
                            var powerShellProvider = new SimplePowerShellProvider();
                            powerShellProvider.ExecuteCommand(
                                new[] { Path.Combine(ModulesPath, ConfigurationAPIModule) },
                                "Add-STFConfigurationApi",
                                null);

                            NotifyProgress(deploymentProgress.PercentComplete + progressPerInstall);
                        }
                    }

                    // Runs for every new site, including later ones and cloud servers.
                    WriteVerbose("Adding Roaming service");
                    var roamingInstaller = new RoamingInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement, IisUtilities);
                    roamingInstaller.AddRoaming(HostBaseUri, RoamingVirtualPath, SiteId);

                    // Marking the record Completed before the final write sets the bar to 100 and
                    // closes it.
                    deploymentProgress.RecordType = ProgressRecordType.Completed;

                    NotifyProgress(100);

                    // Built and written only on success; the catch path writes an error instead of
                    // an object.
                    var storeFrontDeployment = new StoreFrontDeployment(FrameworkManagement.FrameworkController, SiteId, HostBaseUri);
                    WriteObject(storeFrontDeployment);
                }
                catch (Exception exception)
                {
                    LogException(exception, 4, 2852, false);

                    // Undoes what was configured for this site so that a retry is not blocked by
                    // the site check.
                    RemoveConfiguration(SiteId);

                    // Reported as a non-terminating error that wraps the original exception and is
                    // tagged with its type name.
                    WriteError(new ErrorRecord(new Exception(string.Format(Resources.NewDeploymentFailure, exception.Message), exception), exception.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }

        /// <summary>
        /// Runs installFunction only while toggleName is enabled, and otherwise writes a verbose
        /// note instead.
        /// </summary>
        private void InstallService(string serviceName, string toggleName, Action installFunction)
        {
            if (ToggleState.IsEnabled(toggleName))
            {
                WriteVerbose(string.Format("Add {0} service", serviceName));
                installFunction();
                return;
            }
            WriteVerbose(string.Format("{0} service service is toggled off", serviceName));
        }

        /// <summary>
        /// Used only for the first site. It allows the NetTcpPortSharing service through the
        /// firewall, sets it to start automatically, and starts it now.
        /// </summary>
        private void AddNetTcpPortSharingFirewallRule()
        {
            FirewallManagement.AddAllowServiceRule(ObrotroNetTcpWcfPortSharing, Resources.NetTcpPortSharingRuleDescription,
                                                   NetTcpServiceName);

            ServiceUtilities.SetServiceStartMode(NetTcpServiceName, "Automatic");
            ServiceUtilities.StartService(NetTcpServiceName);
        }

        /// <summary>
        /// Every *.zip in packagesPath is read into PackageInfo, packages toggled off are dropped,
        /// and the remaining full paths go to the framework in one call.
        /// </summary>
        private void InstallDefaultFeaturePackages()
        {
            var packagesDirectory = new DirectoryInfo(packagesPath);

            var allGoodPackages = packagesDirectory.GetFiles("*.zip").Select(zipFile => PackageInfo.BuildPackageInfo(zipFile, FrameworkManagement.FrameworkController))
                                                   .Where(pkg => !PackageInfo.IsPackageToggledOff(pkg));
            var defaultPackageList = allGoodPackages.Select(pkg => pkg.FileLocation.FullName).ToList();

            // NotifyProgress is the progress callback, and progressRemainder is still 0 at this
            // point, so values pass through unchanged.
            FrameworkManagement.FrameworkController.InstallFeaturePackages(defaultPackageList, NotifyProgress);
        }

        /// <summary>
        /// Updates the installation progress bar with an incremented percentage
        /// by calling WriteProgress with the progress bar configured during 
        /// installation.  Further handles rounding by advancing %100 when there
        /// are progress remainders.
        /// </summary>
        /// <param name="progressPercentage"></param>
        private void NotifyProgress(int progressPercentage)
        {
            // Adds one percent while any remainder is left, using up one unit per call.
            if (progressRemainder > 0)
            {
                deploymentProgress.PercentComplete = progressPercentage + 1;
                progressRemainder--;
            }
            else
            {
                deploymentProgress.PercentComplete = progressPercentage;
            }

            WriteProgress(deploymentProgress);
        }

        /// <summary>
        /// Each service is installed into its own subfolder, named after the service, under the
        /// Services folder of the install directory.
        /// </summary>
        private string GetServiceInstallPath(string serviceName)
        {
            return Path.Combine(servicesPath, serviceName);
        }
    }
}
