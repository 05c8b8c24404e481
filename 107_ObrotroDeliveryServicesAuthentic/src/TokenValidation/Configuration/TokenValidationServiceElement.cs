using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation.Configuration
{
    /// <summary>
    /// One token validation service: its id, the token service it verifies against and its claims.
    /// </summary>
    public class TokenValidationServiceElement : ConfigurationElement, IConfigManagement
    {
        private const string IdPropertyName = "id";
        private const string VerifyingTokenServiceIdPropertyName = "verifyingTokenServiceId";
        private const string ClaimsPropertyName = "claims";

        [ConfigurationProperty(IdPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Id { get { return (string)this[IdPropertyName]; } set { this[IdPropertyName] = value; } }

        [ConfigurationProperty(VerifyingTokenServiceIdPropertyName, IsRequired = true, DefaultValue = "_")]
        public string VerifyingTokenServiceId { get { return (string)this[VerifyingTokenServiceIdPropertyName]; } set { this[VerifyingTokenServiceIdPropertyName] = value; } }

        [ConfigurationProperty(ClaimsPropertyName, IsRequired = false)]
        public ClaimCollection Claims { get { return (ClaimCollection)this[ClaimsPropertyName]; } }

        public ITokenValidationServiceSettings GetTokenValidationServiceSettings()
        {
            return new TokenValidationServiceSettingsBase
            {
                Id = Id,
                VerifyingTokenServiceId = VerifyingTokenServiceId,
                AllowedClaimTypes = Claims.Entries().Select(claim => claim.Type).ToList()
            };
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var validator = configurationObject as TokenValidator;
            if (validator == null)
            {
                throw new NullReferenceException("TokenValidator");
            }

            Id = validator.Id;
            VerifyingTokenServiceId = validator.VerifyingTokenServiceId;
            Claims.Set(validator.Claims);
        }

        public IConfigObject Get()
        {
            return new TokenValidator(Id) { VerifyingTokenServiceId = VerifyingTokenServiceId, Claims = (Claims)Claims.Get() };
        }
    }
}
