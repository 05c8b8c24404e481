namespace Obrotro.StoreFront.WindowsServices.Domain
{
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model.WindowsServices.Domain;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    using System;
    using System.Diagnostics;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.WindowsServices.Pnrs;

    /// <summary>
    /// Installs the default domain service Windows service. No configuration beyond the base
    /// install is added.
    /// </summary>
    public class DomainServicesInstaller : InstallServiceBase
    {
        /// <summary>
        /// Gets the Windows Service name
        /// </summary>
        protected override string ServiceName
        {
            get { return "ObrotroDefaultDomainService"; }
        }

        /// <summary>
        /// Gets the Windows Service FriendlyName
        /// </summary>
        protected override string FriendlyName
        {
            get { return "Default Domain Service"; }   
        }

        /// <summary>
        /// Gets the Winsows Service internale name
        /// </summary>
        protected override string InternalName
        {
            get { return "DefaultDomainService"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DomainServicesInstaller"/> class.
        /// </summary>
        /// <param name="management"></param>
        /// <param name="certificateManagement">
        /// </param>
        /// <param name="securityGroupManagement">
        /// </param>
        public DomainServicesInstaller(IFrameworkManagement management, 
                                       ICertificateManagement certificateManagement, 
                                       ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
            
        }

        /// <summary>
        /// Add a new Domain Service Service host
        /// </summary>
        /// <param name="folder">The folder to run the Domain Service from; this will be removed during on the removal of the Domain Service.</param>
        /// <param name="startService">(Optional) Controls the starting of the service; defaults to true</param>        
        /// <returns></returns>
        public DomainService AddDomainService(string folder, string eventSource = null, bool startService = true)
        {
            // The folder is not checked here and is passed to Add as given.
            Trace.WriteLine(string.Format("DomainServicesInstaller::AddDomainService: Using folder name {0}", folder));

            try
            {
                var featureType = FeatureConstants.DomainServicesFeatureType;

                // The start flag is passed through, so the base install starts the service when
                // requested.
                Add(featureType, folder, eventSource, startService);

                Trace.WriteLine(string.Format("DomainServicesInstaller::AddDomainService: Completed addition of {0}", folder));

                // Re-read after Add. The factory is used without a DomainServiceName.
                return (DomainService)this.FrameworkManagement.GetConfigBasedFeature(new DomainServicesServiceFactory());
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(string.Format("DomainServicesInstaller::AddDomainService: Failed to add Domain Windows Service: Folder: {0}, {1}", folder, ex));

                throw;
            }
        }
    }
}
