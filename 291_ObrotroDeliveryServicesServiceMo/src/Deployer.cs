/*
 * Builds ordered lists of deployment and retraction steps for the Service Monitor Windows service;
 * the caller assigns a list to Steps and runs Execute. The constructor reads the instance path and
 * ServiceUrl and derives the installer path and an HTTP.sys wildcard URL prefix from them.
 * CreateDeploymentSteps adds a base list, then event logging, firewall and optional start steps.
 * It also stores the URL's port in tcpPort. The start-failure callback reads that port to log a
 * conflict, withdraws the URL reservation and disables the service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Http;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Http;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.ServiceMonitor.FeatureInstance.Properties;

namespace Obrotro.DeliveryServices.ServiceMonitor.FeatureInstance
{
    public class Deployer : FeatureDeployment
    {
        /// <summary>
        /// Null until CreateDeploymentSteps runs, and stays null if ServiceUrl isn't an absolute
        /// URI; the failure callback then logs port 0.
        /// </summary>
        int? tcpPort = null;

        /// <summary>
        /// With no event source name, CreateDefaultEventSource becomes true and StartService false.
        /// </summary>
        public Deployer(ServiceMonitorFeatureInstance instance)
            : this(instance, null, false)
        {
        }

        public Deployer(ServiceMonitorFeatureInstance instance, string eventSourceName, bool startService)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Deploy sets Path from DeployFolder, so an instance without it is rejected before any
            // step is built.
            this.DeployDirectory = instance.Path;
            if (string.IsNullOrEmpty(this.DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }
            this.EventSourceName = eventSourceName;
            // A null or empty name means the default event source is created and written to
            // instead.
            this.CreateDefaultEventSource = string.IsNullOrEmpty(eventSourceName);
            this.StartService = startService;
            this.ServiceAccount = NTAccountExtensions.NetworkService;

            this.Instance = instance;
            this.FeatureClass = this.Instance.FrameworkController.GetClass(this.Instance.ClassType);
            this.TemplateFolder = new DirectoryInfo(Path.Combine(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles.Name));
            this.ServiceInstaller = Path.Combine(this.DeployDirectory, Constants.ServiceExe);
            this.ServiceUrl = this.Instance.Data[Constants.ServiceUrlKey];
            // Needs ServiceUrl assigned first; a value that isn't an absolute URI makes new Uri
            // throw here, so construction fails.
            this.UrlPrefix = GetUrlPrefix();

            Trace.WriteLine("[Obrotro.DeliveryServices.ServiceMonitor.FeatureInstance.Deloyer::Deploy]");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", this.FeatureClass == null ? "null" : this.FeatureClass.Type.ToString()));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", this.DeployDirectory));
            Trace.WriteLine(string.Format("\tEventSourceName: {0} ", this.EventSourceName));
            Trace.WriteLine(string.Format("\tCreateDefaultEventSource: {0}", this.CreateDefaultEventSource));
            Trace.WriteLine(string.Format("\tStartService: {0}", this.StartService));
            Trace.WriteLine(string.Format("\tServiceUrl: {0}", this.ServiceUrl));
            Trace.WriteLine(string.Format("\tUrlPrefix: {0}", this.UrlPrefix));
            Trace.WriteLine(string.Format("\tTemplateFolder:  {0}", this.TemplateFolder.FullName));
        }

        private static string WindowsServiceAccountName
        {
            get
            {
                return string.Format(@"NT SERVICE\{0}", Constants.WindowsServiceName);
            }
        }

        private ServiceMonitorFeatureInstance Instance
        {
            get;
            set;
        }

        private FeatureClass FeatureClass
        {
            get;
            set;
        }

        private string DeployDirectory
        {
            get;
            set;
        }

        private string EventSourceName
        {
            get;
            set;
        }

        private bool CreateDefaultEventSource
        {
            get;
            set;
        }

        private bool StartService
        {
            get;
            set;
        }

        private string ServiceUrl
        {
            get;
            set;
        }

        private string UrlPrefix
        {
            get;
            set;
        }

        private DirectoryInfo TemplateFolder
        {
            get;
            set;
        }

        private string ServiceInstaller
        {
            get;
            set;
        }

        private NTAccount ServiceAccount
        {
            get;
            set;
        }

        public List<DeploymentStep> CreateDeploymentSteps()
        {
            Trace.WriteLine("[ServiceMonitor.FeatureInstance.Deployer::Execute] Called");

            // Per-service virtual account granted folder, URL and tracing access, while
            // InstallServiceStep registers the service to run as Network Service.
            NTAccount windowsServiceAccount = new NTAccount(WindowsServiceAccountName);

            // Order matters: any existing service is removed first, files are copied before the
            // executable is installed, and the copied config file must exist before its endpoint
            // uri attribute is rewritten to ServiceUrl.
            List<DeploymentStep> steps = new List<DeploymentStep>
            {
                new EnsureServiceNotInstalledStep(Constants.WindowsServiceName, true),
                new CreateDirectoryStep(DeployDirectory, null),
                new CopyTemplateFilesStep(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles, DeployDirectory),
                new InstallServiceStep(
                    ServiceInstaller,
                    Constants.WindowsServiceName,
                    Properties.Resources.ServiceDisplayName,
                    Properties.Resources.ServiceDescription,
                    NTAccountExtensions.NetworkServiceName,
                    (string)null),
                new GrantFolderPermissionStep(windowsServiceAccount, DeployDirectory, FileSystemRights.ReadAndExecute),
                new AddUrlPrefixAccessStep(UrlPrefix, WindowsServiceAccountName),
                new SetConfigurationAttributeStep(
                    Path.Combine(DeployDirectory, Constants.ConfigurationFile),
                    "/configuration/obrotro.deliveryservices/hostedServices/services/add[@name='serviceMonitorService']/endpoint",
                    "uri",
                    this.ServiceUrl),
                new GrantAccessToCircularTracingFolderStep(windowsServiceAccount)
            };

            // Logging and firewall steps follow the base list so the start steps, added last, run
            // only after everything is configured.
            ConfigureLogging(steps);
            SetRequiredPermissionSteps(steps);

            // Stored for ServiceStartFailureAction, which runs later during Execute and has no
            // other way to know the port.
            tcpPort = ExtractPort(ServiceUrl);

            if (StartService)
            {
                steps.Add(new SetServiceStartModeStep(Constants.WindowsServiceName, SetServiceStartModeStep.ServiceStartMode.Automatic));
                // The last argument is the callback run when the start does not succeed.
                steps.Add(new StartServiceStep(
                    Constants.WindowsServiceName,
                    Constants.StartTimeoutPeriod,
                    false,
                    this.ServiceStartFailureAction));
            }
            return steps;
        }

        /// <summary>
        /// Logs the port conflict, withdraws the URL reservation and disables the service.
        /// </summary>
        private void ServiceStartFailureAction()
        {
            var exception = new Exception(string.Format("Obrotro Service Monitor port {0} conflict", tcpPort));
            ServiceMonitorDeploymentLogger.LogTcpPortInUseError(exception, (tcpPort.HasValue ? tcpPort.Value : 0));

            HttpUtils.RemoveAccessToUrlPrefix(this.UrlPrefix, WindowsServiceAccountName);
            ServiceUtilities.SetServiceStartMode(Constants.WindowsServiceName, SetServiceStartModeStep.ServiceStartMode.Disabled.ToString());
        }

        /// <summary>
        /// Removes the firewall rule, URL reservation, service and copied template files, in that
        /// order.
        /// </summary>
        public List<DeploymentStep> CreateRetractSteps()
        {
            return new List<DeploymentStep>
            {
                new RemoveWindowsFirewallRuleStep(Constants.FirewallRuleName),
                new RemoveUrlPrefixAccessStep(UrlPrefix, WindowsServiceAccountName),
                new RemoveServiceStep(Constants.WindowsServiceName),
                new RemoveTemplateFilesStep(FeatureClass.TemplateFiles, DeployDirectory)
            };
        }

        private string GetUrlPrefix()
        {
            Uri serviceUri = new Uri(ServiceUrl);

            return string.Concat(
                serviceUri.Scheme,
                Uri.SchemeDelimiter,
                "+:",
                serviceUri.Port,
                serviceUri.AbsolutePath);
        }

        private void ConfigureLogging(List<DeploymentStep> steps)
        {
            // Only when no event source name was passed; the default source is registered under
            // the Obrotro Delivery Services log.
            if (CreateDefaultEventSource)
            {
                steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", Resources.DefaultEventSourceName));
            }

            // Configure the event log writer
            steps.Add(
                new SetEventSourceStep(
                    this.ServiceAccount,
                    DeployDirectory,
                    Constants.ConfigurationFile,
                    CreateDefaultEventSource ? Resources.DefaultEventSourceName : EventSourceName,
                    "obrotro.deliveryservices/windowsEventLogger"
                    ));
        }

        /// <summary>
        /// Adds a firewall rule only when the firewall service is on and the URL yields a port;
        /// otherwise it only writes a trace line.
        /// </summary>
        private void SetRequiredPermissionSteps(List<DeploymentStep> steps)
        {
            if (WindowsFirewall.IsFirewallServiceEnabled())
            {
                int? port = ExtractPort(this.ServiceUrl);
                if (port.HasValue)
                {
                    steps.Add(new AddWindowsFirewallRuleStep(
                        Constants.FirewallRuleName,
                        Resources.FirewallRuleDescription,
                        Constants.HttpListenerAppName,
                        port));
                }
                else
                {
                    Trace.WriteLine(string.Format("\tFailed to extract port from Service Monitor URL '{0}', no firewall added", this.ServiceUrl));
                }
            }
        }

        /// <summary>
        /// Returns the explicit port, or the scheme default when none is written, for example 80
        /// for http. Returns null when the string isn't an absolute URI.
        /// </summary>
        private int? ExtractPort(string serviceUrl)
        {
            Uri uri;
            if (Uri.TryCreate(serviceUrl, UriKind.Absolute, out uri))
            {
                return uri.Port;
            }
            return null;
        }
    }
}
