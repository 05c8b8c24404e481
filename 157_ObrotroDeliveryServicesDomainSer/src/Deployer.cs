namespace Obrotro.DeliveryServices.DomainService.FeatureInstance
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Feature;

    using ServiceStartMode = Framework.Deployment.Steps.Service.SetServiceStartModeStep.ServiceStartMode;

    /// <summary>
    /// Contains the deployment procedure for the Domain Service feature.
    /// </summary>
    public class Deployer : FeatureDeployment
    {
        #region member fields

        /// <summary>
        /// Name of the Windows process activation service.
        /// </summary>
        private const string WindowsProcessActivationServiceName = "WAS";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the Deployer class
        /// </summary>
        /// <param name="instance">The Feature Instance</param>
        [Localizable(false)]
        public Deployer(DomainServiceFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Retract builds the deployer with this constructor, so the name must resolve to the
            // same value Deploy used or the wrong service would be removed; an empty or absent
            // entry falls back to the default name in both paths.
            string deployedServiceName;
            instance.ReadOnlyData.TryGetValue("WindowsServiceName", out deployedServiceName);
            this.ServiceName = string.IsNullOrEmpty(deployedServiceName) ? Constants.DefaultDomainServiceName : deployedServiceName;

            string deployedServiceDisplayName;
            instance.ReadOnlyData.TryGetValue("ServiceDisplayName", out deployedServiceDisplayName);
            this.ServiceDisplayName = string.IsNullOrEmpty(deployedServiceDisplayName) ? Resources.ServiceDisplayName : deployedServiceDisplayName;

            // Path is set by Deploy before the deployer is built, so an empty value here means the
            // instance was never deployed.
            this.DeployDirectory = instance.Path;
            if (string.IsNullOrEmpty(this.DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }

            this.Instance = instance;
            // TemplateFolder, ServiceInstaller, StartService and the event source settings are
            // left unset by this constructor, so it supports retract only and not
            // CreateDeploymentSteps.
            this.FeatureClass = Instance.FrameworkController.GetClass(Instance.ClassType);

            Trace.WriteLine("Obrotro.DeliveryServices.DomainService.FeatureInstance.Deloyer.Deploy:");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", FeatureClass == null ? "null" : FeatureClass.Type.ToString()));
            Trace.WriteLine(string.Format("\tService Name: {0}", this.ServiceName));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", this.DeployDirectory));
        }

        /// <summary>
        /// Initializes a new instance of the Deployer class
        /// </summary>
        /// <param name="instance">The Feature Instance</param>
        /// <param name="serviceName">The Service Name</param>
        /// <param name="serviceDisplayName">The display name of the service</param>
        /// <param name="eventSourceName">The EventSource name</param>
        /// <param name="startService">A boolean indicating whether or not the service must be started.</param>
        [Localizable(false)]
        public Deployer(DomainServiceFeatureInstance instance, string serviceName, string serviceDisplayName, string eventSourceName, bool startService)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            this.ServiceName = string.IsNullOrEmpty(serviceName) ? Constants.DefaultDomainServiceName : serviceName;
            this.ServiceDisplayName = string.IsNullOrEmpty(serviceDisplayName) ? Resources.ServiceDisplayName : serviceDisplayName;
            this.DeployDirectory = instance.Path;
            if (string.IsNullOrEmpty(this.DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }

            this.EventSourceName = eventSourceName;
            // A null or empty event source name means a default source is created under the shared
            // log and written into the configuration instead.
            this.CreateDefaultEventSource = string.IsNullOrEmpty(eventSourceName);

            this.StartService = startService;
            // This value is used only for the event source step; the service itself is installed
            // under the Network Service name passed to InstallServiceStep.
            this.ServiceAccount = NTAccountExtensions.NetworkService;

            this.Instance = instance;
            this.FeatureClass = Instance.FrameworkController.GetClass(Instance.ClassType);

            // Dereferences FeatureClass, so an unregistered class type fails here, unlike the
            // other constructor, which only traces a null class.
            this.TemplateFolder = new DirectoryInfo(Path.Combine(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles.Name));
            this.ServiceInstaller = Path.Combine(this.DeployDirectory, Constants.ServiceExe);

            Trace.WriteLine("Obrotro.DeliveryServices.DomainService.FeatureInstance.Deloyer.Deploy:");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", FeatureClass == null ? "null" : FeatureClass.Type.ToString()));
            Trace.WriteLine(string.Format("\tService Name: {0}", this.ServiceName));
            Trace.WriteLine(string.Format("\tService Display Name: {0}", this.ServiceDisplayName));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", this.DeployDirectory));
            Trace.WriteLine(string.Format("\tEventSourceName: {0} ", this.EventSourceName));
            Trace.WriteLine(string.Format("\tCreateDefaultEventSource: {0}", this.CreateDefaultEventSource));
            Trace.WriteLine(string.Format("\tStartService: {0}", this.StartService));
            Trace.WriteLine(string.Format("\tTemplateFolder: {0}", this.TemplateFolder.FullName));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Feature Instance
        /// </summary>
        private DomainServiceFeatureInstance Instance { get; set; }

        /// <summary>
        /// Gets or sets the Feature Class
        /// </summary>
        private FeatureClass FeatureClass { get; set; }

        /// <summary>
        /// Gets or sets the deployment directory
        /// </summary>
        private string DeployDirectory { get; set; }

        /// <summary>
        /// Gets or sets the service name
        /// </summary>
        private string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the service display name
        /// </summary>
        private string ServiceDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the event source name
        /// </summary>
        private string EventSourceName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a default event source should be created.
        /// </summary>
        private bool CreateDefaultEventSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the new service must be started after installation.
        /// </summary>
        private bool StartService { get; set; }

        /// <summary>
        /// Gets or sets the template folder
        /// </summary>
        private DirectoryInfo TemplateFolder { get; set; }

        /// <summary>
        /// Gets or sets the service installer file name.
        /// </summary>
        private string ServiceInstaller { get; set; }

        /// <summary>
        /// Gets or sets the NT account associated with the service.
        /// </summary>
        private NTAccount ServiceAccount { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Creates the deployment steps to perform an install.
        /// </summary>
        /// <returns>A list of deployment steps.</returns>
        [Localizable(false)]
        public List<DeploymentStep> CreateDeploymentSteps()
        {
            Trace.WriteLine("[Domain Services] Creating Deployment Steps");

            // So the user to create is named "NT Service\ServiceName"
            var ntServiceUser = new NTAccount(string.Format("NT Service\\{0}", this.ServiceName));

            // Order matters: the service name must be free before files are copied, the executable
            // must be copied before it is installed, and folder rights go to the per-service
            // account "NT Service\Name", which Windows creates only once the service exists.
            var steps = new List<DeploymentStep>
            {
                new CreateLocalGroupStep(
                    Constants.AuthenticatorAccessGroupName, 
                    Resources.AuthenticatorAccessGroupDescription),
                new CreateLocalGroupStep(
                    Constants.DirectoryClaimFactoryAccessGroupName, 
                    Resources.DirectoryClaimFactoryAccessGroupDescription),
                new EnsureServiceNotInstalledStep(this.ServiceName),
                new CreateDirectoryStep(this.DeployDirectory),
                new CopyTemplateFilesStep(
                    this.FeatureClass.DirectoryPath, 
                    this.FeatureClass.TemplateFiles, 
                    this.DeployDirectory),
                new InstallServiceStep(
                    this.ServiceInstaller, 
                    this.ServiceName, 
                    this.ServiceDisplayName, 
                    Resources.ServiceDescription, 
                    NTAccountExtensions.NetworkServiceName),
                new GrantFolderPermissionStep(ntServiceUser, this.DeployDirectory, FileSystemRights.FullControl),
                new GrantAccessToCircularTracingFolderStep(ntServiceUser)
            };

            // Logging steps come after installation so that the configuration file they edit is
            // already in the deploy folder.
            this.ConfigureLogging(steps);

            // Without this flag the start mode is left as the installer set it and the service is
            // not started.
            if (this.StartService)
            {
                steps.Add(new SetServiceStartModeStep(this.ServiceName, ServiceStartMode.Automatic));
                steps.Add(new StartServiceStep(this.ServiceName, Constants.StartTimeoutPeriod));
            }

            return steps;
        }

        /// <summary>
        /// Creates a list of deployment steps to perform a retract.
        /// </summary>
        /// <param name="leaveGroup">A boolean value to leave the group.</param>
        /// <returns>A list of deployment steps.</returns>
        public List<DeploymentStep> CreateRetractSteps(bool leaveGroup)
        {
            Trace.WriteLine("[Domain Services] Creating Retract Steps");

            // A negative timeout is passed to both WAS steps.
            var timeout = TimeSpan.FromMinutes(-1);

            // The service is removed before its files so the executable is no longer in use when
            // the deploy folder is cleared.
            var steps = new List<DeploymentStep>
            {
                new RemoveServiceStep(this.ServiceName),
                new RemoveSubDirectoriesStep(this.DeployDirectory),
                new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles, this.DeployDirectory)
            };

            // The claim factory group is removed before the authenticator group, the reverse of
            // the order in which they are created.
            if (!leaveGroup)
            {
                steps.Add(new RemoveLocalGroupStep(Constants.DirectoryClaimFactoryAccessGroupName));
                steps.Add(new RemoveLocalGroupStep(Constants.AuthenticatorAccessGroupName));
            }

            // The Windows Process Activation Service is restarted after removal and runs on every
            // retract, whether or not the groups were removed.
            steps.AddRange(
                new DeploymentStep[]
                {
                    new StopServiceStep(WindowsProcessActivationServiceName, timeout, true), 
                    new StartServiceStep(WindowsProcessActivationServiceName, timeout, true, false)
                });

            return steps;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds event logging configuration steps to the list of steps passed in.
        /// </summary>
        /// <param name="steps">The list of deployment steps to add steps to.</param> 
        private void ConfigureLogging(List<DeploymentStep> steps)
        {
            if (CreateDefaultEventSource)
            {
                // Registers the default source under the "Obrotro Delivery Services" log; when
                // the caller supplies a name, that source is assumed to exist already.
                steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", Resources.DefaultEventSourceName));
            }

            // Writes the chosen source name into the service configuration file under the
            // windowsEventLogger element, so the running service logs under the same source.
            steps.Add(
                new SetEventSourceStep(
                    ServiceAccount, 
                    DeployDirectory, 
                    Constants.ConfigurationFile,
                    CreateDefaultEventSource ? Resources.DefaultEventSourceName : EventSourceName,
                    "obrotro.deliveryservices/windowsEventLogger"));
        }

        #endregion
    }
}
