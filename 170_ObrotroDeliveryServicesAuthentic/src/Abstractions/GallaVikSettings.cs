using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    /// <summary>
    /// Holds the SSO validation mode and the clusters keyed by string.
    /// </summary>
    public class GallaVikSettings
    {
        public CredentialValidationMode CredentialValidationMode { get; set; }

        /// <summary>
        /// Dictionary containing the configured cluster(s).
        /// </summary>
        public IDictionary<string, IGatewayCluster> Clusters { get; set; }
        
        /// <summary>
        /// Convenience property to encapsulate the concept of SSO without using passwords.  This can mean auto or
        /// kerberos.
        /// </summary>
        public bool AllowsPasswordlessSso
        {
            // Both kerberos and auto count as passwordless; only the password value, which is the
            // enum default 0, returns false.
            get { return CredentialValidationMode != CredentialValidationMode.password; }
        }
    }
}
