namespace Obrotro.DeliveryServices.ProtocolTransition.Client.Configuration.Data
{
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    ///     Settings the protocol transition client uses to reach the protocol transition service
    /// </summary>
    public interface IProtocolTransitionClientSettings
    {
        /// <summary>
        ///     Gets the endpoint of the protocol transition service
        /// </summary>
        IClientEndpoint Endpoint { get; }
    }

    /// <summary>
    ///     Protocol transition client settings read from configuration
    /// </summary>
    public class ProtocolTransitionClientSettingsBase : IProtocolTransitionClientSettings
    {
        /// <summary>
        ///     Gets or sets the endpoint of the protocol transition service
        /// </summary>
        public IClientEndpoint Endpoint { get; set; }
    }
}
