namespace Obrotro.StoreFront.ConfigurationManager.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;

    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Cluster;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Configuration class for adding the Server Group
    /// </summary>
    public class ServerGroupInstaller : InstallBasicBase
    {
        /// <summary>
        /// The certificate friendly name created for when the cluster feature is added.
        /// </summary>
        private const string certificateFriendlyName = "SynchronizationService";

        /// <summary>
        /// Static GUID specific to this extension.
        /// </summary>
        private readonly Guid requiredGuid = new Guid("82545FC5-2809-4d69-941F-21163D8BCA30");

        /// <summary>
        /// Initializes a new instance of the ServerGroupInstaller class.
        /// </summary>
        /// <param name="management">Simple Framework Management class.</param>
        /// <param name="certificateManagement">A manager to work with certificates</param>
        /// <param name="securityGroupManagement">A manager to allow for interacting with security groups</param>
        public ServerGroupInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }

        /// <summary>
        /// Create a new server group and return the Management object
        /// </summary>
        /// <param name="folder">
        /// The folder to create under the tenant shared authentication folder.
        /// Relative once adding the name tenant space
        /// </param>
        /// <param name="isDomainJoined">
        /// Determins if the server is joined to a domain.
        /// </param>
        /// <returns>
        /// A management class for the created Server Group
        /// </returns>
        public ClusterManagement AddServerGroup(string folder, bool isDomainJoined)
        {
            Trace.WriteLine(string.Format("ServerGroupInstaller::AddServerGroup: Using folder name {0}", folder));

            try
            {
                var featureType = FeatureConstants.ClusterManagementFeatureType;
                // requiredGuid is also written as RequiredInstanceId in CreateParameters, so both
                // values come from the same field.
                var featureInstance = (FeatureInstanceBase)this.Add(featureType, folder, this.requiredGuid);

                // Get the store
                var management = (ClusterManagement)this.FrameworkManagement.GetConfigBasedFeature(
                    new ClusterManagementFactory(this.FrameworkManagement.GetSites().Select(site => site.HostbaseUrl).ToArray()));


                // Every call creates a new self-signed certificate. A null account means no
                // service account is granted access to its key.
                var cert = this.CertificateManagement.CreateSelfSignedCertificate(certificateFriendlyName, null);
                // The installing server becomes the first member. Its thumbprint is the one that
                // member removal later deletes.
                management.ClusterMembers.Add(new ClusterMember { CertificateThumbprint = cert.Thumbprint, Hostname = this.LocalHostname, Server = this.LocalServername });
                // The member is saved before group membership is set, so a group failure leaves
                // the saved member in place.
                management.Save();

                if (isDomainJoined)
                {
                    var domain = HostUtilities.GetDomainName();
                    var account = string.Format(@"{0}\{1}$", domain, this.LocalServername);

                    // The first Active Directory group declared by the feature class is used, so
                    // the class must declare at least one.
                    this.SecurityGroupManagement.AddMemberToGroup(account, featureInstance.FeatureClass.ActiveDirectoryGroups[0].Name, true);

                    // This is an exact, case-sensitive match. Only then does the machine account
                    // also join the administrators group.
                    if (featureInstance.FeatureClass.ActiveDirectoryGroups[0].Name.Equals("ObrotroClusterMembers"))
                    {
                        this.SecurityGroupManagement.AddMemberToGroup(account, "ObrotroStoreFrontAdministrators", true);
                    }
                }

                Trace.WriteLine(string.Format("ServerGroupInstaller::AddServerGroup: Completed addition of {0}", folder));

                return management;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("ServerGroupInstaller::AddServerGroup: Failed to add the server group feature: Folder: {0}, {1}", folder, ex));
                // The failure is traced with the folder name and then rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Create the properties to be written to config
        /// </summary>
        /// <returns>Required feature instance properties</returns>
        protected override Dictionary<string, string> CreateProperties()
        {
            var properties = base.CreateProperties();
            properties.Add("Name", "ClusterManagement");
            return properties;
        }

        /// <summary>
        /// Create the parameters to be installed in the framework
        /// </summary>
        /// <returns>Required feature instance parameters</returns>
        protected override Dictionary<string, string> CreateParameters()
        {
            var parameters = base.CreateParameters();
            // The GUID string is in the default lowercase "D" format, for example
            // "82545fc5-2809-4d69-941f-21163d8bca30".
            parameters.Add("RequiredInstanceId", this.requiredGuid.ToString());
            return parameters;
        }
    }
}
