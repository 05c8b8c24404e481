namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
    using Obrotro.DeliveryServices.Framework.Feature;

    /// <summary>
    /// The FeatureInstance Deployer implementation.
    /// </summary>
    public class Deployer : FeatureDeployment
    {
        /// <summary>
        /// The name of the WAS service, required for some actions to stop correctly
        /// </summary>
        private const string WindowsProcessActivationServiceName = "WAS";

        /// <summary>
        /// Initializes a new instance of the <see cref="Deployer" /> class.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <exception cref="ArgumentNullException">Thrown when any of the parameters is null.</exception>
        public Deployer(SubscriptionsSynchroniserFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // The deploy folder is read from the subscriptions store instance, not from this
            // feature's own data, so this feature always installs into the store's folder. This
            // throws if no store instance is registered.
            var subscriptionsInstance = GetServiceHostInstance();

            string deployDirectory;
            if (!subscriptionsInstance.Data.TryGetValue(Constants.DeployFolderKey, out deployDirectory))
            {
                // A missing DeployFolder key throws here. A key that is present but empty passes
                // this check and is rejected by the check below.
                throw new ArgumentNullException("DeployFolder");
            }

            this.DeployDirectory = deployDirectory;
            if (string.IsNullOrEmpty(this.DeployDirectory))
            {
                // An empty deploy folder would make the later path combinations relative to the
                // current directory, so it is rejected before any path is built.
                throw new ArgumentOutOfRangeException("instance");
            }

            // The instance must be assigned before FeatureClass is resolved, because the class
            // lookup goes through this instance's controller.
            this.Instance = instance;
            this.FeatureClass = this.Instance.FrameworkController.GetClass(this.Instance.ClassType);

            this.TemplateFolder = new DirectoryInfo(Path.Combine(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles.Name));
            // The firewall rule is bound to this full executable path, so the rule follows
            // wherever the store is deployed.
            this.ServiceInstaller = Path.GetFullPath(Path.Combine(this.DeployDirectory, Constants.ServiceExe));

            System.Diagnostics.Trace.WriteLine("Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance.Deloyer.Deploy:");
            System.Diagnostics.Trace.WriteLine(string.Format("FeatureClass: {0}", this.FeatureClass == null ? "null" : this.FeatureClass.Type.ToString()));
            System.Diagnostics.Trace.WriteLine(string.Format("DeployDirectory: {0}", this.DeployDirectory));
            System.Diagnostics.Trace.WriteLine(string.Format("TemplateFolder: {0}", this.TemplateFolder.FullName));
        }

        /// <summary>
        /// Gets or sets the Feature Instance being installed.
        /// </summary>
        /// <value>The Feature Instance being installed.</value>
        private SubscriptionsSynchroniserFeatureInstance Instance { get; set; }

        /// <summary>
        /// Gets or sets The Feature Class of the instance being installed.
        /// </summary>
        /// <value>The Feature Class of the instance being installed.</value>
        private FeatureClass FeatureClass { get; set; }

        /// <summary>
        /// Gets or sets the directory path to where we are deploying.
        /// </summary>
        /// <value>The directory path to where we are deploying.</value>
        private string DeployDirectory { get; set; }

        /// <summary>
        /// Gets or sets the local template folder to copy initialization files from.
        /// </summary>
        /// <value>The local template folder to copy initialization files from.</value>
        private DirectoryInfo TemplateFolder { get; set; }

        /// <summary>
        /// gets or sets the path to the service host
        /// </summary>
        private string ServiceInstaller { get; set; }

        /// <summary>
        /// Creates a list of steps required to deploy the service host
        /// </summary>
        /// <returns>deployment steps</returns>
        public List<DeploymentStep> CreateDeploymentSteps()
        {
            System.Diagnostics.Trace.WriteLine("Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance.Deployer.Execute called");

            var steps = new List<DeploymentStep> 
            {
                new CopyTemplateFilesStep(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles, this.DeployDirectory),
                new CreateLocalGroupStep(Constants.GroupName, Resources.ObrotroSubscriptionsSyncUsersGroupDescription)
            };

            // The firewall rule is added only while the firewall service is enabled. Otherwise
            // deployment goes ahead without the rule.
            if (WindowsFirewall.IsFirewallServiceEnabled())
            {
                steps.Add(new AddWindowsFirewallRuleStep(Constants.FirewallRuleName, Resources.FirewallRuleDesription, this.ServiceInstaller));
            }
                
            var mergeFile = Path.Combine(this.FeatureClass.DirectoryPath, Constants.ConfigurationMergeFile);
            // An absent merge file is not an error; the configuration is then left untouched.
            if (File.Exists(mergeFile))
            {
                steps.Add(new MergeConfigurationStep(
                    mergeFile, 
                    Path.Combine(this.DeployDirectory, Constants.ConfigurationFile),
                    true));                   
            }

            return steps;
        }

        /// <summary>
        /// Creates a list of steps required to retract the service host
        /// </summary>
        /// <returns>retraction steps</returns>
        public List<DeploymentStep> CreateRetractSteps()
        {
            // Passed as the timeout to both WAS steps, a negative span of one minute.
            var beforeProcessStarts = TimeSpan.FromMinutes(-1);
            // Retraction removes files, the firewall rule and the local group in this order, then
            // stops and restarts WAS. The rule removal is listed whether or not the firewall
            // service is enabled.
            var steps = new List<DeploymentStep>
            {
                new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles, this.DeployDirectory),
                new RemoveWindowsFirewallRuleStep(Constants.FirewallRuleName),
                new RemoveLocalGroupStep(Constants.GroupName),
                new StopServiceStep(
                    WindowsProcessActivationServiceName, 
                    beforeProcessStarts,
                    true),

                new StartServiceStep(
                    WindowsProcessActivationServiceName, 
                    beforeProcessStarts,
                    true /* startDependedServices */,
                    false /* ignoreError */)
            };

            // The unmerge runs last, after WAS has been restarted, and is skipped when the unmerge
            // file is absent.
            var unmergeFile = Path.Combine(this.FeatureClass.DirectoryPath, Constants.ConfigurationUnMergeFile);
            if (File.Exists(unmergeFile))
            {
                steps.Add(new MergeConfigurationStep(
                    unmergeFile,
                    Path.Combine(this.DeployDirectory, Constants.ConfigurationFile),
                    true));
            }

            return steps;
        }

        /// <summary>
        /// Gets the service host instance ID.
        /// </summary>
        /// <returns>The service host instance ID.</returns>
        public static Framework.Feature.Interfaces.IFeatureInstance GetServiceHostInstance()
        {
            var subscriptionsStoreId = new Guid(Constants.SubscriptionsStoreServiceFeatureId);
            // Only the first registered instance whose class is the subscriptions store is used,
            // so any further store instances are ignored.
            var subscriptionsInstance = Framework.Install.DSRegistry.GetRegistry().FrameworkController.FeatureInstances.FirstOrDefault(inst => inst.ClassType.Equals(subscriptionsStoreId));
            if (subscriptionsInstance == null)
            {
                // Constructing a Deployer therefore fails with this exception when the store
                // feature is not installed.
                throw new Framework.Feature.Exceptions.FeatureInstanceNotFoundException(subscriptionsStoreId);
            }

            return subscriptionsInstance;
        }
    }
}
