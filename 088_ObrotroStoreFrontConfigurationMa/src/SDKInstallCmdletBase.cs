namespace Obrotro.StoreFront.ConfigurationManager
{
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;

    /// <summary>
    /// A base class for the commands that install or remove parts of a deployment: it hands them the
    /// certificate, local group and firewall managers the installers are built with.
    /// </summary>
    public class SDKInstallCmdletBase : SDKCmdletBase
    {
        public SDKInstallCmdletBase()
        {
            this.CertificateManagement = new CertificateManagement();
            this.SecurityGroupManagement = new SecurityGroupManagement();
            this.FirewallManagement = new FirewallManagement();
        }

        protected ICertificateManagement CertificateManagement { get; private set; }

        protected ISecurityGroupManagement SecurityGroupManagement { get; private set; }

        protected IFirewallManagement FirewallManagement { get; private set; }
    }
}
