namespace Obrotro.DeliveryServices.Security.ObneZo.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.StoreFront.Model.SessionManager;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The store's session manager section:
    /// &lt;sessionManager certificateValidationMode="ChainTrust"&gt;&lt;trustedIssuers&gt;&lt;add name="" thumbprint="" tenantId="" /&gt;&lt;/trustedIssuers&gt;&lt;/sessionManager&gt;.
    /// </summary>
    public class SessionManagerSection : ConfigurationSection, IConfigManagementSection
    {
        public const string DefaultSectionName = "obrotro.deliveryservices/sessionManager";

        public const string DefaultCertificateValidationMode = "ChainTrust";

        private const string CertificateValidationModePropertyName = "certificateValidationMode";
        private const string TrustedIssuersPropertyName = "trustedIssuers";

        [ConfigurationProperty(CertificateValidationModePropertyName, DefaultValue = DefaultCertificateValidationMode)]
        public string CertificateValidationMode
        {
            get { return (string)this[CertificateValidationModePropertyName]; }
            set { this[CertificateValidationModePropertyName] = value; }
        }

        [ConfigurationProperty(TrustedIssuersPropertyName)]
        public SessionManagerTrustedIssuersCollection TrustedIssuers
        {
            get { return (SessionManagerTrustedIssuersCollection)this[TrustedIssuersPropertyName]; }
        }

        public string SectionName => SectionInformation.Name;

        /// <summary>
        /// Replaces the mode and the issuers with those of a <see cref="SessionManagerSettings"/>.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            var settings = configurationObject as SessionManagerSettings;
            if (settings == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            CertificateValidationMode = settings.CertificateValidationMode ?? DefaultCertificateValidationMode;
            TrustedIssuers.Clear();
            foreach (var issuer in settings.SessionManagerTrustedIssuers ?? new SessionManagerTrustedIssuers())
            {
                TrustedIssuers.Add(new SessionManagerTrustedIssuerElement { Name = issuer.Name, Thumbprint = issuer.Thumbprint, TenantId = issuer.TenantId });
            }
        }

        public IConfigObject Get()
        {
            var issuers = new SessionManagerTrustedIssuers();
            foreach (var element in TrustedIssuers.Entries())
            {
                issuers.Add(new SessionManagerTrustedIssuer(element.Name) { Thumbprint = element.Thumbprint, TenantId = element.TenantId });
            }

            return new SessionManagerSettings(CertificateValidationMode, issuers);
        }
    }

    [ConfigurationCollection(typeof(SessionManagerTrustedIssuerElement))]
    public class SessionManagerTrustedIssuersCollection : ConfigurationElementCollection<string, SessionManagerTrustedIssuerElement>
    {
    }

    /// <summary>
    /// A trusted issuer of session manager tokens, keyed by its certificate thumbprint.
    /// </summary>
    public class SessionManagerTrustedIssuerElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";
        private const string ThumbprintPropertyName = "thumbprint";
        private const string TenantIdPropertyName = "tenantId";

        [ConfigurationProperty(NamePropertyName, DefaultValue = "")]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(ThumbprintPropertyName, IsRequired = true, IsKey = true)]
        public string Thumbprint
        {
            get { return (string)this[ThumbprintPropertyName]; }
            set { this[ThumbprintPropertyName] = value; }
        }

        [ConfigurationProperty(TenantIdPropertyName, DefaultValue = "")]
        public string TenantId
        {
            get { return (string)this[TenantIdPropertyName]; }
            set { this[TenantIdPropertyName] = value; }
        }
    }
}
