namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;

    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
    using Obrotro.DeliveryServices.Authentication.Services.Properties;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// The token validation service base.
    /// </summary>
    public class TokenValidationServiceBase : ITokenValidationService
    {
        /// <summary>
        /// The allowed claim types.
        /// </summary>
        protected IList<string> AllowedClaimTypes;

        /// <summary>
        /// The claims principal factory.
        /// </summary>
        protected IClaimsPrincipalFactory ClaimsPrincipalFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenValidationServiceBase" /> class.
        /// </summary>
        /// <param name="tokenValidationSettings">The token validation settings.</param>
        /// <param name="claimsPrincipalFactory">The claims principal factory.</param>
        /// <param name="tokenManager">The token manager.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="claimsPrincipalFactory" /> is null.</para>
        /// <para>-or-</para>
        /// <para><paramref name="tokenManager" /> is null.</para>
        /// <para>-or-</para>
        /// <para><paramref name="tokenValidationSettings" /> is null.</para>
        /// </exception>
        public TokenValidationServiceBase(ITokenValidationServiceSettings tokenValidationSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ITokenManager tokenManager)
        {
            if (claimsPrincipalFactory == null)
            {
                throw new ArgumentNullException("claimsPrincipalFactory");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            if (tokenValidationSettings == null)
            {
                throw new ArgumentNullException("tokenValidationSettings");
            }

            Id                  = tokenValidationSettings.Id;
            ClaimsPrincipalFactory = claimsPrincipalFactory;
            // The list is kept as given; a null or empty list means no type filtering (see
            // FilterClaims).
            AllowedClaimTypes   = tokenValidationSettings.AllowedClaimTypes;

            // Set the token service to verify the token.
            if (String.IsNullOrEmpty(tokenValidationSettings.VerifyingTokenServiceId) || !tokenManager.Services.ContainsKey(tokenValidationSettings.VerifyingTokenServiceId))
            {
                throw new ConfigurationErrorsException(String.Format(Resources.TokenValidationVerifyingServiceIdInvalidFormat, tokenValidationSettings.VerifyingTokenServiceId));
            }

            VerifyingTokenService = tokenManager.Services[tokenValidationSettings.VerifyingTokenServiceId];
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id { get; protected set; }

        /// <summary>
        /// Filters the specified principal by applying token validation.
        /// </summary>
        /// <param name="claimsPrincipal">The principal.</param>
        /// <returns>The filtered claims principal.</returns>
        public virtual IClaimsPrincipal FilterClaims(IClaimsPrincipal claimsPrincipal)
        {
            // With a non-empty list only matching claim types pass; e.g. allowed ["name"] and
            // claims of type name, email keeps just name. With a null or empty list the factory
            // gets null instead of a claim set. The Where is lazy, so it runs when the factory
            // enumerates it.
            var filteredClaims = AllowedClaimTypes != null && AllowedClaimTypes.Count > 0
                                     ? claimsPrincipal.Claims.Where(claim => AllowedClaimTypes.Contains(claim.ClaimType))
                                     : null;

            return ClaimsPrincipalFactory.CreatePrincipal(claimsPrincipal, filteredClaims);
        }

        /// <summary>
        /// Gets or sets the token service.
        /// </summary>
        /// <value>
        /// The token service.
        /// </value>
        public ITokenService VerifyingTokenService { get; protected set; }
    }
}
