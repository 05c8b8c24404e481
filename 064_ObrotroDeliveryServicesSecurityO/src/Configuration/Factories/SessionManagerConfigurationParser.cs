namespace Obrotro.DeliveryServices.Security.ObneZo.Configuration.Factories
{
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.ObneZo.Configuration.Settings;
    using Obrotro.DeliveryServices.Security.ObneZo.Helpers;

    /// <summary>
    /// Builds the <see cref="SessionManagerSettings"/> from the session manager section.
    /// </summary>
    public class SessionManagerConfigurationParser
    {
        /// <summary>
        /// Without a section the settings hold the default validation mode and no trusted issuers.
        /// </summary>
        public SessionManagerSettings CreateSessionManager()
        {
            var section = ConfigurationUtil.GetSectionOrDefault<SessionManagerSection>(SessionManagerSection.DefaultSectionName, ObneZoTracer.Tracer);
            var settings = new SessionManagerSettings
            {
                CertificateValidationMode = section != null ? section.CertificateValidationMode : SessionManagerSection.DefaultCertificateValidationMode
            };

            if (section != null)
            {
                foreach (SessionManagerTrustedIssuerElement issuer in section.TrustedIssuers)
                {
                    settings.TrustedIssuers.Add(new TrustedIssuerSettings { Name = issuer.Name, Thumbprint = issuer.Thumbprint, TenantId = issuer.TenantId });
                }
            }

            return settings;
        }
    }
}
