using System;
using System.Configuration;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Abstractions;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Configuration;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration
{
    /// <summary>
    /// The authentication service's section (obrotro.deliveryservices/authenticationService): the
    /// token service it issues through, its token validation services and its protocol choices.
    /// Read and written as the model's Authentication.
    /// </summary>
    public class AuthenticationServiceSection : ConfigurationSection, IConfigManagementSection
    {
        public const string DefaultSectionPath = "obrotro.deliveryservices/authenticationService";

        private const string TokenServiceIdPropertyName = "tokenServiceId";
        private const string TokenValidationServicesPropertyName = "tokenValidationServices";
        private const string ProtocolChoicesPropertyName = "protocolChoices";

        [ConfigurationProperty(TokenServiceIdPropertyName, IsRequired = true, DefaultValue = "_")]
        public string TokenServiceId { get { return (string)this[TokenServiceIdPropertyName]; } set { this[TokenServiceIdPropertyName] = value; } }

        [ConfigurationProperty(TokenValidationServicesPropertyName, IsRequired = false)]
        public TokenValidationServiceCollection TokenValidationServices { get { return (TokenValidationServiceCollection)this[TokenValidationServicesPropertyName]; } }

        [ConfigurationProperty(ProtocolChoicesPropertyName, IsRequired = false)]
        public ProtocolChoiceCollection ProtocolChoices { get { return (ProtocolChoiceCollection)this[ProtocolChoicesPropertyName]; } }

        public ITokenServicesSettings TokenServicesSettings
        {
            get { return new TokenServicesSettingsBase { TokenServiceId = TokenServiceId }; }
        }

        public ITokenValidationManagerSettings TokenValidationManagerSettings
        {
            get { return TokenValidationServices.GetTokenValidationManagerSettings(); }
        }

        public IProtocolChoicesSettings ProtocolChoicesSettings
        {
            get { return new ProtocolChoicesSettingsBase { IssuingTokenServiceId = TokenServiceId, ProtocolChoices = ProtocolChoices.ProtocolChoiceSettings() }; }
        }

        public string SectionName
        {
            get { return SectionInformation.Name; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var authentication = configurationObject as StoreFront.Model.Authentication.Authentication;
            if (authentication == null)
            {
                throw new NullReferenceException("Authentication");
            }

            TokenServiceId = authentication.TokenServiceId;
            TokenValidationServices.Set(authentication.TokenValidators);
            ProtocolChoices.Set(authentication.ProtocolChoices);
        }

        public IConfigObject Get()
        {
            return new StoreFront.Model.Authentication.Authentication
            {
                TokenServiceId = TokenServiceId,
                TokenValidators = (TokenValidators)TokenValidationServices.Get(),
                ProtocolChoices = (AuthenticationProtocolChoices)ProtocolChoices.Get()
            };
        }
    }
}
