/*
 * Read side of the cluster configuration: look up a member's certificate thumbprint by hostname,
 * and list the member hostnames.
 */
using System.Collections.Generic;
 
namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    public interface IConfigurationReaderBL
    {

        string GetClusterMemberCertificateThumbprint(string hostname);
        List<string> GetClusterMemberNames();
    }
}
