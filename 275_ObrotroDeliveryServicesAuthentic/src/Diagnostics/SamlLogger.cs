namespace Obrotro.DeliveryServices.Authentication.Saml20.Diagnostics
{
    using System;

    using Obrotro.DeliveryServices.Authentication.Saml20.Properties;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;

    /// <summary>
    /// SAML logging helper class.
    /// </summary>
    [LoggingConstantsClass]
    public static class SamlLogger
    {
        /// <summary>
        /// The SAML category constant.
        /// </summary>
        [LoggingCategory("SAML20")]
        public static readonly short SamlCategory = 1263;

        /// <summary>
        /// The code for security token validation error.
        /// </summary>
        public const short SecurityTokenFailedValidationCode = 1;

        /// <summary>
        /// Logs that the security token validation failed.
        /// </summary>
        /// <param name="validationException">The exceptions thrown during validation.</param>
        public static void SecurityTokenFailedValidation(Exception validationException)
        {
            // Each failure goes to both the SAML tracer and the central logger; the trace holds
            // the full exception text, while the log entry uses the localized resource message.
            SamlTracer.Tracer.WriteError(string.Format("The security token failed validation. The error was: {0}", validationException));
            // The event code plus SamlCategory identify this entry, so the code values must stay
            // unique within the category.
            Logger.LogMessage(
                SecurityTokenFailedValidationCode, 
                SamlCategory,
                MessageType.Error, 
                validationException, 
                Resources.SecurityTokenFailedValidation);
        }

        /// <summary>
        /// The code for id provider rejected the SAML request.
        /// </summary>
        public const short IdPRejectedRequestCode = 2;

        /// <summary>
        /// Logs that the identity provider returned a failed status upon rejection of the SAML request.
        /// </summary>
        /// <param name="status">The status description.</param>
        public static void IdPRejectedRequest(string status)
        {
            // The status comes from the identity provider and appears unchanged in both the trace
            // and the formatted log message.
            SamlTracer.Tracer.WriteError(string.Format("The identity provider rejected the SAML request. The returned status was: {0}", status));
            Logger.LogMessage(
                IdPRejectedRequestCode, 
                SamlCategory,
                MessageType.Error, 
                null, 
                string.Format(Resources.IdPRejectedRequestFormat, status));
        }

        /// <summary>
        /// The code for rejected artifact resolution request.
        /// </summary>
        public const short IdPRejectedArtifactResolutionRequestCode = 3;

        /// <summary>
        /// The code for artifact configure error.
        /// </summary>
        public const short ArtifactResolutionRequestButNotConfiguredCode = 4;

        /// <summary>
        /// Logs that artifact resolution was requested but that it has not been configured.
        /// </summary>
        public static void ArtifactResolutionRequestedButNotConfigured()
        {
            SamlTracer.Tracer.WriteError(
                "The SAML response required artifact resolution, but it has not been configured.");
            // No exception is attached because this is a configuration mismatch, not a thrown
            // error.
            Logger.LogMessage(
                ArtifactResolutionRequestButNotConfiguredCode, 
                SamlCategory,
                MessageType.Error, 
                null, 
                Resources.ArtifactResolutionRequestedButNotConfigured);
        }

        /// <summary>
        /// Logs that the identity provider rejected the artifact resolution request.
        /// </summary>
        /// <param name="status">The status description.</param>
        public static void IdPRejectedArtifactResolutionRequest(string status)
        {
            SamlTracer.Tracer.WriteError(
                string.Format("The identity provider rejected the artifact resolution request. The returned status was: {0}", status));
            Logger.LogMessage(
                IdPRejectedArtifactResolutionRequestCode, 
                SamlCategory,
                MessageType.Error, 
                null, 
                string.Format(Resources.IdPRejectedArtifactResolutionRequestFormat, status));
        }
        
        /// <summary>
        /// The code for artifact resolution error.
        /// </summary>
        public const short ArtifactResolutionRequiredErrorCode = 5;

        /// <summary>
        /// Logs that the identity provider returned a SAMLResponse when Artifact Resolution is required.
        /// </summary>
        public static void ArtifactResolutionRequired()
        {
            // Recorded when a direct SAMLResponse arrives while the configuration requires the
            // artifact flow.
            SamlTracer.Tracer.WriteError(
                "The identity provider returned a SAMLResponse when Artifact Resolution is required.");
            Logger.LogMessage(
                ArtifactResolutionRequiredErrorCode, 
                SamlCategory,
                MessageType.Error, 
                null, 
                Resources.ArtifactResolutionRequired);
        }
    }
}
