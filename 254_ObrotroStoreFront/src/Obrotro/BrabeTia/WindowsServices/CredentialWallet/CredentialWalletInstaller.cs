namespace Obrotro.StoreFront.WindowsServices.CredentialWallet
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.WindowsServices.Common;
    using Obrotro.StoreFront.Model.WindowsServices.CredentialWallet;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Installs the Credential Wallet Windows service and sets up its in-memory wallet for
    /// certificate-authenticated replication.
    /// </summary>
    public class CredentialWalletInstaller : InstallServiceBase
    {
        /// <summary>
        /// The service name for the PNRS service
        /// </summary>
        private const string pnrsServiceName = "Obrotro Peer Resolution Service";

        /// <summary>
        /// The PNRS user group name
        /// </summary>
        private const string pnrsUsersGroupName = "ObrotroPNRSUsers";

        /// <summary>
        /// The certificate friendly name created for credential wallet replication.
        /// </summary>
        private const string certificateFriendlyName = "Credential Wallet Replication Identity";

        /// <summary>
        /// The service account to grant read access to for the certificate.
        /// </summary>
        private const string readAccessNtAccount = @"NT Service\ObrotroCredentialWallet";

        /// <summary>
        /// Gets the service name of the Obrotro service
        /// </summary>
        protected override string ServiceName
        {
            // readAccessNtAccount is built from this same name, and the two must stay in step.
            get { return "ObrotroCredentialWallet"; }
        }

        /// <summary>
        /// Gets the typical name given to the service for display purposes
        /// </summary>
        protected override string FriendlyName
        {
            get { return "Credential Wallet"; }
        }

        /// <summary>
        /// Gets the internal feature's service name. NOT the service name of the Obrotro service, but the name that is configured in the installer for referencing.
        /// </summary>
        protected override string InternalName
        {
            get { return "CredentialWallet"; }
        }

        /// <summary>
        /// Initializes a new instance of the InstallBasicBase class.
        /// </summary>
        /// <param name="management">Simple Framework Management class.</param>
        /// <param name="certificateManagement">A manager to work with certificates</param>
        /// <param name="securityGroupManagement">A manager to allow for interacting with security groups</param>
        public CredentialWalletInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }

        /// <summary>
        /// Create a new Credential Wallet Service and return the Management object
        /// </summary>
        /// <param name="folder">
        /// The folder to create under the tenant services folder.
        /// </param>
        /// <param name="eventSource">
        /// An optional parameter specifying an event source.
        /// </param>
        /// <param name="startService">Flag to determine if the credential wallet service should be started.</param>
        /// <returns>
        /// A management class for the Credential Wallet Service
        /// </returns>
        public CredentialWalletService AddCredentialWallet(string folder, string eventSource = null, bool startService = false)
        {
            Trace.WriteLine(string.Format("CredentialWalletInstaller::AddCredentialWallet: Using folder name {0}", folder));

            try
            {
                var featureType = FeatureConstants.CredentialWalletFeatureType;
                // startService defaults to false here, unlike the subscription store installer.
                this.Add(featureType, folder, eventSource, startService);

                // Get the credential wallet
                var management = (CredentialWalletService)this.FrameworkManagement.GetConfigBasedFeature(new CredentialWalletServiceFactory());

                Trace.WriteLine(string.Format("CredentialWalletInstaller::AddCredentialWallet: Completed addition of {0}", folder));

                // Key access goes to the wallet's virtual service account so the service can use
                // the certificate for replication.
                var certificate = this.CertificateManagement.CreateSelfSignedCertificate(certificateFriendlyName, readAccessNtAccount);

                Trace.WriteLine(string.Format("CredentialWalletInstaller::AddCredentialWallet: Created replication certificate {0} and grated key access to {1}", certificate.Thumbprint, readAccessNtAccount));

                // Writes are replicated, and peers are accepted only when they present the
                // certificate whose thumbprint is listed under "CredentialWallet".
                management.InMemoryCredentialWallet.ReplicateOnWrite = true;
                var auth = management.InMemoryCredentialWallet.Endpoint.Authentication;
                auth.AuthenticationMode = AuthenticationMode.Certificate;
                auth.ServerCertificate.StoreName = "Obrotro Delivery Services";
                auth.ServerCertificate.StoreLocation = StoreLocation.LocalMachine;
                auth.ServerCertificate.Thumbprint = certificate.Thumbprint;
                auth.Thumbprints.Add(new Thumbprint("CredentialWallet") { ThumbprintValue = certificate.Thumbprint });

                // The config is saved before the service is started below, so the service starts
                // with replication already configured.
                management.Save();

                Trace.WriteLine("CredentialWalletInstaller::AddCredentialWallet: Configured replication and certificate");

                this.SecurityGroupManagement.AddMemberToGroup(readAccessNtAccount, pnrsUsersGroupName, true);

                // restart the PNRS service to pick group membership changes
                ServiceUtilities.RestartService(pnrsServiceName, true);
                // The service is started here whatever value startService had.
                ServiceUtilities.StartService(this.ServiceName, false);

                return management;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("CredentialWalletInstaller::AddCredentialWallet: Failed to add Credential Wallet Windows Service: Folder: {0}, {1}", folder, ex));
                // The failure is traced with the folder name and then rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Create the parameters to be installed in the framework
        /// </summary>
        /// <returns>Required feature instance parameters</returns>
        protected override Dictionary<string, string> CreateParameters()
        {
            Dictionary<string, string> parameters = base.CreateParameters();
            // bool.TrueString is "True", so the stored parameter reads Cluster=True.
            parameters.Add("Cluster", bool.TrueString);
            return parameters;
        }
    }
}
