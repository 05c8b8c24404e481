namespace Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices
{
    using System;

    using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Base class for the protocol choices manager factory
    /// </summary>
    public class ProtocolChoicesManagerFactoryBase
    {
        /// <summary>
        /// The protocol choices settings.
        /// </summary>
        protected readonly IProtocolChoicesSettings ProtocolChoicesSettings;

        /// <summary>
        /// The token manager.
        /// </summary>
        protected readonly ITokenManager TokenManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolChoicesManagerFactoryBase"/> class.
        /// </summary>
        /// <param name="protocolChoicesSettings">The protocol choices settings.</param>
        /// <param name="tokenManager">The token manager.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="protocolChoicesSettings"/> is null.</para>
        /// <para>-or-</para>
        /// <para><paramref name="tokenManager"/> is null.</para>
        /// </exception>
        public ProtocolChoicesManagerFactoryBase(IProtocolChoicesSettings protocolChoicesSettings, ITokenManager tokenManager)
        {
            if (protocolChoicesSettings == null)
            {
                throw new ArgumentNullException("protocolChoicesSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            // No check of tokenManager.Services here; the manager's constructor rejects a null
            // one.
            ProtocolChoicesSettings = protocolChoicesSettings;
            TokenManager            = tokenManager;
        }

        /// <summary>
        /// Creates the protocol choices manager.
        /// </summary>
        /// <returns>A new protocol choices manager.</returns>
        public virtual IProtocolChoicesManager CreateProtocolChoicesManager()
        {
            // Each call builds a new manager, which re-reads settings and recreates request
            // filters.
            return new ProtocolChoicesManagerBase(ProtocolChoicesSettings, TokenManager);
        }
    }
}
