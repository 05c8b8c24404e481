/*
 * Read-only view of the replication endpoint, shared by the section and settings class.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces
{
    public interface IConfigurationReplicationSettings
    {
        Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.IEndpoint Endpoint { get; }
    }
}
