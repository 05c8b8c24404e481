using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Utilities;
using System.Collections.Generic;

namespace Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator
{
    /// <summary>
    /// Lists and looks up the token protocols a service offers, after being set up with a challenge
    /// and token lifetimes.
    /// </summary>
    public interface IProtocolEnumerator
    {
        ObneZoChallenge ServiceChallenge { get; }

        /// <summary>
        /// Must be called before the other members are used; it supplies the challenge, the
        /// lifetimes and the headers the properties return.
        /// </summary>
        void Initialize(ObneZoChallenge serviceChallenge, System.TimeSpan primaryTokenLifeTime, System.TimeSpan serviceTokenLifeTime, IDictionary<string, string> extraProtocolHeaders);

        /// <summary>
        /// ServiceUrl for this class
        /// </summary>
        string ServiceUrl { get; }

        /// <summary>
        /// Protocol choices received previously
        /// </summary>
        RequestTokenChoices ProtocolChoices { get; }

        /// <summary>
        /// ServiceUrl for the protocols service
        /// </summary>
        string ProtocolsServiceUrl { get; }

        /// <summary>
        /// Issuing Service Challenge, to be sent to the addtional services if required.
        /// </summary>
        ObneZoChallenge TokenIssuingServiceChallenge { get; }

        /// <summary>
        /// Time for primary token to expire
        /// </summary>
        System.TimeSpan PrimaryTokenLifeTime { get;  }

        /// <summary>
        /// Time for secondary tokens to expire
        /// </summary>
        System.TimeSpan ServiceTokenLifeTime { get; }

        /// <summary>
        /// Any other http headers that have to be reflected back to the client
        /// </summary>
        IDictionary<string, string> ExtraProtocolHeaders { get; }

        /// <summary>
        /// Gets the protocols available for provisioning
        /// </summary>
        /// <returns></returns>
        RequestTokenChoices GetProtocolListForService();


        /// <summary>
        /// Finds the requested protocol with the name specified
        /// </summary>
        /// <param name="protocolName"></param>
        /// <returns></returns>
        RequestTokenChoice FindProtocol(string protocolName);

        /// <summary>
        /// Finds the requested protocol start with the specific name
        /// </summary>
        /// <param name="partialProtocolName"></param>
        /// <returns></returns>
        RequestTokenChoice FindProtocolStartingWith(string partialProtocolName);
    }
}
