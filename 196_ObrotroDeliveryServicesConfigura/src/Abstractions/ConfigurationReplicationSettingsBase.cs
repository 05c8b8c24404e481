/*
 * Mutable settings holder; the parser sets Endpoint from the configuration section, or leaves it
 * null without one.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Abstractions
{
    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces;

    public class ConfigurationReplicationSettingsBase : IConfigurationReplicationSettings
    {
        public Wcf.Configuration.Interfaces.IEndpoint Endpoint { get; set; }
    }
}
