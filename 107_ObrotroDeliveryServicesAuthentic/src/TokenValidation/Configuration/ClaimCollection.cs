using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation.Configuration
{
    /// <summary>
    /// The claims of a token validation service, read and written as the model's Claims.
    /// </summary>
    [ConfigurationCollection(typeof(ClaimElement))]
    public class ClaimCollection : ConfigurationElementCollection<string, ClaimElement>, IConfigManagement
    {
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var claims = configurationObject as Claims;
            if (claims == null)
            {
                throw new NullReferenceException("Claims");
            }

            Clear();
            claims.ForEach(claim => Add(new ClaimElement { Name = claim.Name, Type = claim.Type }));
        }

        public IConfigObject Get()
        {
            var claims = new Claims();
            foreach (var element in Entries())
            {
                claims.Add(new Claim(element.Name) { Type = element.Type });
            }
            return claims;
        }
    }
}
