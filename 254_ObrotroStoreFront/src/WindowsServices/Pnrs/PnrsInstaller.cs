namespace Obrotro.StoreFront.WindowsServices.Pnrs
{
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.WindowsServices.Pnrs;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    using System;
    using System.Diagnostics;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.StoreFront.Model.WindowsServices.ServiceMonitor;
    using PnrsClient = Model.WindowsServices.Pnrs.PnrsClient;

    /// <summary>
    /// Installs the PNRS Windows service, then registers the local host as a replication client of
    /// the peer resolver before the service is started.
    /// </summary>
    public class PnrsInstaller : InstallServiceBase
    {
        private const string netTcpObrotroPnrsEndpoint = "net.tcp://{0}/Obrotro/PeerResolverService/Replication";

        /// <summary>
        /// Set by AddPnrs before Add runs. CreateParameters reads it to decide whether the service
        /// host falls back to the delivery services event source.
        /// </summary>
        private string pnrsEventSource;

        /// <summary>
        /// Gets the Windows Service name
        /// </summary>
        protected override string ServiceName
        {
            get { return "Obrotro Peer Resolution Service"; }
        }

        /// <summary>
        /// Gets the Windows Service FriendlyName
        /// </summary>
        protected override string FriendlyName
        {
            get { return "Peer Name Resolution Service"; }   
        }

        /// <summary>
        /// Gets the Winsows Service internale name
        /// </summary>
        protected override string InternalName
        {
            get { return "PNRS"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PnrsInstaller"/> class.
        /// </summary>
        /// <param name="management"></param>
        /// <param name="certificateManagement">
        /// </param>
        /// <param name="securityGroupManagement">
        /// </param>
        public PnrsInstaller(IFrameworkManagement management, 
                             ICertificateManagement certificateManagement, 
                             ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
            
        }

        /// <summary>
        /// Add a new PNRS Service host
        /// </summary>
        /// <param name="folder">The folder to run the PNRS from; this will be removed during on the removal of the PNRS service.</param>
        /// <param name="startService">(Optional) Controls the starting of the service; defaults to true</param>          
        /// <returns></returns>
        public PeerResolutionService AddPnrs(string folder, string eventSource = null, bool startService = true)
        {
            Trace.WriteLine(string.Format("PnrsInstaller::AddPnrs: Using folder name {0}", folder));

            try
            {
                var featureType = FeatureConstants.PeerNameResoultionFeatureType;

                // Assigned before Add so that the parameter builder sees the event source for this
                // install.
                pnrsEventSource = eventSource;

                // The start flag is false here. The service is started only after the client entry
                // below has been saved, so it never runs without its own replication client in
                // configuration.
                this.Add(featureType, folder, eventSource, false);

                // Re-read after Add so the returned feature reflects the newly installed
                // configuration.
                var feature = (PeerResolutionService)this.FrameworkManagement.GetConfigBasedFeature(new PeerResolutionServiceFactory());

                var addressUri = new Uri(string.Format(netTcpObrotroPnrsEndpoint, LocalHostname));
                
                feature.PeerResolver.Replication.Clients.Add(new PnrsClient(LocalHostname)
                {  Uri = addressUri });

                feature.Save();

                // When startService is false, the service is left installed but not started by
                // this method.
                if (startService)
                {
                    ServiceUtilities.StartService(ServiceName, false);
                }

                Trace.WriteLine(string.Format("PnrsInstaller::AddPnrs: Completed addition of {0}", folder));

                return feature;
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(string.Format("PnrsInstaller::AddPnrs: Failed to add PNRS Windows Service: Folder: {0}, {1}", folder, ex));
                
                // Rethrown unchanged after tracing, so the caller sees the original exception and
                // stack.
                throw;
            }
        }
        
        /// <summary>
        /// Create the parameters.
        /// </summary>
        /// <returns>
        /// Dictionary of parameter values
        /// </returns>
        protected override Dictionary<string, string> CreateParameters()
        {
            var parameters = base.CreateParameters();

            // Only the presence of this key matters; its value is empty. It is added only when no
            // event source was given.
            if (string.IsNullOrEmpty(pnrsEventSource))
            {
                parameters.Add("UseDeliveryServicesEventSource", string.Empty);
            }
            
            return parameters;
        }

        /// <summary>
        /// Create the properties.
        /// </summary>
        /// <returns>
        /// Dictionary of property values
        /// </returns>
        protected override Dictionary<string, string> CreateProperties()
        {
            var properties = base.CreateProperties();

            // Always added, whether or not an event source was given. The value is the string
            // "True".
            properties.Add("CreateDefaultEventSource", true.ToString());

            return properties;
        }
    }
}
