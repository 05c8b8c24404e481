using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Properties;
using Trace = Obrotro.DeliveryServices.Security.Diagnostics.Trace;

namespace Obrotro.DeliveryServices.Security.Certificates.Authentication
{
    /// <summary>
    /// Determines if a received client certificate is one of the allowed ones.
    /// </summary>
    /// <remarks>
    /// This validation will prevent any client certificate that presents a bad thumbprint from being received by our service. 
    /// </remarks>
    public class ThumbprintValidator : X509CertificateValidator
    {
        /// <summary>
        /// The allowed thumbprints.
        /// </summary>
        private readonly HashSet<string> allowedThumbprints;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbprintValidator"/> class.
        /// </summary>
        /// <param name="thumbprints">The thumbprints.</param>
        public ThumbprintValidator(IEnumerable<string> thumbprints)
        {
            // A null list is treated as an empty set rather than an error, so the validator can
            // still be built and every certificate it sees is rejected.
            if (thumbprints == null)
            {
                tracer.WriteWarning("[ThumbprintValidator] No thumbprints were supplied, validation will always fail");
                allowedThumbprints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                return;//Defined the thumbprints as an empty result set
            }
            // Thumbprints are compared without regard to case, so an upper-case and a lower-case
            // hex form of the same thumbprint both match.
            allowedThumbprints = new HashSet<string>(thumbprints, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Validates the specified certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        public override void Validate(X509Certificate2 certificate)
        {
            // A certificate with no thumbprint is rejected before the lookup, so an empty entry in
            // the allowed set can never be matched.
            if (string.IsNullOrEmpty(certificate.Thumbprint) || !allowedThumbprints.Contains(certificate.Thumbprint))
            {
                tracer.WriteWarning("Certificate: {0} was not validated", certificate.Thumbprint);
                // Throwing is how a validator refuses a certificate; returning normally means the
                // certificate is accepted.
                throw new SecurityTokenValidationException(Resources.CertificateCredentialsNotSufficient);
            }
            if (tracer.TraceVerbose)
                tracer.WriteVerbose("Certificate Authentication: {0} was authenticated", certificate.Thumbprint);
        }

        /// <summary>
        /// Mandatory tracer for this class.
        /// </summary>
        private static readonly Tracer tracer = Trace.Tracer;
    }
}
