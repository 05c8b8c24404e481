using System;

namespace Obrotro.DeliveryServices.Authentication.Saml20.IdGenerator
{
    /// <summary>
    /// Default class responsible for handling requests for SAML IDs.
    /// </summary>
    public class DefaultSamlIdGenerator : ISamlIdGenerator
    {
        /// <summary>
        /// Generates a SAML ID to correlate SAML artifact resolution messages.
        /// </summary>
        /// <returns>Unique SAML id.</returns>
        public string GenerateId()
        {
            return $"id-{Guid.NewGuid()}";
        }
    }
}
