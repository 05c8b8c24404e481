using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.SessionManager
{
    /// <summary>
    /// A .NET class representing the configuration of a StoreFront SessionManager Settings at the service level.
    /// </summary>
    public class SessionManagerSettings : IConfigObject
    {
        /// <summary>
        /// Gets or sets The certificate validation mode.
        /// </summary>
        public string CertificateValidationMode { get; set; }

        /// <summary>
        /// Gets or sets the session manager trusted issuers.
        /// </summary>
        public SessionManagerTrustedIssuers SessionManagerTrustedIssuers { get; set; }

        /// <summary>
        /// The issuers object is stored as given, not copied.
        /// </summary>
        public SessionManagerSettings(string certificateValidationMode, SessionManagerTrustedIssuers sessionManagerTrustedIssuers)
        {
            this.CertificateValidationMode = certificateValidationMode;
            this.SessionManagerTrustedIssuers = sessionManagerTrustedIssuers;
        }

        /// <summary>
        /// Leaves both properties null, and StoreService creates its settings through this
        /// constructor.
        /// </summary>
        public SessionManagerSettings()
        {
        }

        /// <summary>
        /// Clone the SessionManagerSettings object
        /// </summary>
        /// <returns></returns>
        public SessionManagerSettings Clone()
        {
            // A shallow copy: clone and original share the same trusted issuers object, so
            // changing its contents through one affects the other.
            var clone = new SessionManagerSettings(this.CertificateValidationMode,
                this.SessionManagerTrustedIssuers);
            return clone;
        }
    }
}
