using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using ag = Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using aa = Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Settings;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia
{
    /// <summary>
    /// Represents the class for the RalbeTia key exchange factory.
    /// </summary>
    public class RalbeTiaKeyExchangeHandlerFactory : IKeyExchangeHandlerFactory
    {
        /// <summary>
        /// The name of the exchange method supported by this class.
        /// </summary>
        public const string ExchangeMethod = "RalbeTia";

        /// <summary>
        /// The name of the public parameter.
        /// </summary>
        public const string PublicParameterName = "public";

        /// <summary>
        /// The name of the client id parameter.
        /// </summary>
        public const string ClientIdParameterName = "clientid";

        /// <summary>
        /// The name of the server id parameter.
        /// </summary>
        public const string ServerIdParameterName = "serverid";

        /// <summary>
        /// The collection of trusted secrets indexed by the client id.
        /// </summary>
        private readonly IDictionary<string, byte[]> ClientSecrets = new Dictionary<string, byte[]>();

        /// <summary>
        /// The server ID.
        /// </summary>
        private readonly string ExpectedServerId;

        /// <summary>
        /// Initializes a new instance of the <see cref="RalbeTiaKeyExchangeHandlerFactory"/> class.
        /// </summary>
        /// <param name="routingSettings">The routing settings used to derive the server id.</param>
        /// <param name="ralbeTiaSettings">The configuration settings for this factory.</param>
        public RalbeTiaKeyExchangeHandlerFactory(RoutingSettings routingSettings, RalbeTiaSettings ralbeTiaSettings)
        {
            // The server ID must be known before secrets are built, because it salts every
            // client's passphrase.
            this.ExpectedServerId = GetServerId(routingSettings);
            BuildClientSecrets(ralbeTiaSettings, this.ExpectedServerId);
        }

        /// <summary>
        /// Creates an instance of the <see cref="RalbeTiaKeyExchangeHandler" /> class.
        /// </summary>
        /// <param name="parameters">The collection of parameters to choose the necessary handler.</param>
        /// <returns>An instance of a class which implements <see cref="IKeyExchangeHandler"/>; otherwise, null.</returns>
        public IKeyExchangeHandler Create(IDictionary<string, string> parameters)
        {
            if (parameters == null ||
                !parameters.ContainsKey(RalbeTiaKeyExchangeHandlerFactory.PublicParameterName) ||
                !parameters.ContainsKey(RalbeTiaKeyExchangeHandlerFactory.ClientIdParameterName) ||
                !parameters.ContainsKey(RalbeTiaKeyExchangeHandlerFactory.ServerIdParameterName))
            {
                TraceHelper.Tracer.WriteWarning("[RalbeTiaKeyExchangeHandlerFactory] Missing required parameters for Create method.");
                return null;
            }

            // An unknown client is logged and refused with null, never with an exception.
            if (!this.ClientSecrets.ContainsKey(parameters[RalbeTiaKeyExchangeHandlerFactory.ClientIdParameterName]))
            {
                RalbeTiaLogger.LogUntrustedClientError(parameters[RalbeTiaKeyExchangeHandlerFactory.ClientIdParameterName]);
                return null;
            }

            // Host names are compared without regard to case; the expected ID is already
            // lower-cased.
            if (!this.ExpectedServerId.Equals(parameters[RalbeTiaKeyExchangeHandlerFactory.ServerIdParameterName], StringComparison.OrdinalIgnoreCase))
            {
                RalbeTiaLogger.LogWrongServerIdError(parameters[RalbeTiaKeyExchangeHandlerFactory.ServerIdParameterName], this.ExpectedServerId);
                return null;
            }

            // The expected server ID is passed as the server argument; the handler itself reads
            // the client's value.
            return new RalbeTiaKeyExchangeHandler(this.ClientSecrets[parameters[RalbeTiaKeyExchangeHandlerFactory.ClientIdParameterName]], this.ExpectedServerId, parameters);
        }

        /// <summary>
        /// Gets the server ID from the routing settings.
        /// </summary>
        /// <param name="routingSettings">The routing settings.</param>
        /// <returns>The server id extracted from the routing settings.</returns>
        private static string GetServerId(RoutingSettings routingSettings)
        {
            if (routingSettings == null) { throw new ArgumentNullException("routingSettings"); }
            // An absent base URL, or one that is not an absolute URI, stops construction, so a
            // factory always has a non-empty expected server ID.
            if (string.IsNullOrEmpty(routingSettings.HostBaseUrl)) { throw new ArgumentOutOfRangeException("routingSettings"); }

            Uri uri;
            if (!Uri.TryCreate(routingSettings.HostBaseUrl, UriKind.Absolute, out uri)) { throw new ArgumentOutOfRangeException("routingSettings"); }

            return uri.Host.ToLower();
        }

        /// <summary>
        /// Builds the collection of trusted client IDs and their derived secrets.
        /// </summary>
        /// <param name="ralbeTiaSettings">The configuration settings for this factory.</param>
        /// <param name="serverId">The expected server ID.</param>
        private void BuildClientSecrets(RalbeTiaSettings ralbeTiaSettings, string serverId)
        {
            if (ralbeTiaSettings == null) { throw new ArgumentNullException("ralbeTiaSettings"); }
            // With no trusted clients the map stays empty and every Create call returns null after
            // logging.
            ClientSecrets.Clear();

            if (ralbeTiaSettings.TrustedClients.Count == 0)
            {
                RalbeTiaLogger.LogNoTrustedClientsWarning();
                return;
            }

            foreach (KeyValuePair<string, string> pair in ralbeTiaSettings.TrustedClients)
            {
                // Add throws on a duplicate client ID, so such a configuration fails at
                // construction.
                this.ClientSecrets.Add(pair.Key, DeriveSecret(pair.Value, serverId));
            }
        }

        /// <summary>
        /// Derives the secret from the passphrase.
        /// </summary>
        /// <param name="passphrase">The passphrase.</param>
        /// <param name="salt">The salt used by key derivation.</param>
        /// <returns>The derived secret.</returns>
        private static byte[] DeriveSecret(string passphrase, string salt)
        {
            // The passphrase is stretched with the server's host name as salt, so the same
            // passphrase yields a different 32-byte secret on each host.
            using (ag.KeyExchange.BCryptKeyDerivation pbkdf2 = aa.PBKDF2.PBKDF2Factory.Create(passphrase, salt))
            {
                return pbkdf2.GetBytes(32);
            }
        }
    }
}
