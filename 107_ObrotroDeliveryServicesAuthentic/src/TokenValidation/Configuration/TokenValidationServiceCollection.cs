using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation.Configuration
{
    /// <summary>
    /// The token validation services of the authentication service, keyed by id.
    /// </summary>
    [ConfigurationCollection(typeof(TokenValidationServiceElement))]
    public class TokenValidationServiceCollection : ConfigurationElementCollection<string, TokenValidationServiceElement>, IConfigManagement
    {
        public ITokenValidationManagerSettings GetTokenValidationManagerSettings()
        {
            var services = new Dictionary<string, ITokenValidationServiceSettings>();
            foreach (var element in Entries())
            {
                services.Add(element.Id, element.GetTokenValidationServiceSettings());
            }
            return new TokenValidationManagerSettingsBase { ValidationServices = services };
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var validators = configurationObject as TokenValidators;
            if (validators == null)
            {
                throw new NullReferenceException("TokenValidators");
            }

            Clear();
            foreach (var validator in validators)
            {
                var element = new TokenValidationServiceElement();
                element.Set(validator);
                Add(element);
            }
        }

        public IConfigObject Get()
        {
            var validators = new TokenValidators();
            foreach (var element in Entries())
            {
                validators.Add((TokenValidator)element.Get());
            }
            return validators;
        }
    }
}
