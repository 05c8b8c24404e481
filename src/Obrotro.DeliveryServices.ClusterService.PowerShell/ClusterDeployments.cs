// The server group join's deployment steps: each runs through the cluster configuration (IClusterConfigurationBL)
// and certificate (ICertificateBL) business logic that the cluster service registers with IoC.
namespace Obrotro.DeliveryServices.ClusterService.PowerShell.DeploymentSteps
{
    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// On the joiner: trusts the authorizer's certificate, takes the server group's address and web site, and
    /// records the authorizer as a member.
    /// </summary>
    public class JoinClusterDeployment
    {
        private readonly ClusterDetailsResponse details;
        private readonly ServerInfo joiner;

        public JoinClusterDeployment(ClusterDetailsResponse details, ServerInfo joiner, ICertificate joinerCertificate)
        {
            this.details = details;
            this.joiner = joiner;
        }

        public void Deploy()
        {
            var authorizerCertificate = ClusterDeployment.AddCertificate(this.details.AuthorizerCertificate);
            var cluster = IoC.Resolve<IClusterConfigurationBL>();
            cluster.SetNewClusterEnvironment(this.details.ClusterAddress, this.joiner, this.details.SelectedIISWebSiteId);
            cluster.AddClusterMember(new ExtendedServerInfo(this.details.AuthorizerMachineName, this.details.AuthorizerHostName, authorizerCertificate.Thumbprint));
        }
    }

    /// <summary>
    /// On the authorizer: trusts the joiner's certificate and adds the joiner as a member.
    /// </summary>
    public class AddClusterMemberDeployment
    {
        private readonly ServerInfo joiner;
        private readonly byte[] joinerCertificate;

        public AddClusterMemberDeployment(ServerInfo joiner, byte[] joinerCertificate)
        {
            this.joiner = joiner;
            this.joinerCertificate = joinerCertificate;
        }

        public void Deploy()
        {
            var certificate = ClusterDeployment.AddCertificate(this.joinerCertificate);
            IoC.Resolve<IClusterConfigurationBL>().AddClusterMember(new ExtendedServerInfo(this.joiner.MachineName, this.joiner.Hostname, certificate.Thumbprint));
        }
    }

    /// <summary>
    /// On a joiner whose join failed: removes the server group settings it took.
    /// </summary>
    public class RemoveClusterDeployment
    {
        public void Deploy()
        {
            IoC.Resolve<IClusterConfigurationBL>().RemoveClusterEnvironment();
        }
    }

    internal static class ClusterDeployment
    {
        internal static ICertificate AddCertificate(byte[] rawData)
        {
            var certificate = new Certificate();
            certificate.Import(rawData);
            IoC.Resolve<ICertificateBL>().AddCertificate(certificate);
            return certificate;
        }
    }
}
