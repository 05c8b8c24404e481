namespace Obrotro.StoreFront.WindowsServices.ServiceMonitor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.WindowsServices.ServiceMonitor;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Installs the health monitor Windows service. Its listening URL comes from the static
    /// ServiceEndpoint at the time the parameters and properties are built.
    /// </summary>
    public class ServiceMonitorInstaller : InstallServiceBase
    {
        /// <summary>
        /// A mutable static shared across the process. AddMonitorService overwrites it when a URL
        /// is given, and the parameter and property builders and the SetServiceMonitor default read
        /// it. A changed value therefore persists for the rest of the process.
        /// </summary>
        public static Uri ServiceEndpoint = new Uri("http://localhost:8000/StorefrontMonitor");

        /// <summary>
        /// Gets the Windows Service name
        /// </summary>
        protected override string ServiceName
        {
            get
            {
                return "ObrotroServiceMonitor";
            }
        }

        /// <summary>
        /// Gets the Windows Service FriendlyName
        /// </summary>
        protected override string FriendlyName
        {
            get
            {
                return "Obrotro Windows Service Health Monitor";
            }
        }

        /// <summary>
        /// Gets the Winsows Service internale name
        /// </summary>
        protected override string InternalName
        {
            get
            {
                return "ObrotroServiceMonitor";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceMonitorInstaller" /> class.
        /// </summary>
        /// <param name="management"></param>
        /// <param name="certificateManagement">
        /// </param>
        /// <param name="securityGroupManagement">
        /// </param>
        public ServiceMonitorInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }

        /// <summary>
        /// Add a new service monitor service host
        /// </summary>
        /// <param name="folder">The folder to run the monitor from; this will be removed during on the removal of the monitoring service.</param>
        /// <param name="serviceUrl">(Optional) To service url the monitor is exposed on.</param>
        /// <param name="eventSource">(Optional) Define the event source to use for reporting events.</param>
        /// <param name="startService">(Optional) Controls the starting of the service; defaults to true</param>
        /// <param name="startDelay">(Optional) Controls the delay in seconds of the service start up; defaults to 5 seconds</param>
        /// <exception cref="System.ArgumentNullException">folder</exception>
        /// <returns></returns>
        public MonitorService AddMonitorService(string folder, Uri serviceUrl = null, string eventSource = null, bool startService = true, int startDelay = 5)
        {
            // Checked before anything else. A null serviceUrl keeps the current ServiceEndpoint.
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (serviceUrl != null)
            {
                // Assigned before Add so that CreateParameters and CreateProperties pick up the
                // new URL.
                ServiceEndpoint = serviceUrl;
            }

            Trace.WriteLine(string.Format("ServiceMonitorInstaller::AddMonitorService: Using folder name {0}", folder));
            try
            {
                var featureType = FeatureConstants.ServiceMonitorFeatureType;

                // Unlike PNRS, the start flag is passed straight through, so the service is
                // started by the base install.
                Add(featureType, folder, eventSource, startService);

                // startDelay is in seconds and the wait happens even when startService is false.
                // Zero means no wait. A negative value makes Thread.Sleep throw
                // ArgumentOutOfRangeException, which is traced and rethrown.
                var startMonitorDelay = TimeSpan.FromSeconds(startDelay);
                Trace.WriteLine(string.Format("ServiceMonitorInstaller::AddMonitorService: Delay start waiting {0} seconds", startMonitorDelay.Seconds));
                System.Threading.Thread.Sleep(startMonitorDelay);

                Trace.WriteLine(string.Format("ServiceMonitorInstaller::AddMonitorService: Completed addition of {0}", folder));

                // Read after the delay, so the returned configuration is the one written by the
                // install.
                return (MonitorService)this.FrameworkManagement.GetConfigBasedFeature(new MonitorServiceFactory());
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(string.Format("ServiceMonitorInstaller::AddMonitorService: Failed to add Monitor service Windows Service: Folder: {0}, {1}",
                                              folder, ex));

                throw;
            }
        }

        /// <summary>
        /// Create our collection of installer parameters.
        /// </summary>
        /// <returns>
        /// Dictionary of parameter values
        /// </returns>
        protected override Dictionary<string, string> CreateParameters()
        {
            var parameters = base.CreateParameters();

            parameters.Add("ServiceUrl", ServiceEndpoint.AbsoluteUri);

            return parameters;
        }

        /// <summary>
        /// Create our collection of Windows Service properties.
        /// </summary>
        /// <returns>
        /// Dictionary of property values
        /// </returns>
        protected override Dictionary<string, string> CreateProperties()
        {
            var properties = base.CreateProperties();

            properties.Add("ServiceUrl", ServiceEndpoint.AbsoluteUri);

            return properties;
        }
    }
}
