// A server joining the group: its names and the thumbprint of its certificate.
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces
{
    public class ExtendedServerInfo : ServerInfo
    {
        public ExtendedServerInfo(string machineName, string hostname, string certificateThumbprint)
            : base(machineName, hostname)
        {
            CertificateThumbprint = certificateThumbprint;
        }

        public string CertificateThumbprint { get; private set; }
    }
}
