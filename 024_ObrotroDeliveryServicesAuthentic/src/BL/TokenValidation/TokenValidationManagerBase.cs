namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Builds one validation service per configured entry when constructed; the set is fixed after
    /// that.
    /// </summary>
    public class TokenValidationManagerBase : ITokenValidationManager
    {
        /// <summary>
        /// The token validation manager settings.
        /// </summary>
        protected readonly ITokenValidationManagerSettings tokenValidationManagerSettings;

        /// <summary>
        /// The token validation service dictionary.
        /// </summary>
        protected readonly Dictionary<string, ITokenValidationService> tokenValidationServiceDictionary = new Dictionary<string, ITokenValidationService>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenValidationManagerBase" /> class.
        /// </summary>
        /// <param name="tokenValidationManagerSettings">The token validation manager settings.</param>
        /// <param name="claimsPrincipalFactory">The claims principal factory.</param>
        /// <param name="tokenManager">The token manager.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="claimsPrincipalFactory" /> is null.</para>
        /// <para>-or-</para>
        /// <para><paramref name="tokenManager" /> is null.</para>
        /// <para>-or-</para>
        /// <para><paramref name="tokenValidationManagerSettings" /> is null.</para>
        /// </exception>
        public TokenValidationManagerBase(ITokenValidationManagerSettings tokenValidationManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ITokenManager tokenManager)
        {
            // All three are needed to build each service below.
            if (claimsPrincipalFactory == null)
            {
                throw new ArgumentNullException("claimsPrincipalFactory");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            if (tokenValidationManagerSettings == null)
            {
                throw new ArgumentNullException("tokenValidationManagerSettings");
            }

            this.tokenValidationManagerSettings = tokenValidationManagerSettings;
            // Settings are walked by key; the dictionary is keyed by each settings' own Id, not by
            // that key.
            var serviceSettings = from serviceSettingKey in tokenValidationManagerSettings.ValidationServices.Keys
                                  select tokenValidationManagerSettings.ValidationServices[serviceSettingKey];
            // Iterate through the service settings.
            foreach (var tokenValidationServiceSettings in serviceSettings)
            {
                // Add throws on a duplicate Id, and ids differing only by case count as duplicates
                // because of the comparer. A bad verifying token service id also throws here, so
                // the manager is never half built.
                tokenValidationServiceDictionary.Add(tokenValidationServiceSettings.Id, new TokenValidationServiceBase(tokenValidationServiceSettings, claimsPrincipalFactory, tokenManager));
            }
        }

        /// <summary>
        /// Gets the token validation services.
        /// </summary>
        /// <value>
        /// The token validation services.
        /// </value>
        public IDictionary<string, ITokenValidationService> TokenValidationServices
        {
            get
            {
                // Returns the live dictionary, not a copy; callers can see and change the
                // registered services.
                return tokenValidationServiceDictionary;
            }
        }
    }
}
