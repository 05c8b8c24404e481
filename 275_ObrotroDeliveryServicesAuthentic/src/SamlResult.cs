using System.Security.Claims;

namespace Obrotro.DeliveryServices.Authentication.Saml20
{
    /// <summary>
    /// The outcome of processing a SAML response.
    /// </summary>
    public class SamlResult
    {
        /// <summary>
        /// The identity validated from the assertion.
        /// </summary>
        public ClaimsIdentity Identity { get; set; }

        /// <summary>
        /// The XML of the SAML assertion.
        /// </summary>
        public string Assertion { get; set; }

        /// <summary>
        /// The XML of the SAML response.
        /// </summary>
        public string SamlResponse { get; set; }

        /// <summary>
        /// The configured name of the identity.
        /// </summary>
        public string Name { get; set; }
    }
}
